/*
 * Builds the designer's side panel and relays its selections to the DesignPreview. Picking an
 * element in the element list focuses it, outlines it and loads its properties in the preview.
 * Picking another control kind swaps the focused element for a new control that shows the same
 * template. SetAvaliableControls fills the kind combo for the focused element, while the preview
 * fills the element list through CreateElementList.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Designer
{
    /// <summary>
    /// The properties panel of the form designer: the selected element's properties (name and
    /// value, edited through PropertyValueTemplateSelector), extra settings of grids, the kinds
    /// of control the selected element may be shown as, and the list of elements on the panel.
    /// </summary>
    public class DesignPreviewControlProperties : UserControl
    {
        /// <summary>
        /// The candidate control kinds; SetAvaliableControls keeps only those whose UiControlType
        /// matches the focused element's.
        /// </summary>
        private static readonly System.Type[] ControlTypes =
        {
            typeof(UiLabelControl), typeof(UiObjectControl), typeof(UiMultiObjectControl), typeof(UiReferenceControl), typeof(UiTextBoxControl),
            typeof(UiExpressionEditorControl), typeof(UiHintTextBoxControl), typeof(UiCheckBoxControl), typeof(UiDataGridTableControl),
            typeof(UiDataGridTreeControl), typeof(UiPivotGridControl), typeof(UiComboBoxControl), typeof(UiDatePickerControl),
            typeof(UiDateTimePickerControl), typeof(UiImageControl), typeof(UiTimePickerControl), typeof(UiRichTextControl),
            typeof(UiActionControl), typeof(UitControl), typeof(UiCustomCtrl)
        };

        private readonly DesignPreview _preview;

        internal readonly GridControl gcProperties = new GridControl { MinHeight = 250 };
        internal readonly GridColumn gclValue = new GridColumn { FieldName = "PropertyValue", Header = "Wartość" };
        internal readonly ComboBox cbxCurrentControl = new ComboBox { DisplayMemberPath = "Name", Margin = new Thickness(0, 0, 0, 4) };
        internal readonly StackPanel spExProperties = new StackPanel();
        internal readonly ListBox objectBrowser = new ListBox { DisplayMemberPath = "Text", MinHeight = 120 };

        public DesignPreviewControlProperties(DesignPreview preview)
        {
            _preview = preview;
            gcProperties.View = new TableView { AutoWidth = true, ShowGroupPanel = false };
            gcProperties.Columns.Add(new GridColumn { FieldName = "DisplayName", Header = "Właściwość", ReadOnly = true });
            gclValue.CellTemplateSelector = new PropertyValueTemplateSelector();
            gcProperties.Columns.Add(gclValue);
            // Any selection change, including one made from code, goes to ChangeControl, which
            // ignores a kind equal to the element's current type.
            cbxCurrentControl.SelectionChanged += (s, e) => ChangeControl(cbxCurrentControl.SelectedItem as DesignerUiControl);
            objectBrowser.SelectionChanged += (s, e) =>
            {
                // Entries without an Instance are skipped; otherwise the focus, the outline and
                // the properties grid are updated in that order.
                if (objectBrowser.SelectedItem is DesignerUiControl element && element.Instance != null)
                {
                    _preview.FocusedElement = element.Instance;
                    _preview.SetBorder(element.Instance);
                    _preview.SetProperties(element.Instance);
                }
            };

            var panel = new StackPanel { Margin = new Thickness(4) };
            panel.Children.Add(new TextBlock { Text = "Rodzaj kontrolki" });
            panel.Children.Add(cbxCurrentControl);
            panel.Children.Add(gcProperties);
            panel.Children.Add(spExProperties);
            panel.Children.Add(new TextBlock { Text = "Elementy panelu", Margin = new Thickness(0, 4, 0, 0) });
            panel.Children.Add(objectBrowser);
            Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>Lists the elements of the current panel.</summary>
        public void InitControlList()
        {
            _preview.CreateElementList();
        }

        /// <summary>Offers the kinds of control that show the same template element as the selected one.</summary>
        public void SetAvaliableControls()
        {
            var focused = _preview.FocusedElement;
            var kind = focused == null ? null : new DesignerUiControl(focused);
            // Without a focused element the combo is emptied. Otherwise each candidate type is
            // wrapped and kept when its UiControlType equals the focused element's.
            cbxCurrentControl.ItemsSource = kind == null
                ? null
                : ControlTypes.Select(t => new DesignerUiControl(t)).Where(c => c.UiControlType == kind.UiControlType).ToList();
            // Selecting the entry of the element's own type triggers ChangeControl, which returns
            // because the types are equal, so nothing is swapped.
            cbxCurrentControl.SelectedItem = (cbxCurrentControl.ItemsSource as System.Collections.IEnumerable)?.OfType<DesignerUiControl>().FirstOrDefault(c => c.Type == kind?.Type);
            // With one candidate or none there is nothing to switch to, so the combo is disabled.
            cbxCurrentControl.IsEnabled = cbxCurrentControl.Items.Count > 1;
        }

        /// <summary>Shows the selected element's template through the chosen kind of control, in the same cell.</summary>
        private void ChangeControl(DesignerUiControl kind)
        {
            var old = _preview.FocusedElement;
            // Only an element sitting directly in a Grid can be swapped, because the new control
            // takes over its row, its column and its child index.
            if (kind == null || old == null || old.GetType() == kind.Type || !(old.Parent is Grid grid))
                return;
            // The new control is built over the old one's ControlTemplate and the preview's
            // ObjInstance, so it shows the same template element.
            kind.UiControlInstance = old.ControlTemplate;
            kind.CreateInstance(_preview.ObjInstance);
            var control = kind.Instance;
            control.Background = old.Background;
            Grid.SetRow(control, Grid.GetRow(old));
            Grid.SetColumn(control, Grid.GetColumn(old));
            // Writing to the same index keeps the order of the grid's children.
            grid.Children[grid.Children.IndexOf(old)] = control;
            _preview.FocusedElement = control;
            // The element list is rebuilt because the instance it listed has been replaced.
            _preview.CreateElementList();
            _preview.SetBorder(control);
            _preview.SetProperties(control);
        }

        public void ClearCbxCurrentContolItemsSource()
        {
            // Any selection is dropped, so ChangeControl receives null and returns.
            cbxCurrentControl.ItemsSource = null;
        }
    }
}
