/*
 * A window for editing who may access one bound property of a designer control, for example
 * CustomerType.Name. It lists permission items for users and for roles, and each list is
 * presumably shown in its own tab hosting a PermissionSetControl. The target type and property
 * name come from the control's ContextType and BindingPropertyName. The title is built on load.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Core;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;
using System;
using System.Windows;

namespace Worm.Ui.Wpf.Designer
{
    /// <summary>
    /// Interaction logic for PermissionSetWindow.xaml
    /// </summary>
    public partial class PermissionSetWindow : UiBaseWindow
    {
        private readonly UiUserControl _userControl;

        public PermissionSetWindow(UiUserControl userControl) : base("PermissionSetWindow")
        {
            _userControl = userControl;

            InitializeComponent();
            Loaded += OnLoaded;
        }

        private Type ObjectType
        {
            get { return _userControl.ContextType; }
        }

        private string PropertyName
        {
            get { return _userControl.BindingPropertyName; }
        }

        /// <summary>
        /// Loads all objects of the logged-in user's runtime type, keeps the IUser ones outside
        /// system roles, and wraps each in an item for this type and property. Every read runs the
        /// query again.
        /// </summary>
        public IEnumerable<PropertyPermissionItem> UserPermissionItems
        {
            get
            {
                return UiHelper.SelectDbObjects(Authentication.Session.LoggedUser.GetType().FullName)
                    .Load()
                    .OfType<Authentication.IUser>()
                    .Where(us => !us.IsInSystemRole)
                    .Select(r => new PropertyPermissionItem(ObjectType, PropertyName, r));
            }
        }

        /// <summary>
        /// Loads every non-system role and wraps it in an item for the same type and property,
        /// freshly on each read.
        /// </summary>
        public IEnumerable<PropertyPermissionItem> RolePermissionItems
        {
            get
            {
                return Authentication.Role.Where(r => !r.IsSystem)
                    .Load()
                    .Select(r => new PropertyPermissionItem(ObjectType, PropertyName, r));
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetTitle();
        }

        /// <summary>
        /// Uses the XmlSummary captions when they exist and falls back to the raw type and property
        /// names.
        /// </summary>
        private void SetTitle()
        {
            var typeCaption = XmlSummary.Instance.Get(ObjectType);
            var propCaption = XmlSummary.Instance.Get(ObjectType.GetProperty(PropertyName));

            Title = "Prawa do " + (typeCaption ?? ObjectType.Name) + ": " + (propCaption ?? PropertyName);
        }

        /// <summary>
        /// Assumes each tab's content is a PermissionSetControl; any other content makes the cast
        /// throw.
        /// </summary>
        private void DXTabControl_OnSelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            ((PermissionSetControl) ((DXTabItem) e.NewSelectedItem).Content).Refresh();
        }
    }
}
