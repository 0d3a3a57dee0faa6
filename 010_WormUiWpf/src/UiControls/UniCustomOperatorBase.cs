using DevExpress.Xpf.Grid;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// Base of the expression functions the views register; GridControl is the grid created or
    /// focused last, whose current row stands in for a missing first operand.
    /// </summary>
    public abstract class UniCustomOperatorBase : ICustomOperator
    {
        public static GridControl GridControl { get; set; }

        public abstract string Name { get; }

        public virtual string Description => Name;

        public virtual int MinOperandCount => 2;

        public virtual int MaxOperandCount => 2;

        public abstract object Evaluate(params object[] operands);

        public static object GetContext(object[] operands) =>
            operands != null && operands.Length > 0 && operands[0] != null ? operands[0] : GridControl?.CurrentItem;
    }
}
