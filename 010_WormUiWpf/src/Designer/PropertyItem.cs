/*
 * Adapts items for a property editor through IPropertyItem. PropertyItem reads and writes one
 * reflected property of Source. After each successful write to a UiElement, it asks the owner to
 * reload the control's template by name. CustomPropertyItem and EmptyElementPropertyItem only
 * carry a display name, return themselves as their value and ignore writes.
 */
using System;
using System.Reflection;

using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Designer
{
    public class PropertyItem:IPropertyItem
    {
        public PropertyItem(object source,UiUserControl control, PropertyInfo property, object obj, ReloadActionMethodDelegate reloadTemplateAction)
        {
            Source = source;
            UiUserControl = control;
            Property = property;
            Object = obj;
            IsVisible = true;
            ReloadTemplateAction = reloadTemplateAction;
        }


        public PropertyInfo Property { get; set; }
        public bool IsVisible { get; set; }
        public object Object { get; set; }
        public object Source { get; set; }
        public UiUserControl UiUserControl { get; set; }
        public ReloadActionMethodDelegate ReloadTemplateAction { get; set; }

        public string Description
        {
            get
            {
                return DesignPreview.GetPropertyDescription(UiUserControl.ControlTemplate, PropertyName);
            }
        }

        public string DisplayName
        {
            get { return PropertyName; }
        }

        public string PropertyName { get { return Property.Name; } }

        /// <summary>
        /// A null string property is returned as an empty string, so editors never get null for
        /// text.
        /// </summary>
        public object PropertyValue
        {
            get
            {
                var result = Property.GetValue(Source, null);
                if (result == null && Property.PropertyType == typeof (string))
                    result = string.Empty;
                return result;
            }
            set
            {
                // IConvertible values are converted directly to the property type. Other non-null
                // values go through their ToString first, and null is assigned unchanged.
                try
                {
                    if (value is IConvertible)
                    {
                        value = TypeHelper.ChangeType(value, Property.PropertyType, null);
                    }
                    else if (value != null)
                    {
                        value = TypeHelper.ChangeType(value.ToString(), Property.PropertyType, null);
                    }
                    Property.SetValue(Source, value, null);
                    // The reload only runs for UiElement sources, and it passes a null name when
                    // the control has no template.
                    if (Source is UiElement)
                    {
                        var t = UiUserControl.ControlTemplate;
                        ReloadTemplateAction.Invoke(t?.Name);
                    }
                }
                catch (Exception ex)
                {
                    Log.Add(new Result().AddError(ex));
                }
            }
        }
    }

    /// <summary>
    /// A row that only carries a label and an Action; the editor gets the item itself as its value,
    /// so it can reach Action.
    /// </summary>
    public class CustomPropertyItem : IPropertyItem
    {
        private readonly string _text;

        public Action Action { get; set; }

        public CustomPropertyItem(string text, Action a)
        {
            _text = text;
            Action = a;
            IsVisible = true;
        }

        public PropertyInfo Property { get; set; }
        public bool IsVisible { get; set; }
        public object Object { get; set; }
        public object Source { get; set; }
        public string PropertyName
        {
            get { return _text; }
        }

        public object PropertyValue
        {
            get { return this; }
            set { }
        }

        public string DisplayName { get; set; }
    }

    /// <summary>
    /// A placeholder row with a name but no backing property; writes are discarded and the value is
    /// the item itself.
    /// </summary>
    public class EmptyElementPropertyItem:IPropertyItem
    {
        private readonly string _propertyName;

        public EmptyElementPropertyItem(string propertyName)
        {
            _propertyName = propertyName;
            IsVisible = true;
        }

        public PropertyInfo Property { get; set; }
        public bool IsVisible { get; set; }
        public object Object { get; set; }
        public object Source { get; set; }
        public string PropertyName
        {
            get { return _propertyName; }
        }

        public object PropertyValue
        {
            get { return this; }
            set { }
        }

        public string DisplayName { get; set; }
    }
}
