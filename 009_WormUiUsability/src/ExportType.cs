/*
 * Export file formats, each with a fixed numeric value.
 */
namespace Worm.Ui.Usability
{
    internal enum ExportType
    {
        PDF = 0,
        HTML = 1,
        MHT = 2,
        RTF = 3,
        XLS = 4,
        XLSX = 5,
        CSV = 6,
        TXT = 7,
        JPEG = 8,
    }
}
