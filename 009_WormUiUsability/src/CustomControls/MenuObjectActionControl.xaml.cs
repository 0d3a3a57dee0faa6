/*
 * Editor for a menu action that calls a method on the owner's object type. Reflection lists the
 * methods that qualify, and the chosen one is bound to the action's Binding property. The Loaded
 * handler runs InitObject, then the shared base setup, then the placement combo box.
 */
using System.Linq;
using System.Reflection;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;
using Worm.Ui.Wpf;

namespace Worm.Ui.Usability.CustomControls
{
    /// <summary>
    /// Interaction logic for MenuObjectActionControl.xaml
    /// </summary>
    public partial class MenuObjectActionControl
    {
        
        public MenuObjectActionControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public MenuObjectAction MenuAction => this.DataContext as MenuObjectAction;

        public override ComboBoxEdit CbxView => cbxView;

        public override ComboBoxEdit CbxPlace => cbxPlace;
        public override ComboBoxEdit CbxRefreshMode => cbxRefreshMode;

        public override CheckEdit CbSoftRefresh => cbSoftRefresh;

        public override CheckEdit CbEditable => cbEditable;

        public override System.Windows.Controls.DockPanel DpView => dpView;

        public override System.Windows.Controls.DockPanel DpEditable => dpEditable;

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs routedEventArgs)
        {
            InitObject();
            OnLoaded();
            InitCbxPlace();
        }

        private void InitObject()
        {
            // GetMethods returns public instance and static methods, including inherited ones. A
            // method is kept when it has no parameters or only Action<string> parameters, is not
            // special-named, and returns void or Result. So "void Close()" is listed, while a
            // property getter such as get_Name is skipped because it is special-named.
            var methods = MenuAction.Owner.Type.GetGenericObjectType().GetMethods()
                .Where(m => (!m.GetParameters().Any() || m.GetParameters().All(pr => pr.ParameterType == typeof(System.Action<string>)))
                    && !m.IsSpecialName 
                    && (m.ReturnType == typeof(void) || m.ReturnType == typeof(Result)));

            // Each MethodInfo is wrapped in an ActionMethodEx and sorted by that wrapper's Name.
            // ToArray fixes the list at load time.
            cbxMethods.ItemsSource = methods.Select(methodInfo => new ActionMethodEx() { Method = methodInfo }).OrderBy(m => m.Name).ToArray();
            cbxMethods.SetBinding(ComboBoxEdit.EditValueProperty, CreateBinding("MenuAction.Binding", typeof(MenuObjectActionControl)));

            InitCbxRefresh();
        }

    }
}
