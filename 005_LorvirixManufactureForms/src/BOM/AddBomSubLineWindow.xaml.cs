/*
 * Window for adding a line beneath an existing BOM line. It takes the first BOMLine among the
 * objects passed in as the parent. At construction it builds two object controls in gridRoot, one
 * for the parent and one for a new empty BOMLine. The remaining handlers only toggle the quantity
 * and scrap spinners with their check boxes and close the window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Wpf.UiControls;
using Item = Lorvirix.Manufacture.Business.Item;

namespace Lorvirix.Manufacture.Forms.BOM
{
    /// <summary>
    /// Interaction logic for AddBomSubLineWindow.xaml
    /// </summary>
    public partial class AddBomSubLineWindow
    {
        private readonly IEnumerable<object> _businessObjects;
        private readonly BOMLine _parentLine;
        private readonly BOMLine _line;
        
        public AddBomSubLineWindow(IEnumerable<object> objects) : base("AddBomSubLineWindow")
        {
            if (objects != null)
                _businessObjects = objects;

            InitializeComponent();

            // The parent defaults to a new BOMLine, so the parent control is always built even
            // when no BOMLine is passed.
            _parentLine = new BOMLine();

            if (_businessObjects != null)
            {
                var bomLines = _businessObjects.OfType<BOMLine>();

                // Checking Any first keeps the default parent when the objects contain no BOMLine.
                if (bomLines.Any())
                    _parentLine = bomLines.FirstOrDefault();
            }

            gridRoot.Children.Add(CreateUiObjectControl(_parentLine, "uiObjectParent", 0, 1, false));
            _line = new BOMLine();
            // The new line gets its own control after the parent's, built with true as the last
            // argument where the parent's uses false.
            gridRoot.Children.Add(CreateUiObjectControl(_line, "UiObject", 1, 1, true));
        }

        #region Methods

        /// <summary>
        /// Each check box enables its spinner when ticked and disables it when cleared.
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


        #endregion
    }
}
