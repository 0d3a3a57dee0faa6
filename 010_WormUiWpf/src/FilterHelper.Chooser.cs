using System.Collections;
using System.Linq;
using System.Windows;
using Worm.Ui.Wpf.Forms;

namespace Worm.Ui.Wpf
{
    internal static partial class FilterHelper
    {
        /// <summary>
        /// "Wybierz z listy" of a filter's value list: the values are shown in the choose window
        /// and the chosen one (or, when every value is chosen, all) is selected in the list.
        /// </summary>
        internal static void ButtonEditOnDefaultButtonClick(IFilterComob filterComob, Window owner)
        {
            var items = (filterComob.ItemsSource as IEnumerable)?.Cast<object>().ToList();
            if (items == null || items.Count == 0)
                return;
            var window = new UiChooseWindow(owner, items, null, filterComob.MultiChoose);
            if (!window.Succeed)
                return;
            window.ElementChoosed += (s, chosen) =>
            {
                var selected = chosen is IList list ? list.Cast<object>().ToList() : new[] { chosen }.ToList();
                if (filterComob.MultiChoose && selected.Count == items.Count)
                    filterComob.SelectAllItems();
                else if (selected.Count > 0)
                    filterComob.SelectedIndex = items.IndexOf(selected[0]);
            };
            window.ShowDialog();
        }
    }
}
