// Stand-in for DevExpress Data.Filtering (commercial, not served): only the members this project uses.
// Criteria render as DevExpress criteria text.
using System.Globalization;
using System.Linq;

namespace DevExpress.Data.Filtering
{
	public enum BinaryOperatorType { Equal, Like }
	public enum FunctionOperatorType { IsNullOrEmpty, Contains }

	public abstract class CriteriaOperator
	{
		/// <summary>
		/// Keeps the text as it is without parsing; DevExpress parses it and throws on invalid
		/// syntax.
		/// </summary>
		public static CriteriaOperator Parse(string criteria) => criteria == null ? null : new ParsedCriteria(criteria);
		public static implicit operator CriteriaOperator(string criteria) => Parse(criteria);
		/// <summary>
		/// Every operand, null included, goes into the group; DevExpress leaves null operands out.
		/// </summary>
		public static CriteriaOperator Or(params CriteriaOperator[] operands) => new GroupOperator("Or", operands);

		public CriteriaOperator Not() => new UnaryOperator(this);
		internal static string Text(object value) => value is CriteriaOperator c ? c.ToString() : new OperandValue(value).ToString();
	}

	sealed class ParsedCriteria : CriteriaOperator
	{
		readonly string _text;
		public ParsedCriteria(string text) { _text = text; }
		public override string ToString() => _text;
	}

	public class OperandProperty : CriteriaOperator
	{
		public OperandProperty(string propertyName) { PropertyName = propertyName; }
		public string PropertyName { get; }
		public override string ToString() => "[" + PropertyName + "]";
	}

	public class OperandValue : CriteriaOperator
	{
		public OperandValue(object value) { Value = value; }
		public object Value { get; }

		public override string ToString() => Value switch {
			null => "?",
			string s => "'" + s.Replace("'", "''") + "'",
			System.DateTime d => "#" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#",
			System.IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
			_ => Value.ToString()
		};
	}

	public class BinaryOperator : CriteriaOperator
	{
		public BinaryOperator(string propertyName, object value, BinaryOperatorType type) { LeftOperand = new OperandProperty(propertyName); RightOperand = value; OperatorType = type; }
		public CriteriaOperator LeftOperand { get; }
		public object RightOperand { get; }
		public BinaryOperatorType OperatorType { get; }
		public override string ToString() => LeftOperand + (OperatorType == BinaryOperatorType.Like ? " Like " : " = ") + Text(RightOperand);
	}

	public class FunctionOperator : CriteriaOperator
	{
		public FunctionOperator(FunctionOperatorType type, params object[] operands) { OperatorType = type; Operands = operands; }
		public FunctionOperatorType OperatorType { get; }
		public object[] Operands { get; }
		public override string ToString() => OperatorType + "(" + string.Join(", ", Operands.Select(Text)) + ")";
	}

	public class GroupOperator : CriteriaOperator
	{
		readonly string _type;
		/// <summary>
		/// The group kind is free text here; DevExpress takes a GroupOperatorType value.
		/// </summary>
		public GroupOperator(string type, CriteriaOperator[] operands) { _type = type; Operands = operands; }
		public CriteriaOperator[] Operands { get; }
		public override string ToString() => "(" + string.Join(" " + _type + " ", Operands.Select(o => o.ToString())) + ")";
	}

	public class InOperator : CriteriaOperator
	{
		public InOperator(string propertyName, params object[] values) { LeftOperand = new OperandProperty(propertyName); Operands = values.Select(v => v as CriteriaOperator ?? new OperandValue(v)).ToArray(); }
		public CriteriaOperator LeftOperand { get; }
		public CriteriaOperator[] Operands { get; }
		public override string ToString() => LeftOperand + " In (" + string.Join(", ", Operands.Select(o => o.ToString())) + ")";
	}

	public class UnaryOperator : CriteriaOperator
	{
		/// <summary>
		/// Always renders as Not; DevExpress's UnaryOperator also takes an operator type.
		/// </summary>
		public UnaryOperator(CriteriaOperator operand) { Operand = operand; }
		public CriteriaOperator Operand { get; }
		public override string ToString() => "Not " + Operand;
	}
}
