/*
 * Pairs a pivot grid field with the FieldArea it is dropped into, held as two public fields.
 */
using DevExpress.Xpf.PivotGrid;

namespace Worm.Ui.Wpf.Controls
{
    public sealed class DropFieldInfo
    {
        public FieldArea DropArea;
        public PivotGridField Field;

        public DropFieldInfo(FieldArea dropArea, PivotGridField field)
        {
            DropArea = dropArea;
            Field = field;
        }
    }
}
