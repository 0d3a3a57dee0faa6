using System;
using System.Linq;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>An element of a view template; its parent container is set when it is added.</summary>
	public abstract class UiElement {
		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public string Text { get; set; }
		[XmlAttribute] public string Hint { get; set; }
		[XmlAttribute] public int Row { get; set; }
		[XmlAttribute] public int Column { get; set; }
		[XmlAttribute] public int ColumnSpan { get; set; } = 1;
		[XmlAttribute] public bool IsHidden { get; set; }

		/// <summary>The container that holds this element.</summary>
		[XmlIgnore] public UiContainer Container { get; set; }

		/// <summary>A new element of the given type with every property both types share copied over.</summary>
		public UiElement Cast(Type type) {
			var result = (UiElement)Activator.CreateInstance(type);
			foreach (var src in GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)) {
				var dst = type.GetProperty(src.Name);
				if (dst == null || !dst.CanWrite || dst.SetMethod == null || !dst.SetMethod.IsPublic || !dst.PropertyType.IsAssignableFrom(src.PropertyType)) continue;
				dst.SetValue(result, src.GetValue(this));
			}
			return result;
		}

		[XmlAttribute] public string Width { get; set; }
		[XmlAttribute] public string Height { get; set; }
		[XmlAttribute] public string Margin { get; set; }
		[XmlAttribute] public UiHorizontalAlignment HorizontalAlignment { get; set; }
		[XmlAttribute] public UiVerticalAlignment VerticalAlignment { get; set; }
		[XmlAttribute] public bool IsEnabled { get; set; } = true;
		[XmlAttribute] public string IsVisibleBinding { get; set; }
		[XmlAttribute] public bool AlwaysEditable { get; set; }

		/// <summary>The outermost container above this element (itself for a top container).</summary>
		[XmlIgnore] public UiContainer MainContainer {
			get {
				var c = this as UiContainer ?? Container;
				while (c?.Container != null) c = c.Container;
				return c;
			}
		}

		/// <summary>Gives a new element a unique name and the text of its type when it has none.</summary>
		public void SetDefaultValues() {
			if (string.IsNullOrEmpty(Name)) Name = GetType().Name.GetUniqueName();
			if (Text == null) Text = Name;
		}
	}
}
