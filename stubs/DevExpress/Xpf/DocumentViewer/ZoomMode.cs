// Stand-in for DevExpress DocumentViewer (commercial, not served): only the members this project uses.
namespace DevExpress.Xpf.DocumentViewer
{
	public enum ZoomMode { Custom, ActualSize, PageLevel, PageWidth, FitToVisible }
}
