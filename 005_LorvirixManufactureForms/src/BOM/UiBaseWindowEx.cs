/*
 * Base window for the BOM dialogs that adds shared helpers: building an item picker placed in a
 * grid cell, and validating item selection together with optional quantity and scrap edits. Both
 * public Validate overloads add their own missing-item errors first. They then merge in the result
 * of the private quantity and scrap check, so every caller gets the same numeric rules.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.UiControls;

namespace Lorvirix.Manufacture.Forms.BOM
{
    public class UiBaseWindowEx : UiBaseWindow
    {
        protected UiBaseWindowEx(string name) : base(name)
        {
        }

        protected UiBaseWindowEx()
        {
        }

        /// <summary>
        /// Builds a picker for line with the same settings ReplaceBomLineWindow uses, enabled or
        /// disabled by isEnabled, and sets its grid row and column. Adding the picker to a grid is
        /// left to the caller.
        /// </summary>
        public UiObjectControl CreateUiObjectControl(BOMLine line, string name, int row = 0, int column = 1, bool isEnabled = true)
        {
            var uiObject = new UiObject
            {
                Binding = "Shortcut",
                Name = "uiObject",
                HorizontalAlignment = UiHorizontalAlignment.Stretch,
                Width = "200",
                Height = "25",
                Context = "Item"
            };
            var control = new UiObjectControl(uiObject, line)
            {
                IsEnabled = isEnabled
            };
            Grid.SetRow(control, row);
            Grid.SetColumn(control, column);
            return control;
        }

        public Result Validate(CheckEdit checkQty, CheckEdit checkScrap, SpinEdit spinQuantity, SpinEdit spinScrap,
            Item item)
        {
            var result = new Result();
            if (item == null)
            {
                result.AddError("Brak wybranego Indeksu!");
            }

            result += Validate(checkQty, checkScrap, spinQuantity, spinScrap);

            return result;
        }

        public Result Validate(CheckEdit checkQty, CheckEdit checkScrap, SpinEdit spinQuantity, SpinEdit spinScrap,
                        BOMLine srcLine, BOMLine dstLine)
        {
            var result = new Result();
            // An ItemId equal to DbObject.ZeroId counts as no item chosen. Source and destination
            // are checked separately, so both errors can appear together.
            if (srcLine.ItemId == DbObject.ZeroId)
            {
                result.AddError("Brak wybranego Indeksu źródłowego!");
            }

            if (dstLine.ItemId == DbObject.ZeroId)
            {
                result.AddError("Brak wybranego Indeksu docelowego!");
            }

            result += Validate(checkQty, checkScrap, spinQuantity, spinScrap);

            return result;
        }

        private Result Validate(CheckEdit checkQty, CheckEdit checkScrap, SpinEdit spinQuantity, SpinEdit spinScrap)
        {
            var result = new Result();

            // Unticked boxes skip these checks, and a null IsChecked counts as unticked. Quantity
            // must be above 0, while scrap may be 0: quantity 0 fails, scrap 0 passes, and scrap
            // -1 fails.
            if (checkQty.IsChecked.GetValueOrDefault() && spinQuantity.Value <= 0)
            {
                result.AddError("Brak podanej ilości składnika!");
            }

            if (checkScrap.IsChecked.GetValueOrDefault() && spinScrap.Value < 0)
            {
                result.AddError("Brak podanego % odpadu!");
            }

            return result;
        }

        /// <summary>
        /// Loaded handler that points the picker's DataContext at this window and fills its Content
        /// from CreateUiObject. A sender that is not a UiObjectControl is ignored.
        /// </summary>
        protected void Uoc_OnLoaded(object sender, RoutedEventArgs e)
        {
            var uoc = sender as UiObjectControl;
            if (uoc == null)
            {
                return;
            }
            uoc.DataContext = this;
            uoc.Content = uoc.CreateUiObject();
        }
    }
}
