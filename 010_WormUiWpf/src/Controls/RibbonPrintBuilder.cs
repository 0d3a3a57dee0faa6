/*
 * Declares shared control types: a keyword kind enum with a None value, a search box event
 * delegate and a month enum.
 */
using DevExpress.Xpf.Printing;
using System.Windows;

namespace Worm.Ui.Wpf.Controls
{
    public enum KeywordType
    {
        Period,
        Interval,
        None
    }

    public delegate void SearchBoxControlEventHandler(object sender, SearchBoxControlEventArgs args);

    public enum Month
    {
        /// <summary>
        /// Numbering starts at 1, so a month number casts directly, e.g. (Month)3 is Marzec.
        /// </summary>
        Styczeń = 1,
        Luty,
        Marzec,
        Kwiecień,
        Maj,
        Czerwiec,
        Lipiec,
        Sierpień,
        Wrzesień,
        Październik,
        Listopad,
        Grudzień
    };
}
