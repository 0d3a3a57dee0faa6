using System;
using DevExpress.Xpf.PivotGrid;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// A pivot field made from a template field (UiField), which it keeps so the template's other
    /// settings survive a save; its allowed areas are read and set in template terms.
    /// </summary>
    public class LazyFilterPivotGridField : PivotGridField, Controls.IField
    {
        public LazyFilterPivotGridField(Field field)
        {
            UiField = field;
            Name = field.Name;
            FieldName = field.Binding;
            Caption = field.Text;
            AreaIndex = field.AreaIndex;
            Visible = !field.IsHidden;
            ShowTotals = field.ShowTotals;
            CellFormat = field.FormatString;
            AllowedAreas = field.AllowedAreas;
            if (field.Width > 0)
                Width = field.Width;
            if (field.Height > 0)
                Height = field.Height;
            if (Enum.TryParse(field.Area.ToString(), out FieldArea area))
                Area = area;
            if (Enum.TryParse(field.SortOrder.ToString(), out FieldSortOrder sortOrder))
                SortOrder = sortOrder;
            if (Enum.TryParse(field.GroupInterval.ToString(), out FieldGroupInterval groupInterval))
                GroupInterval = groupInterval;
        }

        public Field UiField { get; }

        public UiColumnBase FieldTemplate => UiField;

        /// <summary>The type of the field's values, read through the pivot control showing it.</summary>
        public Type DataType =>
            (PivotGrid as CustomEditors.PrintablePivotGrid)?.UiPivotControl?.GetFieldDataType(UiHelper.GetGenericObjectType(PivotGrid.DataSource), this);

        public new UiAllowedAreas AllowedAreas
        {
            get => (UiAllowedAreas)(int)base.AllowedAreas;
            set => base.AllowedAreas = (FieldAllowedAreas)(int)value;
        }
    }
}
