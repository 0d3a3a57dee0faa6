namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>Expression function: the field name of the current column of the active grid.</summary>
    public class UiCustomGetCurrentColumn : UniCustomOperatorBase
    {
        public override string Name => "UiGetCurrentColumn";

        public override string Description => "Zwraca nazwę pola bieżącej kolumny tabeli\r\nPrzykład:UiGetCurrentColumn()";

        public override int MinOperandCount => 0;

        public override int MaxOperandCount => 0;

        public override object Evaluate(params object[] operands) => GridControl?.CurrentColumn?.FieldName;
    }
}
