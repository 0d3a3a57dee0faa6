using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// One row of the menu permission tree: a group or an item with the right the edited role or
    /// user has to it.
    /// </summary>
    public abstract class MenuPermissionItem : INotifyPropertyChanged
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public int Permission { get; set; }
        public TemplateType Type { get; set; }
        public int Priority { get; set; }
        public string Name { get; set; }
        public string ViewName { get; set; }

        /// <summary>Read from the stored rights; a write is refused while the item is read-only.</summary>
        public AccessRights Right
        {
            get => AggregatePermissions();
            set
            {
                if (!IsReadOnly)
                    SetPermValue(value);
            }
        }

        public virtual SolidColorBrush ItemColor => new SolidColorBrush(Colors.Black);
        public virtual FontWeight FontWeight => FontWeights.Normal;

        protected abstract RolePermission RolePermission { get; }
        internal abstract bool IsReadOnly { get; }
        internal abstract AccessRights AggregatePermissions();
        protected internal abstract void SetPermValue(AccessRights accessRights, bool skip = false);

        /// <summary>Cancels the change in the rights editor of a read-only item.</summary>
        public void OnEditValueChanging(EditValueChangingEventArgs e)
        {
            e.IsCancel = IsReadOnly;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
