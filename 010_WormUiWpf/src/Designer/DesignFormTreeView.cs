/*
 * Declares designer enums for item kind and selected element, plus a reload callback that may name
 * an element to focus.
 */
using System.Windows;

namespace Worm.Ui.Wpf.Designer
{
    public enum DesignerItemType
    {
        Row,
        Column
    }

    public delegate void ReloadActionMethodDelegate(string elementNameToFocus = null);

    public enum SelectedElement
    {
        None,
        UiObject,
        UiForm,
        UiPanel,
        EmptyElement
    }
}
