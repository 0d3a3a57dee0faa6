/*
 * Parses the expression text afresh on every Evaluate call by recursive descent. Sum handles + and
 * -, Product handles * and /, and Unary reads signs, parentheses, [property paths], quoted text,
 * numbers and custom operator calls, so * and / bind tighter and each level runs left to right.
 * Numbers become decimals, and text is joined with +. The cursor _pos and the current object are
 * instance state, which is why Evaluate locks the instance, while the custom operators sit in one
 * static table shared by every evaluator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>
	/// Works out an expression over an object's properties: [Property] references, numbers, 'text',
	/// + - * / with parentheses, and the registered custom operators called as Name(arguments).
	/// </summary>
	public class UiExpressionEvaluator {
		/// <summary>
		/// Names match case-insensitively, so registering "max" after "Max" replaces the earlier
		/// operator.
		/// </summary>
		private static readonly Dictionary<string, ICustomOperator> Operators = new Dictionary<string, ICustomOperator>(StringComparer.OrdinalIgnoreCase);
		private readonly PropertyDescriptorCollection _properties;
		private readonly string _expression;
		/// <summary>
		/// Index of the next unread character; each parse step moves it forward.
		/// </summary>
		private int _pos;
		private object _object;

		public UiExpressionEvaluator(PropertyDescriptorCollection properties, string expression) {
			_properties = properties;
			_expression = expression;
		}

		public static void RegisterCustomOperator(params ICustomOperator[] operators) {
			foreach (var op in operators) Operators[op.Name] = op;
		}

		/// <summary>The value of the expression for the object; a malformed expression throws FormatException.</summary>
		public object Evaluate(object obj) {
			// The cursor and the object are reset on each call, so one instance can be reused for
			// many objects.
			lock (this) {
				_object = obj;
				_pos = 0;
				var value = Sum();
				Skip();
				// Leftover text is an error: for "1 2", Sum returns 1 with _pos at 2, so this
				// throws at position 3.
				if (_pos < _expression.Length) throw Error();
				return value;
			}
		}

		/// <summary>
		/// The reported position is counted from 1.
		/// </summary>
		private FormatException Error() => new FormatException($"Błąd w wyrażeniu '{_expression}' na pozycji {_pos + 1}.");

		private void Skip() {
			while (_pos < _expression.Length && char.IsWhiteSpace(_expression[_pos])) _pos++;
		}

		/// <summary>
		/// Whitespace before the character is skipped even when there is no match; the cursor moves
		/// past c only on a match.
		/// </summary>
		private bool Take(char c) {
			Skip();
			if (_pos >= _expression.Length || _expression[_pos] != c) return false;
			_pos++;
			return true;
		}

		/// <summary>
		/// Runs left to right: "10-3-2" gives (10-3)-2 = 5.
		/// </summary>
		private object Sum() {
			var left = Product();
			while (true) {
				if (Take('+')) left = Arithmetic(left, Product(), '+');
				else if (Take('-')) left = Arithmetic(left, Product(), '-');
				else return left;
			}
		}

		/// <summary>
		/// For "2+3*4", Sum gets 2, then Product reads 3*4 = 12, giving 14.
		/// </summary>
		private object Product() {
			var left = Unary();
			while (true) {
				if (Take('*')) left = Arithmetic(left, Unary(), '*');
				else if (Take('/')) left = Arithmetic(left, Unary(), '/');
				else return left;
			}
		}

		private static object Arithmetic(object left, object right, char op) {
			// Text is checked before null, so 'a'+[X] with X null gives "a", because string.Concat
			// treats null as empty.
			if (left is string || right is string) {
				if (op == '+') return string.Concat(left, right);
				throw new FormatException($"Operator '{op}' nie działa na tekście.");
			}
			if (left == null || right == null) return null;
			// Values go through Convert.ToDecimal, so a zero divisor throws DivideByZeroException
			// rather than FormatException.
			var a = Convert.ToDecimal(left, CultureInfo.InvariantCulture);
			var b = Convert.ToDecimal(right, CultureInfo.InvariantCulture);
			switch (op) {
				case '+': return a + b;
				case '-': return a - b;
				case '*': return a * b;
				default: return a / b;
			}
		}

		private object Unary() {
			// Negation is 0 minus the operand and binds tighter than *: "-2*3" is (-2)*3, and
			// "--5" is 5.
			if (Take('-')) return Arithmetic(0m, Unary(), '-');
			if (Take('(')) {
				var value = Sum();
				if (!Take(')')) throw Error();
				return value;
			}
			if (Take('[')) {
				// The path ends at the next ']' with no nesting; its text, spaces included, is
				// used as written.
				var end = _expression.IndexOf(']', _pos);
				if (end < 0) throw Error();
				var path = _expression.Substring(_pos, end - _pos);
				_pos = end + 1;
				return ReadPath(path);
			}
			if (Take('\'')) {
				// The text ends at the next quote; a quote inside it cannot be escaped.
				var end = _expression.IndexOf('\'', _pos);
				if (end < 0) throw Error();
				var text = _expression.Substring(_pos, end - _pos);
				_pos = end + 1;
				return text;
			}
			var start = _pos;
			while (_pos < _expression.Length && (char.IsLetterOrDigit(_expression[_pos]) || _expression[_pos] == '.' || _expression[_pos] == '_')) _pos++;
			var word = _expression.Substring(start, _pos - start);
			if (word.Length == 0) throw Error();
			// Parsed as a decimal in the invariant culture; an exponent such as "1e5" is not
			// accepted.
			if (decimal.TryParse(word, NumberStyles.Number, CultureInfo.InvariantCulture, out var number)) return number;
			// A word that is not a number must name a registered operator followed by '(', and
			// whitespace before '(' is allowed.
			if (!Operators.TryGetValue(word, out var op) || !Take('(')) throw Error();
			var arguments = new List<object>();
			if (!Take(')')) {
				// Each argument is a full expression; "Op()" passes an empty array.
				do arguments.Add(Sum()); while (Take(','));
				if (!Take(')')) throw Error();
			}
			return op.Evaluate(arguments.ToArray());
		}

		/// <summary>The value at the path: the first member through the descriptors, the rest by reflection.</summary>
		private object ReadPath(string path) {
			// For "Customer.Name", Customer comes from the descriptor and Name by reflection on
			// the value's runtime type.
			var names = path.Split('.');
			// Only an unknown first name throws.
			var descriptor = _properties[names[0]] ?? throw new FormatException($"Nieznana właściwość '{names[0]}' w wyrażeniu '{_expression}'.");
			var value = descriptor.GetValue(_object);
			// A null value or a missing later property gives null instead of an error.
			foreach (var name in names.Skip(1)) value = value?.GetType().GetProperty(name)?.GetValue(value);
			return value;
		}
	}
}
