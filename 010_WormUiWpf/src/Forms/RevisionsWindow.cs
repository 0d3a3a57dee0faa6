using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Worm.Revisions;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>
    /// The saved states (revisions) of an object: when and by whom each was made, and the field
    /// values of the selected one.
    /// </summary>
    public class RevisionsWindow : UiBaseWindow
    {
        public RevisionsWindow(IRevisable revisable) : base("RevisionsWindow")
        {
            Title = "Historia zmian";
            Width = 700;
            Height = 500;
            var list = new ListView { ItemsSource = revisable?.Revisions.OrderByDescending(r => r.CreatedDate).ToList() };
            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = "Data", DisplayMemberBinding = new Binding("CreatedDate") { StringFormat = "dd-MM-yyyy HH:mm:ss" }, Width = 140 });
            view.Columns.Add(new GridViewColumn { Header = "Użytkownik", DisplayMemberBinding = new Binding("CreatedBy"), Width = 140 });
            view.Columns.Add(new GridViewColumn { Header = "Opis", DisplayMemberBinding = new Binding("Description"), Width = 250 });
            view.Columns.Add(new GridViewColumn { Header = "Usunięty", DisplayMemberBinding = new Binding("IsDeleted"), Width = 70 });
            list.View = view;

            var values = new ListView();
            var valuesView = new GridView();
            valuesView.Columns.Add(new GridViewColumn { Header = "Pole", DisplayMemberBinding = new Binding("Key"), Width = 200 });
            valuesView.Columns.Add(new GridViewColumn { Header = "Wartość", DisplayMemberBinding = new Binding("Value"), Width = 400 });
            values.View = valuesView;
            list.SelectionChanged += (s, e) =>
            {
                var obj = (list.SelectedItem as Revision)?.DbObject;
                values.ItemsSource = obj == null
                    ? null
                    : Factory.GetTableAdapter(obj.GetType()).Fields.Select(f => new System.Collections.Generic.KeyValuePair<string, object>(f.Name, f.GetValue(obj))).ToList();
            };

            var grid = new Grid();
            grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            Grid.SetRow(values, 1);
            grid.Children.Add(list);
            grid.Children.Add(values);
            Content = grid;
            if (revisable == null)
                UiMessageBox.Show("Obiekt nie przechowuje historii zmian.", Title, MessageBoxButton.OK, MessageBoxImage.Information, addToLog: false);
        }
    }
}
