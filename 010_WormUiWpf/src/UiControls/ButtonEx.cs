/*
 * A standard WPF button that also carries a settable ButtonInfo in its Button property.
 */
using System.Windows;
using DevExpress.Xpf.Editors;

namespace Worm.Ui.Wpf.UiControls
{
    public class ButtonEx : System.Windows.Controls.Button
    {

        public ButtonInfo Button { get; set; }


        public ButtonEx() { }
    }
}
