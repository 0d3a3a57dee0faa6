/*
 * Dialog that applies UpdateItem to each given item, with four per-user switches choosing what
 * that update covers. The switches are properties backed by stored settings for the logged-in
 * user, and each defaults to true. DataContext is set to the window, so the view binds to these
 * switches and to ItemsCount. The results of all updates are added onto the Result passed in by
 * the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Authentication;
using Worm.Settings;
using Worm.Ui.Wpf;

namespace Lorvirix.Manufacture.Forms.BOM
{
    /// <summary>
    /// Interaction logic for UpdateItemWindow.xaml
    /// </summary>
    public partial class UpdateItemWindow : UiBaseWindow
    {
        private readonly IEnumerable<Item> _items;
        private Result _result;

        public UpdateItemWindow(IEnumerable<Item> items, Result result) : base("UpdateItemWindow")
        {
            _items = items;
            _result = result;

            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Each access reads or writes the setting through Setting at once, and nothing is cached
        /// in the window.
        /// </summary>
        public bool UpdateBomShortcut
        {
            get { return Setting.GetValue(Session.LoggedUser, nameof(UpdateBomShortcut), true); }
            set { Setting.SetValue(Session.LoggedUser, nameof(UpdateBomShortcut), value); }
        }

        public bool UpdateBomName
        {
            get { return Setting.GetValue(Session.LoggedUser, nameof(UpdateBomName), true); }
            set { Setting.SetValue(Session.LoggedUser, nameof(UpdateBomName), value); }
        }

        public bool UpdateBomLineShortcut
        {
            get { return Setting.GetValue(Session.LoggedUser, nameof(UpdateBomLineShortcut), true); }
            set { Setting.SetValue(Session.LoggedUser, nameof(UpdateBomLineShortcut), value); }
        }

        public bool UpdateBomLineName
        {
            get { return Setting.GetValue(Session.LoggedUser, nameof(UpdateBomLineName), true); }
            set { Setting.SetValue(Session.LoggedUser, nameof(UpdateBomLineName), value); }
        }

        public int ItemsCount
        {
            // Enumerates _items again on every read.
            get { return _items.Count(); }
        }

        private void BtnUpdateClick(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before the loop runs. Every item is then updated and each result
            // is added to _result, and a failed update does not stop the loop.
            DialogResult = true;
            foreach (var item in _items)
            {
                _result += item.UpdateItem(UpdateBomShortcut, UpdateBomName, UpdateBomLineShortcut,
                    UpdateBomLineName);
            }
        }

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
