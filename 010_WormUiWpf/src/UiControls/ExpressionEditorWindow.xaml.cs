/*
 * Hosts a supplied DevExpress expression editor control in a dialog window. Its OK handler sets
 * DialogResult to true and its Cancel handler sets it to false, and each then closes the window.
 * Every close, however it happens, reports the DialogResult the window has at that moment to the
 * optional callback given to the constructor.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.ExpressionEditor;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// Interaction logic for ExpressionEditorWindow.xaml
    /// </summary>
    public partial class ExpressionEditorWindow
    {
        private readonly DialogClosedDelegate _closedHandler;
        public ExpressionEditorWindow() : base("ExpressionEditor")
        {
            InitializeComponent();
        }

        public ExpressionEditorWindow(ExpressionEditorControl expressionEditorControl, Window owner, DialogClosedDelegate closedHandler) : this()
        {
            _closedHandler = closedHandler;
            // The editor is added to the grid at run time, so the same window serves any editor
            // instance the caller builds.
            mainGrid.Children.Add(expressionEditorControl);            
            Owner = owner;
        }

        private void BtnOkOnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            _closedHandler?.Invoke(DialogResult);
        }

        private void BtnCancelOnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
