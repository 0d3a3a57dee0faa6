using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using Worm.Settings;

namespace Worm.Ui.Core {
	/// <summary>
	/// Types and bindings of templates. A binding may name a feature ("Features[Shortcut]"), a native
	/// feature ("NativeFeatures[Key]"), an indexed member ("Workers[Key].Member") or start with a cast ("(Type)Path").
	/// </summary>
	public static class UiHelper {
		private const string FeaturesPrefix = "Features[";
		private const string NativeFeaturesPrefix = "NativeFeatures[";
		private const string PasswordRequirementKey = "System.PasswordRequirement";
		private static readonly XmlSerializer PasswordRequirementSerializer = new XmlSerializer(typeof(PasswordRequirement));

		/// <summary>The password rules stored in the settings (the defaults when none are); set, they are saved.</summary>
		public static PasswordRequirement PasswordRequirement {
			get {
				var xml = Setting.GetValue<string>(PasswordRequirementKey);
				if (string.IsNullOrEmpty(xml)) return new PasswordRequirement();
				using (var reader = new StringReader(xml)) return (PasswordRequirement)PasswordRequirementSerializer.Deserialize(reader);
			}
			set {
				using (var writer = new StringWriter()) {
					PasswordRequirementSerializer.Serialize(writer, value);
					Setting.SetValue(PasswordRequirementKey, writer.ToString());
				}
			}
		}

		/// <summary>The type of that (full or short) name, looked up in the assembly when one is named.</summary>
		public static Type ResolveType(string name, string assembly = null) {
			if (string.IsNullOrEmpty(name)) return null;
			if (!string.IsNullOrEmpty(assembly)) {
				try {
					var asm = Assembly.Load(assembly);
					var type = asm.GetType(name) ?? asm.GetTypes().FirstOrDefault(t => t.Name == name || t.FullName == assembly + "." + name);
					if (type != null) return type;
				} catch (System.IO.FileNotFoundException) {
				}
			}
			return TypeResolver.ResolveType(name) ?? Type.GetType(name);
		}

		/// <summary>The type of the name, or of the cast the binding starts with.</summary>
		public static Type ResolveTypeOrCast(this string name, string assembly = null) =>
			ResolveType(GetCastTypeName(name, out _) ?? name, assembly);

		/// <summary>The type of the object, or of the items of a list (its generic argument or its first item).</summary>
		public static Type GetGenericObjectType(this object obj) {
			var type = obj as Type ?? obj?.GetType();
			if (type == null || type == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(type)) return type;
			if (type.IsArray) return type.GetElementType();
			var itemType = type.GetInterfaces().Concat(new[] { type })
				.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
			if (itemType != null && itemType != typeof(object)) return itemType;
			return (obj as IEnumerable)?.Cast<object>().FirstOrDefault()?.GetType() ?? type;
		}

		/// <summary>A stable id of the text (the same in every run).</summary>
		public static int GetUniqueId(this string text) => text.GetUniquePermitionId();

		public static Type UnwrapNullable(this Type type) => Nullable.GetUnderlyingType(type) ?? type;

		public static bool IsIntegerType(this Type type) {
			switch (Type.GetTypeCode(type.UnwrapNullable())) {
				case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
					return !type.UnwrapNullable().IsEnum;
				default:
					return false;
			}
		}

		public static bool IsFloatType(this Type type) {
			var code = Type.GetTypeCode(type.UnwrapNullable());
			return code == TypeCode.Decimal || code == TypeCode.Double || code == TypeCode.Single;
		}

		public static bool IsNumericType(this Type type) => type.IsIntegerType() || type.IsFloatType();

		public static bool IsFeatureBinding(this string binding) =>
			binding != null && (binding.StartsWith(FeaturesPrefix, StringComparison.Ordinal) || binding.StartsWith(NativeFeaturesPrefix, StringComparison.Ordinal));

		public static bool IsNativeFeatureBinding(this string binding) => binding != null && binding.StartsWith(NativeFeaturesPrefix, StringComparison.Ordinal);

		/// <summary>The feature shortcut of a feature binding ("Features[Pwt]" gives "Pwt"); otherwise the binding.</summary>
		public static string GetFeatureBindingIndex(this string binding) =>
			binding.IsFeatureBinding() ? GetBindingIndex(binding, binding.Substring(0, binding.IndexOf('['))) : binding;

		public static bool IsIndexed(this string binding) => binding != null && binding.Contains("[");

		/// <summary>The member before the index: "Workers[Key].Member" gives "Workers".</summary>
		public static string GetIndexedProperty(this string binding) => binding.Substring(0, binding.IndexOf('['));

		/// <summary>The member after the index: "Workers[Key].Member" gives "Member" (null when none).</summary>
		public static string GetIndexMemeber(this string binding) {
			var end = binding.IndexOf("].", StringComparison.Ordinal);
			return end < 0 ? null : binding.Substring(end + 2);
		}

		/// <summary>The index following the member: ("Workers[Key].Member", "Workers") gives "Key".</summary>
		public static string GetBindingIndex(this string binding, string indexMember) {
			var start = binding.IndexOf(indexMember + "[", StringComparison.Ordinal);
			if (start < 0) return null;
			start += indexMember.Length + 1;
			var end = binding.IndexOf(']', start);
			return end < 0 ? null : binding.Substring(start, end - start);
		}

		/// <summary>The type name of a leading cast ("(Item)Product.Name" gives "Item"), else null; path is the rest.</summary>
		public static string GetCastTypeName(this string binding, out string path) {
			path = binding;
			if (string.IsNullOrEmpty(binding) || binding[0] != '(') return null;
			var end = binding.IndexOf(')');
			if (end < 0) return null;
			path = binding.Substring(end + 1);
			return binding.Substring(1, end - 1);
		}

		/// <summary>The type of the property at the path (e.g. "Order.Customer.Name") of the type, or null.</summary>
		public static Type GetPropertyType(string path, Type type) {
			foreach (var name in (path ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)) {
				type = type?.GetProperty(name)?.PropertyType;
			}
			return type;
		}

		/// <summary>Public readable properties, only those with the attribute when one is given.</summary>
		public static PropertyInfo[] GetPublicProperties(Type type, Type attribute = null) =>
			type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && (attribute == null || p.IsDefined(attribute, true))).ToArray();

		/// <summary>Public void instance methods taking no parameter, or only one of the given type.</summary>
		public static MethodInfo[] GetVoidMethods(Type type, Type parameterType = null) =>
			type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.ReturnType == typeof(void) && !m.IsSpecialName && m.DeclaringType != typeof(object))
				.Where(m => parameterType == null ? m.GetParameters().Length == 0 : m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { parameterType }))
				.ToArray();

		/// <summary>The object of the mapped type with the id, or null when there is none.</summary>
		public static DbObject GetDbObject(this Type type, int id) {
			var obj = (DbObject)Factory.GetTableAdapter(type).CreateObject();
			return obj.Load(id, false).Succeed && !obj.IsNew ? obj : null;
		}

		/// <summary>The types of every registered table and the mapped types of the known assemblies (TypeResolver).</summary>
		public static IEnumerable<Type> AllDbObjectsTypes => Factory.RegisteredAdapters.Select(a => a.ObjectType).Concat(TypeResolver.GetAllTypes()
				.Where(t => !t.IsAbstract && !t.ContainsGenericParameters && typeof(DbObject).IsAssignableFrom(t) && t.GetCustomAttribute<DbTableAttribute>(true) != null)).Distinct()
			.Where(t => t.GetCustomAttribute<InvisibleInBusinessObjectListAttribute>(true) == null);

		/// <summary>The kind of the element; a container is a Row of a list, a GridRow of a grid view or a plain Container.</summary>
		public static UiElementType GetUiElementType(this UiElement element) {
			switch (element) {
				case UiContainer c: return c.ContainerType == UiContainerType.GridView ? UiElementType.GridRow : c.IsList ? UiElementType.Row : UiElementType.Container;
				case UiDataGrid _: return UiElementType.Grid;
				case UiActionBase _: return UiElementType.Action;
				case UiControl _: return UiElementType.Control;
				default: return UiElementType.None;
			}
		}

		/// <summary>An interface derived from ISubject, standing for several mapped types.</summary>
		public static bool IsSubjectIface(this Type type) => type.IsInterface && typeof(ISubject).IsAssignableFrom(type) && type != typeof(ISubject);

		/// <summary>The registered mapped types that implement the subject interface.</summary>
		public static IEnumerable<Type> GetSubTypes(this Type type) =>
			Factory.RegisteredAdapters.Select(a => a.ObjectType).Distinct().Where(t => !t.IsAbstract && type.IsAssignableFrom(t));

		/// <summary>The name shown for the type: its DisplayName or Description, else its name.</summary>
		public static string GetName(Type type) =>
			type.GetCustomAttribute<System.ComponentModel.DisplayNameAttribute>()?.DisplayName
			?? type.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>()?.Description ?? type.Name;

		public static IEnumerable<KeyValuePair<Type, string>> ResolveNames(IEnumerable<Type> types) =>
			types.Select(t => new KeyValuePair<Type, string>(t, GetName(t))).ToList();

		/// <summary>Fails when a report view of that name exists; otherwise Data is the template name for it.</summary>
		public static Result ReportExists(string name) {
			var result = new Result();
			if (string.IsNullOrWhiteSpace(name)) return result.AddError("Podaj nazwę raportu.");
			if (UserView.Where(uv => uv.ViewName == name || uv.Name == name).Any()) return result.AddError($"Raport o nazwie '{name}' już istnieje.");
			result.Data = name;
			return result;
		}

		/// <summary>The custom control type Control of the assembly; the result tells why it is not there.</summary>
		public static Type LoadCustomControlType(string assembly, string control, Result result) {
			var type = ResolveType(control, assembly);
			if (type == null) result.AddError($"Nie znaleziono kontrolki '{control}' w '{assembly}'.");
			return type;
		}

		#region Queries of a type given by name

		private static readonly MethodInfo SelectMethod = typeof(UiHelper).GetMethod(nameof(SelectOf), BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>The query of the type's objects (the name looked up in the assembly or namespace), with an SQL condition and an order by a field name.</summary>
		public static IDbObjectCommand SelectDbObjects(this string typeName, string filter = null, string assembly = null, string orderBy = null) =>
			Select(ResolveQueryType(typeName, assembly), null, filter, orderBy, null);

		/// <summary>The query of the type's objects meeting the enabled filters (a query filter by its SQL condition, as the view holds it).</summary>
		public static IDbObjectCommand SelectDbObjects(string typeName, IEnumerable<UiFilter> filters, string assembly = null) {
			var type = ResolveQueryType(typeName, assembly);
			var preFilters = filters?.Select(f => f.CreatePreFilter()).Where(f => f != null).ToList() ?? new List<FilterBase>();
			var queries = preFilters.OfType<QueryFilter>().Where(f => f.IsEnabled && !string.IsNullOrWhiteSpace(f.Query)).Select(f => "(" + f.Query + ")");
			return Select(type, type == null ? null : CreatePredicate(preFilters, type), string.Join(" AND ", queries), null, null);
		}

		/// <summary>The query of the type's objects meeting the predicate (a lambda on the type), ordered and limited.</summary>
		public static IDbObjectCommand SelectDbObjects(string typeName, Expression predicate, string assembly, string orderBy, int? top) =>
			Select(ResolveQueryType(typeName, assembly), predicate as LambdaExpression, null, orderBy, top);

		/// <summary>The query of the type's objects meeting the predicate (a lambda on the type or on a base of it).</summary>
		public static IDbObjectCommand GetSelector(Type type, Expression predicate) => Select(type, predicate as LambdaExpression, null, null, null);

		/// <summary>The enabled filters' conditions joined by AND, as a lambda on the object type of their view (null when none applies).</summary>
		public static LambdaExpression CreatePredicate(IEnumerable<FilterBase> filters) {
			var list = filters.Where(f => f.IsEnabled).ToList();
			var type = list.Select(f => f.UiFilter.Container?.ObjectType).FirstOrDefault(t => t != null);
			return type == null ? null : CreatePredicate(list, type);
		}

		/// <summary>The enabled filters' conditions on the type joined by AND (null when none applies).</summary>
		public static LambdaExpression CreatePredicate(IEnumerable<FilterBase> filters, Type type) {
			var row = Expression.Parameter(type, "o");
			Expression body = null;
			foreach (var filter in filters.Where(f => f.IsEnabled)) {
				var condition = CreateCondition(filter, row);
				if (condition != null) body = body == null ? condition : Expression.AndAlso(body, condition);
			}
			return body == null ? null : Expression.Lambda(typeof(Func<,>).MakeGenericType(type, typeof(bool)), body, row);
		}

		private static Type ResolveQueryType(string typeName, string assembly) =>
			ResolveTypeOrCast(typeName, assembly) ?? (string.IsNullOrEmpty(assembly) ? null : TypeResolver.ResolveType(assembly + "." + typeName))
			?? throw new WormException($"Nie znaleziono typu '{typeName}'.");

		private static IDbObjectCommand Select(Type type, LambdaExpression predicate, string filter, string orderBy, int? top) {
			try {
				return (IDbObjectCommand)SelectMethod.MakeGenericMethod(type).Invoke(null, new object[] { predicate, filter, orderBy, top });
			} catch (TargetInvocationException ex) {
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		private static IDbObjectCommand SelectOf<T>(LambdaExpression predicate, string filter, string orderBy, int? top) where T : DbObject<T>, new() {
			var selector = DbObject<T>.All();
			if (predicate != null) {
				var row = predicate.Parameters[0];
				var typed = row.Type == typeof(T) ? (Expression<Func<T, bool>>)predicate
					: Expression.Lambda<Func<T, bool>>(Expression.Invoke(predicate, Expression.Convert(row = Expression.Parameter(typeof(T), "o"), predicate.Parameters[0].Type)), row);
				selector = selector.Where(typed);
			}
			if (!string.IsNullOrWhiteSpace(filter)) selector = selector.Where(ToColumnNames(filter, DbObject<T>.Adapter));
			if (!string.IsNullOrEmpty(orderBy)) selector = selector.OrderBy(orderBy);
			return top.HasValue ? selector.Top(top.Value) : selector;
		}

		/// <summary>A view's filter text, which names the type's properties (an object field's "(State=1)"), with their columns; quoted text and other words stay.</summary>
		private static string ToColumnNames(string filter, TableAdapter adapter) =>
			System.Text.RegularExpressions.Regex.Replace(filter, @"'[^']*'|\b[A-Za-z_]\w*\b", m => m.Value[0] != '\'' && adapter.GetFieldDefByDbName(m.Value) == null
				&& adapter.GetFieldDefByClrName(m.Value) is FieldDef field ? field.DbName : m.Value);

		/// <summary>The filter's condition on the member its binding names; null for query filters, feature bindings and empty values.</summary>
		private static Expression CreateCondition(FilterBase filter, ParameterExpression row) {
			if (filter is QueryFilter || filter is Reports.ParameterFilter || string.IsNullOrEmpty(filter.Binding) || filter.Binding.IndexOfAny(new[] { '[', '(' }) >= 0)
				return null;
			Expression member = row;
			foreach (var name in filter.Binding.Split('.')) member = Expression.PropertyOrField(member, name);
			if (typeof(IDbObject).IsAssignableFrom(member.Type)) member = Expression.Property(member, nameof(IDbObject.Id));
			Expression Value(string text) {
				var value = ToValue(text, member.Type);
				return value == null && member.Type.IsValueType && Nullable.GetUnderlyingType(member.Type) == null ? null : Expression.Constant(value, member.Type);
			}
			Expression Both(Expression left, Expression right) => left == null ? right : right == null ? left : Expression.AndAlso(left, right);
			Expression Compare(Func<Expression, Expression, Expression> compare, string text) => Value(text) is Expression c ? compare(member, c) : null;
			var argument = filter.Arguments.FirstOrDefault();
			switch (filter) {
				case PeriodFilter period:
					var dates = DateParser.GetDatePeriod(DateParser.DateQuantDisplaysToKeys(period.Arguments));
					return dates == null ? null : Both(Compare(Expression.GreaterThanOrEqual, dates.DateFrom.ToString("s", CultureInfo.InvariantCulture)),
						Compare(Expression.LessThan, dates.DateTo.AddDays(1).ToString("s", CultureInfo.InvariantCulture)));
				case BetweenFilter between:
					return Both(between.ValueFrom == "" ? null : Compare(Expression.GreaterThanOrEqual, between.ValueFrom),
						between.ValueTo == "" ? null : Compare(Expression.LessThanOrEqual, between.ValueTo));
				case InFilterBase inFilter:
					var values = Array.CreateInstance(member.Type, inFilter.Arguments.Length);
					for (var i = 0; i < values.Length; i++) values.SetValue(ToValue(inFilter.Arguments[i], member.Type), i);
					Expression contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { member.Type }, Expression.Constant(values), member);
					return filter is NotInFilter ? Expression.Not(contains) : contains;
				case LikeFilter _:
				case NotLikeFilter _:
					if (member.Type != typeof(string)) return null;
					var pattern = (argument ?? "").Contains("%") ? argument : "%" + argument + "%";
					Expression like = Expression.Call(typeof(QueryExtensions), nameof(QueryExtensions.Like), null, member, Expression.Constant(pattern));
					return filter is NotLikeFilter ? Expression.Not(like) : like;
				case NotEqualsFilter _: return Compare(Expression.NotEqual, argument);
				case LessOrEqualFilter _: return Compare(Expression.LessThanOrEqual, argument);
				case GreaterOrEqualFilter _: return Compare(Expression.GreaterThanOrEqual, argument);
				case LessThanFilter _: return Compare(Expression.LessThan, argument);
				case GreaterThanFilter _: return Compare(Expression.GreaterThan, argument);
				case OneArgumentFilter _: return Compare(Expression.Equal, argument);
			}
			return null;
		}

		/// <summary>The text as the type (invariant culture; enums by name or number), or null for an empty text.</summary>
		private static object ToValue(string text, Type type) {
			type = type.UnwrapNullable();
			if (string.IsNullOrEmpty(text)) return type == typeof(string) ? text : null;
			if (type.IsEnum) return int.TryParse(text, out var number) ? Enum.ToObject(type, number) : Enum.Parse(type, text, true);
			if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
			if (type == typeof(bool)) return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
			if (type == typeof(Guid)) return Guid.Parse(text);
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
