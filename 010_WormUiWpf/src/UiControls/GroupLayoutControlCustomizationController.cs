/*
 * Redirects layout-customization selection so that clicking inside a UiLayoutGroupControl selects
 * the group rather than the inner element. A group that is clicked directly passes through
 * unchanged. Otherwise the nearest enclosing group is found, its Header is refreshed from
 * DisplayText, and that group is selected.
 */
namespace Worm.Ui.Wpf.UiControls
{
    using DevExpress.Xpf.Core.Native;
    using DevExpress.Xpf.LayoutControl;

    public class GroupLayoutControlCustomizationController : LayoutControlCustomizationController
    {
        public GroupLayoutControlCustomizationController(LayoutControlController controller)
            : base(controller)
        {
        }

        protected override void ProcessSelection(System.Windows.FrameworkElement element, bool clearExistingSelection)
        {
            UiLayoutGroupControl layout = element as UiLayoutGroupControl;
            if (layout != null)
            {
                base.ProcessSelection(element, clearExistingSelection);
                return;
            }
            layout = LayoutHelper.FindParentObject<UiLayoutGroupControl>(element);
            if (layout != null)
                layout.Header = layout.DisplayText;
            
            // When no enclosing group exists, layout is null here and null is passed on to the
            // base selection.
            base.ProcessSelection(layout, clearExistingSelection);
        }
    }
}
