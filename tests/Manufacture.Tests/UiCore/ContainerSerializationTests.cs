/*
 * Checks that a workspace container survives a round trip through TemplateProvider.
 * CreateWorkspace builds a tree with a grid, a nested panel and layout group, a custom control and
 * a filter. The test serializes it, reads it back and serializes again. Equal output plus spot
 * checks on links and values show nothing is lost or re-pointed.
 */
using System.Linq;
using System.Text;
using System.Xml;
using Worm.Ui.Core;
using Xunit;

namespace Manufacture.Tests.UiCore
{
    public class ContainerSerializationTests
    {
        /// <summary>
        /// Builds the same tree on every call; the action AC1 reaches the custom control only
        /// through the name CC1, which is declared two levels down inside the panel.
        /// </summary>
        private static UiContainer CreateWorkspace()
        {
            var container = new UiContainer { Name = "OrderList", Text = "Zamówienia", ContainerType = UiContainerType.Workspace, ObjectName = "Order" };
            container.RowDefinitions.Add(new RowDefinition { Height = "Auto" });
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = "*" });
            var grid = new UiDataGrid { Name = "grid", Row = 0 };
            grid.Columns.Add(new Column { Binding = "Number", Text = "Numer", Width = 90d, Mask = "n0" });
            grid.Actions.Add(new UiAction { Name = "AC1", Binding = "Close", Text = "Zamknij", Place = UiButtonPlace.ContextMenu, ActionType = UiActionType.Workspace, RefreshMode = RefreshMode.FullRefresh, UiCustomControlRef = "CC1" });
            grid.DoubleClickAction = new UiAction { Name = "DoubleClick", ScriptName = "Order.cs" };
            grid.OnAddDefaultValues.Add("Factor=1");
            container.Items.Add(grid);
            var panel = new UiPanel { Name = "panel", ContainerType = UiContainerType.Panel };
            var group = new UiLayoutGroup { Name = "group", Orientation = UiOrientation.Vertical };
            group.Children.Add(new UiTextBox("Note", "Uwagi", 1, 0) { AllowNullInput = true });
            group.Children.Add(new UiObject { Name = "obj", Binding = "Customer", Context = "Order", Filter = "(Type=1)" });
            panel.Items.Add(group);
            panel.Items.Add(new UiCustomControl { Name = "CC1", Assembly = "Lorvirix.Manufacture.Forms", Control = "ManufactureControl", DontConnectOnStartup = true });
            container.Items.Add(panel);
            var filter = new UiFilter("State", "Status", "Equals(1)", container, true) { ValuesType = ValuesType.CheckBoxList, AllowEnableChanged = true };
            filter.AvalValues.Add(new UiComboBoxValue("Active", "Aktywna"));
            // The filter query is a CDATA node created from a standalone XmlDocument; after
            // reading back, the test compares only its Value.
            filter.FilterQuery = new XmlDocument().CreateCDataSection("State IN (1,2)");
            container.Filters.Add(filter);
            return container;
        }

        [Fact]
        public void ContainerWithGridLayoutFiltersAndActionsIsReadBackEqual()
        {
            var bytes = TemplateProvider.SerializeContainer(CreateWorkspace());

            var read = TemplateProvider.DeserializeContainer(bytes, "Ignored");

            // Comparing the first and second serialization as text catches any property the reader
            // drops or changes, without checking each one separately.
            Assert.Equal(Encoding.UTF8.GetString(bytes), Encoding.UTF8.GetString(TemplateProvider.SerializeContainer(read)));
            var grid = read.Items.OfType<UiDataGrid>().Single();
            Assert.Same(read, grid.Container);
            Assert.Equal(UiButtonPlace.ContextMenu, grid.Actions.Single().Place);
            Assert.Equal("Order.cs", grid.DoubleClickAction.ScriptName);
            // CC1 sits in panel.Items, not container.Items, so this only passes if FindElement
            // also searches nested items.
            Assert.IsType<UiCustomControl>(read.FindElement(grid.Actions[0].UiCustomControlRef));
            Assert.Equal("State IN (1,2)", read.Filters.Single().FilterQuery.Value);
            // ObjectName is expected to come from the stored data, not from the name passed to
            // DeserializeContainer.
            Assert.Equal("Order", read.ObjectName);
        }

    }
}
