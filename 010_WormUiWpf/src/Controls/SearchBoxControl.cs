/*
 * Raises Search with the current text on every text change and on Enter. The clear button empties
 * the box, which raises Search through TextChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>A search field: Enter (or typing) raises Search with the text, the × button clears it.</summary>
    public class SearchBoxControl : UserControl
    {
        private readonly TextBox _text = new TextBox { Margin = new Thickness(2) };

        public SearchBoxControl()
        {
            var reset = new Button { Content = "×", Width = 22, Margin = new Thickness(0, 2, 2, 2), ToolTip = "Wyczyść" };
            reset.Click += ResetButtonClick;
            DockPanel.SetDock(reset, Dock.Right);
            var panel = new DockPanel();
            panel.Children.Add(reset);
            panel.Children.Add(_text);
            Content = panel;
            _text.TextChanged += (s, e) => OnSearch();
            _text.KeyUp += (s, e) =>
            {
                // Enter repeats the search with unchanged text, since typing already raised it.
                if (e.Key == Key.Return)
                    OnSearch();
            };
        }

        public string SearchText => _text.Text;

        public event SearchBoxControlEventHandler Search;

        public void ResetButtonClick(object sender, RoutedEventArgs e)
        {
            // Clearing an already empty box would raise no TextChanged, so Search is raised
            // directly and the button still refreshes the results.
            if (string.IsNullOrEmpty(_text.Text))
                OnSearch();
            else
                _text.Clear();
        }

        private void OnSearch() => Search?.Invoke(this, new SearchBoxControlEventArgs(_text.Text));
    }
}
