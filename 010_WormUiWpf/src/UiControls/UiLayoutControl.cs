/*
 * Builds a DevExpress LayoutControl from a UiLayout description. The constructor turns off adding
 * new items during customization, sets automatic scroll bars and takes the orientation from the
 * description. It then adds each element that the supplied view creates for the layout, in the
 * order the view returns them. A group layout controller replaces the default one.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.LayoutControl;
using System.Windows.Controls;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiLayoutControl : LayoutControl
    {
        private readonly UiLayout _uiLayout;
        private readonly Views.UiLayoutView _view;
        public UiLayoutControl(UiLayout uiLayout, Views.UiLayoutView view)
        {
            _uiLayout = uiLayout;
            _view = view;
            AllowNewItemsDuringCustomization = false;
            ScrollBars = ScrollBars.Auto;
            Orientation = _uiLayout.Orientation == UiOrientation.Vertical ? Orientation.Vertical : Orientation.Horizontal;

            LoadChildrens();

        }
        protected override PanelControllerBase CreateController()
        {
            return new GroupLayoutControlController(this);
        }
        private void LoadChildrens()
        {
            foreach (var child in _view.CreateUiElements(_uiLayout))
            {
                Children.Add(child);
            }
        }
    }
}
