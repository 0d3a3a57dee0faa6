using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Worm {
	public static class EnumExtension {
		/// <summary>The enum's values in the order they are declared.</summary>
		public static IEnumerable<Enum> GetValuesDeclOrder(Type enumType) =>
			enumType.GetFields(BindingFlags.Public | BindingFlags.Static).OrderBy(f => f.MetadataToken).Select(f => (Enum)f.GetValue(null)).ToList();

		/// <summary>The values that have a [Description], with its text.</summary>
		public static IEnumerable<KeyValuePair<Enum, string>> GetDescriptions(Type enumType) =>
			GetValuesDeclOrder(enumType).Where(v => v.GetAttribute<DescriptionAttribute>() != null)
				.Select(v => new KeyValuePair<Enum, string>(v, v.GetAttribute<DescriptionAttribute>().Description)).ToList();

		/// <summary>The attribute of the value's enum member, or null.</summary>
		public static T GetAttribute<T>(this Enum value) where T : Attribute => value.GetType().GetField(value.ToString())?.GetCustomAttribute<T>();
	}
}
