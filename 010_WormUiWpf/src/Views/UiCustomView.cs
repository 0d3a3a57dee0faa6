/*
 * Builds a custom-control view by turning the items of a UI container into elements and adding
 * each non-null element to the layout root. One path uses the view's existing Container. The other
 * path wraps a single description that names an assembly and a control in a new container. It then
 * keeps the last resulting UiUserControl and the description's caption.
 */
namespace Worm.Ui.Wpf.Views
{
    using System.Linq;
    using System.Windows;

    using DevExpress.Xpf.Bars;

    using Worm.Ui.Core;
    using Worm.Ui.Wpf.UiControls;

    /// <summary>
    /// the UI View for custom control (<view type="Custom">)
    /// </summary>
    public class UiCustomView : UiView
    {
        public BarManager BarManager;
        public string Caption;
        public UiUserControl UiUserControl;

        public UiCustomView FillCustomView()
        {
            foreach (var v in this.CreateUiElements(this.Container).Where(item => item != null))
            {
                this.LayoutRootContent.Children.Add(v);
            }

            return this;
        }

        public UiCustomView CreateCustomViewFromAssembly(string controlName, string assemblyName)
        {
            this.Name = controlName;
            var customControlProps = new UiCustomControl
                                         {
                                             Assembly = assemblyName, 
                                             Control = controlName
                                         };
            var container = new UiContainer();
            container.Items.Add(customControlProps);

            foreach (var v in this.CreateUiElements(container).Where(item => item != null))
            {
                this.LayoutRootContent.Children.Add(v);
            }

            // Is null when no UiUserControl was added; if several exist, including ones added
            // earlier, the last one in Children is kept.
            this.UiUserControl = this.LayoutRootContent.Children.OfType<UiUserControl>().LastOrDefault();
            this.Caption = customControlProps.Caption;

            return this;
        }
    }
}
