using DevExpress.Xpf.Docking;

namespace Worm.Ui.Wpf
{
    /// <summary>
    /// A tool panel of the main window (navigation, log, messenger) that remembers whether it was
    /// closed and its size.
    /// </summary>
    public class UiLayoutPanel : LayoutPanel, ISerializableItem
    {
        private UiLayoutPanelState _state;

        public HostPanels PanelName { get; set; }

        public LayoutPanel LayoutPanel => this;

        public UiLayoutPanelState State => _state ?? (_state = new UiLayoutPanelState(this));

        public void StoreState(bool isClosed)
        {
            State.IsClosed = isClosed;
            State.Store();
        }

        /// <summary>
        /// Applies the stored size; show opens the panel whatever was stored, otherwise a panel
        /// stored as closed is closed.
        /// </summary>
        public void RestoreState(bool show)
        {
            State.Restore();
            var controller = WindowHost.Instance.layoutManager.DockController;
            if (show)
                controller.Restore(this);
            else if (State.IsRestoredFromSettings && State.IsClosed && !IsClosed)
                controller.Close(this);
        }

        /// <summary>The user closes the panel: it is stored as closed.</summary>
        public void OnClosing()
        {
            StoreState(true);
        }

        /// <summary>Stores an open panel before it is toggled.</summary>
        public void UpdateCloseStatus()
        {
            if (!IsClosed)
                StoreState(false);
        }
    }
}
