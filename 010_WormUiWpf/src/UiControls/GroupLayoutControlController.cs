using DevExpress.Xpf.LayoutControl;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>Layout controller of the start page: customizing selects whole layout groups.</summary>
    public class GroupLayoutControlController : LayoutControlController
    {
        public GroupLayoutControlController(LayoutControl control) : base(control)
        {
        }

        protected override LayoutControlCustomizationController CreateCustomizationController() =>
            new GroupLayoutControlCustomizationController(this);
    }
}
