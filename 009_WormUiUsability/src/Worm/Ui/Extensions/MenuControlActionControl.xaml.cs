/*
 * Builds the editor for a menu action that calls a method on a custom control class. It scans the
 * working directory's DLLs and the plugin types for assemblies holding custom control types and
 * lists their names. Choosing an assembly fills the class box with its types, and choosing a class
 * fills the method box with that class's methods. Each box is bound to a member of the
 * MenuControlAction in DataContext (Assembly, Class, Binding). All of this is wired on Loaded.
 */
using DevExpress.Xpf.Editors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Worm.Ui.Core;
using Worm.Ui.Usability.CustomControls;
using Worm.Ui.Wpf;

namespace Worm.Ui.Extensions
{
    /// <summary>
    /// Interaction logic for MenuControlActionControl.xaml
    /// </summary>
    public partial class MenuControlActionControl : MenuActionControl
    {
        public MenuControlActionControl()
        {
            this.InitializeComponent();
            // The setup reads DataContext through MenuAction, so it runs when the control loads
            // rather than in the constructor.
            this.Loaded += OnLoaded;
        }
        #region Properties

        /// <summary>
        /// The as-cast yields null when DataContext holds anything other than a MenuControlAction.
        /// </summary>
        public MenuControlAction MenuAction => DataContext as MenuControlAction;

        public override ComboBoxEdit CbxView => cbxView;
        public override ComboBoxEdit CbxPlace => cbxPlace;

        public override ComboBoxEdit CbxRefreshMode => cbxRefreshMode;
        public override CheckEdit CbSoftRefresh => cbSoftRefresh;

        public override CheckEdit CbEditable => cbEditable;
        public override DockPanel DpView => dpView;
        public override DockPanel DpEditable => dpEditable;
        #endregion

        #region Handlers

        /// <summary>
        /// The base OnLoaded runs first, then the assembly, class and method boxes are wired, then
        /// the place box.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            OnLoaded();
            InitControl();
            InitCbxPlace();
        }

        #endregion

        #region Methods

        private void InitControl()
        {
            // The box shows only simple assembly names, so SetCbxClassItemsSource maps a selected
            // name back to an Assembly by scanning again.
            var controls = GetAssemblies();
            cbxControl.ItemsSource =
                controls.Select(ass => ass.GetName().Name)
                .ToList();

            // Значение при изменении
            cbxControl.SelectedIndexChanged += (se, arg) => SetCbxClassItemsSource();
            // Значение загружаемое при открытии бокса
            cbxControl.SetBinding(LookUpEditBase.SelectedItemProperty, CreateBinding(nameof(MenuAction) + ".Assembly", typeof(MenuControlActionControl)));

            // Значение при изменении
            cbxClass.SelectedIndexChanged += (se, a) => SetControlCbxMethodsItemSource();
            // Значение загружаемое при открытии бокса
            cbxClass.SetBinding(BaseEdit.EditValueProperty, CreateBinding(nameof(MenuAction) + ".Class", typeof(MenuControlActionControl)));

            // Called once directly so that a class already stored on the action gets its method
            // list without waiting for a selection change.
            SetControlCbxMethodsItemSource();
            InitCbxRefresh();
        }

        private void SetControlCbxMethodsItemSource()
        {
            var type = MenuAction.Class;
            // With no class chosen, the method box keeps whatever items it already had.
            if (type == null) return;
            // The plain lookup and the lookup given typeof(Action<string>) are concatenated,
            // wrapped in ActionMethodEx and sorted by Name.
            var voidActions = UiHelper.GetVoidMethods(type);
            var actionStringMethods = UiHelper.GetVoidMethods(type, typeof(Action<string>));
            var methodInfos = voidActions.Concat(actionStringMethods);

            cbxMethods.ItemsSource = methodInfos.
                Select(methodInfo => new ActionMethodEx
                {
                    Method = methodInfo
                })
                .OrderBy(m => m.Name)
                .ToList();

            // The binding is set again after the items are replaced, so the action's stored
            // Binding is matched against the new list.
            cbxMethods.SetBinding(BaseEdit.EditValueProperty, CreateBinding(nameof(MenuAction) + ".Binding", typeof(MenuControlActionControl)));
        }

        private void SetCbxClassItemsSource()
        {
            // Clearing the control selection reaches this with nothing selected, which matches no
            // assembly.
            var asm = GetAssemblies().FirstOrDefault(assem => assem.GetName().Name == cbxControl.SelectedItem?.ToString());

            if (asm == null) return;
            // Same test as IsCustomControl: types implementing ICustomControl, but not the
            // interface itself and not UIElement subclasses.
            cbxClass.ItemsSource = asm.GetTypes().Where(assem => assem != typeof(ICustomControl)
                                                         && typeof(ICustomControl).IsAssignableFrom(assem)
                                                         && !typeof(UIElement).IsAssignableFrom(assem))
                                                 .ToList();
            cbxClass.SetBinding(BaseEdit.EditValueProperty, CreateBinding(nameof(MenuAction) + ".Class", typeof(MenuControlActionControl)));
        }

        /// <summary>
        /// Loads each *.dll in the current working directory and keeps those holding at least one
        /// custom control type.
        /// </summary>
        private static IEnumerable<Assembly> GetAssemblies()
        {
            var customControlAssemblies = new List<Assembly>();
            var dllFileNames = Directory.EnumerateFiles(Directory.GetCurrentDirectory(), "*.dll");

            foreach (var dllFile in dllFileNames)
            {
                // A file that fails to load or to list its types is logged and skipped, so the
                // scan goes on with the next file.
                try
                {
                    var assembly = Assembly.LoadFile(dllFile);
                    if (assembly.GetTypes().Any(IsCustomControl))
                        customControlAssemblies.Add(assembly);
                }
                catch (Exception e)
                {
                    Log.Add(e.Message, ResultMessageType.Error);
                }
            }
            // Adds the assembly of each plugin type that passes the same test, one entry per
            // matching type.
            customControlAssemblies.AddRange(PluginModule.Types.Where(IsCustomControl).Select(t => t.Assembly));
            return customControlAssemblies;
        }

        /// <summary>
        /// For example, an interface deriving from ICustomControl passes, while a WPF control class
        /// implementing it fails because it is a UIElement.
        /// </summary>
        private static bool IsCustomControl(Type type) => type != typeof(ICustomControl)
                                                       && typeof(ICustomControl).IsAssignableFrom(type)
                                                       && !typeof(UIElement).IsAssignableFrom(type);
        #endregion
    }
}
