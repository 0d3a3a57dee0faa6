/*
 * WPF stack panel that carries a UiContainer reference and, once loaded, stays at least 25 by 25.
 */
using Worm.Ui.Core;
using System.Windows.Controls;

namespace Worm.Ui.Wpf.Views
{
    public class Placeholder : StackPanel
    {
        public UiContainer UiContainer;
        public Placeholder()
        {
            // Loaded can fire again when the panel is reattached, which reapplies these minimums.
            this.Loaded += (se, a) =>
            {
                this.MinHeight = 25;
                this.MinWidth = 25;
            };
        }

    }

}
