/*
 * Lets the user pick a source item and a destination item, then swaps the source for the
 * destination in the matching lines of the BOM objects handed to the window. The constructor
 * builds two item pickers bound to unsaved BOMLine holders and places them in gridRoot. The
 * replace button validates those picks and the optional quantity and scrap edits through the base
 * class. It then runs ReplaceBomLine for each BOM, CalculatedBOM, WorkOrderBOM and PhantomBOM
 * among the objects, collecting the messages from the line saves into one Result that is shown
 * before the window closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;
using Result = Worm.Result;

namespace Lorvirix.Manufacture.Forms.BOM
{
    /// <summary>
    /// Interaction logic for ReplaceBomLineWindow.xaml
    /// </summary>
    public partial class ReplaceBomLineWindow : UiBaseWindowEx
    {
        /// <summary>
        /// Objects the window was opened for. This stays null when the constructor gets null, and
        /// then the replace button changes no lines.
        /// </summary>
        private readonly IEnumerable<object> _businessObjects;

        /// <summary>
        /// Holder lines used only as the pickers' bound objects. The chosen items are read back
        /// from their ItemId and Item, and the holders themselves are never saved.
        /// </summary>
        private readonly BOMLine _srcLine;
        private readonly BOMLine _dstLine;

        public ReplaceBomLineWindow(IEnumerable<object> objects) : base("ReplaceBomLineWindow")
        {
            if (objects != null)
            {
                _businessObjects = objects;
            }

            // Must run before the pickers are added, because it creates gridRoot and the check and
            // spin editors that the handlers and validation use.
            InitializeComponent();

            _srcLine = new BOMLine();
            _dstLine = new BOMLine();

            var uiSourceObject = new UiObject
            {
                Binding = "Shortcut",
                Name = "uiSourceObject",
                HorizontalAlignment = UiHorizontalAlignment.Stretch,
                Width = "200",
                Height = "25",
                Context = "Item"
            };
            // The source picker goes in row 0, column 1 of gridRoot, and the destination picker
            // below it goes in row 1.
            var controlSource = new UiObjectControl(uiSourceObject, _srcLine);
            Grid.SetRow(controlSource, 0);
            Grid.SetColumn(controlSource, 1);
            
            var uiDestObject = new UiObject
            {
                Binding = "Shortcut",
                Name = "uiDestObject",
                HorizontalAlignment = UiHorizontalAlignment.Stretch,
                Width = "200",
                Height = "25",
                Context = "Item"
            };
            var controlDest = new UiObjectControl(uiDestObject, _dstLine);
            Grid.SetRow(controlDest, 1);
            Grid.SetColumn(controlDest, 1);
            
            gridRoot.Children.Add(controlSource);
            gridRoot.Children.Add(controlDest);
        }

        /// <summary>
        /// The check boxes only enable or disable their spin editors. Whether a value is applied is
        /// decided again from IsChecked in ReplaceBomLine.
        /// </summary>
        private void CheckQtyUnchecked(object sender, RoutedEventArgs e)
        {
            spinQuantity.IsEnabled = false;
        }

        private void CheckQtyChecked(object sender, RoutedEventArgs e)
        {
            spinQuantity.IsEnabled = true;
        }

        private void CheckScrapChecked(object sender, RoutedEventArgs e)
        {
            spinScrap.IsEnabled = true;
        }

        private void CheckScrapUnchecked(object sender, RoutedEventArgs e)
        {
            spinScrap.IsEnabled = false;
        }

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Passes this window's editors and holder lines to the base-class check. That check
        /// reports an error when either item is missing, when quantity is ticked but not above 0,
        /// or when scrap is ticked but negative.
        /// </summary>
        private Result Validate()
        {
            return Validate(checkQty, checkScrap, spinQuantity, spinScrap, _srcLine, _dstLine);
        }

        private Result ReplaceBomLine(IBOM bom)
        {
            var result = new Result();

            // Loads the lines of this BOM that are input lines, are not Special, and use the
            // source item.
            var lines = DbObject<BOMLine>
                .Where(line => line.Type != BOMLineType.Special 
                    && line.Input == true 
                    && line.BOMId == bom.Id 
                    && line.ItemId == _srcLine.ItemId)
                .Load();

            if (!lines.Any())
            {
                result.AddWarning($"Nie znaleziono indeksu '{_srcLine.Item.Shortcut}' w strukturze '{bom.Shortcut}'.");
            }
            else
            {
                foreach (var line in lines)
                {
                    // A line with child lines is left unchanged with a warning, and the loop moves
                    // on to the next match.
                    if (line.Children.Any())
                    {
                        result.AddWarning(
                            $"Nie można zamienić indeksu {_srcLine.Item.Shortcut} w struktrze {bom.Shortcut}, ponieważ zawiera składniki podrzędne!");
                        continue;
                    }

                    // Quantity and scrap are overwritten only when their boxes are ticked;
                    // otherwise the line keeps its old values. For example, with quantity ticked
                    // at 2 and scrap unticked, a line with quantity 5 and scrap 3 becomes quantity
                    // 2 and scrap 3.
                    line.Item = _dstLine.Item;
                    if (checkQty.IsChecked.Value)
                    {
                        line.Quantity = spinQuantity.Value;
                    }

                    if (checkScrap.IsChecked.Value)
                    {
                        line.Scrap = spinScrap.Value;
                    }

                    var r = line.Save();
                    if (r.Succeed)
                    {
                        result.AddInfo(
                            $"Zamiana indeksów '{_srcLine.Item.Shortcut}' na '{_dstLine.Item.Shortcut}' w strukturze '{bom.Shortcut}' powiodła się.");
                    }

                    // Appended whether or not the save succeeded, so save errors reach the summary
                    // shown to the user.
                    result.Append(r);
                }
            }

            // Reloads the BOM after all of its matching lines are handled, including when nothing
            // matched.
            bom.Reload(true);

            return result;
        }

        private void BtnReplaceClick(object sender, RoutedEventArgs e)
        {
            // On failure the errors are shown and the window stays open so the picks can be
            // corrected. On success the window closes after any collected messages are shown.
            var result = Validate();
            if (result.Succeed)
            {
                if (_businessObjects != null)
                {
                    // Each of the four BOM kinds is filtered out of the objects by type and then
                    // handled the same way through ReplaceBomLine.
                    var boms = _businessObjects.OfType<Business.BOM>();
                    if (boms.Any())
                    {
                        foreach (var bom in boms)
                        {
                            result.Append(ReplaceBomLine(bom));
                        }
                    }

                    var calculatedBoms = _businessObjects.OfType<CalculatedBOM>();
                    if (calculatedBoms.Any())
                    {
                        foreach (var calculatedBom in calculatedBoms)
                        {
                            result.Append(ReplaceBomLine(calculatedBom));
                        }
                    }

                    var workOrderBoms = _businessObjects.OfType<WorkOrderBOM>();
                    if (workOrderBoms.Any())
                    {
                        foreach (var workOrderBom in workOrderBoms)
                        {
                            result.Append(ReplaceBomLine(workOrderBom));
                        }
                    }

                    var phantomBoms = _businessObjects.OfType<PhantomBOM>();
                    if (phantomBoms.Any())
                    {
                        foreach (var phantomBom in phantomBoms)
                        {
                            result.Append(ReplaceBomLine(phantomBom));
                        }                        
                    }
                }
                
                // The summary dialog appears only when some warning, info or error was collected.
                if (result.HasMessages)
                {
                    UiResultWindow.ShowDialog(result);
                }
                
                Close();
                return;
            }

            UiResultWindow.ShowDialog(result);
        }
    }
}
