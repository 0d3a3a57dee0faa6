using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Worm {
	/// <summary>Reflection helpers: member paths ("A.B", "Features[X].Value"), conversions and text templates.</summary>
	public static class TypeHelper {
		// Members are read public or not, so a format can name a protected value (e.g. Package.LastId).
		private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
		private static readonly Regex Segment = new Regex(@"^(?<name>[^\[\]]*)(\[(?<key>[^\]]*)\])?$");
		private static readonly Regex Placeholder = new Regex(@"\{(?<path>[^{},:]+)(?<align>,[^{}:]*)?(?<format>:[^{}]*)?\}");

		public static T GetAttribute<T>(this MemberInfo member) where T : Attribute => member.GetCustomAttribute<T>(true);

		public static bool Is<T>(this Type type) => typeof(T).IsAssignableFrom(Nullable.GetUnderlyingType(type) ?? type);

		public static bool IsNumeric(Type type) {
			switch (Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type)) {
				case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
				case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return true;
				default:
					return false;
			}
		}

		public static object DefaultValue(this Type type) => type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;

		/// <summary>The value as the type (null for a nullable or reference type when null or empty); throws when it does not convert.</summary>
		public static object ChangeType(this object value, Type type, IFormatProvider provider = null) {
			Type baseType = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || value is DBNull || value is string s && s.Length == 0 && baseType != typeof(string))
				return DefaultValue(type);
			if (baseType.IsInstanceOfType(value))
				return value;
			provider = provider ?? CultureInfo.CurrentCulture;
			if (baseType.IsEnum)
				return value is string text ? Enum.Parse(baseType, text, true) : Enum.ToObject(baseType, value);
			if (baseType == typeof(Guid))
				return Guid.Parse(value.ToString());
			if (baseType == typeof(TimeSpan))
				return TimeSpan.Parse(value.ToString(), provider);
			return Convert.ChangeType(value, baseType, provider);
		}

		/// <summary>Calls the type's public static method of that name without arguments (its own or one of a generic base, e.g. DbObject&lt;T&gt;.All).</summary>
		public static object InvokeStaticGenericMethod(this Type type, string methodName) {
			MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, Type.EmptyTypes, null)
				?? throw new MissingMethodException(type.FullName, methodName);
			return method.Invoke(null, null);
		}

		/// <summary>The value as the type of that name (e.g. "Int32"; text when unknown), or its default when it does not convert.</summary>
		public static object ChangeType(this object value, string typeName) {
			Type type = string.IsNullOrEmpty(typeName) ? typeof(string) : TypeResolver.ResolveType(typeName) ?? Type.GetType("System." + typeName) ?? typeof(string);
			return ChangeTypeOrDefault(value, type);
		}

		/// <summary>The value as the type, or the type's default when it does not convert.</summary>
		public static object ChangeTypeOrDefault(this object value, Type type) {
			try {
				return ChangeType(value, type, null);
			}
			catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException) {
				return DefaultValue(type);
			}
		}

		private static PropertyInfo Indexer(Type type) => type.GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);

		/// <summary>The last member of the path ("A.B.C"; a "Name[key]" segment gives the indexer of Name's type); obj, when given, gives runtime types.</summary>
		public static MemberInfo GetMemberByPath(this Type type, string path, object obj = null) {
			MemberInfo member = null;
			foreach (string part in path.Split('.')) {
				Match m = Segment.Match(part);
				string name = m.Groups["name"].Value;
				if (name.Length > 0) {
					member = (MemberInfo)type.GetProperty(name) ?? type.GetField(name);
					if (member == null)
						return null;
					obj = obj == null ? null : GetMemberValue(obj, member);
					type = obj?.GetType() ?? MemberType(member);
				}
				if (m.Groups["key"].Success) {
					PropertyInfo indexer = Indexer(type);
					if (indexer == null)
						return null;
					member = indexer;
					obj = obj == null ? null : indexer.GetValue(obj, new[] { ChangeType(m.Groups["key"].Value, indexer.GetIndexParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
					type = obj?.GetType() ?? indexer.PropertyType;
				}
			}
			return member;
		}

		private static Type MemberType(MemberInfo member) => member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;

		/// <summary>The member's value; null for a null object or member and for a write-only property (a password the form only sets).</summary>
		public static object GetMemberValue(object obj, MemberInfo member) {
			if (obj == null || member == null)
				return null;
			return member is PropertyInfo p ? (p.CanRead ? p.GetValue(obj) : null) : ((FieldInfo)member).GetValue(obj);
		}

		/// <summary>The value at the path, or null when a step is null or missing.</summary>
		public static object GetMemberValue(this object obj, string path) {
			if (string.IsNullOrEmpty(path))
				return obj;
			foreach (string part in path.Split('.')) {
				if (obj == null)
					return null;
				Match m = Segment.Match(part);
				string name = m.Groups["name"].Value;
				if (name.Length > 0) {
					MemberInfo member = (MemberInfo)obj.GetType().GetProperty(name, MemberFlags) ?? obj.GetType().GetField(name, MemberFlags);
					if (member == null)
						return null;
					obj = GetMemberValue(obj, member);
				}
				if (m.Groups["key"].Success && obj != null) {
					PropertyInfo indexer = Indexer(obj.GetType());
					obj = indexer?.GetValue(obj, new[] { ChangeType(m.Groups["key"].Value, indexer.GetIndexParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
				}
			}
			return obj;
		}

		public static void SetMemberValue(object obj, MemberInfo member, object value) {
			if (obj == null || member == null)
				return;
			if (member is PropertyInfo p)
				p.SetValue(obj, ChangeType(value, p.PropertyType, null));
			else
				((FieldInfo)member).SetValue(obj, ChangeType(value, ((FieldInfo)member).FieldType, null));
		}

		/// <summary>Sets the last member of the path on the object the rest of the path leads to.</summary>
		public static void SetMemberValue(this object obj, string path, object value) {
			int dot = path.LastIndexOf('.');
			object target = dot < 0 ? obj : GetMemberValue(obj, path.Substring(0, dot));
			if (target != null)
				SetMemberValue(target, GetMemberByPath(target.GetType(), path.Substring(dot + 1)), value);
		}

		/// <summary>Replaces each {Path[,alignment][:format]} of the template with the object's value at the path.</summary>
		public static string Format(this object obj, string template) {
			if (string.IsNullOrEmpty(template))
				return template;
			return Placeholder.Replace(template, m => {
				string align = m.Groups["align"].Value, format = m.Groups["format"].Value;
				if (align.Length > 0 && !int.TryParse(align.Substring(1), out _)) {
					format = ":" + align.Substring(1).Trim();
					align = "";
				}
				return string.Format(CultureInfo.CurrentCulture, "{0" + align + format + "}", GetMemberValue(obj, m.Groups["path"].Value.Trim()));
			});
		}
	}
}
