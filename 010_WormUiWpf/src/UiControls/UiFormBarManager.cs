using System;
using DevExpress.Xpf.Bars;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>The tool bar of an object form.</summary>
    public class UiFormBarManager : UiBarManager
    {
        /// <summary>Adds the "Załączniki" toggle that shows or hides the form's attachment panel.</summary>
        public BarCheckItem AddAttachmentButton(Action showAttachments) =>
            AddCheckButton("Załączniki", "const", showAttachments, "paperclip", "Pokazuje załączniki obiektu");
    }
}
