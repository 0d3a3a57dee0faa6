/*
 * Describes the controls the designer can place. A static table maps each designer control type to
 * a display name, an icon resource name and the model element type it wraps. An instance is made
 * from a control type, from an existing control (taking its binding and text for display), or from
 * a tree view item, whose property type picks a default control. CreateInstance builds the model
 * element, fills its binding from the tree item when there is one, and constructs the control by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.UiControls;
namespace Worm.Ui.Wpf.Designer
{
    public class DesignerUiControl
    {
        /// <summary>
        /// Keyed by control type. Name, Image and UiControlType index this table directly, so a
        /// Type missing from it makes them throw KeyNotFoundException. Several control types share
        /// one model type; the password and hint text boxes both use UiTextBox.
        /// </summary>
        private static readonly Dictionary<Type,UiControlProperties> __controlProps = 
            new Dictionary<Type, UiControlProperties>
            {
                {typeof(UiLabelControl),new UiControlProperties("Etykieta","label",typeof(UiLabel))},
                {typeof(UiObjectControl),new UiControlProperties("Obiekt","_object",typeof(UiObject))},
                {typeof(UiMultiObjectControl),new UiControlProperties("MultiObiekt","_object",typeof(UiMultiObject))},
                {typeof(UiReferenceControl),new UiControlProperties("Referencja","_object",typeof(UiReference))},
                {typeof(UiTextBoxControl),new UiControlProperties("Pole tekstowe","textField",typeof(UiTextBox))},
                {typeof(UiPasswordBoxControl),new UiControlProperties("Hasło","textField",typeof(UiTextBox))},
                {typeof(UiExpressionEditorControl),new UiControlProperties("Edytor wyrażeń","textField",typeof(UiExpressionEditor))},
                {typeof(UiHintTextBoxControl),new UiControlProperties("Pole tekstowe podpowiedzi","textField",typeof(UiTextBox))},
                {typeof(UiCheckBoxControl),new UiControlProperties("Wartość logiczna","checkBox",typeof(UiCheckBox))},
                {typeof(UiDataGridTableControl),new UiControlProperties("Tabela","table",typeof(UiDataGrid))},
                {typeof(UiDataGridTreeControl),new UiControlProperties("Tabela drzewo","table",typeof(UiDataGrid))},
                {typeof(UiPivotGridControl),new UiControlProperties("Tabela przestawna","richTable",typeof(UiPivotGrid))},
                {typeof(UiComboBoxControl),new UiControlProperties("Lista rozwijana","dropBox",typeof(UiComboBox))},
                {typeof(UiDatePickerControl),new UiControlProperties("Wybór daty","calendar",typeof(UiDatePicker))},
                {typeof(UiDateTimePickerControl),new UiControlProperties("Wybór daty/czasu","dateTimePicker",typeof(UiDateTimePicker))},
                {typeof(UiImageControl),new UiControlProperties("Obrazek","image",typeof(UiImage))},
                {typeof(UiTimePickerControl),new UiControlProperties("Wybór czasu","timePicker",typeof(UiTimePicker))},
                {typeof(UiRichTextControl),new UiControlProperties("Pole tekstowe formatowane","richtextSemi",typeof(UiRichText))},
                {typeof(UiActionControl),new UiControlProperties("Akcja obiektu biznesowego","createEvent",typeof(UiAction))},
                {typeof(UitControl), new UiControlProperties("Kontrolka Uit","uit",typeof(UitControlTemplate))},
                {typeof(UiCustomCtrl), new UiControlProperties("Kontrolka użytkownika","scheduleSettings",typeof(UiCustomControl))},
            };
        /// <summary>
        /// Set by the instance constructor or by CreateInstance.
        /// </summary>
        public UiUserControl Instance;
        /// <summary>
        /// Set only by the tree view constructor. CreateInstance copies binding details only when
        /// it is present.
        /// </summary>
        private readonly TreeViewItemEx _treeViewItem;
        public DesignerUiControl(Type type)
        {
            Type = type;
        }
        /// <summary>
        /// Builds the display label "[context.binding]". Context "Order" with binding "Name" gives
        /// "[Order.Name]", an empty context gives "[Name]", and when both are empty Binding stays
        /// null.
        /// </summary>
        public DesignerUiControl(UiUserControl instance)
        {
            Instance = instance;
            Type = instance.GetType();
            if (instance.ControlTemplate is UiControl uiControl)
            {
                var context = string.IsNullOrEmpty(uiControl.Context) ? "" : uiControl.Context + ".";
                var binding = context + uiControl.Binding;
                if (!string.IsNullOrEmpty(binding)) Binding = "[" + binding + "]";

                Text = uiControl.Text;
            }
        }
        /// <summary>
        /// isFeature is true for Definition items, which makes database-object properties map to a
        /// reference control instead of an object control.
        /// </summary>
        public DesignerUiControl(TreeViewItemEx treeViewItem)
        {
            Type = GetDefaultControlType(treeViewItem.Type,treeViewItem.ItemType == TreeViewItemType.Definition);
            _treeViewItem = treeViewItem;
        }
        public Type UiControlType => __controlProps[Type].UiType;
        /// <summary>
        /// When set before CreateInstance, this element is reused instead of a new one being
        /// created.
        /// </summary>
        public UiElement UiControlInstance { get; set; }
        public string Name => __controlProps[Type].Name;
        public string Binding { get; }
        public string Text { get; }

        public BitmapSource Image => WpfProvider.GetResImage(__controlProps[Type].Image);

        public Type Type { get; set; }

        /// <summary>
        /// The model element is created and filled before the control's constructor receives it.
        /// View user controls take (element, object, false, null), the action control takes
        /// (element, object, null), and all others take (element, object). The action's button is
        /// then placed in the property area.
        /// </summary>
        public void CreateInstance(object objInstance)
        {
            var isUiViewUserControl = typeof(UiViewUserControl).IsAssignableFrom(Type);
            var isActionCtrl = Type == typeof(UiActionControl);
            var isNeededObject = isUiViewUserControl || isActionCtrl;

            UiElement uiElement = UiControlInstance ?? (UiElement)Activator.CreateInstance(UiControlType);

            if (typeof(UiControl).IsAssignableFrom(UiControlType) && _treeViewItem != null)
            {
                SetProperties(uiElement);
            }
            Type type = Type;
            // IsDesign is raised only around the constructor call and reset right after it.
            GlobalSettings.IsDesign = true;
            Instance = (UiUserControl)(isNeededObject
                ? (isUiViewUserControl
                    ? Activator.CreateInstance(type,new object[] {uiElement,objInstance,false,null})
                    : Activator.CreateInstance(type,new object[] {uiElement,objInstance,null}))
                : Activator.CreateInstance(type,new object[] {uiElement,objInstance}));
            if(isActionCtrl)((UiAction)Instance.ControlTemplate).Place = UiButtonPlace.Property;
            GlobalSettings.IsDesign = false;
        }
        /// <summary>
        /// Copies the tree item's header and binding into a new model control. The text is the
        /// header up to the first '[': "Customer [Id]" gives "Customer " with its trailing space.
        /// </summary>
        private void SetProperties(UiElement uiElement)
        {
             var prop = (UiControl)uiElement;
             bool isUiReference = uiElement is UiReference;
             var treeViewItemBinding = _treeViewItem.Binding;

             var treeViewItemType = _treeViewItem.Type;
             prop.Text = TreeViewHelper.GetHeaderText((StackPanel)_treeViewItem.Header).Split('[').First();

            // Object-like elements bind within the item's context. The binding is "This" for types
            // derived from DbObject<>, otherwise "Shortcut" if the type has such a property,
            // otherwise "Id". References use the feature binding index as their context.
            if (uiElement is UiObject || isUiReference || uiElement is UiMultiObject || uiElement is UiImage)
            {
                prop.Context = isUiReference ? UiHelper.GetFeatureBindingIndex(treeViewItemBinding) : treeViewItemBinding;

                prop.Binding = UiControlCore.IsTypeDerivedFromGenericType(treeViewItemType, typeof(DbObject<>))
                    ? "This"
                    : treeViewItemType.GetProperty("Shortcut") != null 
                        ? "Shortcut" 
                        : "Id";

                if (isUiReference)
                {
                    var indexedProperty = UiHelper.GetIndexedProperty(treeViewItemBinding);
                    // For references, the nested binding is the indexed property minus its last
                    // segment: "A.B.C" gives "A.B". A name with no dot sets no nested binding.
                    if (indexedProperty.Contains("."))
                    {
                        var splitedNestedBinding = indexedProperty.Split('.');

                        ((UiReference)prop).NestedBinding = string.Join(".", splitedNestedBinding.Take(splitedNestedBinding.Length -1));
                    }
                }
            }
            else
            {
                prop.Binding = treeViewItemBinding;

                // Only Nullable<T> properties turn on null input, and only on controls that
                // support it; plain value types do not.
                if (prop is INullabeInput nullableInput && treeViewItemType.IsValueType && Nullable.GetUnderlyingType(treeViewItemType) != null) 
                    nullableInput.AllowNullInput = true;
            }
        }
        /// <summary>
        /// The checks run in order. String is caught before the IEnumerable test, which it would
        /// otherwise match and become a table. Nullable wrappers are removed before the later
        /// tests, so DateTime? gives the date-time picker. Anything unmatched falls back to a text
        /// box.
        /// </summary>
        public static Type GetDefaultControlType(Type propertyType, bool isFeature)
        {
            if (propertyType == typeof(string) || UiHelper.IsNumericType(propertyType))
                return typeof(UiTextBoxControl);

            var unwrappedType = UiHelper.UnwrapNullable(propertyType);
            if(unwrappedType == typeof(DateTime))
                return typeof(UiDateTimePickerControl);
            if(unwrappedType == typeof(TimeSpan))
                return typeof(UiTimePickerControl);
            if (typeof(System.Collections.IEnumerable).IsAssignableFrom(unwrappedType))
                return typeof(UiDataGridTableControl);
            if (typeof(IDbObject).IsAssignableFrom(unwrappedType))
            {
                if (!isFeature) return typeof(UiObjectControl);
                return typeof(UiReferenceControl);
            }
            if (unwrappedType.IsEnum)
                return typeof(UiComboBoxControl);
            if (unwrappedType == typeof(bool))
                return typeof(UiCheckBoxControl);
            return typeof(UiTextBoxControl);
        }
    }
    /// <summary>
    /// Immutable triple of display name, icon resource name and model element type for one designer
    /// control.
    /// </summary>
    internal class UiControlProperties
    {
        public UiControlProperties(string name, string image, Type uiType)
        {
            Name = name;
            Image = image;
            UiType = uiType;
        }

        public string Name { get; }
        public string Image { get; }
        public Type UiType { get; }
        
    }
}
