using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// Base of the role and user object-permission grids: bulk setting of the right flags and
    /// refreshing a row after its check box changes.
    /// </summary>
    public abstract class ObjectPermissions : UserControl, ICustomControl, INotifyPropertyChanged
    {
        private static readonly string[] RightNames =
            { nameof(IPermissionItem.HasReadRight), nameof(IPermissionItem.HasUpdateRight), nameof(IPermissionItem.HasDeleteRight), nameof(IPermissionItem.HasCreateRight) };

        private IPermissionItem _editedItem;

        public abstract bool IsReadOnly { get; set; }

        public string Caption => null;

        public void Connect(object obj, UiCustomControl uiCustomControl)
        {
        }

        public event UiCustomControlEventArgs Refresh;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// With a column (from its header menu) that right is set for every row; without one all
        /// rights are set for the selected rows. A null value inverts each right.
        /// </summary>
        protected void SetPermissionsRights(TableView view, string column, bool? newValue)
        {
            var grid = view.Grid;
            var byColumn = !string.IsNullOrEmpty(column);
            var rows = byColumn
                ? Enumerable.Range(0, grid.VisibleRowCount).Select(grid.GetRow)
                : grid.SelectedItems;
            var names = byColumn ? new[] { column } : RightNames;
            foreach (var item in rows.OfType<IPermissionItem>().Where(i => !i.IsReadOnly).ToList())
            {
                foreach (var property in names.Select(n => item.GetType().GetProperty(n)).Where(p => p?.PropertyType == typeof(bool) && p.CanWrite))
                {
                    property.SetValue(item, newValue ?? !(bool)property.GetValue(item));
                    item.OnPropertyChanged(property.Name);
                }
            }
            grid.RefreshData();
            Refresh?.Invoke();
        }

        protected void TvObjectPerm_OnShownEditor(object sender, EditorEventArgs e)
        {
            _editedItem = ((DataViewBase)sender).DataControl?.GetRow(e.RowHandle) as IPermissionItem;
            e.Editor.EditValueChanged += EditorOnEditValueChanged;
        }

        protected void TvObjectPerm_OnHiddenEditor(object sender, EditorEventArgs e)
        {
            e.Editor.EditValueChanged -= EditorOnEditValueChanged;
            _editedItem = null;
        }

        private void EditorOnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            _editedItem?.OnEditValueChanged(_editedItem, e);
        }
    }
}
