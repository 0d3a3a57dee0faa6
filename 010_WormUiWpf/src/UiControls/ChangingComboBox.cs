using System.Windows.Controls;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// Combo box that asks SelectionChanging handlers first; a cancelled change puts the previous
    /// item back without raising SelectionChanged.
    /// </summary>
    public class ChangingComboBox : ComboBox
    {
        protected bool _suppress;

        public event SelectionChangingEventHandler SelectionChanging;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (_suppress)
                return;
            var args = new SelectionChangingEventArgs(e);
            SelectionChanging?.Invoke(this, args);
            if (args.Cancel)
            {
                _suppress = true;
                try
                {
                    SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                }
                finally
                {
                    _suppress = false;
                }
                return;
            }
            base.OnSelectionChanged(e);
        }
    }
}
