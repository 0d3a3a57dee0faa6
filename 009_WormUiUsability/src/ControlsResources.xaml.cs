/*
 * Code-behind for a WPF resource dictionary; its constructor adds nothing.
 */
using System.Windows;

namespace Worm.Ui.Usability
{
    public partial class ControlsResources : ResourceDictionary
    {
        public ControlsResources()
        {
        }
    }
}
