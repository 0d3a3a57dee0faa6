using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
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

		/// <summary>The types of every registered table.</summary>
		public static IEnumerable<Type> AllDbObjectsTypes => Factory.RegisteredAdapters.Select(a => a.ObjectType).Distinct()
			.Where(t => t.GetCustomAttribute<InvisibleInBusinessObjectListAttribute>(true) == null);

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
	}
}
