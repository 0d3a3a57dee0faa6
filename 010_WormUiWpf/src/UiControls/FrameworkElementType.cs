/*
 * Enum that classifies a framework element by data kind: default, boolean, string or DataTimeType.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.Windows;
using Worm.Ui.Core;
using System.Windows.Controls;

namespace Worm.Ui.Wpf.UiControls
{
    public enum FrameworkElementType
    {
        Default,
        BoolType,
        StringType,
        DataTimeType
    }
}
