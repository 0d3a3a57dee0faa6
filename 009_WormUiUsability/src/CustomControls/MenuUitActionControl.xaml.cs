/*
 * Editor for a menu action that opens a template from a Uit container. The user picks a data
 * context mode, then a container source, then a template name from that container. Sources come
 * from a context menu on the container field: a .uit file, assembly resources or database
 * templates. Each click handler loads and validates the container before changing UitAction.
 * UpdateTemplates then selects the container's first template and rebinds the template list.
 * CurrentContainer is rebuilt from UitAction's type and file name each time it is read, so it
 * always matches the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;
using Worm.Ui.Wpf;

namespace Worm.Ui.Usability.CustomControls
{
    /// <summary>
    /// Interaction logic for MenuUitActionControl.xaml
    /// </summary>
    public partial class MenuUitActionControl
    {
        public MenuUitActionControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public MenuUitAction MenuAction => DataContext as MenuUitAction;

        public override DevExpress.Xpf.Editors.ComboBoxEdit CbxView => cbxView;
        public override DevExpress.Xpf.Editors.ComboBoxEdit CbxPlace => cbxPlace;

        public override CheckEdit CbEditable => cbEditable;

        public override System.Windows.Controls.DockPanel DpView => dpView;

        public override System.Windows.Controls.DockPanel DpEditable => dpEditable;

        public UitAction UitAction => MenuAction.UitAction;

        /// <summary>
        /// Each access builds a new UitContainer, so two reads produce two separate loads.
        /// </summary>
        UitContainer CurrentContainer => UitContainer.Create(UitAction.UitType, UitAction.FileName);

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            OnLoaded();
            InitUit();
            InitCbxPlace();
        }

        private void InitUit()
        {
            InitCbxDataContext();
            InitContainerChooser();
            InitCbxTemplates();
        }

        private void InitCbxDataContext()
        {
            // Unlike the placement dictionary, keys here are the enum values and values are the
            // captions.
            cbxDataContext.ItemsSource = new Dictionary<UitActionContext, string>()
                {
                    { UitActionContext.None, "Brak" },
                    { UitActionContext.Object, "Obiekt" },
                    { UitActionContext.AllSelectedRows, "Wszystkie wiersze" },
                    { UitActionContext.SelectedRows, "Zaznaczone wiersze" },
                };

            cbxDataContext.SetBinding(ComboBoxEdit.EditValueProperty,
                CreateBinding("MenuAction.UitActionContext", typeof(MenuUitActionControl)));
        }

        private void InitContainerChooser()
        {
            InitContainerChooserMenu();
            
            beContainer.SetBinding(ButtonEdit.EditValueProperty,
                CreateBinding("MenuAction.ShortFileName", typeof(MenuUitActionControl)));
        }

        private void InitCbxTemplates()
        {
            // The Source is the container that exists at this moment, so later changes to
            // UitAction do not update this list. UpdateTemplates therefore sets the binding again
            // after every container change.
            cbxTemplate.SetBinding(ComboBoxEdit.ItemsSourceProperty,
                new Binding()
                {
                    Path = new PropertyPath("TemplateNames"),
                    Source = CurrentContainer
                });
            cbxTemplate.SetBinding(ComboBoxEdit.EditValueProperty,
                CreateBinding("MenuAction.UitTemplateName", typeof(MenuUitActionControl)));
        }

        private void InitContainerChooserMenu()
        {
            var mainContextMenu = new System.Windows.Controls.ContextMenu();

            var fileMenuItem = new System.Windows.Controls.MenuItem() { Header = "Otwórz z pliku..." };
            fileMenuItem.Click += FileItemOnClick;
            
            var systemMenuItem = new System.Windows.Controls.MenuItem() { Header = "Wczytaj z zasobów", IsEnabled = false};
            // The resources item stays disabled unless at least one resource container name is
            // found.
            foreach (var containersName in UitContainer.GetReourceContainersNames())
            {
                systemMenuItem.IsEnabled = true;
                var menuItem = new System.Windows.Controls.MenuItem() { Header = containersName };
                menuItem.Click += ResouceMenuItemOnClick;
                systemMenuItem.Items.Add(menuItem);
            }
            
            var databaseMenuItem = new System.Windows.Controls.MenuItem() { Header = "Wczytaj z bazy danych", IsEnabled = false};
            // Only templates of type Uit are listed, by name; the database item stays disabled
            // when none are found.
            foreach (var containersName in Core.Template.Where(t => t.Type == TemplateType.Uit).Load().Select(u => u.Name))
            {
                databaseMenuItem.IsEnabled = true;
                var menuItem = new System.Windows.Controls.MenuItem() { Header = containersName };
                menuItem.Click += DatabaseMenuItemOnClick;
                databaseMenuItem.Items.Add(menuItem);
            }
            
            mainContextMenu.Items.Add(fileMenuItem); 
            mainContextMenu.Items.Add(systemMenuItem);
            mainContextMenu.Items.Add(databaseMenuItem);
            
            beContainer.ContextMenu = mainContextMenu;
        }

        /// <summary>
        /// The menu item's header text is the container name. An invalid container returns before
        /// UitAction is touched, so the previous selection is kept.
        /// </summary>
        private void DatabaseMenuItemOnClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as System.Windows.Controls.MenuItem;
            if(UitAction == null || menuItem == null) return;

            var container = new UitContainer();
            container.LoadFromDatabase((string) menuItem.Header);
            
            if (!container.IsValid) return;

            UitAction.UitType = UitType.Database;
            UitAction.FileName = (string)menuItem.Header;
            // Raised here so the displayed short name refreshes; UpdateTemplates raises it again
            // together with the template name.
            MenuAction.OnPropertyChanged(nameof(MenuUitAction.ShortFileName));
            UpdateTemplates();
        }
        
        private void ResouceMenuItemOnClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as System.Windows.Controls.MenuItem;
            if(UitAction == null || menuItem == null) return;

            // Resource containers are opened by name from the assembly resources module.
            var container = new UitContainer((string) menuItem.Header, TemplateModule.AssemblyResources);
            
            if (!container.IsValid) return;

            UitAction.UitType = UitType.Resources;
            UitAction.FileName = (string)menuItem.Header;
            MenuAction.OnPropertyChanged(nameof(MenuUitAction.ShortFileName));
            
            UpdateTemplates();
        }

        private void FileItemOnClick(object sender, EventArgs e)
        {
            var fileDialog = Wpf.Forms.FileDialog.Open("Pliki kontenerów Uit|*.uit");
            // A cancelled dialog returns without changes. The dialog is shown before UitAction is
            // checked, so with no action the user can pick a file but nothing is stored.
            if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || UitAction == null) return;
            var container = new UitContainer(fileDialog.FileName);
            
            if (!container.IsValid) return;

            UitAction.UitType = UitType.File;
            UitAction.FileName = fileDialog.FileName;
            
            UpdateTemplates();
        }

        private void UpdateTemplates()
        {
            // FirstOrDefault yields null when the new container has no templates, which leaves no
            // template selected.
            UitAction.UitTemplateName = CurrentContainer.TemplateNames.FirstOrDefault();
            MenuAction.OnPropertyChanged(nameof(MenuUitAction.ShortFileName));
            MenuAction.OnPropertyChanged(nameof(MenuUitAction.UitTemplateName));
            
            // The binding is replaced with a freshly created container so the drop-down lists the
            // new container's template names.
            cbxTemplate.SetBinding(ComboBoxEdit.ItemsSourceProperty,
                new Binding()
                {
                    Path = new PropertyPath("TemplateNames"),
                    Source = CurrentContainer
                });
        }

        private void BtnChooseContainerClick(object sender, RoutedEventArgs e)
        {
            // Opens the same context menu that was built in InitContainerChooserMenu.
            beContainer.ContextMenu.IsOpen = true;
        }
    }
}
