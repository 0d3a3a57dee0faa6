/*
 * Text editor used to rename a navigation bar item in place, starting with the item's current
 * caption in black.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;

// ReSharper disable once CheckNamespace
namespace Worm.Ui.Wpf.Controls
{
    public class InPlaceEdit : TextEdit
    {

        public readonly NavBarItemEx NavBarItem;
        /// <summary>
        /// Holds the caption as it was at construction, while Text changes as the user edits.
        /// </summary>
        public readonly string Caption;

        public InPlaceEdit(NavBarItemEx navBarItem)
        {
            // ReSharper disable once PossibleNullReferenceException
            Text = Caption = navBarItem.Content.ToString();
            NavBarItem = navBarItem;
            Foreground = Brushes.Black;
            Focusable = true;
        }
        

    }
}
