/*
 * Provides attached-property and command helpers for editing pivot grid cells in place. Setting
 * LostFocusCommand on an element hooks its LostFocus event so the command runs with the element as
 * its parameter. StartEdit puts a non-total cell into in-place editing, and Tab moves to the next
 * cell and starts editing it. Enter spreads the change of a cell's value over the source rows
 * behind that cell, then refreshes the grid.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.PivotGrid.Internal;
using Worm.Ui.Core;

// ReSharper disable once CheckNamespace
namespace Worm.Ui.Wpf.UiControls
{
    public class UiPivotGridCellEditUtils
    {
        public static readonly DependencyProperty LostFocusCommandProperty;

        static UiPivotGridCellEditUtils()
        {
            LostFocusCommandProperty =
                DependencyProperty.RegisterAttached("LostFocusCommand", typeof(ICommand),
                    typeof(UiPivotGridCellEditUtils),
                    new PropertyMetadata(OnLostFocusCommandPropertyChanged));
        }

        public static ICommand GetLostFocusCommand(DependencyObject obj)
        {
            return (ICommand) obj.GetValue(LostFocusCommandProperty);
        }

        public static void SetLostFocusCommand(DependencyObject obj, object value)
        {
            obj.SetValue(LostFocusCommandProperty, value);
        }

        /// <summary>
        /// Subscribes when a command is set and unsubscribes when it is cleared; elements that are
        /// not UIElements are ignored.
        /// </summary>
        private static void OnLostFocusCommandPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var ui = obj as UIElement;
            if (ui == null)
            {
                return;
            }

            if (e.NewValue == null)
            {
                ui.LostFocus -= MainWindowLostFocus;
            }
            else
            {
                ui.LostFocus += MainWindowLostFocus;
            }
        }

        /// <summary>
        /// The command is read from the sender at event time, so whichever value is currently
        /// attached is the one executed.
        /// </summary>
        private static void MainWindowLostFocus(object sender, RoutedEventArgs e)
        {
            ((ICommand) ((DependencyObject) sender).GetValue(LostFocusCommandProperty)).Execute(sender);
        }


        /// <summary>
        /// Each access creates a new DelegateCommand, and the command parameter must be the cell's
        /// TextEdit.
        /// </summary>
        public static ICommand Enter => new DelegateCommand<object>(EditValue);
        public static ICommand Tab => new DelegateCommand<object>(MoveFocus);
        public static ICommand StartEdit => new DelegateCommand<object>(TextEditMouseDown);

        private static void TextEditMouseDown(object sender)
        {
            var cell = sender as TextEdit;
            if (!(cell?.DataContext is CellsAreaItem item))
            {
                return;
            }

            // Total cells are never switched into edit mode.
            if (item.IsTotalAppearance)
            {
                return;
            }

            cell.EditMode = EditMode.InplaceActive;
        }

        private static void MoveFocus(object sender)
        {
            var cell = sender as TextEdit;
            if (cell == null || !(cell.DataContext is CellsAreaItem))
            {
                return;
            }

            cell.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            // After focus moves, the element now focused in the pivot grid's focus scope is put
            // into edit mode; it is ignored if it is not a TextEdit cell.
            TextEditMouseDown(FocusManager.GetFocusedElement(
                (PivotGridControl) ((DependencyObject) sender).GetValue(PivotGridControl.PivotGridProperty)));
        }

        private static void EditValue(object sender)
        {
            var cell = sender as TextEdit;
            if (cell == null || !(cell.DataContext is CellsAreaItem item))
            {
                return;
            }

            // Both the typed value and the cell's current value must parse as decimals; otherwise
            // nothing changes.
            if (cell.EditValue == null || !decimal.TryParse(cell.EditValue.ToString(), out var newValue))
            {
                return;
            }

            if (item.Value == null || !decimal.TryParse(item.Value.ToString(), out var oldValue))
            {
                return;
            }

            var grid = WpfProvider.FindVisualParent<PivotGridControl>(cell);
            var field = item.Field;
            // The drill-down source lists the underlying rows behind this cell, and each of them
            // has its field rescaled below.
            var ds = grid.CreateDrillDownDataSource(item.ColumnIndex, item.RowIndex);

            var diff = newValue - oldValue;
            var type = UiHelper.GetGenericObjectType(grid.DataSource);
            var uiGrid = LayoutHelper.FindParentObject<UiPivotGridBaseControl>(grid);
            if (uiGrid == null)
            {
                return;
            }

            var fieldType = uiGrid.GetFieldDataType(type, field);
            // Non-numeric fields skip the loop, so Enter then only refreshes the grid.
            if (UiHelper.IsNumericType(fieldType))
            {
                for (var i = 0; i < ds.RowCount; i++)
                {
                    var subCnt = ds[i][field];
                    // diff equals newValue only when oldValue is 0, which avoids dividing by zero.
                    // In that case the difference is split evenly: going from 0 to 10 over 4 rows
                    // gives 2.5 for each zero row. Otherwise every row scales by the ratio, so
                    // going from 100 to 120 gives 0.2 and a row of 30 becomes 36.
                    if (UiHelper.IsIntegerType(fieldType))
                    {
                        // For integer fields the ratio stays decimal and only the scaled result is
                        // rounded to an int.
                        var cnt = diff == newValue
                                ? diff / ds.RowCount
                                : diff / oldValue;
                        var subCntInt = Convert.ToInt32(subCnt);
                        // Convert.ToInt32 rounds halves to even, so a share of 2.5 becomes 2 and 7
                        // × 1.2 = 8.4 becomes 8.
                        ds[i][field] = subCntInt == 0
                            ? Convert.ToInt32(cnt)
                            : Convert.ToInt32(subCntInt * (1 + cnt));
                    }
                    else
                    {
                        var cnt = diff == newValue
                            ? diff / ds.RowCount
                            : diff / oldValue;
                        var subCntDecimal = Convert.ToDecimal(subCnt);
                        ds[i][field] = subCntDecimal == decimal.Zero
                            ? cnt
                            : subCntDecimal * (decimal.One + cnt);
                    }
                }
            }

            // The refresh makes the grid show the rewritten rows.
            grid.RefreshData();
        }
    }
}
