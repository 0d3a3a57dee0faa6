using System;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>The text a search box asks to find.</summary>
    public class SearchBoxControlEventArgs : EventArgs
    {
        public SearchBoxControlEventArgs(string searchText)
        {
            SearchText = searchText;
        }

        public string SearchText { get; }
    }
}
