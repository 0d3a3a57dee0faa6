using System.Windows.Media;
using DevExpress.Xpf.Docking;
using Worm.Ui.Wpf.Controls;

namespace Worm.Ui.Wpf
{
    /// <summary>
    /// Document tab of the main window holding one ViewHolder. The panel is its own DataContext,
    /// so the holder finds it with WpfProvider.FindAncestor.
    /// </summary>
    public class NotMergableDocumentPanel : DocumentPanel
    {
        public NotMergableDocumentPanel(ViewHolder holder, string name, string caption, ImageSource image = null)
        {
            Holder = holder;
            Name = name;
            Caption = caption;
            CaptionImage = image;
            DataContext = this;
            Content = holder;
        }

        public ViewHolder Holder { get; }
    }
}
