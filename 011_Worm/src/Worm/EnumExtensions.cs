/*
 * Reads the [Description] text of the enum member the value names, and falls back to the value's
 * name when that member has none or cannot be found.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Worm {
	public static class EnumExtensions {
		/// <summary>The value's [Description] text, else its name.</summary>
		public static string GetDescription(this Enum value) {
			FieldInfo field = value.GetType().GetField(value.ToString());
			return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
		}
	}
}
