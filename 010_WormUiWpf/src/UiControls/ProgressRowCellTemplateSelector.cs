/*
 * A cell template that shows a progress bar next to the cell's read-only text. Validation reads
 * the column's ProgressBinding, which names the row member holding the maximum, and its
 * UiColumn.Binding, which names the current value. SelectTemplate then reads the maximum once,
 * builds a 70-pixel bar column and an auto-width text column, and fills them. If validation fails,
 * or the maximum cannot be read as a decimal, the base template is returned instead.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace Worm.Ui.Wpf.UiControls
{
    internal class ProgressRowCellTemplateSelector : CellTemplateSelector
    {
        private string _actualValueColumnName;
        private object _row;

        private string _maxValueColumnName;

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!InitializeAndValidate(item, container))
                return base.SelectTemplate(item, container);
            double maxValue;
            try
            {
                // The member value must unbox as a decimal; null or any other type throws, and the
                // base template is used. For example, a decimal 200 becomes a maximum of 200.0.
                maxValue = Convert.ToDouble((decimal)TypeHelper.GetMemberValue(_row, _maxValueColumnName));
            }
            catch (Exception)
            {
                return base.SelectTemplate(item, container);
            }
            FrameworkElementFactory grid = CreateGridElement(new GridLength(70), GridLength.Auto);
            grid.AppendChild(CreateProgressBarElement(_actualValueColumnName, maxValue));
            grid.AppendChild(CreateFrameworkElement(FrameworkElementType.StringType, true));
            return new DataTemplate { VisualTree = grid };
        }

        protected override bool InitializeAndValidate(object item, DependencyObject container)
        {
            if (!base.InitializeAndValidate(item, container))
                return false;

            var column = (GridColumnEx)_cell.Column;
            _maxValueColumnName = column.ProgressBinding;
            _actualValueColumnName = column.UiColumn.Binding;
            _row = _cell.RowData.Row;
            // All three pieces are required; if any is missing, SelectTemplate falls back to the
            // base template.
            return !string.IsNullOrEmpty(_maxValueColumnName) && !string.IsNullOrEmpty(_actualValueColumnName) && _row != null;
        }

        /// <summary>
        /// The bar runs from 0 to the maximum read for this row, and its Value is bound to the
        /// current-value member on the same row. For example, a value of 50 with a maximum of 200
        /// fills a quarter of the bar.
        /// </summary>
        private FrameworkElementFactory CreateProgressBarElement(string actualValueBindingName, double maxValue)
        {
            FrameworkElementFactory progressBarEditCell = new FrameworkElementFactory(typeof(ProgressBarEdit), "progressBar");
            progressBarEditCell.SetValue(FrameworkElement.DataContextProperty, _row);
            progressBarEditCell.SetValue(RangeBaseEdit.MinimumProperty, 0.0);
            progressBarEditCell.SetValue(RangeBaseEdit.MaximumProperty, maxValue);
            progressBarEditCell.SetValue(FrameworkElement.HeightProperty, 16.0);
            progressBarEditCell.SetValue(ProgressBarEdit.IsPercentProperty, true);
            progressBarEditCell.SetBinding(RangeBaseEdit.ValueProperty, new Binding(actualValueBindingName));
            progressBarEditCell.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 2, 0));

            return progressBarEditCell;
        }
    }
}
