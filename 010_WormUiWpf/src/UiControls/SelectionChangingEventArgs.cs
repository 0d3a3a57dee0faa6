/*
 * Selection change arguments with a settable Cancel flag. They are built either from explicit item
 * lists or by copying the routed event, removed items and added items of an existing
 * SelectionChangedEventArgs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections;

namespace Worm.Ui.Wpf.UiControls
{
    public class SelectionChangingEventArgs : SelectionChangedEventArgs
    {
        public SelectionChangingEventArgs(RoutedEvent id, IList removedItems, IList addedItems) : base(id, removedItems, addedItems)
        {
        }

        public SelectionChangingEventArgs(SelectionChangedEventArgs baseEv) : this(baseEv.RoutedEvent, baseEv.RemovedItems, baseEv.AddedItems)
        {
        }

        public bool Cancel { get; set; }
    }
}
