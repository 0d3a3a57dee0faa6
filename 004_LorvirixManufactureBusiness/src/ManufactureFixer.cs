/*
 * Upgrades the manufacturing module's data and stored UI templates through a series of independent
 * steps. Each step is a public method that takes a shared Result and adds its infos, errors or
 * save outcomes to it. Data steps either load and re-save entities or run SQL built from adapter
 * field names. View steps pass FixerHelper.ChangeView a callback that edits a UiContainer and
 * returns whether it altered anything. Several steps share the static helpers (AddFilter,
 * AddBomValidFilter, ReplaceWithDateTimePicker, Insert) and the two BOM validity filter constants,
 * so text one step adds is the exact text a later step searches for.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Worm;
using Worm.Authentication;
using Worm.Features;
using Worm.Settings;
using Worm.Ui.Core;
using Worm.Ui.Core.Templates;
using static Worm.Factory;
using Dictionary = Worm.Features.Dictionary;

// ReSharper disable once CheckNamespace
namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// The public methods are the individual upgrade steps. They share no instance state, so each
    /// step reads what it needs from the database or the template store at the moment it runs.
    /// </summary>
    public class ManufactureFixer : FrameworkFixer
    {
        /// <summary>
        /// A BOM row passes this condition when each end of its validity range is either open or on
        /// the correct side of DBNOW; both bounds are inclusive. AddBomValidFilter appends this
        /// exact text and ReplaceBomValidFilterDate finds it by substring match, so editing even
        /// one character would stop filters already stored from being found.
        /// </summary>
        private const string BomValidFilter = "(((ValidFrom IS NULL) OR (ValidFrom <= DBNOW)) AND ((ValidTo IS NULL) OR (ValidTo >= DBNOW)))";
        /// <summary>
        /// This is the same condition compared against DbNowDate instead of DBNOW.
        /// ReplaceBomValidFilterDate substitutes it wherever the BomValidFilter text appears.
        /// </summary>
        private const string BomValidDateFilter = "(((ValidFrom IS NULL) OR (ValidFrom <= DbNowDate)) AND ((ValidTo IS NULL) OR (ValidTo >= DbNowDate)))";

        /// <summary>
        /// Moves users, roles, user-role links and role permissions out of the Manufacture schema,
        /// then lifts every permission number below 1000 by 1000.
        /// </summary>
        public void MoveUsersToLorvirixSchema_4531_000(Result result)
        {
            // The schema switch comes first, so that the transfers below and the permission
            // renumbering work against the Lorvirix schema.
            ManufactureModule.SetUserSchemaToLorvirix();
            // Each transfer's outcome is appended rather than checked, so one failed transfer does
            // not stop the later ones; the final Succeed check sees all of them together.
            result.Append(Provider.TransferFromSchema("Manufacture", User.Adapter));
            result.Append(Provider.TransferFromSchema("Manufacture", Role.Adapter));
            result.Append(Provider.TransferFromSchema("Manufacture", UserRole.Adapter));
            result.Append(Provider.TransferFromSchema("Manufacture", RolePermission.Adapter));
            // Only permissions below 1000 are matched, so 7 becomes 1007 while a row already at
            // 1007 is not touched again. Each save outcome is appended to result.
            DbObject<RolePermission>.Where(rp => rp.Permission < 1000).Load()
                .ForEach(rp =>
                    {
                        rp.Permission += 1000;
                        result.Append(rp.Save());
                    });
            // The confirmation info is added only when the Result reports success after every
            // transfer and save outcome has been appended.
            if (result.Succeed)
            {
                result.AddInfo("Pomyślnie przeniesiono użytkowników do schematu Lorvirix");
            }
        }

        public void CreateWorkOrderCustomStates_4644_000(Result result)
        {
            result.Append(WorkOrderCustomState.CreateBaseCustomStates());
        }

        public void UpdateMasterSchedule_4693_000(Result result)
        {
            // The enum values are cast to int and written into the SQL. Only purchase-schedule
            // lines that belong to a default master schedule in the accepted state get IsPurchase
            // = 1.
            int count = Provider.ExecuteNonQuery(string.Format("UPDATE Manufacture.MasterScheduleLine SET IsPurchase = 1 WHERE ScheduleType = {0} AND MasterScheduleId IN (SELECT Id FROM Manufacture.MasterSchedule ms WHERE ms.IsDefault = 1 AND ms.Status = {1})", (int)ScheduleType.PurchaseSchedule, (int)MasterScheduleState.Accept));
            // An update that affects zero rows is not an error; it simply adds no info message.
            if (count > 0)
            {
                result.AddInfo("Zaktualizowano dane domyślnego Harmonogramu Zgrubnego");
            }
        }

        /// <summary>
        /// Copies the id of each linked document definition into its matching id field, then saves
        /// each work order type.
        /// </summary>
        public void SetWorkOrderTypes_5471_000(Result result)
        {
            foreach (var workOrderType in DbObject<WorkOrderType>.All().Load().Cast<WorkOrderType>())
            {
                var inputDocumentDef = workOrderType.InputDocumentDef;
                // A link that is null or still marked new is skipped, so the id field keeps
                // whatever value it had before.
                if (inputDocumentDef != null && !inputDocumentDef.IsNew)
                {
                    workOrderType.InputDocumentDefId = inputDocumentDef.Id;
                }
                var outputDocumentDef = workOrderType.OutputDocumentDef;
                if (outputDocumentDef != null && !outputDocumentDef.IsNew)
                {
                    workOrderType.OutputDocumentDefId = outputDocumentDef.Id;
                }
                var scrapInputDocumentDef = workOrderType.ScrapInputDocumentDef;
                if (scrapInputDocumentDef != null && !scrapInputDocumentDef.IsNew)
                {
                    workOrderType.ScrapInputDocumentDefId = scrapInputDocumentDef.Id;
                }
                var subOutputDocumentDef = workOrderType.SubOutputDocumentDef;
                if (subOutputDocumentDef != null && !subOutputDocumentDef.IsNew)
                {
                    workOrderType.SubOutputDocumentDefId = subOutputDocumentDef.Id;
                    // CreateSubOutputDocument is switched on only here, so it is set for a type
                    // only when that type has a stored sub output definition; other types keep
                    // their current flag.
                    workOrderType.CreateSubOutputDocument = true;
                }
                workOrderType.Save();
            }
        }

        /// <summary>
        /// Shared serializer for List&lt;int&gt;. CopyProcessFeatures uses it to read setting
        /// values stored as XML lists of feature definition ids, and it is built once rather than
        /// once per setting.
        /// </summary>
        private static readonly XmlSerializer __serializer = new XmlSerializer(typeof (List<int>));

        /// <summary>
        /// For every process, moves three per-process feature lists out of settings and into
        /// ProcessFeatureDef rows, using FeatureBehaviore to distinguish Labor, Routing and
        /// RoutingRequired.
        /// </summary>
        public void CopyProcessFeaturesFromSetting_5974_000(Result result)
        {
            foreach (var process in DbObject<Process>.All().Load())
            {
                result.Append(CopyProcessFeatures(process, "VisibleLaborFeatures.", FeatureBehaviore.Labor));
                result.Append(CopyProcessFeatures(process, "RoutingFeatureVisible.", FeatureBehaviore.Routing));
                result.Append(CopyProcessFeatures(process, "RoutingFeatureRequired.", FeatureBehaviore.RoutingRequired));
            }

            // The prefix-wide deletes run only if every copy succeeded. CopyProcessFeatures
            // already deletes each setting it reads, so these deletes remove whatever keys remain,
            // such as those whose shortcut matches no loaded process.
            if (result.Succeed)
            {
                DbObject<Setting>.Where(s => s.Key.Like("VisibleLaborFeatures.%")).Delete();
                DbObject<Setting>.Where(s => s.Key.Like("RoutingFeatureVisible.%")).Delete();
                DbObject<Setting>.Where(s => s.Key.Like("RoutingFeatureRequired.%")).Delete();
            }
        }
        
        public void SetDefaultWoQtyExceedAndPrevRpQtyExceed_6045_001(Result result)
        {
            try
            {
                var woQtyExceedColumnName = nameof(Process.WoQtyExceed);
                var prevRpQtyExceedColumnName = nameof(Process.PrevRpQtyExceed);
                Provider.ExecuteNonQuery(string.Format("Update manufacture.Process set {0} = {1}", woQtyExceedColumnName, (int)ChoiceOption.Allow));
                Provider.ExecuteNonQuery(string.Format("Update manufacture.Process set {0} = {1}", prevRpQtyExceedColumnName, (int)ChoiceOption.Allow));
                result.AddInfo("Ustawiono domyślne wartości dla WoQtyExceed oraz PrevRpQtyExceed");
            }
            catch (Exception e)
            {
                result.AddError(e);
            }
        }

        /// <summary>
        /// Reads one setting and turns its id list into saved ProcessFeatureDef rows of the given
        /// type, returning a fresh Result with all the outcomes.
        /// </summary>
        private static Result CopyProcessFeatures(Process process, string key, FeatureBehaviore type)
        {
            var result = new Result();
            // The key is the prefix followed by the process shortcut. For example,
            // "RoutingFeatureVisible." with shortcut "P1" gives "RoutingFeatureVisible.P1".
            string setKey = key + process.Shortcut;
            var setting = DbObject<Setting>.Get(s => s.Key == setKey);
            // A missing setting returns an empty Result, which the caller appends as a no-op.
            if (setting == null)
                return result;
            var value = setting.GetValue<string>();
            // An empty value creates no rows, but the setting still falls through to the delete
            // below.
            if (!String.IsNullOrEmpty(value))
            {
                using (var stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(value)))
                {
                    // Deserialize throws InvalidOperationException on malformed XML, and that
                    // exception propagates to the caller. Ids with no FeatureDef row are not
                    // returned by WhereIn, so they produce no ProcessFeatureDef.
                    var list = (List<int>) __serializer.Deserialize(stream);
                    stream.Close();
                    DbObject<FeatureDef>.WhereIn(fd => fd.Id, list).Load().Cast<FeatureDef>()
                        .ForEach(fd => result.Append(ProcessFeatureDef.GetOrCreate(type, process, fd).Save()));
                }
            }
            // The setting is deleted even when some feature saves failed. The delete outcome is
            // appended next to those failures.
            result.Append(setting.Delete());
            return result;
        }

        /// <summary>
        /// Replaces a zero ParentId with null on schedule lines that have an item and a positive
        /// planned quantity.
        /// </summary>
        public void SetManufactureScheduleLineParentIdDefaultValue_6082_000(Result result)
        {
            // Outcomes go into a separate subResult, so a clean run adds a single info message
            // while a failing run passes every outcome through.
            var subResult = new Result();
            var manufactureScheduleLines = DbObject<ManufactureScheduleLine>.Where(msl => msl.ParentId == DbObject.ZeroId && msl.ItemId > 0 && msl.PlanQty > 0)
                    .Load();
            for (int i = 0; i < manufactureScheduleLines.Count; i++)
            {
                // Casting i to decimal keeps the division fractional; with integer division every
                // step would show 0. With 100 lines, i = 25 prints 25% (format depends on
                // culture). Progress is reported before each line is processed, so the last value
                // shown is (n−1)/n rather than 100%.
                SetProgress(p => p.Info = $"Aktualizacja domyślnej wartości pola ParentId w pozycji hamonogramu zgrubnego {(decimal)i / manufactureScheduleLines.Count:P}");
                var item = manufactureScheduleLines[i];
                item.ParentId = null;
                // Saves without validation, so each line is stored even if other validation rules
                // would reject it.
                subResult.Append(item.SaveWithoutValidate());
            }
            if (subResult.Succeed)
            {
                result.AddInfo("Ustawiono domyślną wartość pola ParentId w pozycji harmonogramu zgrubnego");
            }
            else
            {
                result.Append(subResult);
            }
        }

        /// <summary>
        /// Remaps the old raw numbers 0–3 stored in ProcessFeatureDef.Type onto named
        /// FeatureBehaviore values.
        /// </summary>
        public void UpdateProcessFeatrueDefType_6141_000(Result result)
        {
            var subResult = new Result();
            var featureDefs = DbObject<ProcessFeatureDef>.All().Load();
            foreach (var featureDef in featureDefs)
            {
                // Switching on the int value matches the stored number itself. Any value outside
                // 0–3 keeps its current Type but is still saved.
                switch ((int)featureDef.Type)
                {
                    case 0:
                        featureDef.Type = FeatureBehaviore.Labor;
                        break;
                    case 1:
                        featureDef.Type = FeatureBehaviore.Routing;
                        break;
                    case 2:
                        featureDef.Type = FeatureBehaviore.RoutingRequired;
                        break;
                    case 3:
                        // The old value 3 becomes a combination of two flags: Routing together
                        // with WarnIfEmpty.
                        featureDef.Type = FeatureBehaviore.Routing|FeatureBehaviore.WarnIfEmpty;
                        break;
                }
                subResult.Append(featureDef.Save());
            }

            // Only a failing run passes outcomes on; a successful run adds nothing to result.
            if (subResult.Fail)
            {
                result.Append(subResult);
            }
        }

        /// <summary>
        /// Repairs workspace user views by removing custom controls that have no assembly or no
        /// control name, and by creating a control for any grid action whose referenced control
        /// cannot be found.
        /// </summary>
        public void FixCustomControlAction_6254_000(Result result)
        {
            var userViews = PermittedObject<UserView>.LoadAll(uv => uv.Type == UiContainerType.None);
            foreach (var userView in userViews)
            {
                var container = userView.Container;
                // Views whose container is not a Workspace are skipped without being saved.
                if (container.ContainerType != UiContainerType.Workspace) continue;
                // ToArray takes a snapshot, so removing items from container.Items does not change
                // the sequence being looped over.
                foreach (var ccontrol in container.Items.OfType<UiCustomControl>().ToArray())
                {
                    if (String.IsNullOrEmpty(ccontrol.Assembly) || String.IsNullOrEmpty(ccontrol.Control))
                    {
                        container.Items.Remove(ccontrol);
                    }
                }
                var grid = container.Items.OfType<UiDataGrid>().FirstOrDefault();
                // Only the first data grid is checked for dangling control references.
                if (grid == null) continue;
                foreach (var action in grid.Actions.Where(a => !String.IsNullOrEmpty(a.UiCustomControlRef)))
                {
                    var ccontrol = container.FindElement(action.UiCustomControlRef) as UiCustomControl;
                    if (ccontrol != null) continue;
                    // An action bound to "AddToSchedule" gets a RoutingControls control; every
                    // other action gets ManufactureControl. In both cases the control is not
                    // connected at startup.
                    ccontrol = new UiCustomControl
                    {
                        Assembly = "Lorvirix.Manufacture.Forms",
                        Control = action.Binding == "AddToSchedule" ? "RoutingControls" : "ManufactureControl",
                        DontConnectOnStartup = true,
                        Name = StringExtension.GetUniqueName("CC"),
                    };
                    container.Items.Add(ccontrol);
                    // Points the action at the new control's generated name, so FindElement
                    // succeeds on the next run and no second control is created.
                    action.UiCustomControlRef = ccontrol.Name;
                }
                // Every workspace view is re-serialized and saved, whether or not this pass
                // changed it.
                userView.Content = TemplateProvider.SerializeContainer(container);
                userView.Save();
            }
        }
        
        /// <summary>
        /// Swaps the None and Read rights on every property permission; any other rights value is
        /// left as it is.
        /// </summary>
        public void UpdatePropertyPermission_6485_000(Result result)
        {
            // On a new database PropertyPermissionModule installs after this one, so its table may not exist yet.
            if (!DbObject<PropertyPermission>.Adapter.TableExists()) return;
            foreach (var permissions in DbObject<PropertyPermission>.All().Load())
            {
                switch (permissions.Rights)
                {
                    // The swap is symmetric, so running this step a second time turns every None
                    // back into Read and every Read back into None.
                    case PropertyRights.None:
                        permissions.Rights = PropertyRights.Read;
                        permissions.Save();
                        break;
                    case PropertyRights.Read:
                        permissions.Rights = PropertyRights.None;
                        permissions.Save();
                        break;
                }
            }
            result.AddInfo("Aktualizacja uprawnień do właściwości wykonana pomyślnie.");
        }

        public void AddArticleItemTemplate_6621_000(Result result)
        {
            AddArticleItemTemplate(result);
        }

        private static void AddArticleItemTemplate(Result result)
        {
            RestoreTemplate(result, "ArticleItem");
        }

        /// <summary>
        /// Looks up the template by exact name among the templates in TemplateModule's assembly
        /// resources and restores it to its factory state. If no template has that name, nothing is
        /// appended and nothing is reported.
        /// </summary>
        private static void RestoreTemplate(Result result, string templateName)
        {
            var templateProvider = new ResourceTemplateProvider(TemplateModule.AssemblyResources);
            var template = templateProvider.Templates.FirstOrDefault(t => t.Name ==  templateName);
            if (template != null)
            {
                result.Append(TemplateProvider.CurrentProvider.RestoreToFactory(template));
            }
        }

        /// <summary>
        /// Relabels the create-work-orders action on the Manufacture list view and adds an
        /// aggregate variant of it. On the SalesOrderLine list view it relabels the same action and
        /// replaces the old add-to-plan action with a version that groups by product.
        /// </summary>
        public void ReplaceActionsTask82873_7060_00(Result result)
        {
            FixerHelper.ChangeView(nameof(Lorvirix.Manufacture.Business.Manufacture), TemplateViewType.ListView, UiContainerType.Workspace, ChangeManufacture);
            FixerHelper.ChangeView(nameof(SalesOrderLine), TemplateViewType.ListView, UiContainerType.Workspace, ChangeSalesOrderLine);
            return;

            #region changelogic
            //zmiana widoku produkcji
            bool ChangeManufacture(UiContainer container)
            {
                foreach (var grids in container.Items.OfType<UiDataGrid>())
                {
                    // Only an action that is already bound to a custom control qualifies, because
                    // the new aggregate action reuses that same control reference.
                    var action = grids.Actions.FirstOrDefault(a => a.Binding == ManufactureModule.AcShowCreateWorkOrders && !string.IsNullOrEmpty(a.UiCustomControlRef));
                    var ccontrol = grids.Container.Items.OfType<UiCustomControl>().FirstOrDefault(c => c.Control == "ManufactureControl");

                    if (action == null || ccontrol == null)
                        continue;

                    action.Text = "Utwórz zlecenie...";
                    action.Description = "Tworzy po jednym zleceniu, dla każdej zaznaczonej pozycji";

                    var createAggregateWorkOrders = grids.Actions.FirstOrDefault(a =>
                        a.Binding == ManufactureModule.AcShowCreateAggregateWorkOrders && !string.IsNullOrEmpty(a.UiCustomControlRef));
                    // If a bound aggregate action already exists, nothing is added, so a second
                    // run does not create a duplicate.
                    if (createAggregateWorkOrders != null)
                        continue;

                    createAggregateWorkOrders = new UiAction
                    {
                        Name = StringExtension.GetUniqueName("NAME"),
                        Binding = ManufactureModule.AcShowCreateAggregateWorkOrders,
                        Text = "Utwórz zlecenie zbiorcze...",
                        Description = "Tworzy jedno zlecenie z wieloma pozycjami",
                        Place = UiButtonPlace.GridMenu,
                        Icon = nameof(WorkOrder),
                        UiCustomControlRef = action.UiCustomControlRef,
                        ActionType = UiActionType.Workspace,
                        RefreshMode = RefreshMode.FullRefresh
                    };

                    grids.Actions.Add(createAggregateWorkOrders);
                }

                // Returns true whether or not any grid matched.
                return true;
            }

            //zmiana widoku zleceń klienta
            bool ChangeSalesOrderLine(UiContainer container)
            {
                foreach (var grids in container.Items.OfType<UiDataGrid>())
                {
                    var action = grids.Actions.FirstOrDefault(a => a.Binding == ManufactureModule.AcShowCreateWorkOrders && !string.IsNullOrEmpty(a.UiCustomControlRef));
                    var ccontrol = grids.Container.Items.OfType<UiCustomControl>().FirstOrDefault(c => c.Name == "ManufactureControl");

                    if ((action == null || ccontrol == null) && action == null)
                        continue;

                    action.Text = "Dodaj do planu i utwórz zlecenie...";
                    action.Description = "Tworzy po jednym zleceniu, dla każdego produktu";

                    // Only the "AddToManufacture" action that has no control reference is removed;
                    // a bound action with that binding stays.
                    var addToSchedule = grids.Actions.FirstOrDefault(a => a.Binding == "AddToManufacture" && string.IsNullOrEmpty(a.UiCustomControlRef));
                    if (addToSchedule != null)
                    {
                        grids.Actions.Remove(addToSchedule);
                    }

                    var addToScheduleByProduct = grids.Actions.FirstOrDefault(a => a.Binding == ManufactureModule.AcAddToManufactureGroupByProduct && !string.IsNullOrEmpty(a.UiCustomControlRef));
                    // If a bound group-by-product action already exists, no second one is added.
                    if (addToScheduleByProduct != null)
                        continue;

                    addToScheduleByProduct = new UiAction
                    {
                        Name = StringExtension.GetUniqueName("NAME"),
                        Binding = ManufactureModule.AcAddToManufactureGroupByProduct,
                        Text = "Dodaj do planu",
                        Description = "Tworzy pozycje planu, produkty są grupowane",
                        Place = UiButtonPlace.ContextMenu,
                        UiCustomControlRef = action.UiCustomControlRef,
                        ActionType = UiActionType.Workspace,
                        RefreshMode = RefreshMode.FullRefresh
                    };

                    grids.Actions.Add(addToScheduleByProduct);
                }

                // Returns true whether or not any grid matched.
                return true;
            }
            #endregion
        }

        public void AddWorkOrderFilterTask82815_7060_00(Result result)
        {
            FixerHelper.ChangeView(nameof(WorkOrder), TemplateViewType.FormView, UiContainerType.Wizard, AddWorkOrderFormFilter);
        }

        internal static bool AddWorkOrderFormFilter(UiContainer container)
        {
            var isChanged = false;
            foreach (var panel in container.Items.OfType<UiPanel>())
            {
                var binding = panel.Items.OfType<UiObject>()
                    .FirstOrDefault(uoc => uoc.Context == "WorkOrderType" && uoc.Binding == "WorkOrderName");
                if (binding == null)
                    continue;

                // AddFilter returns true when the filter was already there, so the negation marks
                // a change only when the text was actually appended.
                if (!AddFilter(binding, "(WorkOrderForm IN (@SRC.AllowedForms))"))
                    isChanged = true;
            }

            // Returns true if at least one panel received the filter during this call.
            return isChanged;
        }

        /// <summary>
        /// Appends a filter clause unless the existing filter already contains it as a substring.
        /// Returns true when nothing was done and false when the clause was appended.
        /// </summary>
        private static bool AddFilter(UiObject uiObject, string filter)
        {
            var isAlreadyStarted = !String.IsNullOrEmpty(uiObject.Filter);
            if (isAlreadyStarted)
            {
                if (uiObject.Filter.Contains(filter))
                    return true;
            }
            // An existing "(A=1)" becomes "(A=1) AND (Type=1)". An empty or null filter becomes "
            // (Type=1)", with a leading space.
            uiObject.Filter += (isAlreadyStarted ? " AND " : " ") + filter;

            return false;
        }

        /// <summary>
        /// On the Employee form, rebinds the Shortcut text box to FirstName and the Name text box
        /// to LastName, taking the first match in each panel.
        /// </summary>
        public void ChangeEmployeePropertyName85665_7089_000(Result result)
        {
            FixerHelper.ChangeView(nameof(Employee), TemplateViewType.FormView, UiContainerType.Wizard, ChangeProperty);
            return;

            #region Changelogic
            bool ChangeProperty(UiContainer container)
            {
                bool isChanged = false;
                foreach (var panel in container.Items.OfType<UiPanel>())
                {
                    var uiContainer = (UiContainer)panel;
                    //zmiana nazwy w zakresoie lokalnym uiContainer

                    var uiTextBox = uiContainer.Items.OfType<UiTextBox>().FirstOrDefault(uoc => uoc.Binding == "Shortcut");
                    if (uiTextBox != null)
                    {
                        uiTextBox.Binding = "FirstName";
                        isChanged = true;
                    }
                    // The Shortcut box was rebound to FirstName, not Name, so it cannot be picked
                    // up again by this second lookup.
                    var uiTextBox2 = uiContainer.Items.OfType<UiTextBox>().FirstOrDefault(uoc => uoc.Binding == "Name");
                    if (uiTextBox2 != null)
                    {
                        uiTextBox2.Binding = "LastName";
                        isChanged = true;
                    }
                }
                return isChanged;

            }
            #endregion
        }

        /// <summary>
        /// Deletes every user view loaded under the name "ArticleItem" and then restores that
        /// template from resources. The delete outcome is combined into result before the restore
        /// appends its own.
        /// </summary>
        public void RestoreArticleItemTemplate86291_7117_000(Result result)
        {
            result += new DbSet<UserView>(UserView.LoadAll(@"ArticleItem"), null).Delete();
            AddArticleItemTemplate(result);
        }

        public void UpdateBomTemplate87057_7146_000(Result result)
        {
            FixerHelper.ChangeView("BOM", TemplateViewType.FormView, UiContainerType.Wizard, AddStateInfo);
            FixerHelper.ChangeView("BOM", TemplateViewType.ListView, UiContainerType.Workspace, AddFilterAndAction);
            return;

            #region Changelogic

            bool AddStateInfo(UiContainer container)
            {
                // The exact-match check leaves custom titles alone. Once " {StateInfo}" has been
                // appended the title no longer matches, so a rerun adds nothing.
                if(container.Text != "Struktura {Shortcut}")
                    return false;

                container.Text += " {StateInfo}";
                return true;
            }

            bool AddFilterAndAction(UiContainer container)
            {
                var isChanged = false;
                var filter = container.Filters.FirstOrDefault(f => f.Binding == nameof(BOM.State));
                if (filter == null)
                {
                    // The new State filter starts at "Equals(1)" and offers Active and Inactive as
                    // check boxes that the user can switch on or off.
                    filter = new UiFilter(nameof(BOM.State), "Status", "Equals(1)", container) { ValuesType = ValuesType.CheckBoxList, AllowEnableChanged = true };
                    filter.AvalValues.Add(new UiComboBoxValue("Active", "Aktywna"));
                    filter.AvalValues.Add(new UiComboBoxValue("Inactive", "Zablokowana"));
                    container.Filters.Add(filter);
                    isChanged = true;
                }

                var grid = container.Items.OfType<UiDataGrid>().FirstOrDefault();
                if (grid != null)
                {
                    // The action is added only to the first grid, and only if no action already
                    // has this binding.
                    var binding = "SetInactiveState";
                    var action = grid.Actions.FirstOrDefault(a => a.Binding == binding);
                    if (action == null)
                    {
                        action = new UiAction
                        {
                            Name = StringExtension.GetUniqueName("AC"),
                            Binding = binding,
                            Text = "Zablokuj",
                            Description = @"Ustawia status struktury na nieaktywny",
                            Place = UiButtonPlace.ContextMenu,
                            Icon = @"",
                            ActionType = UiActionType.Workspace,
                            RefreshMode = RefreshMode.None,
                            SoftRefresh = true
                        };
                        grid.Actions.Add(action);
                        isChanged = true;
                    }
                }
                return isChanged;
            }
            #endregion
        }

        public void UpdateTemplates87058_7186_000(Result result)
        {
            // Adds ValidFrom and ValidTo inputs to the BOM form and appends the validity filter to
            // the BOM pickers on the WorkOrderLine and Manufacture forms.
            FixerHelper.ChangeView(nameof(BOM), TemplateViewType.FormView, UiContainerType.Wizard, AddVaildFields);
            FixerHelper.ChangeView(nameof(WorkOrderLine), TemplateViewType.FormView, UiContainerType.Wizard, c => AddBomValidFilter(c, nameof(WorkOrderLine.SourceBOM)));
            FixerHelper.ChangeView(nameof(Lorvirix.Manufacture.Business.Manufacture), TemplateViewType.FormView, UiContainerType.Wizard, c => AddBomValidFilter(c, nameof(Lorvirix.Manufacture.Business.Manufacture.BOM)));
            return;

            #region Changelogic
            bool AddVaildFields(UiContainer container)
            {
                var panel = container.Items.OfType<UiPanel>().FirstOrDefault();
                if (panel != null)
                {
                    var tbValidFrom = panel.Items.OfType<UiTextBox>().FirstOrDefault(tb => tb.Binding == nameof(BOM.ValidFrom));
                    // Only ValidFrom is checked, so a panel that already has ValidFrom is left as
                    // it is even if ValidTo is missing.
                    if (tbValidFrom == null)
                    {

                        // The new row's index equals the old row count. With 5 rows, the new Auto
                        // row is row 5, with ValidFrom in column 0 and ValidTo in column 1.
                        int row = panel.RowDefinitions.Count;
                        panel.RowDefinitions.Add(new RowDefinition { Height = "Auto" });
                        panel.Items.Add(new UiTextBox(nameof(BOM.ValidFrom), "Obowiązuje od", row, 0) { AllowNullInput = true });
                        panel.Items.Add(new UiTextBox(nameof(BOM.ValidTo), "Obowiązuje do", row, 1) { AllowNullInput = true });
                        return true;
                    }
                }
                return false;
            }
            #endregion
        }

        public void UpdateItemTemplate85363_7188_000(Result result)
        {
            FixerHelper.ChangeView(nameof(Item), TemplateViewType.ListView, UiContainerType.Workspace, ReplaceUpdateItemAction);
        }

        /// <summary>
        /// Replaces single-date labor fields with start and finish dates across the labor grids,
        /// the labor list filter and the labor form.
        /// </summary>
        public void UpdateLaborTables88331_7213_000(Result result)
        {
            FixerHelper.ChangeView(nameof(WorkOrder), TemplateViewType.FormView, UiContainerType.Wizard, ChangeLaborColumns);
            FixerHelper.ChangeView(nameof(WorkOrderLine), TemplateViewType.FormView, UiContainerType.Wizard, ChangeLaborColumns);
            FixerHelper.ChangeView("Machine", TemplateViewType.FormView, UiContainerType.Wizard, ChangeLaborColumns);
            FixerHelper.ChangeView(nameof(WorkOrderLabor), TemplateViewType.ListView, UiContainerType.Workspace, ChangeLaborColumns);
            FixerHelper.ChangeView(nameof(WorkOrderLabor), TemplateViewType.ListView, UiContainerType.Workspace, ChangeLaborFilter);
            FixerHelper.ChangeView(nameof(WorkOrderLabor), TemplateViewType.FormView, UiContainerType.Wizard, UpdateLaborForm);
            return;

            #region Changelogic
            bool ChangeLaborColumns(UiContainer container)
            {
                var isChanged = false;
                // Picks the first grid bound to "Labors", or one with no binding at all.
                var grid = LoadGrids(container, out _).FirstOrDefault(grd => grd.Binding == "Labors" || String.IsNullOrEmpty(grd.Binding));
                if (grid != null)
                {
                    var shiftColumn = grid.Columns.FirstOrDefault(c => c.Binding == "Shift");
                    if (shiftColumn != null)
                    {
                        grid.Columns.Remove(shiftColumn);
                        isChanged = true;
                    }
                    var workDateColumn = grid.Columns.FirstOrDefault(c => c.Binding == "WorkDate");
                    // The WorkDate column becomes StartDate, and a FinishDate column is inserted
                    // right after it. A rerun finds no WorkDate column, so it does not insert a
                    // second FinishDate.
                    if (workDateColumn != null)
                    {
                        workDateColumn.Binding = "StartDate";
                        workDateColumn.Text = "Data od";
                        workDateColumn.Width = 90d;
                        workDateColumn.Mask = "yyyy-MM-dd HH:mm";
                        grid.Columns.Insert(grid.Columns.IndexOf(workDateColumn) + 1, new Column
                        {
                            Binding = "FinishDate",
                            Text = "Data do",
                            Width = 90d,
                            Mask = "yyyy-MM-dd HH:mm"
                        });
                        isChanged = true;
                    }
                }
                return isChanged;
            }

            bool ChangeLaborFilter(UiContainer container)
            {
                var isChanged = false;
                var filter = container.Filters.FirstOrDefault(f => f.Binding == "WorkDate");
                if (filter != null)
                {
                    filter.Binding = "StartDate";
                    filter.Text = "Data";
                    isChanged = true;
                }
                return isChanged;
            }

            bool UpdateLaborForm(UiContainer container)
            {
                var isChanged = false;
                // The panels found alongside the grids are reused below to rework the text boxes.
                var grid = LoadGrids(container, out var panels).FirstOrDefault(grd => grd.Binding == "EmployeeLabors");
                if (grid != null)
                {
                    var action = grid.Actions.FirstOrDefault(a => a.Binding == "UpdateEmployeesLabors");
                    if (action == null)
                    {
                        action = new UiAction
                        {
                            Name = StringExtension.GetUniqueName("AC"),
                            Binding = "UpdateEmployeesLabors",
                            Text = "Aktualizuj właściwości robocizny",
                            Description = "Aktualizuj właściwości robocizny pracowników na podstawie robocizny z maszyny",
                            Place = UiButtonPlace.GridMenu,
                            Icon = "",
                            ActionType = UiActionType.Workspace,
                            RefreshMode = RefreshMode.None,
                            SoftRefresh = true
                        };
                        grid.Actions.Add(action);
                    }
                    isChanged = true;
                }
                foreach (var panel in panels)
                {
                    // Taking the snapshot with ToArray means the Remove below does not disturb the
                    // lookups. Each rebinding is found by its old binding, so a rerun matches
                    // nothing.
                    var textBoxes = panel.Items.OfType<UiTextBox>().ToArray();
                    var shiftTextBox = textBoxes.FirstOrDefault(tb => tb.Binding == "Shift");
                    if (shiftTextBox != null)
                    {
                        panel.Items.Remove(shiftTextBox);
                        isChanged = true;
                    }
                    var processNrTextBox = textBoxes.FirstOrDefault(tb => tb.Binding == "ProcessNr");
                    if (processNrTextBox != null)
                    {
                        processNrTextBox.Binding = "StartDate";
                        processNrTextBox.Text = "Data od";
                        isChanged = true;
                    }
                    var workDateTextBox = textBoxes.FirstOrDefault(tb => tb.Binding == "WorkDate");
                    if (workDateTextBox != null)
                    {
                        workDateTextBox.Binding = "FinishDate";
                        workDateTextBox.Text = "Data do";
                        isChanged = true;
                    }
                }
                return isChanged;
            }
            #endregion
        }

        public void UpdateWorkOrderTypeTemplate88862_7213_000(Result result)
        {
            FixerHelper.ChangeView(nameof(WorkOrderType), TemplateViewType.ListView, UiContainerType.Workspace, UpdateListTemplate);
            FixerHelper.ChangeView(nameof(WorkOrderType), TemplateViewType.FormView, UiContainerType.Wizard, UpdateFormTemplate);
            // Runs once for each capitalisation of the identifier, so script text written either
            // as WorkOrderType.DocumentType or as workOrderType.DocumentType is updated.
            UpdateScripts("WorkOrderType.DocumentType", "WorkOrderType.Symbol");
            UpdateScripts("workOrderType.DocumentType", "workOrderType.Symbol");
            return;

            #region Changelogic
            bool UpdateListTemplate(UiContainer container)
            {
                var isChanged = false;
                foreach (var grid in LoadGrids(container, out _))
                {
                    var column = grid.Columns.FirstOrDefault(c => c.Binding == "DocumentType");
                    if (column != null)
                    {
                        column.Binding = "Symbol";
                        column.Text = "Symbol";
                        isChanged = true;
                    }
                }
                return isChanged;
            }

            bool UpdateFormTemplate(UiContainer container)
            {
                var isChanged = false;
                var title = "Definicja zlecenia {Symbol}";
                if (container.Text != title)
                {
                    container.Text = title;
                    isChanged = true;
                }
                foreach (var panel in container.Items.OfType<UiPanel>())
                {
                    var uiTextBox = panel.Items.OfType<UiTextBox>().FirstOrDefault(uoc => uoc.Binding == "DocumentType");
                    if (uiTextBox != null)
                    {
                        uiTextBox.Binding = "Symbol";
                        isChanged = true;
                    }
                }
                return isChanged;
            }
            #endregion
        }

        public void UpdateItemFormTemplate89026_7251_000(Result result)
        {
            FixerHelper.ChangeView(nameof(Item), TemplateViewType.FormView, UiContainerType.Wizard, UpdateFormTemplate);
            return;

            #region Changelogic
            bool UpdateFormTemplate(UiContainer container)
            {
                var isChanged = false;
                foreach (var grid in LoadGrids(container, out _).Where(uoc => uoc.Binding == "Substitutes"))
                {
                    // The comparison ignores case, so an existing "factor=1" entry counts as
                    // present and no duplicate is added.
                    if (grid.OnAddDefaultValues.FirstOrDefault(oa => "Factor=1".Equals(oa, StringComparison.InvariantCultureIgnoreCase)) == null)
                    {
                        grid.OnAddDefaultValues.Add("Factor=1");
                        isChanged = true;
                    }
                }
                return isChanged;
            }
            #endregion
        }

        /// <summary>
        /// Appends BomValidFilter to every object picker in the panels whose Context names the
        /// given BOM property, unless the filter already contains it.
        /// </summary>
        internal static bool AddBomValidFilter(UiContainer container, string bomPropertyName)
        {
            var isChanged = false;
            foreach (var uiObject in container.Items.OfType<UiPanel>().SelectMany(p => p.Items.OfType<UiObject>().Where(oc => oc.Context == bomPropertyName)))
            {
                // The null check comes first because calling Contains on a null filter would
                // throw.
                if (uiObject.Filter == null || !uiObject.Filter.Contains(BomValidFilter))
                {
                    // A null filter plus the string yields just the filter text. "(A=1)" becomes
                    // "(A=1) AND " followed by the validity condition. A whitespace-only filter
                    // keeps its whitespace in front of the condition.
                    uiObject.Filter += string.IsNullOrWhiteSpace(uiObject.Filter) ? BomValidFilter : " AND " + BomValidFilter;
                    isChanged = true;
                }
            }
            return isChanged;
        }

        /// <summary>
        /// Turns the first grid's UpdateItem action into ShowUpdateItems, routed through the
        /// ManufactureControl custom control. Returns false when the grid, the action or the
        /// control is missing.
        /// </summary>
        internal static bool ReplaceUpdateItemAction(UiContainer container)
        {
            var grid = container.Items.OfType<UiDataGrid>().FirstOrDefault();
            var action = grid?.Actions.FirstOrDefault(tb => tb.Binding == "UpdateItem");
            var ccontrol = container.Items.OfType<UiCustomControl>().FirstOrDefault(cc => cc.Control == "ManufactureControl");
            if (action != null && ccontrol != null)
            {
                action.Text = "Aktualizuj indeks...";
                action.Binding = "ShowUpdateItems";
                action.UiCustomControlRef = ccontrol.Name;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs one UPDATE that sets the chosen column to NULL wherever it holds 0, and lets
        /// ExecuteBatch record its outcome in result.
        /// </summary>
        private static void UpdateZeroToNull<T>(Result result, TableAdapter<T> adapter, Func<TableAdapter<T>, string> getField) where T : DbObject<T>, new()
        {
            // Inside the interpolated string, {0} inserts the number 0. getField is called twice
            // and returns the same column name both times, giving "UPDATE t SET f = NULL WHERE f =
            // 0".
            var sql = $"UPDATE {Provider.ObjectName(adapter.TableName)} SET {getField(adapter)} = NULL WHERE {getField(adapter)} = {0}";
            Provider.ExecuteBatch(new[] { sql }, result);
        }

        public void UpdateBomLineParentId90033_7259_000(Result result)
        {
            UpdateZeroToNull(result, BOMLine.Adapter, ta=>ta.GetDbFieldName((BOMLine bl) => bl.ParentId));
        }

        public void UpdateItemArticleId89977_7261_000(Result result)
        {
            UpdateZeroToNull(result, Item.Adapter, ta => ta.GetDbFieldName((Item bl) => bl.ArticleId));
        }

        public void ChangeDoubleClickBinding90122_7263_000(Result result)
        {
            FixerHelper.ChangeView(nameof(WorkOrder), TemplateViewType.FormView, UiContainerType.Wizard, AddDoubleClick);
            FixerHelper.ChangeView(nameof(BOM), TemplateViewType.FormView, UiContainerType.Wizard, ChangeBinding);
            FixerHelper.ChangeView("WorkOrderBOM", TemplateViewType.FormView, UiContainerType.Wizard, ChangeBinding);
            FixerHelper.ChangeView("PhantomBOM", TemplateViewType.FormView, UiContainerType.Wizard, ChangeBinding);
            FixerHelper.ChangeView("CalculatedBOM", TemplateViewType.FormView, UiContainerType.Wizard, ChangeBinding);
            return;

            #region Changelogic
            // Points a grid double click at the GridDoubleClick entry in BomLineScript.cs and runs
            // it as an object action.
            void SetActionProp(UiAction clickAction)
            {
                clickAction.ActionType = UiActionType.Object;
                clickAction.ScriptName = "BomLineScript.cs";
                clickAction.Namespace = "BOMExtensions.GridDoubleClick";
                clickAction.Binding = "DoubleClick";
            }

            bool ChangeBinding(UiContainer container)
            {
                var isChange = false;
                // Only grids bound to "Lines" that already have a double-click action are changed;
                // grids without one are skipped.
                foreach (var action in LoadGrids(container, out _).Where(grd => grd.Binding == "Lines")
                    .Select(grid => grid.DoubleClickAction).Where(ac => ac != null))
                {
                    SetActionProp(action);
                    isChange = true;
                }

                return isChange;
            }

            bool AddDoubleClick(UiContainer container)
            {
                var isChange = false;
                foreach (var grid in LoadGrids(container, out _).Where(grd => grd.Binding == "BomTreeLines"))
                {
                    // Grids bound to "BomTreeLines" reuse their existing action if they have one,
                    // or get a new action with a generated name, so there is only ever one
                    // double-click action per grid.
                    var action = grid.DoubleClickAction ?? new UiAction { Name = "DoubleClick".GetUniqueName() };
                    SetActionProp(action);
                    grid.DoubleClickAction = action;
                    isChange = true;
                }

                return isChange;
            }

            #endregion

        }

        public void RestoreInstrumentationTemplate89977_7264_000(Result result)
        {
            RestoreTemplate(result, @"Instrumentation");
            RestoreTemplate(result, @"InstrumentationLine");
        }
        /// <summary>
        /// Changes items of type Manufacture to Purchase when they appear as the item of at least
        /// one BOM line; items not used in any BOM line keep their type.
        /// </summary>
        public void ChangeItemTypeToPurchase90548_7279_000(Result result)
        {
            var adapter = Item.Adapter;
            var tableName = Provider.ObjectName(adapter.TableName);
            var idField = adapter.GetFieldDef<int>(i => i.Id).DbName;
            var typeField = adapter.GetFieldDef<ItemType>(i => i.Type).DbName;

            var bomLineAdapter = BOMLine.Adapter;
            var itemIdField = bomLineAdapter.GetFieldDef<int>(i => i.ItemId).DbName;

            // Field and table names come from the adapters rather than literals. For example, item
            // 42 of type Manufacture that is referenced by a BOM line is included in the DISTINCT
            // id list.
            var subSelect =
                $"SELECT DISTINCT {itemIdField} FROM {Provider.ObjectName(bomLineAdapter.TableName)} BL INNER JOIN (SELECT * FROM {tableName}) AS IT ON IT.{idField}=BL.{itemIdField} WHERE IT.{typeField}={(int)ItemType.Manufacture}";

            var sql = $"UPDATE {tableName} SET {typeField} = {(int) ItemType.Purchase} WHERE {idField} IN ({subSelect})";

            Provider.ExecuteBatch(new[] { sql }, result);
        }
        /// <summary>
        /// Fills a RoutingLine IssueQty that is still zero with the total LaborQty of the
        /// WorkOrderLabor rows that point to that routing line.
        /// </summary>
        public void SetRoutingLineIssueQty86644_7289_000(Result result)
        {
            var @adapter = RoutingLine.Adapter;
            var tableName = Provider.ObjectName(adapter.TableName);
            var routingLineIssueQty = adapter.GetFieldDef<decimal>(i => i.IssueQty).DbName;
            var idField = adapter.GetFieldDef<int>(i => i.Id).DbName;

            var workOrderLaborAdapter = WorkOrderLabor.Adapter;
            var laborQtyField = workOrderLaborAdapter.GetFieldDef<decimal>(i => i.LaborQty).DbName;
            var routingLineIdField = workOrderLaborAdapter.GetFieldDef<int?>(i => i.RoutingLineId).DbName;
            
            // This is a correlated subquery on the outer table's id. Labors of 3 and 4.5 give 7.5,
            // and a line with no labors gets 0 through the IsNull function instead of NULL.
            var subSelect =
                $"SELECT {Provider.IsNullFunction}(SUM({laborQtyField}), 0) FROM {Provider.ObjectName(workOrderLaborAdapter.TableName)} WL WHERE {routingLineIdField} = {tableName}.{idField}";

            // The adapter's Prefilter limits the update to the rows the adapter covers. Lines that
            // already have a non-zero IssueQty are not changed.
            var sql = $"UPDATE {tableName} SET {routingLineIssueQty} = ({subSelect}) WHERE {routingLineIssueQty} = 0 AND {adapter.Prefilter}";
            
            Provider.ExecuteBatch(new[] { sql }, result);
        }

        public void AddBomProductFilter90567_7296_000(Result result)
        {
            FixerHelper.ChangeView(nameof(BOM), TemplateViewType.FormView, UiContainerType.Wizard, AddProductTypeFilter);
        }
        /// <summary>
        /// Appends "(Type=1)" to every Item picker in the form's panels through AddFilter, which
        /// skips any picker whose filter already contains it.
        /// </summary>
        internal static bool AddProductTypeFilter(UiContainer container)
        {
            var isChange = false;
            foreach (var uiObject in container.Items.OfType<UiPanel>().ToArray().SelectMany(p => p.Items.OfType<UiObject>().Where(uio => uio.Context == nameof(Item))))
            {
                if (!AddFilter(uiObject, "(Type=1)")) isChange = true;
            }

            return isChange;
        }
        public void UpdateIsValidFilter89869_7311_000(Result result)
        {
            FixerHelper.ChangeView(nameof(WorkOrderLine), TemplateViewType.FormView, UiContainerType.Wizard, c => ReplaceBomValidFilterDate(c, nameof(WorkOrderLine.SourceBOM)));
            FixerHelper.ChangeView(nameof(Lorvirix.Manufacture.Business.Manufacture), TemplateViewType.FormView, UiContainerType.Wizard, c => ReplaceBomValidFilterDate(c, nameof(Lorvirix.Manufacture.Business.Manufacture.BOM)));
        }
        /// <summary>
        /// Swaps the DBNOW validity text for the DbNowDate version in every matching BOM picker.
        /// Filters that never received BomValidFilter are left unchanged.
        /// </summary>
        internal static bool ReplaceBomValidFilterDate(UiContainer container, string bomPropertyName)
        {
            var isChanged = false;
            foreach (var uiObject in container.Items.OfType<UiPanel>().SelectMany(p => p.Items.OfType<UiObject>().Where(oc => oc.Context == bomPropertyName)))
            {
                if (uiObject.Filter != null && uiObject.Filter.Contains(BomValidFilter))
                {
                    uiObject.Filter = uiObject.Filter.Replace(BomValidFilter, BomValidDateFilter);
                    isChanged = true;
                }
            }
            return isChanged;
        }

        public void ChangeControlType90062_7318_000(Result result)
        {
            FixerHelper.ChangeView(nameof(Lorvirix.Manufacture.Business.Manufacture), TemplateViewType.FormView, UiContainerType.Wizard,
                c => ReplaceWithDateTimePicker(c, new[] { "RequiredDate", "FinishDate", nameof(Lorvirix.Manufacture.Business.Manufacture.StartDate) }));
            FixerHelper.ChangeView(nameof(EmployeeLabor), TemplateViewType.FormView, UiContainerType.Wizard,
                c => ReplaceWithDateTimePicker(c, new[] { "FinishDate", nameof(EmployeeLabor.StartDate) }));
            FixerHelper.ChangeView("Event", TemplateViewType.FormView, UiContainerType.Wizard,
                c => ReplaceWithDateTimePicker(c, new[] { nameof(Event.FinishDate), nameof(Event.StartDate) }));
            FixerHelper.ChangeView("LaborEvent", TemplateViewType.FormView, UiContainerType.Wizard,
                c => ReplaceWithDateTimePicker(c, new[] { nameof(Event.FinishDate), nameof(Event.StartDate) }));
            FixerHelper.ChangeView(nameof(WorkOrderLabor), TemplateViewType.FormView, UiContainerType.Wizard,
                c => ReplaceWithDateTimePicker(c, new[] { nameof(WorkOrderLabor.FinishDate), nameof(WorkOrderLabor.StartDate) }));
        }

        /// <summary>
        /// Replaces the listed text boxes with date-time pickers, converting each one with Cast and
        /// appending the new control to the end of its panel's items.
        /// </summary>
        internal static bool ReplaceWithDateTimePicker(UiContainer container, string[] bindings)
        {
            bool changes = false;
            foreach (var panel in container.Items.OfType<UiPanel>())
            {
                // ToArray snapshots the matches so the Remove and Add below do not alter the
                // sequence being looped over.
                foreach (var dateTimeTb in panel.Items.OfType<UiTextBox>().Where(dateTimeTb => bindings.Contains(dateTimeTb.Binding)).ToArray())
                {
                    var dateTimePicker  = dateTimeTb.Cast(typeof(UiDateTimePicker));
                    panel.Items.Remove(dateTimeTb);
                    panel.Items.Add(dateTimePicker);
                    changes = true;
                }
            }
            return changes;
        }

        public void RemoveScheduleEventType_90243_7338(Result result)
        {
            DbObject<UserView>.Where(uv => uv.Type == UiContainerType.None && uv.Name == "ScheduleEventType").Delete();
            DbObject<UserView>.Where(uv => uv.Type == UiContainerType.ChildViews && uv.Name == "Typy zdarzeń harmonogramu").Delete();
            DbObject<Dictionary>.Where(di => di.Shortcut == "ScheduleEventDict").Delete();
        }

        public void SetDateControlsNullabe_90206_7384(Result result)
        {
            FixerHelper.ChangeView(nameof(WorkOrder), TemplateViewType.FormView, UiContainerType.Wizard,
                c => SetNullableInput(c, new[] { nameof(WorkOrder.StartDate), nameof(WorkOrder.EndDate), "RequiredDate" }));
            FixerHelper.ChangeView(nameof(Lorvirix.Manufacture.Business.Manufacture), TemplateViewType.FormView, UiContainerType.Wizard,
                c => SetNullableInput(c, new [] { nameof(Lorvirix.Manufacture.Business.Manufacture.StartDate), nameof(Lorvirix.Manufacture.Business.Manufacture.FinishDate), "RequiredDate" }));
        }

        /// <summary>
        /// Makes the controls with the listed bindings accept empty input. Controls that already
        /// allow it are not counted, so the method returns false once every control is nullable.
        /// </summary>
        internal static bool SetNullableInput(UiContainer container, string[] bindings)
        {
            bool changes = false;
            foreach (var panel in container.Items.OfType<UiPanel>())
            {
                foreach (var control in panel.Items.OfType<INullabeInput>()
                    .Where(control => bindings.Contains(control.Binding) && !control.AllowNullInput).ToArray())
                {
                    control.AllowNullInput = true;
                    changes = true;
                }
            }
            return changes;
        }

        public void AddScheduleWorkOrderLineFilters_93248_7391(Result result)
        {
            FixerHelper.ChangeView("ScheduleControl", TemplateViewType.ListView, UiContainerType.Report, AddFilters);
            return;

            #region Changelogic
            bool AddFilters(UiContainer container)
            {
                var changed = false;
                // Only the WorkOrderLines container, and only while its first grid still has a
                // binding, is changed. The binding is cleared here, so a rerun adds no duplicate
                // filters.
                if (container.Name == "WorkOrderLines")
                {
                    var gridView = container.Items.OfType<UiDataGrid>().FirstOrDefault();
                    if (gridView != null && !String.IsNullOrEmpty(gridView.Binding))
                    {
                        //zmiennia binding na null-a potrzbne do wyświetlenia opcji filtrów przez interfejs
                        gridView.Binding = null;
                        container.AllowPreFilter = true;
                        container.Filters.Add(new UiFilter(nameof(WorkOrderLine.CreatedDate), @"Data utworzenia", @"Period(ThisMonth)", container, true) { AllowEnableChanged = true });
                        container.Filters.Add(new UiFilter(nameof(WorkOrderLine.RequiredDate), @"Termin", @"Period(ThisMonth)", container, true) { AllowEnableChanged = true });
                        // This filter is hidden and limits rows to states 1 and 2. The query is
                        // wrapped in a CDATA section so it is stored as it is written.
                        container.Filters.Add(new UiFilter(nameof(WorkOrder.WorkOrderState), @"Status", @"Query(ThisMonth)", container, true) { AllowEnableChanged = true, IsHidden = true, FilterQuery = new XmlDocument().CreateCDataSection(@"WorkOrderState IN (1,2)") });
                        changed = true;
                    }
                }
                return changed;
            }
            #endregion
        }


        public void ChangeSubstituteTemplate95614_7443(Result result)
        {
            FixerHelper.ChangeView(nameof(IssueLine), TemplateViewType.ListView, UiContainerType.Workspace, ChangeActionBinding);
            FixerHelper.ChangeView(nameof(Lorvirix.Manufacture.Business.WorkOrder), TemplateViewType.FormView, UiContainerType.Wizard, ChangeActionBinding);
            FixerHelper.ChangeView(nameof(WorkOrderLine), TemplateViewType.FormView, UiContainerType.Wizard, ChangeActionBinding);
            FixerHelper.ChangeView(nameof(Item), TemplateViewType.FormView, UiContainerType.Wizard, ChangeTab);
            return;

            #region Changelogic
            // The loop variable holds the first "ShowUseAlternateItem" action of each grid, not
            // the grid itself. Grids without that action are filtered out before the loop.
            bool ChangeActionBinding(UiContainer container)
            {
                var changes = false;
                foreach (var dataGrid in LoadGrids(container, out _).Select(uiDataGrid => uiDataGrid.Actions.FirstOrDefault(a => a.Binding == "ShowUseAlternateItem")).Where(action => action != null))
                {
                    dataGrid.Binding = "ShowUseSubstitute";
                    changes = true;
                }
                return changes;
            }
            bool ChangeTab(UiContainer container)
            {
                bool changed = false;
                foreach (var uiDataGrid in LoadGrids(container, out _).Where(g => g.Binding == "AlternateItems"))
                {
                    uiDataGrid.Binding = "Substitutes";
                    // Only column bindings that start with "Alternate." are renamed; for example,
                    // "Alternate.Name" becomes "Substitute.Name".
                    foreach (var column in uiDataGrid.Columns.Where(c=>c.Binding.StartsWith("Alternate.")))
                    {
                        column.Binding = column.Binding.Replace("Alternate.", "Substitute.");
                    }
                    var columnBinding = uiDataGrid.Columns.FirstOrDefault(c => c.Binding == "IsDuplex");
                    if (columnBinding != null)
                    {
                        columnBinding.Binding = nameof(SubstituteItem.IsReciprocal);
                    }
                    changed = true;
                }
                return changed;
            }
            #endregion
        }

        public void MergeWorkOrderLineFilters_93248_7451(Result result)
        {
            FixerHelper.ChangeView("ScheduleControl", TemplateViewType.ListView, UiContainerType.Report, AddFilters);
            return;

            #region Changelogic
            // Works on the filters that AddScheduleWorkOrderLineFilters added to the
            // WorkOrderLines container. The CreatedDate period filter becomes a single range whose
            // date field the user can choose, and the separate RequiredDate filter is removed.
            bool AddFilters(UiContainer container)
            {
                var changed = false;
                if (container.Name == "WorkOrderLines" && (container.Items.OfType<UiDataGrid>().FirstOrDefault() != null))
                {
                    var periodFilter = container.Filters.FirstOrDefault(f => f.Binding == nameof(WorkOrderLine.CreatedDate));
                    if (periodFilter != null)
                    {
                        periodFilter.Text = @"Zakres zlecenia";
                        // The choices let the one period filter apply either to CreatedDate or to
                        // RequiredDate.
                        periodFilter.AvalBindings = new List<UiComboBoxValue>
                        {
                            new UiComboBoxValue(nameof(WorkOrderLine.CreatedDate), @"Daty utworzenia"),
                            new UiComboBoxValue(nameof(WorkOrderLine.RequiredDate), @"Terminu"),
                        };
                    }

                    var querryFilter = container.Filters.FirstOrDefault(f => f.Binding == nameof(WorkOrderLine.RequiredDate));
                    if (querryFilter != null)
                    {
                        container.Filters.Remove(querryFilter);
                    }
                    changed = true;
                }
                return changed;
            }
            #endregion
        }

        public void AddWorkOrderTypeParameter_96526_7480(Result result)
        {
            FixerHelper.ChangeView(nameof(WorkOrderType), TemplateViewType.FormView, UiContainerType.Wizard, AddGoodsReceiptOnLastProcess);
        }

        /// <summary>
        /// On the WorkOrderType form, places a GoodsReceiptOnLastProcess check box in the
        /// "Produkty" panel at the row of the first label with empty text.
        /// </summary>
        internal static bool AddGoodsReceiptOnLastProcess(UiContainer container)
        {
            var isChanged = false;
            var newPanel = container.Items.OfType<UiPanel>()
                .FirstOrDefault(p => p.Text == "Produkty");
            var emptyLabel = newPanel?.Items.OfType<UiLabel>()
                .FirstOrDefault(l => String.IsNullOrEmpty(l.Text));

            var existingCheckBox = newPanel?.Items.OfType<UiCheckBox>()
                .FirstOrDefault(c => c.Binding == "GoodsReceiptOnLastProcess");
            
            // Nothing changes if there is no such panel or empty label, or if the check box
            // already exists; this is what lets a rerun leave the form as it is.
            if (emptyLabel == null || existingCheckBox != null) return false;
            
            var checkBox = new UiCheckBox()
            {
                Name = "CBX".GetUniqueName(),
                Binding = "GoodsReceiptOnLastProcess",
                Text = "Wystawiaj dokument przyjęcia przy rejestrowaniu wykonania ostatniego procesu",
                Hint = "Kiedy operator na MES rejestruje wykonanie cykli ostatniego w kolejności procesu, to system wystawi dokument przychodu na wyrób. Ilość wyrobu zostanie przeliczona według wzoru:  podana liczba wykonanych cykli * ilość wyrobu przypadająca na jeden cykl",
                Row = emptyLabel.Row
            };
            Insert(newPanel, checkBox);
            isChanged = true;

            return isChanged;
        }

        /// <summary>
        /// Opens a row at the element's row index by moving every item at that row or below down by
        /// one, then adds a row definition and the element itself.
        /// </summary>
        private static void Insert(UiContainer container, UiElement toInsert)
        {
            var row = toInsert.Row;
            // toInsert has not been added to Items yet, so it keeps its own row while the others
            // shift. For example, with the target at row 3, the label on row 3 moves to 4 and an
            // item on row 5 moves to 6.
            foreach (var item in container.Items.Where(i => i.Row >= row))
            {
                item.Row++;
            }
            container.RowDefinitions.Insert(row, new RowDefinition());
            // The element is inserted into the item list at the position equal to its row number.
            container.Items.Insert(row, toInsert);
        }
    }
}
