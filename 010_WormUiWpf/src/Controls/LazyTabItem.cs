using System;
using DevExpress.Xpf.Core;

// ReSharper disable once CheckNamespace
namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// TabItem for LazyTabControl
    /// </summary>
    public class LazyTabItem : DXTabItem
    {
        /// <summary>
        /// Set only after the LoadContent handlers have returned, so a handler that throws leaves
        /// it false and loading will be tried again.
        /// </summary>
        public bool WasLoaded { get; private set; }

        public virtual void OnLoadContent()
        {
            // With no subscribers the item is still marked as loaded.
            LoadContent?.Invoke(this, EventArgs.Empty);

            WasLoaded = true;
        }

        public event EventHandler LoadContent;
    }
}
