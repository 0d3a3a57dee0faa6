using System.Windows.Controls;

namespace Worm.Ui.Wpf.Views
{
    public class UiView : UserControl
    {
    }
}
