/*
 * Contract for a bindable item that carries read, update, delete and create rights and a read-only
 * flag, with hooks for editor value changes and property-change notification.
 */
namespace Worm.Ui.Usability
{
    using System.ComponentModel;
    using DevExpress.Xpf.Editors;

    public interface IPermissionItem : INotifyPropertyChanged
    {
        bool HasReadRight { get; set; }
        bool HasUpdateRight { get; set; }
        bool HasDeleteRight { get; set; }
        bool HasCreateRight { get; set; }

        void OnEditValueChanged(IPermissionItem permItem, EditValueChangedEventArgs e);

        bool IsReadOnly { get; }

        void OnPropertyChanged(string propertyName);
    }
}
