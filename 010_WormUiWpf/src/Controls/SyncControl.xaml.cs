/*
 * Moves UI view templates between the database and XML files on disk, acting on the rows selected
 * in the grSync grid. Each SyncItem pairs a database copy (DbView) and a disk copy (XmlView) of
 * one view under a template name, and either copy may be null. Export and ExportToFile group the
 * selected items by template and write one XML file per template through the shared static Export.
 * Import saves disk views into the database, and DelFromDatabase removes database views. Each
 * operation collects messages in a Result, passes them to Log, and then raises ViewsSynchronized
 * and ViewsChanged so the owner can refresh Views.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using MessageBox = System.Windows.MessageBox;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for SyncControl.xaml
    /// </summary>
    public partial class SyncControl : UserControl
    {
        public IEnumerable<SyncItem> Views
        {
            get => (IEnumerable<SyncItem>)GetValue(ViewsProperty);
            set => SetValue(ViewsProperty, value);
        }

        /// <summary>
        /// Holds every sync item, including unselected ones. Export reads it to find the other
        /// views of a template that must stay in the rebuilt file. The default is null.
        /// </summary>
        public static readonly DependencyProperty ViewsProperty = DependencyProperty.Register(nameof(Views), typeof(IEnumerable<SyncItem>), typeof(SyncControl), new PropertyMetadata(null));

        public SyncControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns an error when the view has no disk copy. Otherwise it saves the disk container
        /// under the item's template name with the file's modified date. It adds a navigation bar
        /// entry only for menu containers, and only after the save succeeds. ViewsSynchronized is
        /// raised once for each successful item, so Import raises it again after its loop.
        /// </summary>
        private Result SyncXmlToDatabase(SyncItem item)
        {
            var result = new Result();
            if (item.XmlView == null)
            {
                return result.AddError($"Widok '{item.TypeName}' nie istnieje na dysku twardym!");
            }

            var container = item.XmlView.Container;
            if (string.IsNullOrEmpty(container.Name))
            {
                // A container without a name gets a generated name with the "NAME" prefix before
                // it is stored.
                container.Name = StringExtension.GetUniqueName("NAME");
            }

            // Save reports failures through result, which is new here, so Fail reflects only this
            // save. Returning early keeps menu entries from being created for views that were not
            // stored.
            UserView.Save(container, item.TemplateName, item.XmlView.ModifiedDate, result);
            if (result.Fail)
            {
                return result;
            }

            if (container.IsMenuItem)
            {
                NavigationControl.CreateNavBarItem(container, container.Category);
            }

            OnTemplateSynchronized();
            return result;
        }

        /// <summary>
        /// Only raises ViewsChanged, so reloading the list is left to the event's handlers.
        /// </summary>
        public void RefreshList()
        {
            OnTemplateChanged();
        }

        public void Export()
        {
            if (UiMessageBox.Show("Czy na pewno chcesz wyeksportować zaznaczone widoki z bazy danych na dysk?", "Eksport szablonów", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;

            var path = GlobalSettings.TemplatesPath;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            var result = new Result();
            // Produces one file per template. For example, selected A and B in T1 and C in T2 give
            // T1.xml holding A and B, and T2.xml holding C.
            foreach (var items in grSync.SelectedItems.Cast<SyncItem>().GroupBy(si => si.TemplateName))
            {
                // Rebuilding the file drops every view not written from the database, so views
                // of this template that still exist on disk and are unselected or missing from
                // the database are carried over from their current file contents.
                var exists = Views.Where(si => si.TemplateName == items.Key).Except(items.Where(si => si.DbView != null)).Where(si => si.XmlView != null);

                var filePath = Path.Combine(path, items.Key + ".xml");
                // The file is rebuilt from scratch. The directory was created above, so the delete
                // has a folder to work in even when the file is absent.
                File.Delete(filePath);

                Export(items, filePath, result, exists);
            }

            Log.Add(result, true);

            OnTemplateSynchronized();
            OnTemplateChanged();
        }

        public void ExportToFile()
        {
            // Unlike Export, this does not carry over unselected views. For each existing file, No
            // skips that template. Cancel returns at once, so files already written stay on disk
            // and their messages are not logged.
            var dialog = FileDialog.Folder("Wybierz docelową lokalizację dla kopiowanych plików");
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            var path = dialog.SelectedPath;

            var result = new Result();
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                UiMessageBox.Show("Wybrana ścieżka jest nieprawidłowa!", "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            foreach (var items in grSync.SelectedItems.Cast<SyncItem>().GroupBy(si => si.TemplateName))
            {
                var filePath = Path.Combine(path, items.Key + ".xml");
                if (File.Exists(filePath))
                {
                    switch (UiMessageBox.Show($"Plik '{items.Key}' istnieje w podanej lokalizacji, czy zastąpić?",
                            "Plik już istnieje", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning))
                    {
                        case MessageBoxResult.No: continue;
                        case MessageBoxResult.Cancel: return;
                        case MessageBoxResult.Yes: File.Delete(filePath); break;
                    }
                }

                Export(items, filePath, result);
                result.AddInfo($"Pomyślnie wyeksportowano widoki do pliku '{items.Key}'");
            }

            Log.Add(result, true);
        }

        /// <summary>
        /// Items without a database copy produce a warning and are left out. Carried-over disk
        /// containers are appended after the selected ones.
        /// </summary>
        private static void Export(IGrouping<string, SyncItem> items, string filePath, Result result, IEnumerable<SyncItem> exists = null)
        {
            var template = new UiTemplate { Name = items.Key };
            foreach (var si in items)
            {
                if (si.DbView == null)
                    result.AddWarning($"Widok '{si.TypeName}' nie istnieje w bazie danych.");
                else
                    template.Containers.Add(si.DbView.Container);
            }

            if (exists != null)
            {
                template.Containers.AddRange(exists.Select(si => si.XmlView.Container));
            }

            var bytes = UserView.GetTemplateBytes(template);
            // The template bytes are decoded as UTF-8 and written back as UTF-8 text.
            File.WriteAllText(filePath, Encoding.UTF8.GetString(bytes), Encoding.UTF8);
            // Max skips nulls. Dates of 10:00 and 12:00 give 12:00, and a group with no database
            // copies falls back to Factory.DbNow.
            File.SetLastWriteTime(filePath, items.Max(si => si.DbView?.ModifiedDate) ?? Factory.DbNow);
        }

        public void Import()
        {
            if (UiMessageBox.Show("Czy na pewno chcesz zaimportować zaznaczone widoki z dysku do bazy?", "Import widoków", MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;

            var result = new Result();
            // Results are combined with +=, so a failing view does not stop the views after it.
            foreach (SyncItem si in grSync.SelectedItems)
            {
                result += SyncXmlToDatabase(si);
            }

            Log.Add(result, true);

            OnTemplateSynchronized();
            OnTemplateChanged();
        }

        public void DelFromDatabase()
        {
            if (UiMessageBox.Show("Czy na pewno chcesz usunąć zaznaczone widoki z bazy danych?", "Usuwanie widoków", MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;

            var result = new Result();
            foreach (SyncItem item in grSync.SelectedItems)
            {
                if (item.DbView != null)
                {
                    // The record is looked up again by ViewName. A selected item without a
                    // database copy is reported as an error instead.
                    result += UserView.Get(uv => uv.ViewName == item.ViewName).Delete();
                }
                else
                {
                    result.AddError($"Widok '{item.TypeName}' nie istnieje w bazie danych!");
                }
            }

            Log.Add(result, true);

            OnTemplateSynchronized();
            OnTemplateChanged();
        }

        /// <summary>
        /// Raised after data has been written to or deleted from the database or disk.
        /// </summary>
        public event SyncControlEventHandler ViewsSynchronized;

        private void OnTemplateSynchronized()
        {
            ViewsSynchronized?.Invoke();
        }

        /// <summary>
        /// Raised at the end of each operation and by RefreshList, so the owner can reload Views.
        /// </summary>
        public event RoutedEventHandler ViewsChanged;
        private void OnTemplateChanged()
        {
            ViewsChanged?.Invoke(this, new RoutedEventArgs());
        }
    }
}
