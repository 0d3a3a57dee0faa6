/*
 * Checks what a database installed by DefaultTemplatesDatabase starts with. It covers each screen
 * action's menu entry, view and target method; each view's bindings against its object type; the
 * grid editing flags; the Machine form; and the schedule views and Scheduler. Several tests call
 * views' actions or load their rows the way the UI does, through the helpers Invoke, Rows, Choose
 * and ScheduleGridRows. The tests that log on as the master user end with Session.Drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Business.Schedules;
using Lorvirix.Manufacture.Schedule;
using Worm;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Core.Templates;
using Xunit;
using static Manufacture.Tests.Business.BusinessDatabase;
using LaborPlant = Manufacture.Tests.Business.LaborPlant;

namespace Manufacture.Tests.Templates
{
    /// <summary>The views and menu a new database starts with, and the action each screen job is reached by.</summary>
    [Collection("Default templates")]
    public class DefaultTemplatesTests
    {
        /// <summary>
        /// This is the assembly and namespace of the custom controls the actions call.
        /// </summary>
        private const string Forms = "Lorvirix.Manufacture.Forms";
        /// <summary>
        /// These are the assembly names that views' object types must come from.
        /// </summary>
        private const string Business = "Lorvirix.Manufacture.Business", Location = "Lorvirix.Manufacture.Location";

        /// <summary>
        /// The collection fixture is shared, so every test here sees the same installed database.
        /// </summary>
        public DefaultTemplatesTests(DefaultTemplatesDatabase db)
        {
            // ManufactureFixer runs over the restored views inside Install.
            Assert.True(db.InstallResult.Succeed, db.InstallResult.ToString());
        }

        /// <summary>
        /// Reads the named template from the registered assembly resources, parses it and restores
        /// it into the database, as an install does.
        /// </summary>
        private static Result RestoreFromResources(string name) =>
            TemplateProvider.CurrentProvider.RestoreToFactory(TemplateProvider.GetTemplateFromSource(
                new ResourceTemplateProvider(TemplateModule.AssemblyResources).GetTemplateFromResource(name)));

        /// <summary>Template, the view the menu opens, the view holding the action, the action's binding, the control it calls.</summary>
        public static IEnumerable<object[]> Jobs => new[]
        {
            new object[] { "SalesOrderLine", "SalesOrderLineList", "SalesOrderLineList", "ShowCreateWorkOrders", "ManufactureControl" },
            new object[] { "SalesOrderLine", "SalesOrderLineList", "SalesOrderLineList", "AddToManufactureGroupByProduct", "ManufactureControl" },
            new object[] { "SalesOrderLine", "SalesOrderLineList", "SalesOrderLineList", "CreateItem", "ManufactureControl" },
            new object[] { "SalesOrderLine", "SalesOrderLineList", "SalesOrderLineList", "ShowBOMFromSalesOrderLine", "ManufactureControl" },
            new object[] { "Manufacture", "ManufactureList", "ManufactureList", "ShowCreateWorkOrders", "ManufactureControl" },
            new object[] { "Manufacture", "ManufactureList", "ManufactureList", "ShowCreateAggregateWorkOrders", "ManufactureControl" },
            new object[] { "Manufacture", "ManufactureList", "ManufactureList", "CreateManufactureFromMasterSchedule", "ManufactureControl" },
            new object[] { "ManufactureScheduleLine", "ManufactureScheduleLineList", "ManufactureScheduleLineList", "CreateWorkOrderFromManufactureScheduleLine", "ManufactureControl" },
            new object[] { "ManufactureScheduleLine", "ManufactureScheduleLineList", "ManufactureScheduleLineList", "AddManufactureScheduleLineToManufacture", "ManufactureControl" },
            new object[] { "Product", "ProductList", "ProductList", "AddProductToManufacture", "ManufactureControl" },
            new object[] { "SubManufacture", "SubManufactureList", "SubManufactureList", "CreateSubManufactures", "ManufactureControl" },
            new object[] { "WorkOrder", "WorkOrderList", "WorkOrderList", "MoveToWorkInProgress", "ManufactureControl" },
            new object[] { "WorkOrder", "WorkOrderList", "WorkOrderForm", "ShowIssueWorkOrders", "ManufactureControl" },
            new object[] { "WorkOrder", "WorkOrderList", "WorkOrderForm", "SetBomLinesToIssue", "ManufactureControl" },
            new object[] { "WorkOrder", "WorkOrderList", "WorkOrderForm", "ShowAllocateLotIssue", "ManufactureControl" },
            new object[] { "WorkOrder", "WorkOrderList", "WorkOrderForm", "ShowUseSubstitute", "ManufactureControl" },
            new object[] { "IssueLine", "IssueLineList", "IssueLineList", "ShowIssueLineWindow", "ManufactureControl" },
            new object[] { "IssueLine", "IssueLineList", "IssueLineList", "SetIssueLinesToIssueQty", "ManufactureControl" },
            new object[] { "Item", "ItemList", "ItemList", "ShowUpdateItems", "ManufactureControl" },
            new object[] { "Item", "ItemList", "ItemList", "CreateItemBaseBOM", "ManufactureControl" },
            new object[] { "Article", "ArticleList", "ArticleList", "CreateItem", "ManufactureControl" },
            new object[] { "Article", "ArticleList", "ArticleList", "ChangeArticleData", "ManufactureControl" },
            new object[] { "BOM", "BOMList", "BOMList", "ShowBOMBatchSize", "ManufactureControl" },
            new object[] { "BOM", "BOMList", "BOMList", "SwapBOMItem", "ManufactureControl" },
            new object[] { "BOM", "BOMList", "BOMList", "ShowAddBomLineWindow", "ManufactureControl" },
            new object[] { "BOM", "BOMList", "BOMList", "ShowAddRoutingLineWindow", "ManufactureControl" },
            new object[] { "BOM", "BOMList", "BOMList", "ShowDeleteBomLineWindow", "ManufactureControl" },
            new object[] { "BOM", "BOMList", "BOMList", "ShowReplaceBomLineWindow", "ManufactureControl" },
            new object[] { "BOM", "BOMList", "BOMForm", "DeleteTreeLine", "ManufactureControl" },
            new object[] { "BOM", "BOMList", "BOMForm", "SetBomLinesNumbers", "ManufactureControl" },
            new object[] { "BOM", "BOMList", "BOMList", nameof(BOM.SetInactiveState), null },
            new object[] { "Purchase", "PurchaseList", "PurchaseList", "CreatePurchase", "ManufactureControl" },
            new object[] { "Purchase", "PurchaseList", "PurchaseList", "ShowCreatePurchaseOrder", "ManufactureControl" },
            new object[] { "Component", "ComponentList", "ComponentList", "MoveComponentsToWorkInProgress", "ManufactureControl" },
            new object[] { "RoutingLine", "RoutingLineList", "RoutingLineList", "AddToSchedule", "RoutingControls" },
            new object[] { "WorkOrderLabor", "WorkOrderLaborList", "WorkOrderLaborForm", nameof(WorkOrderLabor.UpdateEmployeesLabors), null },
            new object[] { "Recipe", "RecipeList", "RecipeList", "CreateBaseBomFromRecipe", "ManufactureControl" },
            new object[] { "WorkOrder", "WorkOrderList", "WorkOrderList", "ReleaseWorkOrder", null },
            new object[] { "WorkOrder", "WorkOrderList", "WorkOrderList", "FinishWorkOrder", null },
            new object[] { "WorkOrder", "WorkOrderList", "WorkOrderList", "CloseWorkOrder", null },
            new object[] { "WorkOrder", "WorkOrderList", "WorkOrderList", "CancelWorkOrder", null },
            new object[] { "ArticleItem", "ArticleItemList", "ArticleItemList", "SetProduct", null },
            new object[] { "ArticleItem", "ArticleItemList", "ArticleItemList", "SetPurchase", null },
            new object[] { "ArticleItem", "ArticleItemList", "ArticleItemList", "SetPhantom", null },
            new object[] { "ArticleItem", "ArticleItemList", "ArticleItemList", "SetInstrumentation", null },
            new object[] { "ArticleItem", "ArticleItemList", "ArticleItemList", "SetUnused", null },
            new object[] { "ArticleItem", "ArticleItemList", "ArticleItemList", "DeleteItem", null },
            new object[] { "Item", "ItemList", "ItemList", "SetItemAsManufacture", null },
            new object[] { "Item", "ItemList", "ItemList", "SetItemAsPurchase", null },
            new object[] { "Item", "ItemList", "ItemList", "SetItemAsPhantom", null },
            new object[] { "Item", "ItemList", "ItemList", "SetItemAsUnused", null },
            new object[] { "Manufacture", "ManufactureList", "ManufactureList", "SetActive", null },
            new object[] { "Manufacture", "ManufactureList", "ManufactureList", "SetSuspended", null },
            new object[] { "Manufacture", "ManufactureList", "ManufactureList", "SetCanceled", null },
            new object[] { "Schedule", "ScheduleList", "ScheduleList", "SetActive", null },
            new object[] { "Schedule", "ScheduleList", "ScheduleList", "SetSuspended", null },
            new object[] { "Schedule", "ScheduleList", "ScheduleList", "SetCanceled", null },
            new object[] { "Machine", "MachineList", "MachineList", "CreateMachineCopy", null },
            new object[] { "WorkCenter", "WorkCenterList", "WorkCenterList", "CreateWorkCenterCopy", null },
            new object[] { "Process", "ProcessList", "ProcessList", "CreateProcessCopy", null },
            new object[] { "Process", "ProcessList", "ProcessList", "UpdateNorm", null },
            new object[] { "TimeSheet", "TimeSheetList", "TimeSheetList", "CreateTimeSheetCopy", null },
            new object[] { "TimeSheet", "TimeSheetList", "TimeSheetList", "AddEmployeesFromGroup", null },
            new object[] { "MasterSchedule", "MasterScheduleList", "MasterScheduleList", "SetMasterScheduleAsDefault", null },
            new object[] { "MasterSchedule", "MasterScheduleList", "MasterScheduleList", "CreateSubManufactureSchedule", null },
            new object[] { "MasterSchedule", "MasterScheduleList", "MasterScheduleList", "CreatePurchaseSchedule", null },
            new object[] { "BOM", "BOMList", "BOMList", "SetActiveState", null },
            new object[] { "BOM", "BOMList", "BOMList", "CreateBOMCopy", null },
            new object[] { "Product", "ProductList", "ProductList", "AddToMasterSchedule", null },
            new object[] { "Product", "ProductList", "ProductList", "AddToMasterScheduleWithoutSubManufacture", null },
            new object[] { "ScheduleControl", "ScheduleControl", "WorkOrderLines", "AddToPlan", null },
            new object[] { "ScheduleControl", "ScheduleControl", "WorkOrderLines", "RemoveFromPlan", null },
            new object[] { "ScheduleControl", "ScheduleControl", "WorkOrderLines", "ClearPlan", null },
        };

        /// <summary>
        /// Each row of Jobs is one action; the check goes from the menu entry to the view holding
        /// the action, and then to the method the action calls.
        /// </summary>
        [Theory]
        [MemberData(nameof(Jobs))]
        public void EachJobIsAnActionOfAViewTheMenuOpens(string template, string menuView, string view, string binding, string control)
        {
            // The menu must have an entry for the view, in a group and for the expected template,
            // with a stored container.
            var item = DbObject<NavigationItem>.Where(ni => ni.ViewName == menuView).Get();
            Assert.NotNull(item);
            Assert.NotNull(item.Group);
            Assert.Equal(template, item.TemplateName);
            Assert.NotNull(item.UserView.Container);

            // Exactly one grid action of the view may carry the binding.
            var container = UserView.GetContainter(template, view);
            var action = container.AllElements.OfType<UiDataGrid>().SelectMany(g => g.Actions).Single(a => a.Binding == binding);
            // UiDataGridControlBase.CreateAction: a Menu place is a button of the grid's bar, a Row place an item of its row menu.
            Assert.True(action.Place.HasFlag(UiButtonPlace.Menu) || action.Place.HasFlag(UiButtonPlace.Row), action.Place.ToString());
            // The ScheduleControl views do not list an object type, so no form or method check is
            // made on one.
            var type = template == "ScheduleControl" ? null : container.ObjectType;
            // An action on a different view than the menu's must sit on the type's main form.
            if (view != menuView && type != null)
                Assert.Equal(view, UserView.GetForm(type, null, false).Name);
            if (control != null)
            {
                // The action's custom control must be the one named in the row, from the Forms
                // assembly.
                var custom = (UiCustomControl)container.FindElement(action.UiCustomControlRef);
                Assert.Equal((Forms, control), (custom.Assembly, custom.Control));
                // By full name: the lookup by short name reads all the assembly's types, WPF ones too (none here).
                type = System.Reflection.Assembly.Load(Forms).GetType(Forms + "." + control);
            }
            else if (type == null)
                Assert.Equal(ActionSourceType.DataContext, action.SourceType);
            if (type != null) // as UiActionControl.GetActionMethod finds it
                Assert.NotNull(type.GetMethod(binding, new[] { typeof(Action<string>) }) ?? type.GetMethod(binding, Type.EmptyTypes));
        }

        /// <summary>Template, the assembly of its object type, the views of it a new database gets.</summary>
        [Theory]
        [InlineData("Article", "Hydra.Forte", "ArticleList")]
        [InlineData("Recipe", "Hydra.Forte", "RecipeList", "RecipeForm")]
        [InlineData("Component", Business, "ComponentList")]
        [InlineData("ArticleItem", Business, "ArticleItemList")]
        [InlineData("Instrumentation", Business, "InstrumentationList", "InstrumentationForm")]
        [InlineData("InstrumentationLine", Business, "InstrumentationLineList", "InstrumentationLineForm")]
        [InlineData("WorkOrderType", Business, "WorkOrderTypeList", "WorkOrderTypeForm")]
        [InlineData("MasterSchedule", Business, "MasterScheduleList", "MasterScheduleForm")]
        [InlineData("Process", Business, "ProcessList", "ProcessForm")]
        [InlineData("Operation", Business, "OperationList", "OperationForm")]
        [InlineData("Employee", Business, "EmployeeList", "EmployeeForm")]
        [InlineData("SubstituteItem", Business, "SubstituteItemList", "SubstituteItemForm")]
        [InlineData("TimeSheet", Business, "TimeSheetList", "TimeSheetForm")]
        [InlineData("Location", Location, "LocationList", "LocationForm")]
        [InlineData("Stock", Location, "StockList", "StockForm")]
        [InlineData("Setting", "Worm", "SettingList", "SettingForm")]
        [InlineData("Machine", Business, "MachineList")]
        [InlineData("WorkCenter", Business, "WorkCenterList")]
        [InlineData("Schedule", Business, "ScheduleList")]
        [InlineData("Item", Business, "ItemForm")]
        [InlineData("Manufacture", Business, "ManufactureForm")]
        [InlineData("WorkOrderLine", Business, "WorkOrderLineForm")]
        public void EachViewListsItsTypeFromItsAssemblyAndBindsPropertiesOfIt(string template, string assembly, params string[] views)
        {
            // Every view named for the template must be stored, with its object type coming from
            // the given assembly.
            foreach (var view in views)
            {
                var stored = DbObject<UserView>.Where(uv => uv.Name == template && uv.ViewName == view).Get();
                Assert.True(stored != null, view);
                var container = stored.Container;
                var type = container.ObjectType;
                Assert.Equal(assembly, type.Assembly.GetName().Name);
                // A view marked as a menu item must have a navigation entry.
                if (container.IsMenuItem)
                    Assert.NotNull(DbObject<NavigationItem>.Where(ni => ni.ViewName == view).Get());
                // A view marked as main form must be the form the type opens.
                if (container.IsMainForm)
                    Assert.Equal(view, UserView.GetForm(type, null, false).Name);
                // An object field chooses for its Context property (UiObjectControl.CreateLookUpEdit) and shows its Binding of the choice.
                Assert.All(container.AllElements.OfType<UiObject>(), o => Assert.True(PropertyType(type, o.Context)?.GetProperty(o.Binding) != null, view + ": " + o.Name));
                // Each bound control, other than object fields, must bind a property path of the
                // view's type.
                foreach (var control in container.AllElements.OfType<UiControl>().Where(c => !string.IsNullOrEmpty(c.Binding) && !(c is UiObject)))
                    Assert.True(PropertyType(type, control.Binding) != null, view + ": " + control.Binding);
                foreach (var grid in container.AllElements.OfType<UiDataGrid>())
                {
                    // A grid without a binding lists the view's type; otherwise its rows are the
                    // element type of the bound collection property.
                    var rowType = string.IsNullOrEmpty(grid.Binding) ? type : PropertyType(type, grid.Binding).GetGenericObjectType();
                    foreach (var column in grid.Columns)
                        Assert.True(PropertyType(rowType, column.Binding) != null, view + ": " + column.Binding);
                }
            }
        }

        /// <summary>
        /// Walks a dotted path one property at a time and returns null as soon as a step is
        /// missing, so a path "A.B" gives B's type on A's property type.
        /// </summary>
        private static Type PropertyType(Type type, string path) =>
            path.Split('.').Aggregate(type, (t, name) => t?.GetProperties().FirstOrDefault(p => p.Name == name)?.PropertyType);

        [Fact]
        public void TheStartPageIsAnEmptyLayout() =>
            Assert.Empty(Assert.IsType<UiLayout>(UserView.LoadUserViews("StartPage").Single().Container).Items);

        [Fact]
        public void AnArticleBecomesAnItemAndItsWorkOrderIsReleasedThroughTheViewsActions()
        {
            // The program shows its views to a logged user.
            Assert.True(new User().LogOn(LorvirixUser<User>.MasterLogin, "admin").Succeed);
            var unit = new global::Hydra.Core.UnitOfMeasure { Shortcut = Code("J") };
            Assert.True(unit.Save().Succeed);
            var article = new global::Hydra.Enova.Article { Shortcut = Code("A"), Name = "Wyrób", UnitOfMeasure = unit };
            Assert.True(article.Save().Succeed);

            // The list's CreateItem action makes an item for the article, found by the article's
            // Id.
            Assert.True(Invoke("Article", "ArticleList", "CreateItem", article.Id).Succeed);
            var item = Item.Get(i => i.ArticleId == article.Id);
            // The item is made a manufactured one through the list action, so a BOM and a work
            // order can be built for it.
            Assert.True(Invoke("Item", "ItemList", "SetItemAsManufacture", item.Id).Succeed);
            NewBom(item, 1, (NewItem(), 2));
            var created = WorkOrder.CreateWorkOrder(NewPlanLine(item, 3), NewWorkOrderType(), WorkOrderState.Accept, null);
            Assert.True(created.Succeed, created.ToString());
            // The release goes through the list's action, not by calling the order directly.
            var released = Invoke("WorkOrder", "WorkOrderList", "ReleaseWorkOrder", (int)created.Data);

            Assert.True(released.Succeed, released.ToString());
            Assert.Equal(WorkOrderState.Released, WorkOrder.Get((int)created.Data).WorkOrderState);
            // Once released, the order's lines show up in the IssueLine list.
            Assert.Contains(Rows(UserView.GetContainter("IssueLine", "IssueLineList")), l => ((IssueLine)l).WorkOrderId == (int)created.Data);
            // Ends the session LogOn opened.
            Session.Drop();
        }

        [Fact]
        public void TheMachineFormsFieldsMakeAMachine()
        {
            // This is the work centre the form's object field will choose.
            var center = new WorkCenter { Shortcut = Code("WC"), Name = "Gniazdo" };
            Assert.True(center.Save().Succeed);
            var typed = new Dictionary<string, object> { ["Shortcut"] = Code("M"), ["Name"] = "Maszyna" };

            // A new machine filled through the fields of its form, the work centre chosen in its object field, then saved.
            var machine = new Machine();
            // Every bound field of the form is filled; object fields are chosen by Id and the rest
            // come from the typed values. A bound field outside Shortcut and Name would throw on
            // the dictionary lookup.
            foreach (var field in UserView.GetForm(typeof(Machine), null, false).AllElements.OfType<UiControl>().Where(c => !string.IsNullOrEmpty(c.Binding)))
                if (field is UiObject objectField)
                    Choose(machine, objectField, center.Id);
                else
                    typeof(Machine).GetProperty(field.Binding).SetValue(machine, typed[field.Binding]);
            var saved = machine.Save();

            Assert.True(saved.Succeed, saved.ToString());
            // The chosen work centre is stored with the machine.
            Assert.Equal(center.Id, Machine.Get(machine.Id).WorkCenter.Id);
        }

        [Fact]
        public void TheGridsWhoseActionsOrFormReadTypedValuesAreEditedInlineAndAddNoRow()
        {
            // UiDataGridTableBaseControl.CreateGridView edits cells only in an EditInline grid, where "Nowy" would add a row
            // (UiDataGridControlBase.AddItem); CreateGridControlColumn makes a column read-only by IsReadonly or a property without
            // a setter, so only the columns the actions or the form's Save read take typed values.
            foreach (var (template, view, name, typed) in new[] { ("Product", "ProductList", "grid", new[] { "PlanQty" }),
                ("SalesOrderLine", "SalesOrderLineList", "grid", new[] { "PlanQty" }), ("IssueLine", "IssueLineList", "grid", new[] { "ToIssueQty" }),
                ("Component", "ComponentList", "grid", new[] { "OrderQty", "WorkOutputQty", "Store" }),
                ("MasterSchedule", "MasterScheduleForm", "gridManufactureLines", new[] { "PlanQty" }), ("MasterSchedule", "MasterScheduleForm", "gridPurchaseLines", new[] { "PlanQty" }),
                ("WorkOrder", "WorkOrderForm", "gridBomLines", new[] { "ToIssueQty" }), ("WorkOrderLabor", "WorkOrderLaborForm", "gridEmployeeLabors", new[] { "StartDate", "FinishDate", "Quantity" }) })
            {
                // Each tuple names a template, a view, a grid and the columns that take typed
                // values.
                var container = UserView.GetContainter(template, view);
                var grid = container.GetElement<UiDataGrid>(name);
                // The grid's row type is the view's type, or the element type of its bound
                // collection.
                var rowType = grid.Binding == null ? container.ObjectType : PropertyType(container.ObjectType, grid.Binding).GetGenericObjectType();
                // These grids are edited inline and cannot add rows.
                Assert.True(grid.EditInline && !grid.AllowAdd, view + ": " + name);
                // A column is read-only exactly when it is not in the typed list.
                Assert.All(grid.Columns, c => Assert.True(typed.Contains(c.Binding) != c.IsReadonly, view + ": " + c.Binding));
                // Each typed column needs a public setter on the row type.
                Assert.All(typed, b => Assert.True(rowType.GetProperty(b).GetSetMethod() != null, view + ": " + b));
            }
            // The Store column is chosen through a lookup.
            Assert.Equal(UiColumnChooserType.LookUp, UserView.GetContainter("Component", "ComponentList").GetElement<UiDataGrid>("grid").Columns.Single(c => c.Binding == "Store").Chooser);
        }

        [Fact]
        public void TheProcessFormsNormsGridChoosesEachNormsMachine()
        {
            // "Normy": inline with "Nowy"; its Machine column is an object column once the grid works out its type
            // (CreateGridControlColumn, GetBindPropertyType), so CreateEditSettings gives it its LookUp chooser.
            var grid = UserView.GetContainter("Process", "ProcessForm").GetElement<UiDataGrid>("gridNorms");
            var machineColumn = grid.Columns.Single(c => c.Binding == "Machine");
            // The column's property type is set here as the grid would work it out at run time, so
            // that IsDbObject and Chooser can be read.
            machineColumn.PropertyType = UiHelper.GetPropertyType(machineColumn.Binding, typeof(Norm));
            // Unlike the grids above, "Normy" allows adding rows.
            Assert.True(grid.EditInline && grid.AllowAdd && machineColumn.IsDbObject);
            Assert.Equal(UiColumnChooserType.LookUp, machineColumn.Chooser);
        }

        /// <summary>
        /// An object field's choice of the row of that id, as UiObjectControl makes it: among the rows LoadDbObjects offers (the
        /// Context property's type, the active ones of a stateful type), shown by the field's Binding, written to the Context property.
        /// </summary>
        private static void Choose(object target, UiObject field, int id)
        {
            // The Context path is resolved on the target to the property the choice is written to.
            var property = (System.Reflection.PropertyInfo)target.GetType().GetMemberByPath(field.Context, target);
            // Types with a state only offer their active rows.
            var filter = typeof(IState).IsAssignableFrom(property.PropertyType) ? " (State=1)" : null;
            // Exactly one offered row must have the Id.
            var row = UiHelper.SelectDbObjects(property.PropertyType.FullName, filter).Load().Cast<IDbObject>().Single(r => r.Id == id);
            Assert.Same(row, row.GetMemberValue(field.Binding));
            property.SetValue(target, row);
        }

        /// <summary>The view's action on its row of that id, called as UiActionControl calls it: on the connected custom control, or on the row.</summary>
        private static Result Invoke(string template, string view, string binding, int id)
        {
            // Finds the view's single grid action with the binding and the listed row with the Id.
            var container = UserView.GetContainter(template, view);
            var action = container.AllElements.OfType<UiDataGrid>().SelectMany(g => g.Actions).Single(a => a.Binding == binding);
            var row = Rows(container).Single(r => r.Id == id);
            if (string.IsNullOrEmpty(action.UiCustomControlRef))
                return (Result)container.ObjectType.GetMethod(binding, Type.EmptyTypes).Invoke(row, null);
            var custom = (UiCustomControl)container.FindElement(action.UiCustomControlRef);
            // The control is created by its full type name and connected to the one row before its
            // method is called.
            var control = (ICustomControl)Activator.CreateInstance(System.Reflection.Assembly.Load(custom.Assembly).GetType(custom.Assembly + "." + custom.Control));
            control.Connect(new[] { row }, custom);
            return (Result)control.GetType().GetMethod(binding, Type.EmptyTypes).Invoke(control, null);
        }

        /// <summary>The rows the view lists (UiViewUserControl.SetDataSource).</summary>
        private static IEnumerable<IDbObject> Rows(UiContainer view) =>
            UiHelper.SelectDbObjects(view.ObjectType.Name, view.Filters, view.ObjectType.Namespace).Load().Cast<IDbObject>();

        [Fact]
        public void EachInstalledGridColumnHasANameOfItsOwnInItsGrid()
        {
            // GridColumnChooserControl finds a grid column's template column by Name (removing it, its mask, its summaries):
            // an unnamed column would be matched by the grid's first one.
            foreach (var view in DbObject<UserView>.All().Load().Where(v => v.Container != null))
                foreach (var grid in view.Container.AllElements.OfType<UiDataGrid>())
                {
                    // VerifyName throws on an empty name, so a missing name, turned into "", fails
                    // here.
                    Assert.All(grid.Columns, c => System.Xml.XmlConvert.VerifyName(c.Name ?? ""));
                    // Names must be unique within each grid.
                    Assert.True(grid.Columns.Select(c => c.Name).Distinct().Count() == grid.Columns.Count, view.ViewName + ": " + grid.Name);
                }
        }

        [Fact]
        public void ScheduleViewHostsTheScheduleControl()
        {
            // The ScheduleControl view holds exactly this one custom control.
            var custom = UserView.GetContainter("ScheduleControl", "ScheduleControl").Items.OfType<UiCustomControl>().Single();
            Assert.Equal(("Lorvirix.Manufacture.Schedule", "ScheduleControl"), (custom.Assembly, custom.Control));
            var lines = UserView.GetContainter("ScheduleControl", "WorkOrderLines");
            // The work-order lines view is a report view.
            Assert.Equal(UiContainerType.Report, lines.ContainerType);
            // installed by ScheduleModule before ManufactureFixer's schedule steps, which move the grid to prefilters
            Assert.True(lines.AllowPreFilter);
            // Its grid is unbound, so it lists the rows its filters load, while the Gaps grid
            // binds the Gaps property.
            Assert.Null(lines.Items.OfType<UiDataGrid>().Single().Binding);
            Assert.Equal("Gaps", UserView.GetContainter("ScheduleControl", "Gaps").Items.OfType<UiDataGrid>().Single().Binding);
        }

        /// <summary>The rows "Zastosuj" gives the schedule's work-order grid: its row type (Scheduler.LoadGrid sets it) by the view's
        /// prefilters, as UiViewUserControl.SetDataSource loads them.</summary>
        private static IEnumerable<WorkOrderLine> ScheduleGridRows() =>
            UiHelper.SelectDbObjects(nameof(WorkOrderLine), UserView.GetContainter("ScheduleControl", "WorkOrderLines").Filters, typeof(WorkOrderLine).Namespace)
                .Load().Cast<WorkOrderLine>();

        [Fact]
        public void TheScheduleWorkOrderGridsPrefiltersListTheAcceptedLinesDueThisMonth()
        {
            // The grid's bar (UiDataGridControlBase.LoadBars) shows the view's prefilters; the hidden "Status" one is an SQL condition.
            Assert.True(new User().LogOn(LorvirixUser<User>.MasterLogin, "admin").Succeed);
            // Three orders due today are made in the states Accept, Buffer and Canceled.
            var lines = new[] { WorkOrderState.Accept, WorkOrderState.Buffer, WorkOrderState.Canceled }.Select(state =>
            {
                var plant = new LaborPlant(Code("SCF"));
                plant.WorkOrder.WorkOrderState = state;
                plant.WorkOrder.RequiredDate = DateTime.Today;
                LaborPlant.Ok(plant.WorkOrder.Save());
                return plant.Line.Id;
            }).ToArray();

            var rows = ScheduleGridRows().Select(l => l.Id).ToList();

            // Only the accepted order's line passes the prefilters.
            Assert.Contains(lines[0], rows);
            Assert.DoesNotContain(lines[1], rows);
            Assert.DoesNotContain(lines[2], rows);
            Session.Drop();
        }

        [Fact]
        public void TheSchedulePlanDrawsAndKeepsTheScheduledLinesTheWorkOrderGridsPrefiltersHide()
        {
            // ScheduleControl.LoadSchedule makes the Scheduler and binds its rows; an order is then planned and saved ("Zapisz")
            Assert.True(new User().LogOn(LorvirixUser<User>.MasterLogin, "admin").Succeed);
            var plant = new LaborPlant(Code("SCP"));
            // The scheduler is made before the order is planned.
            var scheduler = new Scheduler();
            Assert.DoesNotContain(scheduler.LinesToPlan, l => l.Id == plant.Line.Id);
            // A schedule on the plant's machine gives the line one brick.
            LaborPlant.Ok(new Schedule { StartDate = DateTime.Today, FinishDate = DateTime.Today.AddHours(1), MachineId = plant.Machine.Id,
                WorkCenterId = plant.WorkCenter.Id, Item = plant.Product, RoutingLine = plant.Routing, PlanQty = 10 }.Save());
            // The order is then moved to InPlan, which the grid's prefilters hide.
            plant.WorkOrder.WorkOrderState = WorkOrderState.InPlan;
            LaborPlant.Ok(plant.WorkOrder.Save());

            // "Zastosuj": the grid's prefilters hide the planned order; "Wczytaj" (LoadPlan) reloads the Scheduler's rows and draws
            // a brick for each schedule of its WorkOrderLines, and "Zapisz" (DeleteRemovedSchedules) keeps the orders with a brick
            Assert.DoesNotContain(ScheduleGridRows(), l => l.Id == plant.Line.Id);
            scheduler.LinesToPlan.Reload();
            // After reloading, the scheduler still holds the line with its one schedule.
            Assert.Single(Assert.Single(scheduler.WorkOrderLines, l => l.Id == plant.Line.Id).Schedules);
            Session.Drop();
        }

        [Fact]
        public void TheSchedulePlanLeavesTheScheduledLinesOfCancelledOrders()
        {
            // an order planned and saved ("Zapisz"), then "Anuluj" in the WorkOrder view: "Wczytaj" (LoadPlan) reloads the
            // Scheduler's rows, so no brick is drawn for it and "Zapisz" (DeleteRemovedSchedules) drops its schedules
            Assert.True(new User().LogOn(LorvirixUser<User>.MasterLogin, "admin").Succeed);
            var plant = new LaborPlant(Code("SCC"));
            LaborPlant.Ok(new Schedule { StartDate = DateTime.Today, FinishDate = DateTime.Today.AddHours(1), MachineId = plant.Machine.Id,
                WorkCenterId = plant.WorkCenter.Id, Item = plant.Product, RoutingLine = plant.Routing, PlanQty = 10 }.Save());
            plant.WorkOrder.WorkOrderState = WorkOrderState.Accept;
            LaborPlant.Ok(plant.WorkOrder.Save());
            var scheduler = new Scheduler();
            // The accepted, scheduled order's line is among the scheduler's lines before
            // cancelling.
            Assert.Contains(scheduler.WorkOrderLines, l => l.Id == plant.Line.Id);

            // Cancelling through the order, then reloading, removes its line from the scheduler.
            LaborPlant.Ok(plant.WorkOrder.CancelWorkOrder());
            scheduler.LinesToPlan.Reload();
            Assert.DoesNotContain(scheduler.WorkOrderLines, l => l.Id == plant.Line.Id);
            Session.Drop();
        }

        [Fact]
        public void TheSchedulesActionsTakeTheSchedulersObjectOfALineChosenInTheFilteredGrid()
        {
            // "Dodaj do planu" and "Usuń z planu" take the grid's selected rows (Scheduler.SelectedWorkOrderLines), "Wyczyść plan"
            // the Scheduler's WorkOrderLines; after "Zastosuj" the grid lists other objects, one line loaded before the Scheduler's rows and one after
            Assert.True(new User().LogOn(LorvirixUser<User>.MasterLogin, "admin").Succeed);
            var plants = new List<LaborPlant>();
            var scheduler = new Scheduler();
            // There are two accepted orders due today.
            foreach (var code in new[] { "SCA", "SCB" })
            {
                var plant = new LaborPlant(Code(code));
                plant.WorkOrder.WorkOrderState = WorkOrderState.Accept;
                plant.WorkOrder.RequiredDate = DateTime.Today;
                LaborPlant.Ok(plant.WorkOrder.Save());
                plants.Add(plant);
                // The scheduler's rows are reloaded only after the first order, so the second line
                // is loaded later.
                if (plants.Count == 1)
                    scheduler.LinesToPlan.Reload();
            }

            var ids = plants.Select(p => p.Line.Id).ToList();
            // The grid's objects for both lines are passed to PlanLines.
            var chosen = scheduler.PlanLines(ScheduleGridRows().Where(l => ids.Contains(l.Id)).ToList());
            Assert.Equal(2, chosen.Count());
            // Each returned line is the scheduler's own instance, not the grid's object.
            Assert.All(chosen, line => Assert.Contains(scheduler.WorkOrderLines, l => ReferenceEquals(l, line)));
            Session.Drop();
        }

        [Fact]
        public void TheScheduleGridsOfferNeitherNewNorDelete()
        {
            // UiDataGridControlBase.CreateEditButtons and DataGridOnKeyDown add and delete rows by AllowAdd and AllowRemove
            foreach (var name in new[] { "WorkOrderLines", "RoutingLines", "Gaps" })
            {
                var grid = UserView.GetContainter("ScheduleControl", name).Items.OfType<UiDataGrid>().Single();
                // None of the schedule grids allows adding or removing rows.
                Assert.False(grid.AllowAdd || grid.AllowRemove, name);
            }
        }

        [Fact]
        public void RestoringATemplateAgainKeepsOneMenuEntryPerView()
        {
            // The "Manufacture" template was already restored by the install, so this is its
            // second restore.
            Assert.True(RestoreFromResources("Manufacture").Succeed);

            // The second restore does not add a second menu entry for the view.
            Assert.Equal(1, DbObject<NavigationItem>.Where(ni => ni.ViewName == "ManufactureList").Count());
        }
    }
}
