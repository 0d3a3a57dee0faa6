using System;
using System.Collections;
using System.Linq;
using DevExpress.Data;
using DevExpress.Xpf.Editors.Settings;
using Worm.Features;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf
{
    /// <summary>
    /// Features in the views: bindings of the form "[Owner.]Features[Shortcut].Value" resolved to
    /// their definition's value type, and editors for dictionary features.
    /// </summary>
    public static class FeatureHelper
    {
        /// <summary>True for a featured object, or a list whose items are featured.</summary>
        public static bool IsFeaturedObject(this object obj) =>
            obj is IFeaturable || obj is IEnumerable list && !(obj is string) && typeof(IFeaturable).IsAssignableFrom(UiHelper.GetGenericObjectType(list));

        private static FeatureDef GetDefinition(string binding, Type objType)
        {
            if (objType == null || string.IsNullOrEmpty(binding))
                return null;
            var owner = binding.IndexOf(".Features[", StringComparison.Ordinal);
            var ownerType = owner > 0 ? (TypeHelper.GetMemberByPath(objType, binding.Substring(0, owner), null) as System.Reflection.PropertyInfo)?.PropertyType : objType;
            return ownerType == null ? null : FeatureDef.Get(ownerType, UiHelper.GetFeatureBindingIndex(binding));
        }

        /// <summary>The value type of the feature the binding names; object when it has no definition.</summary>
        public static Type GetPropertyTypeByName(string binding, Type objType) =>
            GetDefinition(binding, objType)?.ValueType ?? typeof(object);

        /// <summary>
        /// The path (after the leading "Value" segment that GetNestedPropertyValue skips) of the
        /// member of a feature's value that the auto filter compares: the text of a dictionary
        /// item, the Id of an object, the value itself otherwise.
        /// </summary>
        public static string GetObjectPropertyString(string binding, Type valueType)
        {
            if (typeof(DictionaryItem).IsAssignableFrom(valueType))
                return "Value." + nameof(DictionaryItem.ValueText);
            if (typeof(IDbObject).IsAssignableFrom(valueType))
                return "Value." + nameof(IDbObject.Id);
            return "Value";
        }

        /// <summary>The unbound column type that shows the feature's values.</summary>
        public static UnboundColumnType GetUnboundColumnType(string shortcut, Type ownerType) =>
            GetUnboundType(FeatureDef.Get(ownerType, shortcut)?.ValueType);

        /// <summary>The unbound column type that shows values of the type (Object when unknown).</summary>
        public static UnboundColumnType GetUnboundType(Type type)
        {
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            if (type == null)
                return UnboundColumnType.Object;
            if (type == typeof(bool))
                return UnboundColumnType.Boolean;
            if (type == typeof(DateTime))
                return UnboundColumnType.DateTime;
            if (type == typeof(string))
                return UnboundColumnType.String;
            if (type.IsIntegerType())
                return UnboundColumnType.Integer;
            return type.IsFloatType() ? UnboundColumnType.Decimal : UnboundColumnType.Object;
        }

        /// <summary>A drop-down of the items of the feature's dictionary.</summary>
        public static ComboBoxEditSettings CreateDictionaryEditSettings(FeatureDefinition feature) =>
            new ComboBoxEditSettings
            {
                ItemsSource = feature.FDef.Dictionary?.Items.ToList(),
                DisplayMember = nameof(DictionaryItem.ValueText)
            };
    }
}
