/*
 * Declares a parameterless void delegate that serves as an event handler type.
 */
using System.Windows;

namespace Worm.Ui.Wpf.Controls
{
    public delegate void SyncControlEventHandler();
}
