using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.NavBar;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf
{
    /// <summary>
    /// Interakcja z logiką dla klasy windowHost.xaml
    /// </summary>
    public partial class WindowHost : UiBaseWindow
    {
    }
}
