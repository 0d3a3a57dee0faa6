/*
 * Builds the editor for a menu action that runs a method from a stored script. The user picks an
 * ActionScript, then a class from the action's Types, then a method of that class. Each box is
 * bound to the MenuScriptAction in DataContext (Script, Class, Binding). Changing the script calls
 * Clean on the action and refills the class list, and changing the class refills the methods.
 * Buttons open ScriptEditorWindow to edit or create a script and save it. Another button deletes
 * the selected script after checking which actions use it and asking for confirmation.
 */
using DevExpress.Xpf.Editors;
using ICSharpCode.AvalonEdit;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;
using Worm.Ui.Core;
using Worm.Ui.Core.Events;
using Worm.Ui.Usability.CustomControls;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Forms;

namespace Worm.Ui.Extensions
{
    /// <summary>
    /// Interaction logic for MenuScriptActionControl.xaml
    /// </summary>
    public partial class MenuScriptActionControl : MenuActionControl
    {
        public MenuScriptActionControl()
        {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
        }
        #region Properties

        public MenuScriptAction MenuAction => DataContext as MenuScriptAction;

        public override ComboBoxEdit CbxView => cbxView;
        public override ComboBoxEdit CbxPlace => cbxPlace;

        public override ComboBoxEdit CbxRefreshMode => cbxRefreshMode;
        public override CheckEdit CbSoftRefresh => cbSoftRefresh;

        public override CheckEdit CbEditable => cbEditable;
        public override DockPanel DpView => dpView;
        public override DockPanel DpEditable => dpEditable;

        /// <summary>
        /// Each read loads all scripts again and builds a new list.
        /// </summary>
        private static List<ActionScript> Scripts => ActionScript.All().Load().ToList();

        /// <summary>
        /// The nearest UiForm above this control in the visual tree, used as owner of the editor
        /// windows.
        /// </summary>
        private UiForm ParentForm => WpfProvider.FindVisualParent<UiForm>(this);

        #endregion

        #region Handlers

        /// <summary>
        /// Same order as the other action editors: base setup, then the script boxes, then the
        /// place box.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            OnLoaded();
            InitScript();
            InitCbxPlace();
        }

        #endregion

        #region Methods

        private void InitScript()
        {
            cbxScript.ItemsSource = Scripts;

            // Значение при изменении
            cbxScript.SelectedIndexChanged += (se, arg) => SetScriptCbxClassItemSource();
            // Значение загружаемое при открытии бокса
            cbxScript.SetBinding(BaseEdit.EditValueProperty, CreateBinding(nameof(MenuAction) + ".Script", typeof(MenuScriptActionControl)));

            // Значение при изменении
            cbxClass.SelectedIndexChanged += (se, a) =>
            {
                // The class is read from the bound MenuAction, not from the box's selected item.
                Type type = MenuAction.Class;

                if (type == null)
                    return;

                // Only the plain void-method lookup is used here, and the list is not sorted.
                var methodInfos = UiHelper.GetVoidMethods(type);
                cbxMethods.ItemsSource = methodInfos.Select(om => new ActionMethodEx { Method = om }).ToList();
            };
            // Fills the class list once for a script already stored on the action.
            SetScriptCbxClassItemSource();

            // Значение загружаемое при открытии бокса
            cbxMethods.SetBinding(BaseEdit.EditValueProperty, CreateBinding(nameof(MenuAction) + ".Binding", typeof(MenuScriptActionControl)));

            InitCbxRefresh();
        }

        private void SetScriptCbxClassItemSource()
        {
            // Clean is called first on every script change, even when the checks below return
            // early.
            MenuAction.Clean();

            // Both Script and Assembly must be set; otherwise the class box keeps its previous
            // items.
            if (MenuAction.Script == null || MenuAction.Assembly == null)
                return;

            cbxClass.ItemsSource = MenuAction.Types;
            cbxClass.SetBinding(BaseEdit.EditValueProperty, CreateBinding(nameof(MenuAction) + ".Class", typeof(MenuScriptActionControl)));
        }

        private void EditScriptClick(object sender, RoutedEventArgs e)
        {
            // The pattern test also rejects an empty selection.
            if (!(cbxScript.SelectedItem is ActionScript actionScript)) return;
            var scriptContainer = actionScript.UiScript;
            if (scriptContainer is null)
                return;
            var scriptWindow = new ScriptEditorWindow(true, scriptContainer)
            {
                Owner = ParentForm
            };
            // Cancelling or closing the editor leaves the script unchanged.
            if (scriptWindow.ShowDialog() != true) return;

            // The edited text is wrapped in a CDATA section from a throwaway XmlDocument, and
            // Source takes that section's Value, which is the same text.
            scriptContainer.Script = new XmlDocument().CreateCDataSection(scriptWindow.scriptEditor.Text);
            actionScript.Source = scriptContainer.Script.Value;
            // The result of Save is written to the log.
            Log.Add(actionScript.Save());
        }

        private void DeleteScriptClick(object sender, RoutedEventArgs e)
        {
            var actionScript = (ActionScript)cbxScript.SelectedItem;
            // Nothing selected means nothing to delete.
            if (actionScript == null)
                return;
            // No linked actions lead to the confirmation. Actions with none in a Row or GridRow
            // container give the first error. Any action in such a container gives the second
            // error. For example, actions in a Row and in another container set containsInRow, so
            // the second message is shown.
            var actions = actionScript.Actions.ToArray();
            var containsInRow = actions.Any(sa => sa.Container.GetUiElementType() == UiElementType.Row
                || sa.Container.GetUiElementType() == UiElementType.GridRow);
            if (actions.Any() && !containsInRow)
            {
                UiMessageBox.Show("Nie można usunąć skryptu. Skrypt jest używany w akcjach nie powiązanych z zestawem danych." + Environment.NewLine
                    + "Aby usuniąć sktypt nalezy usunąć powiązane z nim akcje w szablonie.",
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);

                return;
            }
            if (containsInRow)
            {
                UiMessageBox.Show("Nie można usunąć skryptu. Skrypt jest powiązany z innymi akcjami." + Environment.NewLine
                    + "Aby usuniąć sktypt nalezy usunąć powiązane z nim akcje w zakładce 'Wszystkie akcje'",
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);

                return;
            }

            var messageResult = UiMessageBox.Show("Czy na pewno chcesz usunąć zaznaczoną akcję?", "Pytanie", MessageBoxButton.YesNo, MessageBoxImage.Question);

            // Any answer other than Yes keeps the script.
            if (messageResult != MessageBoxResult.Yes) return;

            actionScript.Delete();

            Scripts.Remove(actionScript);
            // ItemsSource is cleared before it is assigned again, so the box rebuilds its item
            // list.
            cbxScript.ItemsSource = null;
            cbxScript.ItemsSource = Scripts;
        }

        private void AddNewScriptClick(object sender, RoutedEventArgs e)
        {
            var scriptWindow = new ScriptEditorWindow(false)
            {
                Owner = ParentForm
            };
            // Only an explicit false stops here; a null dialog result goes on to create the
            // script.
            if (scriptWindow.ShowDialog() == false) return;

            // The new script takes its source and name from the editor window and its product from
            // WindowHost.ProductName.
            ActionScript script = new ActionScript
            {
                Source = scriptWindow.scriptEditor.Text,
                Name = scriptWindow.ScriptName.Text,
                Product = WindowHost.ProductName
            };

            // Unlike the edit path, the result of Save is not logged here.
            script.Save();
            cbxScript.ItemsSource = null;

            Scripts.Add(script);
            cbxScript.ItemsSource = Scripts;
        }
        #endregion
    }
}
