using System.Windows.Controls;
using DevExpress.Xpf.Core;

// ReSharper disable once CheckNamespace
namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// Последовательита (выполняющаяся по ходу чтения) инициализация вкладок
    /// </summary>
    public sealed class LazyTabControl : DXTabControl
    {
        public LazyTabControl()
        {
            // Content is loaded on first selection only, not when the item is created.
            SelectionChanged += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            // Ensure Lazy loading
            if (e.NewSelectedItem is LazyTabItem lazyTabItem && !lazyTabItem.WasLoaded)
            {
                // Loads content
                lazyTabItem.OnLoadContent();
            }
        }

    }
}
