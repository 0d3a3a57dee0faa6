/*
 * Records the template name and panel name of a document panel's view, and converts lists of these
 * records to and from one string. Entries are joined by semicolons, and each entry has the form
 * TypeName:ViewName.
 */
using System.Collections.Generic;
using System.Linq;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf
{
	/// <summary>
	/// encapsulated viewTypeName + viewName for remembering for view state.
	/// </summary>
	internal sealed class ViewInfo
	{
		#region ctor
		/// <summary>
		/// Create from a document panel, for remembering.
		/// </summary>
		public ViewInfo(NotMergableDocumentPanel panel)
		{
			UiView uiView = panel.Holder.View;
			TypeName = uiView.TemplateName;

			ViewName = panel.Name;
		}

		/// <summary>
		/// For serialization.
		/// </summary>
		private ViewInfo(string value)
		{
			// Each entry is expected to contain a colon: without one, reading parts[1] throws, and
			// any text after a second colon is dropped.
			string[] parts = value.Split(':');
			TypeName = parts[0];
			ViewName = parts[1];
		}
		#endregion

		#region prop
		public string TypeName { get; set; }
		public string ViewName { get; set; }
		#endregion

		#region methods
		public override string ToString()
		{
			return TypeName + ":" + ViewName;
		}

		public static string ToString(IEnumerable<ViewInfo> infos)
		{
			// A null list gives null rather than an empty string; for example, two entries give
			// "A:x;B:y".
			return infos != null ? string.Join(";", infos) : null;
		}

		public static IEnumerable<ViewInfo> FromString(string value)
		{
			// Slices are parsed lazily, only as the result is enumerated; a null or empty string
			// yields no entries.
			return string.IsNullOrEmpty(value) ? Enumerable.Empty<ViewInfo>() : value.Split(';').Select(slice => new ViewInfo(slice));
		}

		#endregion methods
	}
}
