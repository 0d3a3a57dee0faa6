using System;
using System.Windows;
using DevExpress.Xpf.Docking;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>
    /// A form floating inside the main window's dock manager; it keeps its own bounds and state
    /// (stored through UiWindowState) and can be shown modally, which locks the other tabs.
    /// </summary>
    public class UiFloatWindow : DocumentPanel
    {
        private UiWindowState _state;
        private bool _isModal;
        private bool _isClosed;

        public UiFloatWindow()
        {
            Left = Top = double.NaN;
            FloatWidth = 800;
            FloatHeight = 600;
        }

        /// <summary>Created on first use, so a derived form can set its ObjectType first.</summary>
        public UiWindowState State => _state ?? (_state = new UiWindowState(this, null));

        public bool Cancel { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double FloatWidth { get; set; }
        public double FloatHeight { get; set; }
        public WindowState WindowState { get; set; }
        public bool IsDock { get; set; }

        public string Title
        {
            get => Caption as string;
            set => Caption = value;
        }

        public event EventHandler Closed;

        /// <summary>Runs the closing checks and tells whether one of them vetoed the close.</summary>
        public virtual bool IsClosingDisallowed()
        {
            Closing();
            return Cancel;
        }

        public virtual void Closing()
        {
            Cancel = false;
        }

        public void StoreState()
        {
            State.Store();
        }

        public virtual void Show(Action refreshAction = null)
        {
            WindowHost.Instance.AddForm(this);
            BringToFront();
        }

        public virtual void BringToFront()
        {
            WindowHost.Instance.BringToFront(this);
        }

        public void Activate()
        {
            WindowHost.Instance.layoutManager.DockController.Activate(this);
        }

        /// <summary>Shows the form and disables every other tab until it closes.</summary>
        public void ShowModal(IUiForm parentForm)
        {
            _isModal = true;
            Show();
            WindowHost.Instance.SetDocumentPanelsEnabled(false, Name);
            BringToFront();
        }

        /// <summary>
        /// Closes the panel through the dock manager (whose closing event runs the form's checks)
        /// unless it is closed already; a modal form unlocks the other tabs.
        /// </summary>
        public void Close()
        {
            if (_isClosed)
                return;
            if (!IsClosed && !WindowHost.Instance.layoutManager.DockController.Close(this))
                return;
            _isClosed = true;
            if (_isModal)
                WindowHost.Instance.SetDocumentPanelsEnabled(true);
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
