using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.Printing;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>The preview of a print report; it opens fitted to the page width.</summary>
    public class UiDocumentPreviewControl : DocumentPreviewControl
    {
        public UiDocumentPreviewControl()
        {
            ZoomMode = ZoomMode.PageWidth;
        }
    }
}
