/*
 * A base class for WPF content controls, each built from a UiElement template and a data context.
 * The constructor stores both and reads the design-mode flag. Derived controls then call
 * SetBindings and CheckSetterAndSetBinding to connect their editors to the template's binding
 * paths. SetErrorMessage picks the validation messages that belong to the bound property and
 * passes control to the Validate hook. Static helpers copy layout settings from templates, tint
 * read-only editors, and turn filter-expression matches into query fragments. The members walk the
 * logical tree to reach the enclosing window or view, and the visual tree to reach the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using Worm.Core;
using Worm.Features;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.UiControls
{
    public abstract class UiUserControl : ContentControl, IDisposable, INotifyPropertyChanged
    {
        protected static readonly Regex FilterPropertiesRegex = new Regex(@"((?<Left>[.A-z0-9]*)(?<Operator>|=|\s|)@SRC\.(?<Right>([A-z]|@)([.A-z0-9]|_)*)(|=|$))");

        /// <summary>
        /// Stays false for the parameterless constructor until SetDesignMode runs. When true,
        /// visibility bindings are not set and missing-property debug logs are skipped.
        /// </summary>
        protected bool _isDesignMode = false;

        protected UiUserControl() { }

        protected UiUserControl(UiElement control, object dataContext)
        {
            this.ControlTemplate = control;
            this.DataContext = dataContext;

            this.IsTabStop = false;
            SetDesignMode();
        }

        public UiElement ControlTemplate { get; set; }

        public string ErrorMessage { get; set; }

        public string CategoryName { get; set; }

        public virtual object Value { get; set; }

        public bool IsPreviewMode { get; set; }

        /// <summary>
        /// With no logical parent this returns WindowHost.Instance. Otherwise it climbs Parent
        /// links to the first UiBaseWindow, and returns null if the chain ends before reaching one.
        /// </summary>
        public object Window
        {
            get
            {
                var parent = Parent;
                if (parent == null) return WindowHost.Instance;

                while (!(parent is UiBaseWindow) && parent != null)
                    parent = ((FrameworkElement)parent).Parent;

                return parent;
            }
        }

        /// <summary>
        /// Searches the visual tree, unlike Window and View, which follow logical Parent links.
        /// </summary>
        public UiForm ParentForm => WpfProvider.FindVisualParent<UiForm>(this);

        /// <summary>
        /// Uses the same logical-parent walk as Window but has no host fallback, so a control
        /// outside any UiView yields null.
        /// </summary>
        public UiView View
        {
            get
            {
                var parent = Parent;
                while (!(parent is UiView) && parent != null) parent = ((FrameworkElement)parent).Parent;

                return parent as UiView;
            }
        }

        /// <summary>
        /// Label controls are never bindable, even when their template names a binding path.
        /// </summary>
        public bool IsBindable => !(this is UiLabelControl) && !string.IsNullOrEmpty(this.BindingPropertyName);

        public virtual System.Type ContextType => this.DataContext.GetType();

        /// <summary>
        /// A non-empty Context wins over Binding. Templates that are not UiControl give null, which
        /// also makes IsBindable false.
        /// </summary>
        public string BindingPropertyName
        {
            get
            {
                if (!(ControlTemplate is UiControl control)) return null;
                return string.IsNullOrEmpty(control.Context) ? control.Binding : control.Context;
            }
        }

        public virtual bool IsReadOnly { get; set; }


        /// <summary>
        /// Accepts null so callers can pass editors that may not exist. It sets the editor's
        /// read-only state and then matches its background.
        /// </summary>
        protected static void SetReadOnly(BaseEdit edit, bool ro)
        {
            if (edit == null) return;
            edit.IsReadOnly = ro;
            SetReadOnlyVisual(edit, ro);
        }

        protected static void SetReadOnlyVisual(Control control, bool ro)
        {
            if (control == null) return;
            // The theme computes the editable colour for this particular control, and that colour
            // is used only when the control is not read-only.
            var color = AppTheme.Current.GetEditableColor(control);

            control.Background = ro ? AppTheme.Current.ReadOnlyColor : color;
        }

        /// <summary>
        /// The message is cleared first, so it ends up empty when the template has no matching
        /// property or that property's value is null; in that case Validate is not called. Object
        /// controls match messages on the template's Context value and other controls on its
        /// Binding value. Matching texts are joined with newlines.
        /// </summary>
        public void SetErrorMessage(IEnumerable<ResultMessage> errors)
        {
            this.ErrorMessage = "";

            var type = ControlTemplate.GetGenericObjectType();
            var propertyName = (this is UiObjectControl ? type.GetProperty("Context") : type.GetProperty("Binding"))?.GetValue(ControlTemplate, null);
            if (propertyName == null) return;

            string valueText = propertyName.ToString();
            this.ErrorMessage = string.Join(Environment.NewLine, errors.Where(mess => mess.PropertyName == valueText).Select(m => m.Text));

            Validate();
        }

        public static void SetControlVisualProperties(FrameworkElement element, UiElement control)
        {
            element.Margin = WpfProvider.ParseThickness(control.Margin);
            element.VerticalAlignment = UiControlCore.VAlignment(control.VerticalAlignment);
            element.HorizontalAlignment = UiControlCore.HAlignment(control.HorizontalAlignment);
            if (!(control is UiCustomControl))
            {
                // Custom-control templates keep their own size, so only the other templates get
                // parsed Width and Height.
                element.Width = WpfProvider.ParseSize(control.Width);
                element.Height = WpfProvider.ParseSize(control.Height);
            }

            element.IsEnabled = control.IsEnabled;
            element.Name = control.Name;
        }

        /// <summary>
        /// Rebuilds one matched filter term with the actual value of Right read from context. It
        /// returns null when Right does not resolve to a property of the context's type.
        /// </summary>
        public static string PropertyNameToValue(Match m, object context, Type contextType = null)
        {
            var left = m.Groups["Left"].Value;
            var operatorS = m.Groups["Operator"].Value;
            var right = m.Groups["Right"].Value;

            var property = context.GetGenericObjectType().GetMemberByPath(right) as PropertyInfo;
            if (property == null) return null;
            var rightPropertyDataType = property.PropertyType;
            object resultValue = context.GetMemberValue(right);

            //NULL
            if (contextType != null && resultValue == null)
            {
                // Only used when contextType is given and the value is null. Left is resolved on
                // contextType: a Nullable<> property yields "Age IS NULL", otherwise "Age="
                // followed by whatever DefaultValue() returns for that type.
                var leftPropertyType = ((PropertyInfo)contextType.GetMemberByPath(left)).PropertyType;
                bool isNullable = leftPropertyType.IsGenericType && leftPropertyType.GetGenericTypeDefinition() == typeof(Nullable<>);
                return $"{left}{(isNullable ? " IS NULL" : "=" + leftPropertyType.DefaultValue())}";
            }

            // Strings and dates are quoted with inner quotes doubled, so O'Neil becomes 'O''Neil'.
            // Numbers have commas turned into dots, so "3,5" becomes 3.5, giving a
            // culture-independent decimal separator.
            if (rightPropertyDataType == typeof(string) || rightPropertyDataType == typeof(DateTime))
                resultValue = $"'{resultValue?.ToString().Replace("'", "''")}'";
            else if (rightPropertyDataType.IsNumericType())
                resultValue = resultValue.ToString().Replace(',', '.');
            // Rejoins the parts, for example "Name" + "=" + "'O''Neil'" gives "Name='O''Neil'".
            resultValue = left + operatorS + resultValue;
            return resultValue.ToString();
        }

        /// <summary>
        /// Hook run at the end of SetErrorMessage; derived controls show or react to ErrorMessage
        /// here.
        /// </summary>
        public virtual void Validate()
        {
        }

        public virtual void Refresh(string triggeredProperty)
        {
        }

        /// <summary>
        /// Calls the overload with a null trigger, meaning no specific property changed.
        /// </summary>
        public virtual void Refresh()
        {
            this.Refresh(null);
        }

        #region BINDING & PROPERTIES

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Does nothing unless the template is a UiControl. An explicit dataContext argument is
        /// used as the binding source in place of the control's own DataContext.
        /// </summary>
        protected internal virtual void SetBindings(object dataContext = null)
        {
            if (!(this.ControlTemplate is UiControl uiControl)) return;
            if (!string.IsNullOrEmpty(uiControl.IsEnableBinding))
            {
                Binding bindingEnableTo = new Binding(uiControl.IsEnableBinding)
                {
                    Source = dataContext ?? this.DataContext
                };
                SetBinding(IsEnabledProperty, bindingEnableTo);
            }

            // The visibility binding goes through the boolean converter and is left out in design
            // mode, so hidden controls stay visible while designing.
            if (!_isDesignMode && !string.IsNullOrEmpty(uiControl.IsVisibleBinding))
            {
                Binding bindingVisibilityTo = new Binding(uiControl.IsVisibleBinding)
                {
                    Source = dataContext ?? this.DataContext,
                    Converter = UiBooleanToVisibilityConverter.Instance
                };
                SetBinding(VisibilityProperty, bindingVisibilityTo);
            }
        }

        /// <summary>
        /// Returns true when a binding able to write back was set, or when the path is a Features
        /// path. A null element DataContext binds unconditionally, without checking the property.
        /// An empty path returns false. A path containing "Features" binds only when the
        /// DataContext is IFeaturable and ignores mode. A property that cannot be found returns
        /// false. A property without a public setter gets a OneWay binding and returns false.
        /// </summary>
        protected bool CheckSetterAndSetBinding<T>(T uiElement, string bindingPath, DependencyProperty dp, bool disablePropertyChangedTrigger = false,
            UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.PropertyChanged, BindingMode? mode = null)
            where T : FrameworkElement
        {
            if (uiElement.DataContext == null)
            {
                this.SetBinding(uiElement, bindingPath, dp, disablePropertyChangedTrigger, updateSourceTrigger, mode);
                return true;
            }

            if (string.IsNullOrEmpty(bindingPath)) return false;

            if (bindingPath.Contains(nameof(IFeaturable.Features)))
            {
                if (uiElement.DataContext is IFeaturable)
                    this.SetBinding(uiElement, bindingPath, dp, disablePropertyChangedTrigger, updateSourceTrigger);
                return true;
            }

            // The property is resolved against the element's DataContext so that its setter can be
            // checked before choosing the binding mode.
            var property = UiControlCore.GetPropertyInfo(uiElement, bindingPath);
            if (property == null)
            {
                if (!_isDesignMode) Log.Add(@"Nie znaleziono właściwości o nazwie '" + bindingPath + "'", ResultMessageType.Debug);
                return false;
            }

            // A read-only source property cannot accept values, so a OneWay binding keeps the
            // display in sync without writing back.
            if (property.GetSetMethod() == null)
            {
                uiElement.SetBinding(dp, new Binding
                {
                    Path = new PropertyPath(bindingPath),
                    Mode = BindingMode.OneWay,
                    NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true
                });

                return false;
            }

            this.SetBinding(uiElement, bindingPath, dp, disablePropertyChangedTrigger, updateSourceTrigger, mode);

            return true;
        }

        /// <summary>
        /// Sets nothing for an empty path. With disablePropertyChangedTrigger, UpdateSourceTrigger
        /// is left at the dependency property's default instead of the requested trigger. Mode is
        /// applied only when given, otherwise the binding default stands.
        /// </summary>
        private void SetBinding<T>(T uiElement, string bindingPath, DependencyProperty dp, bool disablePropertyChangedTrigger,
            UpdateSourceTrigger updateSourceTrigger, BindingMode? mode = null)
            where T : FrameworkElement
        {
            if (string.IsNullOrEmpty(bindingPath)) return;

            var b = !disablePropertyChangedTrigger
                ? new Binding()
                {
                    Path = new PropertyPath(bindingPath),
                    UpdateSourceTrigger = updateSourceTrigger,
                    NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true
                }
                : new Binding()
                {
                    Path = new PropertyPath(bindingPath),
                    NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true
                };

            if (mode.HasValue)
                b.Mode = mode.Value;

            uiElement.SetBinding(dp, b);
        }

        #endregion

        /// <summary>
        /// Public, so the flag can be read again from GlobalSettings after construction, for
        /// example for controls built with the parameterless constructor.
        /// </summary>
        public void SetDesignMode()
        {
            _isDesignMode = GlobalSettings.IsDesign;
        }

        /// <summary>
        /// Implementacja INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Implementacja INotifyPropertyChanged - wywołanie zdarzenia zmiany statusu właściwości
        /// </summary>
        /// <param name="propertyName">Nazwa właściwości</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
