/*
 * Edits a list of UiFilter objects. A list box on the left shows them by Text. A panel on the
 * right, whose DataContext is the list's selected item, binds text boxes, an editable field combo,
 * a kind combo and check boxes to that filter's properties. The field combo suggests the property
 * names of the item type given to the constructor. Dodaj and Usuń add to and remove from the
 * Filters list itself, then call Reload, because a plain List raises no change notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// Edits the filters of a view or report: the list on the left, the selected filter's text,
    /// field, expression, default value, kind and flags on the right; "Dodaj" and "Usuń" change
    /// the bound Filters list itself.
    /// </summary>
    public class FilterEditorControl : UserControl
    {
        /// <summary>
        /// Assigning a new list reloads the list box, keeping the selection if the selected filter
        /// is in the new list.
        /// </summary>
        public static readonly DependencyProperty FiltersProperty = DependencyProperty.Register(
            "Filters", typeof(List<UiFilter>), typeof(FilterEditorControl), new PropertyMetadata(null, (d, e) => ((FilterEditorControl)d).Reload()));

        private readonly UiContainer _container;
        private readonly ListBox _list = new ListBox { DisplayMemberPath = "Text", Width = 180 };
        private readonly StackPanel _editor = new StackPanel { Margin = new Thickness(8, 0, 0, 0) };

        public FilterEditorControl() : this(null, null) { }

        public FilterEditorControl(Type itemType, UiContainer container)
        {
            _container = container;
            // Property names of the item type, in alphabetical order. Without a type, as from the
            // parameterless constructor, the field combo offers nothing but still accepts typed
            // text.
            var fields = itemType?.GetProperties().Select(p => p.Name).OrderBy(n => n).ToList() ?? new List<string>();
            AddText("Nazwa", "Text");
            _editor.Children.Add(new TextBlock { Text = "Pole" });
            var field = new ComboBox { IsEditable = true, ItemsSource = fields };
            field.SetBinding(ComboBox.TextProperty, new Binding("Binding") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            _editor.Children.Add(field);
            AddText("Wyrażenie", "Expression");
            AddText("Wartość domyślna", "DefaultValue");
            _editor.Children.Add(new TextBlock { Text = "Rodzaj" });
            var kind = new ComboBox { ItemsSource = Enum.GetValues(typeof(UiFilterType)) };
            kind.SetBinding(Selector.SelectedItemProperty, new Binding("Type"));
            _editor.Children.Add(kind);
            AddCheck("Aktywny", "IsEnabled");
            AddCheck("Ukryty", "IsHidden");
            AddCheck("Wielokrotny wybór", "AllowMultiChoose");
            // Every binding added by AddText, AddCheck and the combos resolves against the
            // selected filter, so changing the selection changes what the editors show and write.
            _editor.SetBinding(DataContextProperty, new Binding("SelectedItem") { Source = _list });
            _editor.SetBinding(IsEnabledProperty, new Binding("SelectedItem") { Source = _list, Converter = NullToBooleanConverter.Instance });

            var add = new Button { Content = "Dodaj", Margin = new Thickness(0, 0, 4, 0) };
            add.Click += (s, e) => AddFilter();
            var remove = new Button { Content = "Usuń" };
            remove.Click += (s, e) => RemoveFilter();
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            buttons.Children.Add(add);
            buttons.Children.Add(remove);
            var left = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            left.Children.Add(buttons);
            left.Children.Add(_list);
            var panel = new DockPanel { Margin = new Thickness(4) };
            DockPanel.SetDock(left, Dock.Left);
            panel.Children.Add(left);
            panel.Children.Add(_editor);
            Content = panel;
        }

        public List<UiFilter> Filters
        {
            get => (List<UiFilter>)GetValue(FiltersProperty);
            set => SetValue(FiltersProperty, value);
        }

        /// <summary>The data set whose report filters are edited (for its value queries).</summary>
        public DataSet DataSet { get; set; }

        /// <summary>
        /// False when the control has no container.
        /// </summary>
        public bool IsPrintReport => _container?.ContainerType == UiContainerType.PrintReport;

        private void AddText(string caption, string path)
        {
            _editor.Children.Add(new TextBlock { Text = caption });
            var text = new TextBox();
            text.SetBinding(TextBox.TextProperty, new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            _editor.Children.Add(text);
        }

        private void AddCheck(string caption, string path)
        {
            var check = new CheckBox { Content = caption, Margin = new Thickness(0, 4, 0, 0) };
            check.SetBinding(CheckBox.IsCheckedProperty, new Binding(path));
            _editor.Children.Add(check);
        }

        private void Reload()
        {
            var selected = _list.SelectedItem;
            // Clearing ItemsSource first makes the list box read the same List again; setting the
            // same instance would not count as a change.
            _list.ItemsSource = null;
            _list.ItemsSource = Filters;
            // If the selected filter was just removed, it is no longer among the items, so nothing
            // ends up selected.
            _list.SelectedItem = selected;
        }

        private void AddFilter()
        {
            if (Filters == null)
                return;
            // A new filter carries the caption Nowy filtr and this control's container, and is
            // selected at once so the editor opens on it.
            var filter = new UiFilter(null, "Nowy filtr", null, _container);
            Filters.Add(filter);
            Reload();
            _list.SelectedItem = filter;
        }

        private void RemoveFilter()
        {
            if (Filters == null || !(_list.SelectedItem is UiFilter filter))
                return;
            Filters.Remove(filter);
            Reload();
        }
    }
}
