/*
 * Dialog that adds a component line to a bill of materials of any of four kinds. Each of the four
 * AddLine overrides hands AddLines a factory that builds a BOMLine tied to its BOM kind. AddLines
 * decides where the line hangs: under each routing line of the chosen Process, or else under the
 * parent line passed to the window. AddLine then copies item, quantity and scrap from the form
 * before BOMLine.AddTreeLine stores the line. The Item and Process properties are the binding
 * targets of the two lookup controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid.LookUp;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;
using Item = Lorvirix.Manufacture.Business.Item;

namespace Lorvirix.Manufacture.Forms.BOM
{
    /// <summary>
    /// Interaction logic for AddBomLineWindow.xaml
    /// </summary>
    public partial class AddBomLineWindow
    {
        /// <summary>
        /// First BOMLine among the objects passed in, or null. When set, it becomes the parent of
        /// lines added without a Process and limits what the Process lookup offers.
        /// </summary>
        private readonly BOMLine _parentLine;
        private Process process;

        public AddBomLineWindow(IEnumerable<object> objects) : base("AddBomLineWindow")
        {
            // A null argument leaves _businessObjects as it was, and the parent lookup below then
            // runs only if that value is not null.
            if (objects != null)
                _businessObjects = objects;

            InitializeComponent();
            // Both lookups show the Shortcut of their value; their DataContext is set to this
            // window when it loads.
            uocItem.ControlTemplate = new UiObject { Context = "Item", Binding = "Shortcut" };
            uocProcess.ControlTemplate = new UiObject { Context = "Process", Binding = "Shortcut" };

            if (_businessObjects != null)
                _parentLine = _businessObjects.OfType<BOMLine>().FirstOrDefault();
             
            // The sub-lines check box is shown only when multi-level BOMs are enabled in the
            // module settings.
            checkSubLines.Visibility = ManufactureModule.Settings.UseMultiLevelBOM ? Visibility.Visible : Visibility.Collapsed;
        }

        public Process Process
        {
            get => process;
            set
            {
                // Choosing the same process again neither reassigns it nor raises a change
                // notification.
                if (Equals(value, process)) return;
                process = value;
                OnPropertyChanged("Process");
            }
        }

        private Item item;
        public Item Item
        {
            get => item;
            set
            {
                if (Equals(value, item)) return;
                item = value;
                OnPropertyChanged("Item");
            }
        }
        
        protected override Result Validate()
        {
            // Checks the quantity and scrap inputs and the chosen Item through the base helper.
            return Validate(checkQty, checkScrap, spinQuantity, spinScrap, Item);
        }

        /// <summary>
        /// Create new lines
        /// </summary>
        /// <param name="bom"></param>
        /// <param name="createLine"></param>
        /// <returns></returns>
        private Result AddLines(IBOM bom, Func<BOMLine> createLine)
        {
            var result = new Result();
            var newLine = createLine();
            
            // With a Process chosen, AddLine is called once per routing line of that process in
            // this BOM, with ParentId set to that routing line's Id, and the results are summed.
            if (Process != null)
            {
                var bomRoutingLines = bom.RoutingLines.Where(rl => rl.ProcessId == Process.Id).ToArray();

                if (bomRoutingLines.Any())
                {
                    foreach (var item in bomRoutingLines)
                    {
                        item.Reload(true);
                        newLine.ParentId = item.Id;

                        result += AddLine(bom, newLine);
                    }
                }
                else
                {
                    // With no matching routing line, an error naming the process and the BOM is
                    // returned and nothing is added.
                    return new Result().AddError($"Brak procesu {Process.Shortcut} w strukturze"+ bom.Shortcut);
                }
            }
            else
            {
                // Without a Process, a parent line given to the window passes on its Level and Id;
                // otherwise the line keeps the factory's values.
                if (_parentLine != null)
                {
                    newLine.Level = _parentLine.Level;
                    newLine.ParentId = _parentLine.Id;
                }

                result += AddLine(bom, newLine);
            }
            
            return result;
        }

        /// <summary>
        /// Add new line
        /// </summary>
        /// <param name="bom"></param>
        /// <param name="newLine"></param>
        /// <returns></returns>
        private Result AddLine(IBOM bom, BOMLine newLine)
        {
            // Quantity and scrap are copied only when their check boxes are ticked; when unticked,
            // the line keeps whatever the factory gave it.
            if (checkQty.IsChecked == true)
                newLine.Quantity = spinQuantity.Value;

            if (checkScrap.IsChecked == true)
                newLine.Scrap = spinScrap.Value;

            newLine.Item = Item;
            // Every line added here is flagged as an input and not as an output.
            newLine.Input = true;
            newLine.Output = false;

            // The third argument tells AddTreeLine whether the sub-lines check box is ticked.
            var result = BOMLine.AddTreeLine(bom, newLine, checkSubLines.IsChecked == true);

            return result;
        }

        protected override Result AddLine(Business.BOM bom)
        {
            // For a plain BOM the new line also takes the Id of the BOM's work order line, or
            // DbObject.NullId when there is none.
            return AddLines(bom, () => new BOMLine { BOM = bom, WorkOrderLineId = bom.WorkOrderLine != null ? bom.WorkOrderLine.Id : DbObject.NullId });
        }

        protected override Result AddLine(CalculatedBOM calculatedBom)
        {
            return AddLines(calculatedBom, () => new BOMLine {CalculatedBOM = calculatedBom, Item = Item});
        }

        protected override Result AddLine(WorkOrderBOM workOrderBom)
        {
            return AddLines(workOrderBom, () => new BOMLine { WorkOrderBOM = workOrderBom });
        }

        protected override Result AddLine(PhantomBOM phantomBom)
        {
            return AddLines(phantomBom, () => new BOMLine { PhantomBOM = phantomBom });
        }

        private void AddBomLineWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Both lookups bind to this window, so their selections go to the Item and Process
            // properties.
            uocItem.DataContext = uocProcess.DataContext = this;
        }
        
        private void Porcess_Uoc_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Shared lookup setup runs first; the rest applies only when a parent line was passed
            // in.
            Uoc_OnLoaded(sender, e);

            if (_parentLine != null)
            {
                var uoc = (UiObjectControl)sender;
                uoc.IsInited = true;

                if (uoc.Editor is LookUpEdit lookUpEdit)
                {
                    // The Process lookup then offers only the processes of the routing lines of
                    // the parent's base BOM.
                    lookUpEdit.ItemsSource = _parentLine.BaseBom.RoutingLines.Select(rl => rl.Process);
                }
            }
        }
    }
}
