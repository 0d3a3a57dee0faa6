/*
 * Supplies the fixed items for a date column's filter drop-down: an optional show-all entry plus
 * blank and non-blank entries. A date counts as blank when it is null or empty, or when it equals
 * DbProvider.DefaultNotNullDbDateTime. Each entry carries its criteria in the EditValue of a
 * nested CustomComboBoxItem.
 */
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Grid;
using Worm.Provider;

namespace Worm.Ui.Wpf.UiControls
{
    public class DateListColumnFilterInfo : ListColumnFilterInfo
    {
        public DateListColumnFilterInfo(ColumnBase column) : base(column)
        {
        }

        private GridColumnEx GridColumn => Column as GridColumnEx;

        protected override List<object> GetDefaultItems(bool addShowAllItem)
        {
            var items = new List<object>();
            if (addShowAllItem)
            {
                // The inner item has no criteria, so choosing this entry applies no date
                // condition.
                items.Add(new CustomComboBoxItem
                            {
                                DisplayValue = "(Wszystko)",
                                EditValue = new CustomComboBoxItem()
                            });
            }

            items.Add(new CustomComboBoxItem
                            {
                                DisplayValue = "(Puste)",
                                EditValue = new CustomComboBoxItem
                                {
                                    EditValue = GetCriteriaOperator(true)
                                }
                            });
            items.Add(new CustomComboBoxItem
                            {
                                DisplayValue = "(Niepuste)",
                                EditValue = new CustomComboBoxItem
                                {
                                    EditValue = GetCriteriaOperator(false)
                                }
                            });

            return items;
        }

        /// <summary>
        /// Blanks are matched by an Or of IsNullOrEmpty and equality with the default date.
        /// Non-blanks negate that whole Or, so a row must fail both conditions to be shown.
        /// </summary>
        private CriteriaOperator GetCriteriaOperator(bool isBlanks)
        {
            CriteriaOperator op = CriteriaOperator.Or(
                new FunctionOperator(FunctionOperatorType.IsNullOrEmpty, new OperandProperty(Column.FieldName)),
                new BinaryOperator(Column.FieldName, DbProvider.DefaultNotNullDbDateTime, BinaryOperatorType.Equal));

            if (!isBlanks)
                return op.Not();
            return op;
        }
    }
}
