using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Worm.Settings;

namespace Worm.Ui.Core {
	/// <summary>
	/// The value of an item of a multi-value dictionary: a key and named value slots, kept in the
	/// item as XML text (&lt;Item Key=".."&gt;&lt;Value Name=".."&gt;..&lt;/Value&gt;..&lt;/Item&gt;).
	/// </summary>
	public class MultiValueItem {
		private readonly List<object> _values = new List<object>();

		public string Key { get; set; }

		/// <summary>The names of the value slots, in slot order.</summary>
		public List<string> Names { get; } = new List<string>();

		/// <summary>The value of a slot (null past the last one; setting there adds slots).</summary>
		public object this[int index] {
			get => index < _values.Count ? _values[index] : null;
			set {
				while (_values.Count <= index) _values.Add(null);
				_values[index] = value;
			}
		}

		public static MultiValueItem Parse(string text) {
			var element = XElement.Parse(text);
			var item = new MultiValueItem { Key = (string)element.Attribute("Key") };
			foreach (var value in element.Elements("Value")) {
				item.Names.Add((string)value.Attribute("Name") ?? "");
				item._values.Add(value.Value);
			}
			return item;
		}

		public override string ToString() =>
			new XElement("Item", new XAttribute("Key", Key ?? ""),
				_values.Select((v, i) => new XElement("Value", new XAttribute("Name", i < Names.Count ? Names[i] : ""), Setting.ToText(v))))
				.ToString(SaveOptions.DisableFormatting);
	}
}
