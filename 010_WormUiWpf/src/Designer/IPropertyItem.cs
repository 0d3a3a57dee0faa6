/*
 * Contract for one property entry that pairs a reflected PropertyInfo with its object and source,
 * its value, display name and visibility.
 */
using System.ComponentModel;
using System.Reflection;
using Worm.Core;
using System;
using ICSharpCode.AvalonEdit.Editing;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.Bars;

namespace Worm.Ui.Wpf.Designer
{
    public interface IPropertyItem
    {
        PropertyInfo Property { get; set; }
        bool IsVisible { get; set; }
        object Object { get; set; }
        object Source { get; set; }
        string PropertyName { get; }
        object PropertyValue { get; set; }
        string DisplayName { get; }
    }
}
