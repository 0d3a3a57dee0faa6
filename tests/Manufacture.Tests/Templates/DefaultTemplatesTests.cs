using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Core.Templates;
using Xunit;

namespace Manufacture.Tests.Templates
{
    /// <summary>The views and menu a new database starts with, and the action each screen job is reached by.</summary>
    [Collection("Default templates")]
    public class DefaultTemplatesTests
    {
        private const string Forms = "Lorvirix.Manufacture.Forms";
        private static readonly string Business = typeof(BOM).Assembly.GetName().Name;

        public DefaultTemplatesTests(DefaultTemplatesDatabase db)
        {
            // ManufactureFixer runs over the restored views inside Install.
            Assert.True(db.InstallResult.Succeed, db.InstallResult.ToString());
        }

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
            new object[] { "ScheduleControl", "ScheduleControl", "WorkOrderLines", "AddToPlan", null },
            new object[] { "ScheduleControl", "ScheduleControl", "WorkOrderLines", "RemoveFromPlan", null },
            new object[] { "ScheduleControl", "ScheduleControl", "WorkOrderLines", "ClearPlan", null },
        };

        [Theory]
        [MemberData(nameof(Jobs))]
        public void EachJobIsAnActionOfAViewTheMenuOpens(string template, string menuView, string view, string binding, string control)
        {
            var item = DbObject<NavigationItem>.Where(ni => ni.ViewName == menuView).Get();
            Assert.NotNull(item);
            Assert.NotNull(item.Group);
            Assert.Equal(template, item.TemplateName);
            Assert.NotNull(item.UserView.Container);

            var container = UserView.GetContainter(template, view);
            var action = container.AllElements.OfType<UiDataGrid>().SelectMany(g => g.Actions).Single(a => a.Binding == binding);
            var type = template == "ScheduleControl" ? null : UiHelper.ResolveType(template, Business);
            if (view != menuView && type != null)
                Assert.Equal(view, UserView.GetForm(type, null, false).Name);
            if (control != null)
            {
                var custom = (UiCustomControl)container.FindElement(action.UiCustomControlRef);
                Assert.Equal((Forms, control), (custom.Assembly, custom.Control));
            }
            else if (type == null)
                Assert.Equal(ActionSourceType.DataContext, action.SourceType);
            else
                Assert.NotNull(type.GetMethod(binding, System.Type.EmptyTypes));
        }

        [Fact]
        public void ScheduleViewHostsTheScheduleControl()
        {
            var custom = UserView.GetContainter("ScheduleControl", "ScheduleControl").Items.OfType<UiCustomControl>().Single();
            Assert.Equal(("Lorvirix.Manufacture.Schedule", "ScheduleControl"), (custom.Assembly, custom.Control));
            var lines = UserView.GetContainter("ScheduleControl", "WorkOrderLines");
            Assert.Equal(UiContainerType.Report, lines.ContainerType);
            // installed by ScheduleModule before ManufactureFixer's schedule steps, which move the grid to prefilters
            Assert.True(lines.AllowPreFilter);
            Assert.Null(lines.Items.OfType<UiDataGrid>().Single().Binding);
            Assert.Equal("Gaps", UserView.GetContainter("ScheduleControl", "Gaps").Items.OfType<UiDataGrid>().Single().Binding);
        }

        [Fact]
        public void RestoringATemplateAgainKeepsOneMenuEntryPerView()
        {
            Assert.True(RestoreFromResources("Manufacture").Succeed);

            Assert.Equal(1, DbObject<NavigationItem>.Where(ni => ni.ViewName == "ManufactureList").Count());
        }
    }
}
