using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Worm.Attachments;

namespace Worm.Ui.Wpf.Attachments
{
    /// <summary>
    /// The files attached to an object: add, open and delete them. In choose mode a double-click
    /// (or "Wybierz") picks SelectedAttachment and closes the dialog.
    /// </summary>
    public class AttachmentTab : UserControl
    {
        private readonly bool _chooseMode;
        private readonly ListBox _list = new ListBox();
        private readonly TextBlock _info = new TextBlock { Margin = new Thickness(4), Visibility = Visibility.Collapsed };
        private readonly StackPanel _buttons = new StackPanel { Orientation = Orientation.Horizontal };
        private IAttachable _attachable;

        public AttachmentTab(bool chooseMode)
        {
            _chooseMode = chooseMode;
            AddButton("Dodaj", Add);
            AddButton("Otwórz", () => SelectedAttachment?.OpenFile());
            AddButton("Usuń", Delete);
            if (chooseMode)
                AddButton("Wybierz", Choose);
            _list.MouseDoubleClick += (s, e) =>
            {
                if (_chooseMode)
                    Choose();
                else
                    SelectedAttachment?.OpenFile();
            };
            var panel = new DockPanel();
            DockPanel.SetDock(_buttons, Dock.Top);
            DockPanel.SetDock(_info, Dock.Top);
            panel.Children.Add(_buttons);
            panel.Children.Add(_info);
            panel.Children.Add(_list);
            Content = panel;
        }

        public Attachment SelectedAttachment => _list.SelectedItem as Attachment;

        public void SetGridContent(IAttachable attachable)
        {
            _attachable = attachable;
            _info.Visibility = Visibility.Collapsed;
            _buttons.IsEnabled = true;
            _list.ItemsSource = attachable?.Attachments.ToList();
        }

        /// <summary>Shown instead of the list when no single object is selected.</summary>
        public void SetInfoLabel(int count)
        {
            _attachable = null;
            _list.ItemsSource = null;
            _buttons.IsEnabled = false;
            _info.Text = count == 0 ? "Nie zaznaczono obiektu." : $"Zaznaczono {count} obiekty - wybierz jeden.";
            _info.Visibility = Visibility.Visible;
        }

        private void AddButton(string caption, System.Action action)
        {
            var button = new Button { Content = caption, Margin = new Thickness(2), Padding = new Thickness(6, 1, 6, 1) };
            button.Click += (s, e) => action();
            _buttons.Children.Add(button);
        }

        private void Add()
        {
            if (!(_attachable is IDbObject dbObject))
                return;
            if (dbObject.IsNew)
            {
                UiMessageBox.Show("Zapisz obiekt przed dodaniem załącznika.", "Załączniki", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var dialog = new OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog() != true)
                return;
            foreach (var file in dialog.FileNames)
            {
                var result = Attachment.Create(dbObject, file).Save();
                if (result.Fail)
                    Log.Add(result, true, true, false);
            }
            SetGridContent(_attachable);
        }

        private void Delete()
        {
            var attachment = SelectedAttachment;
            if (attachment == null || UiMessageBox.Show($"Usunąć załącznik '{attachment}'?", "Załączniki", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            var result = attachment.Delete();
            if (result.Fail)
                Log.Add(result, true, true, false);
            SetGridContent(_attachable);
        }

        private void Choose()
        {
            if (SelectedAttachment == null)
                return;
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.DialogResult = true;
                window.Close();
            }
        }
    }
}
