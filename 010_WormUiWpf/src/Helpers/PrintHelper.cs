/*
 * Applies stored page settings to a printable link, shows the modal preview dialog, and then
 * writes the user's final paper kind, margins and orientation back into the same PageSetup object.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Printing;
using Worm.Core;
using Worm.Ui.Core;
using Margins = System.Drawing.Printing.Margins;

namespace Worm.Ui.Wpf.Helpers
{
    internal static class PrintHelper
    {
        public static void ShowPrintPreviewDialog([NotNull]PrintableControlLink link, [NotNull] PageSetup pageSetup, Window window)
        {
            // Margins are stored as four semicolon-separated integers, Left;Right;Top;Bottom, for
            // example "10;10;20;20". A non-numeric part throws here, and fewer than four parts
            // throw on the index below.
            var pgMargins = pageSetup.Margins.Split(';').Select(m => Convert.ToInt32(m)).ToArray();

            PaperKind pgPaperKind;
            bool pgParsed = Enum.TryParse(pageSetup.PaperKind, out pgPaperKind);
            // An unparseable paper kind name falls back to A4.
            link.PaperKind = pgParsed ? pgPaperKind : PaperKind.A4;
            link.Margins = new Margins(pgMargins[0], pgMargins[1], pgMargins[2], pgMargins[3]);
            link.Landscape = pageSetup.Landscape;

            link.ShowPrintPreviewDialog(window);

            //Read back new users settings
            var newSetup = link.PrintingSystem.PageSettings;
            pageSetup.PaperKind = newSetup.PaperKind.ToString();
            var newMargins = newSetup.Margins;
            pageSetup.Margins = string.Format("{0};{1};{2};{3}", newMargins.Left, newMargins.Right, newMargins.Top, newMargins.Bottom);
            pageSetup.Landscape = newSetup.Landscape;
        }
    }
}
