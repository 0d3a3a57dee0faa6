/*
 * Translates a lambda predicate over one mapped class into SQL WHERE text for its table adapter,
 * and appends every value it meets to a shared parameter list. Translate, Column and In first set
 * the row parameter from the lambda. Every helper then separates row-dependent parts, found by
 * RowFinder, from row-free parts, which Evaluate computes in memory. Condition splits AND, OR and
 * NOT, tries a related-object subquery, and then hands the rest to Compare, Call or a bool-member
 * test. Operand renders columns, parameters and arithmetic. Parameter names come from the list's
 * count, so nested builders that share the list continue its numbering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Worm.Core;

namespace Worm.ExpressionVisitors {
	/// <summary>
	/// Turns a predicate over a mapped class into SQL: comparisons, &amp;&amp;, ||, !, null tests, bool
	/// members, arithmetic, string Contains/StartsWith/EndsWith/IsNullOrEmpty/Like, collection Contains
	/// (IN) and conditions on related objects (x.Nav.Prop, as a subquery). Every value (constants,
	/// captured variables) becomes a parameter in order of appearance, converted as its column stores it.
	/// </summary>
	public class SqlWhereBuilder {
		private readonly TableAdapter _adapter;
		/// <summary>
		/// Shared with the caller and with nested builders, and only ever appended to. It is null
		/// only in the builder GetFieldDef makes, which never adds a parameter.
		/// </summary>
		private readonly List<KeyValuePair<string, TypedValue>> _parameters;
		/// <summary>
		/// The lambda parameter that stands for the current row. Each public entry point resets it,
		/// so one instance translates one lambda at a time.
		/// </summary>
		private ParameterExpression _row;

		public SqlWhereBuilder(TableAdapter adapter, List<KeyValuePair<string, TypedValue>> parameters) {
			_adapter = adapter;
			_parameters = parameters;
		}

		public string Translate(LambdaExpression predicate) {
			// Only the first lambda parameter is treated as the row.
			_row = predicate.Parameters[0];
			return Condition(predicate.Body);
		}

		/// <summary>The quoted column a member selector names.</summary>
		public string Column(LambdaExpression member) {
			_row = member.Parameters[0];
			// Field returns null for anything that is not a direct row member, which gives the
			// Unsupported error. An unmapped row member throws inside Field instead.
			return _adapter.Provider.ObjectName(Field(member.Body)?.DbName ?? throw Unsupported(member.Body));
		}

		public static FieldDef GetFieldDef(TableAdapter adapter, LambdaExpression member) {
			// A null parameter list is fine here because Field never adds parameters.
			return new SqlWhereBuilder(adapter, null) { _row = member.Parameters[0] }.Field(member.Body);
		}

		/// <summary>Writes values as SQL literals instead of parameters (for SQL text kept by callers).</summary>
		public bool InlineValues { get; set; }

		/// <summary>A new parameter holding the value; returns its placeholder.</summary>
		public string Parameter(object value, Type type) {
			// In inline mode the provider formats the literal and nothing is added to the list.
			if (InlineValues)
				return _adapter.Provider.FormatValue(value);
			// The name follows the list's count: with p0 to p2 already present, the next one is
			// p3.
			string name = "p" + _parameters.Count;
			_parameters.Add(new KeyValuePair<string, TypedValue>(name, new TypedValue(type, value)));
			return _adapter.Provider.ParameterName(name);
		}

		private static Expression StripConvert(Expression e) {
			// Quote is stripped along with casts, so (int)x.Status still resolves to the Status
			// column.
			while (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked || e.NodeType == ExpressionType.Quote)
				e = ((UnaryExpression)e).Operand;
			return e;
		}

		/// <summary>The mapped field a row member names (x.Prop, x.Prop.Value, (int)x.Prop), else null; throws for an unmapped member.</summary>
		private FieldDef Field(Expression e) {
			e = StripConvert(e);
			// For a Nullable, x.Prop.Value unwraps to x.Prop, so both forms name the same column.
			if (e is MemberExpression m && m.Member.Name == "Value" && m.Expression != null && Nullable.GetUnderlyingType(m.Expression.Type) != null)
				e = StripConvert(m.Expression);
			// x.Nav.Prop, captured values and constants return null here. This lets
			// ForeignCondition or Operand handle them.
			if (!(e is MemberExpression member) || member.Expression == null || StripConvert(member.Expression) != _row)
				return null;
			// An unmapped property may stand for the column of its name (a wrapped private field).
			return _adapter.GetFieldDefByClrName(member.Member.Name) ?? _adapter.GetFieldDefByDbName(member.Member.Name) ??
				   throw new NotSupportedException(_adapter.ObjectType.Name + "." + member.Member.Name + " is not mapped to a column");
		}

		private bool UsesRow(Expression e) {
			var finder = new RowFinder(_row);
			finder.Visit(e);
			return finder.Found;
		}

		/// <summary>
		/// Constants and captured-variable member chains are read by reflection without compiling
		/// anything. Any other shape is compiled into a delegate and invoked. A null link inside a
		/// member chain throws NullReferenceException with the expression's text.
		/// </summary>
		private static object Evaluate(Expression e) {
			switch (e) {
				case ConstantExpression c:
					return c.Value;
				// The recursion covers nested captures such as a closure field's property. Static
				// members have no target expression.
				case MemberExpression m when m.Expression == null || m.Expression is ConstantExpression || m.Expression is MemberExpression:
					object target = m.Expression == null ? null : Evaluate(m.Expression);
					if (target == null && m.Expression != null)
						throw new NullReferenceException(m.ToString());
					return m.Member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m.Member).GetValue(target);
				case UnaryExpression u when u.NodeType == ExpressionType.Convert && u.Method == null:
					object value = Evaluate(u.Operand);
					Type type = Nullable.GetUnderlyingType(u.Type) ?? u.Type;
					if (value == null || type.IsInstanceOfType(value))
						return value;
					// Enum targets go through Enum.ToObject, and primitive IConvertible targets
					// through ChangeType; for example, (long)n with n = 5 gives 5L. Any other
					// value is returned unchanged.
					return type.IsEnum ? Enum.ToObject(type, value) : value is IConvertible && type.IsPrimitive ? Convert.ChangeType(value, type) : value;
				default:
					return Expression.Lambda(e).Compile().DynamicInvoke();
			}
		}

		private string Condition(Expression e) {
			// A part that does not use the row collapses to a constant test. For example, flag &&
			// x.A == 1 with flag false gives (1=0 AND ...). A result that is false, null or not a
			// bool gives 1=0.
			if (!UsesRow(e))
				return true.Equals(Evaluate(e)) ? "1=1" : "1=0";
			switch (e.NodeType) {
				case ExpressionType.AndAlso:
				case ExpressionType.And:
					// The non-short-circuit & and | translate the same way as && and ||.
					return "(" + Condition(((BinaryExpression)e).Left) + " AND " + Condition(((BinaryExpression)e).Right) + ")";
				case ExpressionType.OrElse:
				case ExpressionType.Or:
					return "(" + Condition(((BinaryExpression)e).Left) + " OR " + Condition(((BinaryExpression)e).Right) + ")";
				case ExpressionType.Not:
					return "NOT (" + Condition(((UnaryExpression)e).Operand) + ")";
			}
			// This is tried before comparisons, so x.Nav.Name == "a" becomes a subquery instead of
			// failing in Field.
			string foreign = ForeignCondition(e);
			if (foreign != null)
				return foreign;
			switch (e.NodeType) {
				case ExpressionType.Equal:
				case ExpressionType.NotEqual:
				case ExpressionType.LessThan:
				case ExpressionType.LessThanOrEqual:
				case ExpressionType.GreaterThan:
				case ExpressionType.GreaterThanOrEqual:
					return Compare((BinaryExpression)e);
				case ExpressionType.Call:
					return Call((MethodCallExpression)e);
				case ExpressionType.MemberAccess when ((MemberExpression)e).Member.Name == "HasValue":
					// x.Prop.HasValue becomes IS NOT NULL on the column that Field resolves.
					return Operand(((MemberExpression)e).Expression, null) + " IS NOT NULL";
			}
			FieldDef field = Field(e);
			// A bare bool member such as x.Active becomes x.Active = @p, with true as the
			// parameter value. !x.Active reaches this point through the Not case.
			if (field != null && field.BaseType == typeof(bool))
				return Operand(e, null) + " = " + Parameter(true, typeof(bool));
			throw Unsupported(e);
		}

		/// <summary>
		/// A condition on one related object (x.Nav.Prop == v, where Nav is an unmapped DbObject property
		/// loaded from a local id): local IN (SELECT foreign key FROM related WHERE condition). The local
		/// column is the DbForeignKey's, else NavId; the foreign one DbForeignKey's ForeignField, else Id.
		/// </summary>
		private string ForeignCondition(Expression e) {
			var navs = new NavFinder(this);
			navs.Visit(e);
			// Returns null, which leaves the expression to the plain path, when the row is also
			// used directly or when the count of distinct navigations is not exactly one.
			if (navs.Direct || navs.Found.Count != 1)
				return null;
			MemberExpression nav = navs.Found.First();
			TableAdapter foreign = Factory.GetTableAdapter(nav.Type);
			var key = nav.Member.GetCustomAttribute<DbForeignKeyAttribute>();
			// Without [DbForeignKey], a navigation named Customer uses the CustomerId property.
			// With the attribute, LocalField is looked up as a DB name first and then as a CLR
			// name.
			FieldDef local = key == null ? _adapter.GetFieldDefByClrName(nav.Member.Name + "Id")
				: _adapter.GetFieldDefByDbName(key.LocalField) ?? _adapter.GetFieldDefByClrName(key.LocalField);
			FieldDef target = key == null ? foreign.IdentityField
				: foreign.GetFieldDefByDbName(key.ForeignField) ?? foreign.GetFieldDefByClrName(key.ForeignField);
			if (local == null || target == null)
				throw Unsupported(e);
			ParameterExpression related = Expression.Parameter(nav.Type, "r");
			// Replacing x.Nav with a new parameter r turns x.Nav.Name == "a" into r => r.Name ==
			// "a", which is then translated against the related adapter.
			var lambda = Expression.Lambda(new Replacer(nav, related).Visit(e), related);
			// The nested builder shares the parameter list and the inline mode, so numbering
			// continues in the subquery. The related adapter's Prefilter is ANDed with the
			// translated condition.
			string where = "(" + foreign.Prefilter + ") AND (" + new SqlWhereBuilder(foreign, _parameters) { InlineValues = InlineValues }.Translate(lambda) + ")";
			return _adapter.Provider.ObjectName(local.DbName) + " IN (" +
				   foreign.Provider.SelectQuery(foreign, foreign.Provider.ObjectName(target.DbName), where, null, null) + ")";
		}

		private string Compare(BinaryExpression b) {
			// The side that is a mapped column drives the conversion of the other side's value.
			// For example, in x.Status == 2 against an enum column, 2 becomes the enum and then
			// its stored value.
			FieldDef hint = Field(b.Left) ?? Field(b.Right);
			// Only row-free sides are evaluated, so x.Name == null becomes Name IS NULL.
			bool leftNull = !UsesRow(b.Left) && Evaluate(b.Left) == null;
			bool rightNull = !UsesRow(b.Right) && Evaluate(b.Right) == null;
			if (leftNull || rightNull) {
				string operand = Operand(leftNull ? b.Right : b.Left, hint);
				if (b.NodeType == ExpressionType.Equal)
					return operand + " IS NULL";
				if (b.NodeType == ExpressionType.NotEqual)
					return operand + " IS NOT NULL";
				// An ordering comparison against null is false in C#'s lifted operators, so it
				// never matches.
				return "1=0";
			}
			string left = Operand(b.Left, hint), right = Operand(b.Right, hint);
			switch (b.NodeType) {
				case ExpressionType.Equal: return left + " = " + right;
				// In SQL, <> is not true for a NULL column, so a nullable column also gets OR col
				// IS NULL. This matches C#, where null != 5 is true.
				case ExpressionType.NotEqual: return "(" + left + " <> " + right + (hint != null && hint.IsNullable ? " OR " + Operand(hint == Field(b.Left) ? b.Left : b.Right, hint) + " IS NULL)" : ")");
				case ExpressionType.LessThan: return left + " < " + right;
				case ExpressionType.LessThanOrEqual: return left + " <= " + right;
				case ExpressionType.GreaterThan: return left + " > " + right;
				default: return left + " >= " + right;
			}
		}

		/// <summary>A value in SQL: a column, a parameter (converted as the hinted column stores it) or arithmetic.</summary>
		private string Operand(Expression e, FieldDef hint) {
			FieldDef field = Field(e);
			if (field != null)
				return _adapter.Provider.ObjectName(field.DbName);
			if (!UsesRow(e)) {
				object value = Evaluate(e);
				if (hint != null) {
					// A plain number compared with an enum column is first turned into that enum,
					// so ToDbValue converts it the same way as an enum value.
					if (value != null && hint.BaseType.IsEnum && !(value is Enum))
						value = Enum.ToObject(hint.BaseType, value);
					value = value == null ? null : hint.ToDbValue(value);
				}
				else if (value is Enum)
					value = Convert.ToInt32(value);
				return Parameter(value, value?.GetType() ?? typeof(object));
			}
			if (e is BinaryExpression b) {
				string op;
				switch (e.NodeType) {
					case ExpressionType.Add: op = " + "; break;
					case ExpressionType.Subtract: op = " - "; break;
					case ExpressionType.Multiply: op = " * "; break;
					case ExpressionType.Divide: op = " / "; break;
					case ExpressionType.Coalesce:
						// ?? becomes the provider's IsNullFunction applied to both operands.
						return _adapter.Provider.IsNullFunction + "(" + Operand(b.Left, hint) + ", " + Operand(b.Right, hint) + ")";
					default: throw Unsupported(e);
				}
				return "(" + Operand(b.Left, hint) + op + Operand(b.Right, hint) + ")";
			}
			throw Unsupported(e);
		}

		private string Call(MethodCallExpression call) {
			MethodInfo method = call.Method;
			if (method.DeclaringType == typeof(string) || method.DeclaringType == typeof(QueryExtensions)) {
				switch (method.Name) {
					case "Contains":
					case "StartsWith":
					case "EndsWith":
						string text = Convert.ToString(Evaluate(call.Arguments[0]));
						// For example, Contains("ab") gives %ab%, StartsWith gives ab% and
						// EndsWith gives %ab. The argument must not use the row, since it is
						// evaluated.
						string pattern = (method.Name == "StartsWith" ? "" : "%") + text + (method.Name == "EndsWith" ? "" : "%");
						return Operand(call.Object, null) + " LIKE " + Parameter(pattern, typeof(string));
					case "Like":
						// Like passes the evaluated pattern through exactly as given.
						return Operand(call.Arguments[0], null) + " LIKE " + Parameter(Evaluate(call.Arguments[1]), typeof(string));
					case "IsNullOrEmpty":
						string column = Operand(call.Arguments[0], null);
						return "(" + column + " IS NULL OR " + column + " = " + Parameter("", typeof(string)) + ")";
					case "Equals" when call.Object != null:
						return Compare(Expression.Equal(call.Object, call.Arguments[0]));
				}
			}
			if (method.Name == "Contains") {
				// Enumerable.Contains is static, with the list as its first argument, while
				// List.Contains is an instance method.
				Expression list = method.IsStatic ? call.Arguments[0] : call.Object;
				Expression item = method.IsStatic ? call.Arguments[1] : call.Arguments[0];
				// An array's Contains binds to MemoryExtensions over the array turned into a span; the array is the list.
				if (list is MethodCallExpression span && span.Method.Name == "op_Implicit" && span.Arguments.Count == 1)
					list = span.Arguments[0];
				// Only a list that does not use the row becomes IN. Other Contains calls fall
				// through to the checks below.
				if (!UsesRow(list))
					return In(item, (IEnumerable)Evaluate(list));
			}
			if (method.Name == "Equals" && call.Object != null && call.Arguments.Count == 1)
				return Compare(Expression.Equal(StripConvert(call.Object), Expression.Convert(call.Arguments[0], StripConvert(call.Object).Type)));
			throw Unsupported(call);
		}

		/// <summary>column IN (values); an empty list matches nothing, a null in the list matches NULL.</summary>
		public string In(LambdaExpression member, IEnumerable values) {
			_row = member.Parameters[0];
			return In(member.Body, values);
		}

		private string In(Expression member, IEnumerable values) {
			FieldDef field = Field(member) ?? throw Unsupported(member);
			string column = _adapter.Provider.ObjectName(field.DbName);
			// A null list counts as empty, and duplicates are dropped. For example, [1, null, 1,
			// 2] leaves items 1 and 2 plus hasNull, giving (col IN (@p0, @p1) OR col IS NULL) when
			// the list starts empty.
			var items = (values ?? new object[0]).Cast<object>().Distinct().ToList();
			bool hasNull = items.Remove(null);
			var parameters = items.Select(v => {
				object value = field.BaseType.IsEnum && !(v is Enum) ? Enum.ToObject(field.BaseType, v) : v;
				value = field.ToDbValue(value);
				return Parameter(value, value.GetType());
			}).ToList();
			// An empty list gives 1=0. A list holding only null gives (1=0 OR col IS NULL).
			string sql = parameters.Count == 0 ? "1=0" : column + " IN (" + string.Join(", ", parameters) + ")";
			return hasNull ? "(" + sql + " OR " + column + " IS NULL)" : sql;
		}

		private static NotSupportedException Unsupported(Expression e) {
			return new NotSupportedException("Expression not supported in a query: " + e);
		}

		/// <summary>Finds row members that are related objects (Found) and whether the row is used otherwise (Direct).</summary>
		private sealed class NavFinder : ExpressionVisitor {
			private readonly SqlWhereBuilder _builder;
			/// <summary>
			/// The comparer keys on the member, so x.Nav.A and x.Nav.B count as one navigation.
			/// </summary>
			public readonly HashSet<MemberExpression> Found = new HashSet<MemberExpression>(new MemberComparer());
			public bool Direct { get; private set; }

			public NavFinder(SqlWhereBuilder builder) {
				_builder = builder;
			}

			protected override Expression VisitMember(MemberExpression node) {
				if (node.Expression != null && StripConvert(node.Expression) == _builder._row &&
					_builder._adapter.GetFieldDefByClrName(node.Member.Name) == null && IsDbObject(node.Type)) {
					Found.Add(node);
					// The node's children are not visited, so the row under x.Nav does not set
					// Direct.
					return node;
				}
				return base.VisitMember(node);
			}

			protected override Expression VisitParameter(ParameterExpression node) {
				// Any other reference to the row marks the expression as using it directly.
				Direct |= node == _builder._row;
				return node;
			}

			private static bool IsDbObject(Type type) {
				for (Type t = type; t != null; t = t.BaseType)
					if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(DbObject<>))
						return true;
				return false;
			}
		}

		private sealed class MemberComparer : IEqualityComparer<MemberExpression> {
			public bool Equals(MemberExpression x, MemberExpression y) => x.Member == y.Member;
			public int GetHashCode(MemberExpression obj) => obj.Member.GetHashCode();
		}

		private sealed class Replacer : ExpressionVisitor {
			private readonly MemberExpression _nav;
			private readonly Expression _with;

			public Replacer(MemberExpression nav, Expression with) {
				_nav = nav;
				_with = with;
			}

			protected override Expression VisitMember(MemberExpression node) {
				// Matches on the member and the receiver's type rather than on node identity, so
				// every separate x.Nav node is replaced.
				return node.Member == _nav.Member && node.Expression != null && node.Expression.Type == _nav.Expression.Type ? _with : base.VisitMember(node);
			}
		}

		private sealed class RowFinder : ExpressionVisitor {
			private readonly ParameterExpression _row;
			public bool Found { get; private set; }

			public RowFinder(ParameterExpression row) {
				_row = row;
			}

			protected override Expression VisitParameter(ParameterExpression node) {
				Found |= node == _row;
				return node;
			}
		}
	}
}
