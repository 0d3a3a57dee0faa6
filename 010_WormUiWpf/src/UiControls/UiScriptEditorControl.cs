/*
 * Wraps a CodeEditor that edits a string member of the data context, read and written by member
 * name through TypeHelper rather than through WPF bindings. Outside design mode, every TextChanged
 * pushes the editor text back to that member. The text is pulled again when the editor loads, and
 * after that whenever the data context changes or SetBindings supplies a new one. For C# syntax
 * the editor also gets completion and sits below a button that validates the script and logs the
 * outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Worm.Ui.Core;
using RowDefinition = System.Windows.Controls.RowDefinition;
using DevExpress.Xpf.Core;
using UserControl = System.Windows.Controls.UserControl;
using Worm.Ui.Wpf.Controls;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiScriptEditorControl : UiUserControl
    {
        /// <summary>
        /// CreateContent creates this during construction, so IsReadOnly and the handlers use it
        /// without null checks.
        /// </summary>
        private CodeEditor _editor;
        /// <summary>
        /// Set on the first Loaded. Until then, data-context changes do not reload the text,
        /// because Loaded will reload it anyway.
        /// </summary>
        private bool _loaded;
        private const string CSharpSyntaxName = "C#";

        public UiScriptEditorControl(UiScriptEditor uiLabel, object context) : base(uiLabel, context)
        {
            Content = CreateContent();
        }

        private UiScriptEditor UiScriptEditorTemplate => ControlTemplate as UiScriptEditor;

        public override bool IsReadOnly
        {
            get { return _editor.IsReadOnly; }
            set { _editor.IsReadOnly = value; }
        }

        private UIElement CreateContent()
        {
            _editor = UiControlCore.CreateUiControl<CodeEditor>(UiScriptEditorTemplate, DataContext);
            // Only the exact string "C#" turns on completion and the grid with the validation
            // button; any other syntax returns the bare editor.
            var syntax = UiScriptEditorTemplate.Syntax == CSharpSyntaxName;
            _editor.SetSyntax(UiScriptEditorTemplate.Syntax);
            _editor.ShowLineNumbers = UiScriptEditorTemplate.ShowLineNumbers;
            if (!_isDesignMode)
            {
                _editor.TextChanged += EditorOnTextChanged;
                _editor.Text = TypeHelper.GetMemberValue(DataContext, UiScriptEditorTemplate.Binding) as string;
            }
            _editor.Loaded += EditorOnLoaded;
            _editor.DataContextChanged += EditorOnDataContextChanged;

            if (syntax)
            {
                _editor.EnableCompletion = true;
                return CreateContentGrid();
            }
            return _editor;
        }

        private void EditorOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!_loaded)
            {
                return;
            }

            _editor.Text = TypeHelper.GetMemberValue(DataContext, UiScriptEditorTemplate.Binding) as string;
        }

        private void EditorOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _loaded = true;
            _editor.Text = TypeHelper.GetMemberValue(DataContext, UiScriptEditorTemplate.Binding) as string;
        }

        private UIElement CreateContentGrid()
        {
            // Row 0 sizes to the button, and row 1 gives the editor the remaining height; the
            // button stays in row 0 because no row is set on it.
            var grid = new Grid()
            {
                RowDefinitions = {new RowDefinition() {Height = GridLength.Auto}, new RowDefinition() {Height = new GridLength(1, GridUnitType.Star)}}
            };
            Grid.SetRow(_editor, 1);
            grid.Children.Add(_editor);
            var button = new System.Windows.Controls.Button()
            {
                Content = "Walidacja", Width = 75, Margin = new Thickness(2), HorizontalAlignment = HorizontalAlignment.Left
            };
            button.Click += VaidateScriptOnClick;
            grid.Children.Add(button);
            return grid;
        }

        private void VaidateScriptOnClick(object sender, RoutedEventArgs e)
        {
            var result = FeatureDefinition.ValidateScript(_editor.Text);
            // On success an info message is added so the log shows a confirmation; the result is
            // logged whether or not validation succeeded.
            if (result.Succeed)
            {
                result.AddInfo("Skrypt nie zawiera błędów.");
            }
            Log.Add(result, true);
        }

        private void EditorOnTextChanged(object sender, EventArgs e)
        {
            TypeHelper.SetMemberValue(DataContext, UiScriptEditorTemplate.Binding, _editor.Text);
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            if (dataContext != null)
            {
                DataContext = dataContext;
                _editor.DataContext = dataContext;
                // Reuses the change handler to reload the text from the new context; before the
                // editor has loaded, this call does nothing.
                EditorOnDataContextChanged(null, new DependencyPropertyChangedEventArgs());
            }
            // The base method receives the original argument, including null.
            base.SetBindings(dataContext);
        }
    }
}
