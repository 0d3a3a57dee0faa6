/*
 * Base class for grid cell template selectors that build their templates in code from
 * FrameworkElementFactory trees. A subclass first calls InitializeAndValidate to capture the cell
 * data and the container. It then calls CreateGridElement to get a two-column Grid holder and
 * CreateFrameworkElement to get an editor that sits in the second column. The captured _cell is
 * shared state between these calls, because CreateFrameworkElement reads the column field name and
 * row object from it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace Worm.Ui.Wpf.UiControls
{
    public abstract class CellTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Set by InitializeAndValidate and read by CreateFrameworkElement and subclasses, so it
        /// always describes the cell from the latest selection.
        /// </summary>
        protected GridCellData _cell;
        private FrameworkElement _presenter;

        protected virtual bool InitializeAndValidate(object item, DependencyObject container)
        {
            _cell = item as GridCellData;
            _presenter = container as FrameworkElement;
            // Succeeds when at least one of the two casts gives a non-null value.
            return _cell != null || _presenter != null;
        }

        /// <summary>
        /// Picks the editor by type. BoolType gives a CheckEdit, DataTimeType gives a DateEdit, and
        /// StringType gives a TextBlock when read-only or a borderless TextEdit otherwise.
        /// Read-only editors bind OneWay and, apart from the TextBlock, set IsReadOnly. Editable
        /// ones bind TwoWay to the column's field name. Any other type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected FrameworkElementFactory CreateFrameworkElement(FrameworkElementType type, bool isReadOnly)
        {
            FrameworkElementFactory editedCell;
            switch (type)
            {
                case FrameworkElementType.BoolType:
                    editedCell = new FrameworkElementFactory(typeof(CheckEdit), "PART_CellEditor");
                    if (isReadOnly )editedCell.SetValue(BaseEdit.IsReadOnlyProperty, true);
                    editedCell.SetBinding(CheckEdit.IsCheckedProperty, new Binding(_cell.Column.FieldName) { Mode = isReadOnly ? BindingMode.OneWay : BindingMode.TwoWay });
                    break;
                case FrameworkElementType.StringType:
                    if (isReadOnly)
                    {
                        // A plain TextBlock is used for read-only text because it needs no editor
                        // and cannot be edited.
                        editedCell = new FrameworkElementFactory(typeof(TextBlock), "PART_CellEditor");
                        editedCell.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                        editedCell.SetBinding(TextBlock.TextProperty, new Binding(_cell.Column.FieldName) { Mode = BindingMode.OneWay });
                    }
                    else
                    {
                        editedCell = new FrameworkElementFactory(typeof(TextEdit), "PART_CellEditor");
                        editedCell.SetBinding(BaseEdit.EditValueProperty, new Binding(_cell.Column.FieldName) { Mode = BindingMode.TwoWay });
                        editedCell.SetValue(BaseEdit.ShowBorderProperty, false);
                        editedCell.SetValue(TextEditBase.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                    }

                    break;
                case FrameworkElementType.DataTimeType:
                    editedCell = new FrameworkElementFactory(typeof(DateEdit), "PART_CellEditor");
                    editedCell.SetBinding(DateEdit.DateTimeProperty, new Binding(_cell.Column.FieldName) { Mode = isReadOnly ? BindingMode.OneWay : BindingMode.TwoWay });
                    if (isReadOnly) editedCell.SetValue(BaseEdit.IsReadOnlyProperty, true);

                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
            // Makes the field-name bindings resolve against the row object rather than against the
            // cell data.
            editedCell.SetValue(FrameworkElement.DataContextProperty, _cell.RowData.Row);
            // Column 1 is the second column of the grid built by CreateGridElement, leaving column
            // 0 for the subclass's own element.
            editedCell.SetValue(Grid.ColumnProperty, 1);
            return editedCell;
        }

        /// <summary>
        /// Widths come from the caller; the progress selector, for example, passes 70 pixels and
        /// Auto. The column definitions are appended as children of the grid factory.
        /// </summary>
        protected static FrameworkElementFactory CreateGridElement(GridLength firstColumnWidth, GridLength secondColumnWidth)
        {
           
            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid), "CustomCellContentHolder");
            FrameworkElementFactory col1Def = new FrameworkElementFactory(typeof(ColumnDefinition), "col1");
            FrameworkElementFactory col2Def = new FrameworkElementFactory(typeof(ColumnDefinition), "col2");
            col1Def.SetValue(ColumnDefinition.WidthProperty, firstColumnWidth);
            col2Def.SetValue(ColumnDefinition.WidthProperty, secondColumnWidth);
            grid.AppendChild(col1Def);
            grid.AppendChild(col2Def);
            return grid;
        }
    }
}
