/*
 * Shows a grid of PropertyPermissionItem rows from ItemsSource, where each row's Rights can be
 * changed one row at a time through a combo editor, or for all selected rows at once from a bar
 * button. A combo editor is given a change handler while it is shown and loses it when hidden.
 * That handler commits the edit and refreshes the focused row straight away, so changes show
 * without leaving the cell. The static names map is exposed through RightsNames, and Refresh lets
 * a host window reload the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Worm.Ui.Wpf.Designer
{
    /// <summary>
    /// Interaction logic for PermissionSetControl.xaml
    /// </summary>
    public partial class PermissionSetControl : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<PropertyPermissionItem>),
                typeof(PermissionSetControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowRolesProperty =
            DependencyProperty.Register("ShowRoles", typeof(bool), typeof(PermissionSetControl),
                new PropertyMetadata(false));

        /// <summary>
        /// One shared map for every instance, from each of the four rights values to its
        /// description text, for display in the editor.
        /// </summary>
        private static readonly Dictionary<PropertyRights, string> __rightsNames = new Dictionary<PropertyRights, string>
        {
            {PropertyRights.None, PropertyRights.None.GetDescription()},
            {PropertyRights.ReadOnly, PropertyRights.ReadOnly.GetDescription()},
            {PropertyRights.Write, PropertyRights.Write.GetDescription()},
            {PropertyRights.All, PropertyRights.All.GetDescription()}
        };

        public PermissionSetControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public Dictionary<PropertyRights, string> RightsNames
        {
            get { return __rightsNames; }
        }


        public IEnumerable<PropertyPermissionItem> ItemsSource
        {
            get { return (IEnumerable<PropertyPermissionItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool ShowRoles
        {
            get { return (bool)GetValue(ShowRolesProperty); }
            set { SetValue(ShowRolesProperty, value); }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The editor is hooked on show and unhooked on hide, so an editor that is shown again
        /// never gets a second handler and one change is not committed twice.
        /// </summary>
        private void TvPropertyPerm_OnShownEditor(object sender, EditorEventArgs e)
        {
            var ce = e.Editor as ComboBoxEdit;
            if (ce == null)
                return;
            ce.EditValueChanged += Permission_OnEditValueChanged;
        }

        /// <summary>
        /// PostEditor pushes the combo value into the bound item before the cell is left, and
        /// RefreshRow redraws the focused row with the new Rights.
        /// </summary>
        private void Permission_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            grcPropertyPerm.View.PostEditor();
            grcPropertyPerm.RefreshRow(grcPropertyPerm.View.FocusedRowHandle);
        }

        private void TvPropertyPerm_OnHiddenEditor(object sender, EditorEventArgs e)
        {
            var ce = e.Editor as ComboBoxEdit;
            if (ce == null)
                return;
            ce.EditValueChanged -= Permission_OnEditValueChanged;
        }

        /// <summary>
        /// The button's Tag must hold the exact name of a PropertyRights member; Enum.Parse throws
        /// on any other text, and a null Tag throws too.
        /// </summary>
        private void CbChange_OnItemClick(object sender, ItemClickEventArgs e)
        {
            var b = (BarButtonItem) sender;
            ChangeRowsPermission((PropertyRights)Enum.Parse(typeof (PropertyRights), (string) b.Tag));
        }

        /// <summary>
        /// Every selected PropertyPermissionItem is set to the same value; selected items of other
        /// types are skipped by OfType.
        /// </summary>
        private void ChangeRowsPermission(PropertyRights newValue)
        {
            foreach (var item in tvPropertyPerm.Grid.SelectedItems.OfType<PropertyPermissionItem>())
            {
                item.Rights = newValue;
            }
            // odświeżenie, żeby grid zobaczył zmianę propertisów obiektu
            Dispatcher.BeginInvoke(new Action(() => { grcPropertyPerm.RefreshData(); }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Called by the host window whenever its tab changes, so a tab shows current data when it
        /// is opened.
        /// </summary>
        public void Refresh()
        {
            grcPropertyPerm.RefreshData();
        }

          
    }
}
