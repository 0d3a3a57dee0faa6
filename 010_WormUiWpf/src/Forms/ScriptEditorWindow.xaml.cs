/*
 * Edits a script in one of two modes. In edit mode, it loads an existing script's text and hides
 * the name row. In new mode, it fills the editor with a class template and validates the typed
 * name against the database. ScriptNameValidate keeps _isValid up to date. BtnOkClick closes with
 * true only when the name check passes (new mode) and ScriptExecuter.Validate accepts the text;
 * failures are logged and the window stays open.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using Worm.Ui.Wpf.Controls;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>
    /// Interaction logic for ScriptEditorWindow.xaml
    /// </summary>
    public partial class ScriptEditorWindow
    {
        private readonly string _script;
        private bool _isValid;
        private readonly bool _isEditMode;

        public ScriptEditorWindow(bool isEditMode = false, Core.UiScript script = null)
        {
            InitializeComponent();

            // With no script given, the stored text is empty.
            _script = script == null ? "" : script.Script.Value;
            _isEditMode = isEditMode;

            if (_isEditMode)
            {
                scriptEditor.Text = _script;
                // A zero row height hides the name field in edit mode, and its validation handler
                // returns at once in that mode.
                scriptNameRow.Height = new GridLength(0);
                ScriptName.Text = script == null ? "MyExtensions" : script.Name;
            }
            else
            {
                // The template is assembled line by line. {0} is Environment.NewLine and {1} to
                // {19} are the lines, so a doubled {0}{0} leaves a blank line. Some arguments
                // contain their own \r\n; for example, {1}{0}{2} gives "using System;", "using
                // System.Linq;" and "using System.Windows;" on three lines. The result is a class
                // implementing IGridContext with Grid, ParentForm, SelectedRows, ItemsSource and
                // Row properties and an empty MyMethod.
                scriptEditor.Text =
                    string.Format(
                        "{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}{0}{0}" +
                        "{8}{0}{0}" +
                        "{9}{0}" +
                        "{10}{0}" +
                        "{11}{0}" +
                        "{12}{0}" +
                        "{13}{0}" +
                        "{14}{0}{0}" +
                        "{15}{0}" +
                        "{16}{0}" +
                        "{17}{0}" +
                        "{18}{0}" +
                        "{19}",
                        Environment.NewLine,
                        "using System;\r\nusing System.Linq;",
                        "using System.Windows;",
                        "using Worm;",
                        "using Worm.Ui.Wpf;",
                        "using Worm.Ui.Wpf.Views;\r\nusing Worm.Ui.Wpf.UiControls;\r\nusing Worm.Ui.Wpf.Forms;",
                        "using System.Collections;",
                        "using System.Collections.Generic;",
                        "namespace MyExtensions {",
                        "\tpublic class Extensions : IGridContext {", //Base type is the context 
                        "\t\tpublic UiDataGridControlBase Grid { get; set; }// - tabela, dla której wywoływany jest skrypt",
                        "\t\tpublic UiForm ParentForm { get; set; }// - okno, na którym znajduje się tabela",
                        "\t\tpublic IEnumerable<object> SelectedRows { get; set; }// - zaznaczone wiersze w bieżącym widoku",
                        "\t\tpublic IEnumerable<object> ItemsSource { get; set; }// - wszystkie wiersze w bieżącym widoku",
                        "\t\tpublic object Row { get; set; }// - pierwszy zaznaczony wiersz w bieżącym widoku",
                        "\t\tpublic void MyMethod() {",
                        "\t\t\treturn;",
                        "\t\t}",
                        "\t}",
                        "};");
            }

            //przy wpisywaniu znaków sprawdzamy poprawność wpisanej nazwy skryptu
            ScriptName.ValidateOnTextInput = true;
        }

        private void BtnValidateClick(object sender, RoutedEventArgs e)
        {
            // The validation result is logged whether it passed or failed; nothing else changes.
            var result = Scripting.ScriptExecuter.Validate(scriptEditor.Text);
            Log.Add(result);
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            // _isValid starts false, so in new mode OK is refused until the name has passed
            // validation at least once. Edit mode skips the name check entirely.
            if (!_isValid && !_isEditMode)
            {
                UiMessageBox.Show("Nazwa skryptu jest nieprawidłowa. Zmień nazwę sktyptu.", "Błąd", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }

            // A valid name is not enough: the script text must also pass validation, and a failure
            // is only logged, leaving the dialog open.
            var result = Scripting.ScriptExecuter.Validate(scriptEditor.Text);
            if (result.Fail)
            {
                Log.Add(result);
                return;
            }

            DialogResult = true;
            Close();
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ScriptNameValidate(object sender, ValidationEventArgs e)
        {
            // While errorContent is null, the method returns without touching _isValid.
            if (_isEditMode) return;
            if (errorContent == null) return;
            if (string.IsNullOrEmpty(ScriptName.Text))
            {
                errorContent.Text = "Nazwa skryptu nie może myć pusta";
                errorContent.Foreground = Brushes.Red;
                errorContent.UpdateLayout();
                _isValid = false;
                return;
            }
            // A name counts as taken only when an ActionScript with that name belongs to the
            // current WindowHost product; the same name under another product passes.
            if (DbObject<Core.Events.ActionScript>.All().Any(a => a.Name == ScriptName.Text && a.Product == WindowHost.ProductName))
            {
                errorContent.Text = "Skrypt o podanej nazwie istnieje w bazie danych";
                errorContent.Foreground = Brushes.Red;
                errorContent.UpdateLayout();
                _isValid = false;
                return;
            }

            // This is the only path that sets _isValid to true.
            errorContent.Text = "Nazwa sktyptu jest prawidłowa";
            errorContent.Foreground = Brushes.Green;
            errorContent.UpdateLayout();
            _isValid = true;
        }
    }
}
