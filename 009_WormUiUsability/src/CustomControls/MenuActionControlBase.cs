/*
 * Base class for the editors of a menu action, which is read from the control's DataContext.
 * Derived controls expose their XAML parts through the abstract properties and call OnLoaded,
 * InitCbxView and InitCbxPlace from their own Loaded handlers. OnLoaded uses MenuActionBase, so it
 * needs a DataContext of type MenuBaseAction. The combo boxes are bound through CreateBinding, so
 * edits are written straight back to the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;

namespace Worm.Ui.Usability.CustomControls
{
    public abstract class MenuActionControlBase : UserControl, ICustomControl
    {
        public MenuBaseAction MenuActionBase => DataContext as MenuBaseAction;

        public abstract ComboBoxEdit CbxView { get; }
        public abstract ComboBoxEdit CbxPlace { get; }
        public abstract CheckEdit CbEditable { get; }
        public abstract DockPanel DpView { get; }
        public abstract DockPanel DpEditable { get; }

        public bool IsReadOnly { get; set; }

        public string Caption { get; }

        /// <summary>
        /// A list action shows the view panel and fills the view combo box. Any other action shows
        /// the editable panel, and the checkbox's DataContext is set to this control, so its
        /// bindings resolve against the control's own properties.
        /// </summary>
        protected void OnLoaded()
        {
            bool isList = MenuActionBase.IsListAction;
            DpView.Visibility = isList ? Visibility.Visible : Visibility.Collapsed;
            DpEditable.Visibility = isList ? Visibility.Collapsed : Visibility.Visible;

            if (isList)
            {
                InitCbxView();
            }
            else CbEditable.DataContext = this;
        }

        protected void InitCbxView()
        {
            // ToList takes a snapshot, so data grids added to the owner later do not appear in the
            // list.
            CbxView.ItemsSource = MenuActionBase.Owner.UiDataGrids.ToList();
            CbxView.SetBinding(ComboBoxEdit.SelectedItemProperty, CreateBinding("MenuActionBase.UiDataGrid", typeof(MenuActionControlBase)));
        }

        protected void InitCbxPlace()
        {
            // Keys are display captions and values are placement flags; the third entry combines
            // ToolBar and Menu into a single value.
            CbxPlace.ItemsSource = new Dictionary<string, UiButtonPlace>()
            {
                {"Pasek narzędzi", UiButtonPlace.ToolBar},
                {"Menu", UiButtonPlace.Menu},
                {"Pasek narzędzi i Menu", UiButtonPlace.ToolBar | UiButtonPlace.Menu},
            };

            CbxPlace.SetBinding(ComboBoxEdit.EditValueProperty,
                CreateBinding("MenuActionBase.Place", typeof(MenuActionControlBase)));
        }

        public void Connect(object obj, UiCustomControl uiCustomControl)
        {
            
        }

        public event UiCustomControlEventArgs Refresh;

        private void OnRefresh()
        {
            Refresh?.Invoke();
        }

        /// <summary>
        /// The binding path starts at a property of the enclosing control of the given type, found
        /// through a RelativeSource ancestor lookup. An example path is "MenuActionBase.Place". The
        /// source is updated on every property change rather than on lost focus.
        /// </summary>
        protected static Binding CreateBinding(string path, Type delegatingType) => 
            new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, NotifyOnSourceUpdated = true,
                    RelativeSource = new RelativeSource() {AncestorType = new System.Reflection.TypeDelegator(delegatingType)}};
    }
}
