/*
 * Base class for text-box controls built from a UiTextBox template. A subclass calls
 * CreateUiTextBoxBase with its concrete editor type and may override SetMask for the bound
 * property's type. Creation applies the template's alignment, null-input and multiline settings,
 * binds EditValue to the template's Binding path, then decides the read-only state. Read-only has
 * two layers: TemplatedReadOnly, set by the template, a failed binding check or the
 * editable-when-new rule, and the public IsReadOnly, which can only add to it. Each value change
 * runs the bound DbObject's rules, and the editor's Validate event consumes the matching error
 * once.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Worm.Ui.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.ExpressionEditor;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Editors.Validation;
using Binding = System.Windows.Data.Binding;

namespace Worm.Ui.Wpf.UiControls
{
    public abstract class UiTextBoxControlBase : LabeledControl
    {
        /// <summary>
        /// Chosen in CreateUiTextBoxBase before SetBindings runs, because SetBindings passes it to
        /// the binding.
        /// </summary>
        protected UpdateSourceTrigger _updateSourceTrigger;
        protected TextEditBase _textBox;
        private bool _templatedReadOnly;

        protected UiTextBoxControlBase()
        {
        }

        protected UiTextBoxControlBase(UiElement control, object dataContext) : base(control, dataContext)
        {
        }

        protected UiTextBox UiTextBoxTemplate => UiLabeledControl as UiTextBox;

        public override object Value
        {
            get
            {
                return _textBox.EditValue;
            }
            set
            {
                // A non-string value makes this cast throw InvalidCastException; null passes
                // through.
                _textBox.Text = (string)value;
            }
        }

        internal bool TemplatedReadOnly
        {
            get { return _templatedReadOnly; }
            set
            {
                _templatedReadOnly = value;
                if (_textBox != null)
                {
                    _textBox.IsReadOnly = _templatedReadOnly;
                }
            }
        }

        public override bool IsReadOnly
        {
            set
            {
                // Template-driven read-only wins: passing false while TemplatedReadOnly is true
                // keeps the editor locked.
                SetReadOnly(_textBox, TemplatedReadOnly || value);
            }
        }

        protected void CreateUiTextBoxBase<T>() where T:TextEditBase, new()
        {
            var context = GetContext();
            _textBox = (TextEditBase) CreateUiControl<T>(UiTextBoxTemplate, context);
            _textBox.VerticalContentAlignment = UiControlCore.VAlignment(UiTextBoxTemplate.VerticalTextAlignment);
            _textBox.HorizontalContentAlignment = UiControlCore.HAlignment(UiTextBoxTemplate.HorizontalTextAlignment);
            _textBox.InvalidValueBehavior = InvalidValueBehavior.AllowLeaveEditor;
            if (UiTextBoxTemplate.AllowNullInput)
            {
                _textBox.AllowNullInput = true;
            }
            if (!_isDesignMode)
            {
                _textBox.EditValueChanged += OnEditValueChanged;
            }
            if (UiTextBoxTemplate.IsMultiline)
            {
                _textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                _textBox.AcceptsReturn = true;
                _textBox.TextWrapping = TextWrapping.Wrap;
                _textBox.VerticalContentAlignment = VerticalAlignment.Top;
            }
            if (!String.IsNullOrEmpty(UiTextBoxTemplate.Binding))
            {
                var templatedObjectIndex = UiHelper.GetFeatureBindingIndex(UiTextBoxTemplate.Binding);
                // Feature mode needs both a featured context and a non-empty feature index in the
                // binding path. In feature mode the source updates only on lost focus; otherwise
                // it updates on every property change.
                var featuredObject = FeatureHelper.IsFeaturedObject(context) ? !String.IsNullOrEmpty(templatedObjectIndex) : false;
                _updateSourceTrigger = featuredObject ? UpdateSourceTrigger.LostFocus : UpdateSourceTrigger.PropertyChanged;
                SetBindings();
                // In feature mode the mask type comes from the feature definitions; otherwise it
                // comes from the property that the binding path names. An unresolved type leaves
                // the mask unset.
                var type = featuredObject
                    ? FeatureHelper.GetPropertyTypeByName(UiTextBoxTemplate.Binding,
                        UiHelper.GetGenericObjectType(_textBox.DataContext))
                    : UiControlCore.GetPropertyInfo<TextEditBase>(_textBox, UiTextBoxTemplate.Binding)?.PropertyType;
                if (type != null)
                {
                    SetMask(type, UiTextBoxTemplate.Mask);
                }
            }
            if (UiTextBoxTemplate.IsReadOnly)
            {
                TemplatedReadOnly = true;
            }
            // The editable-when-new rule applies only to DbObject contexts. It runs after the
            // template read-only flag and only ever locks, never unlocks.
            if (context is DbObject && UiTextBoxTemplate.IsEditableWhenNew)
            {
                SetReadOnlyWhenNotNew(context as DbObject);
            }
            _textBox.Validate += TextBoxEditValidate;
        }

        private void OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Changes raised before the editor has loaded, such as the initial bound value, are
            // not validated.
            if (!((TextEditBase) sender).IsLoaded)
            {
                return;
            }
            var dbobject = DataContext as DbObject;
            if (UiTextBoxTemplate.DisableValidate || dbobject == null)
            {
                return;
            }
            // Validates the whole DataContext object but keeps only the errors whose PropertyName
            // equals this control's Binding path.
            var itemsFound = dbobject.Validate().Errors.Where(err => err.PropertyName == UiTextBoxTemplate.Binding);
            SetErrorMessage(itemsFound);
        }

        protected virtual void SetMask(Type bindingType, string mask)
        {
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            base.SetBindings(dataContext);
            if (dataContext != null)
            {
                _textBox.DataContext = GetContext(dataContext);
            }
            if (!CheckSetterAndSetBinding<TextEditBase>(_textBox, UiTextBoxTemplate.Binding,
                DevExpress.Xpf.Editors.TextEdit.EditValueProperty, UiTextBoxTemplate.DisableOnKeyPressUpdate, _updateSourceTrigger))
            {
                TemplatedReadOnly = true;
            }
        }

        protected object GetContext(object dataContext = null)
        {
            var context = dataContext ?? DataContext;
            // With a template Context of, say, "Customer", the editor works on context.Customer;
            // if that member yields null, the outer context is used instead.
            var objCtx = !String.IsNullOrEmpty(UiTextBoxTemplate.Context) ? TypeHelper.GetMemberValue(context,
                    UiTextBoxTemplate.Context) : context;
            if (objCtx == null)
            {
                objCtx = context;
            }
            return objCtx;
        }

        private void TextBoxEditValidate(object sender, ValidationEventArgs e)
        {
            // The stored message is consumed once: it fails this validation and is then cleared,
            // so the next validation passes unless a new value change sets it again.
            if (!String.IsNullOrEmpty(ErrorMessage))
            {
                e.IsValid = false;
                e.SetError(ErrorMessage);
                ErrorMessage = "";
            } 
            else
            {
                e.IsValid = true;
            }
        }

        public override void Validate()
        {
            _textBox.DoValidate();
        }

        private void SetReadOnlyWhenNotNew(IDbObject dbObject)
        {
            // New objects and temporary ones stay editable; only an object that is neither new nor
            // temporary is locked.
            if (dbObject.IsNew)
            {
                return;
            }
            var tmpdata = dbObject as ITemporary;
            if (tmpdata != null)
            {
                if (tmpdata.IsTemp || tmpdata.IsTempNew)
                {
                    return;
                }
            }
            TemplatedReadOnly = true;
        }
    }
}
