/*
 * Shows a labeled CheckEdit built from a UiCheckBox template and binds its IsChecked to the
 * template's binding. An optional UICHECKBOX(...) expression swaps the caption between two texts
 * as the box is checked and unchecked. TemplatedReadOnly records locks set by the template flags,
 * by an existing object, or by a binding that could not be set. The public IsReadOnly setter
 * combines that lock with its own value, so outside callers cannot unlock a box the template
 * locked.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiCheckBoxControl : LabeledControl
    {
        private CheckEdit _checkEdit;
        private bool _templatedReadOnly;

        public UiCheckBoxControl(UiCheckBox uiElement, object obj)
            : base(uiElement, obj)
        {
            Content = CreateUiCheckBox();
        }

        public UiCheckBox UiCheckBoxTemplate => UiLabeledControl as UiCheckBox;

        public override object Value
        {
            get => _checkEdit.EditValue;
            set => _checkEdit.EditValue = value;
        }

        public UIElement CreateUiCheckBox()
        {
            _checkEdit = CreateUiControl<CheckEdit>(UiCheckBoxTemplate, DataContext);
            // With no text in the template, the binding path is shown as the caption.
            _checkEdit.Content = !string.IsNullOrEmpty(UiCheckBoxTemplate.Text) ? UiCheckBoxTemplate.Text : UiCheckBoxTemplate.Binding;
            _checkEdit.IsThreeState = UiCheckBoxTemplate.IsTreeState;
            SetBindings();

            // This runs after SetBindings, so the first caption matches the bound value. For
            // example, UICHECKBOX(Yes/No) shows "Yes" when the box is checked and "No" otherwise.
            if (TryParseParameter(UiCheckBoxTemplate.Expression, out string leftParam, out string rightParam))
            {
                _checkEdit.Content = _checkEdit.IsChecked == true ? leftParam : rightParam;
                _checkEdit.Checked += (se, a) => _checkEdit.Content = leftParam;
                _checkEdit.Unchecked += (se, a) => _checkEdit.Content = rightParam;
            }

            if (UiCheckBoxTemplate.IsReadonly)
            {
                TemplatedReadOnly = true;
            }

            // An object that is no longer new is locked when the template allows editing only for
            // new objects.
            if (DataContext is DbObject dbObject && !dbObject.IsNew && UiCheckBoxTemplate.IsEditableWhenNew)
            {
                TemplatedReadOnly = true;
            }

            return GetLabeledElement(_checkEdit, null);
        }

        private bool TemplatedReadOnly
        {
            get => _templatedReadOnly;
            set
            {
                _templatedReadOnly = value;
                _checkEdit.IsReadOnly = _templatedReadOnly;
            }
        }

        /// <summary>
        /// The two values are ORed, so passing false keeps a box locked by the template.
        /// </summary>
        public override bool IsReadOnly { set => SetReadOnly(_checkEdit, TemplatedReadOnly | value); }

        protected internal override void SetBindings(object dataContext = null)
        {
            base.SetBindings(dataContext);
            if (dataContext != null)
            {
                _checkEdit.DataContext = dataContext;
            }

            if (string.IsNullOrEmpty(UiCheckBoxTemplate.Binding))
            {
                return;
            }

            // When the binding cannot be set, the box is locked so that edits do not go unstored.
            if (!CheckSetterAndSetBinding(_checkEdit, UiCheckBoxTemplate.Binding, CheckEdit.IsCheckedProperty))
            {
                TemplatedReadOnly = true;
            }
        }

        private bool TryParseParameter(string expression, out string leftParam, out string rightParam)
        {
            leftParam = rightParam = null;
            if (string.IsNullOrEmpty(expression))
            {
                return false;
            }

            // Only the first match is read, and only the UICHECKBOX type yields captions. The
            // parameters are split on '/': "A/B" gives A and B, "A" gives A for both, and "A/B/C"
            // gives A and C. With no match the type is empty and the method returns false.
            var parseCheckBoxParamsRegex = new Regex(@"(?<type>(UICHECKBOX|UITEXTBOX))\((?<params>.*?)\)(\s*,\s*|)", RegexOptions.Singleline);
            var match = parseCheckBoxParamsRegex.Match(expression);
            if (string.Equals(match.Groups["type"].Value, "UICHECKBOX", System.StringComparison.InvariantCultureIgnoreCase))
            {
                var args = match.Groups["params"].Value.Split('/');
                leftParam = args.FirstOrDefault();
                rightParam = args.LastOrDefault();
                return true;
            }

            return false;
        }
    }
}
