using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Worm.Ui.Usability.Forms
{
    /// <summary>Exports the rows of the chosen tables to an XML file (read back by "Import danych").</summary>
    public class ExportXmlWindow : Window
    {
        private readonly ListBox _tables = new ListBox { Margin = new Thickness(8) };

        public ExportXmlWindow(Window owner)
        {
            Owner = owner;
            Title = "Eksport danych do XML";
            Width = 420;
            Height = 520;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            foreach (var adapter in Factory.RegisteredAdapters.Where(a => !a.IsReadOnly).OrderBy(a => a.ObjectType.Name))
                _tables.Items.Add(new CheckBox { Content = adapter.ObjectType.Name, Tag = adapter });

            var export = new Button { Content = "Eksportuj...", Margin = new Thickness(8), Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Right };
            export.Click += (s, e) => Export();
            var panel = new DockPanel();
            DockPanel.SetDock(export, Dock.Bottom);
            panel.Children.Add(export);
            panel.Children.Add(_tables);
            Content = panel;
        }

        private void Export()
        {
            var adapters = _tables.Items.OfType<CheckBox>().Where(c => c.IsChecked == true).Select(c => (TableAdapter)c.Tag).ToList();
            if (!adapters.Any())
            {
                MessageBox.Show(this, "Zaznacz tabele do eksportu.", Title, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var dialog = new SaveFileDialog { Filter = "Pliki XML|*.xml", DefaultExt = ".xml" };
            if (dialog.ShowDialog(this) != true)
                return;
            Log.Add(DbXmlWriter.Save(dialog.FileName, adapters), true);
            Close();
        }
    }
}
