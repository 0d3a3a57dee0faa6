/*
 * Previews a new instance of the given type inside the user view's stored container and writes the
 * designer's outcome back to that view. On load it builds the preview once, attaches the view's
 * user or role if either is set, then subscribes to cancel and save events; cancel clears the
 * view's container, save serializes the designer's form container into the view's content, and
 * both close the window.
 */
using System;
using System.Windows;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;

namespace Worm.Ui.Wpf.Designer
{
    /// <summary>
    /// Логика взаимодействия для DesignerWindow.xaml
    /// </summary>
    public partial class DesignerWindow : UiBaseWindow
    {
        private bool _loaded;

        private readonly Type _objectType;

        private readonly UserView _view;

        /// <summary>
        /// The load handler reads _objectType and _view, so it needs the two-argument constructor.
        /// </summary>
        public DesignerWindow()
            : base("DesignerWindow")
        {
            InitializeComponent();
        }

        public DesignerWindow(Type objectType, UserView view)
            : this()
        {
            _objectType = objectType;
            _view = view;
        }

        private void DesignerWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once in WPF; without this guard the preview would be
            // rebuilt and both handlers attached again.
            if (_loaded) return;

            // IsDesign stays true only during this setup and is reset at the end of the handler.
            GlobalSettings.IsDesign = true;

            Designer.LoadPreview(Activator.CreateInstance(_objectType), _view.Container);

            if (_view.User != null || _view.Role != null)
                Designer.UserOrRole = new DesignerUserRoleItem(_view.User, _view.Role, _objectType.Name, _view.Name);

            Designer.ShowToolBar(true);

            WaitWindow.EndLongOperation();

            Designer.DesignCanceled += se =>
            {
                _view.Container = null;
                Close();
            };

            Designer.TemplateSaved += se =>
            {
                _view.Content = TemplateProvider.SerializeContainer(Designer.FormContainer);
                Close();
            };

            GlobalSettings.IsDesign = false;
            _loaded = true;
        }
    }
}
