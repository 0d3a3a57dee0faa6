using System;
using System.Collections.Generic;
using System.Linq;
using Worm.Features;

namespace Worm.Ui.Core {
	/// <summary>
	/// A multi-value dictionary: a dictionary (Worm.Features) whose values are MultiValueItems; its
	/// items share the value slots of the first one.
	/// </summary>
	public class Dictionary {
		private Dictionary(Features.Dictionary source) {
			var adapter = DbObject<DictionaryItem>.Adapter;
			foreach (DictionaryItem item in source.Items) {
				var typed = new DictionaryItem<MultiValueItem>();
				adapter.CopyObject(item, typed);
				typed.Id = item.Id;
				Items.Add(typed);
			}
			ItemsValues = Items.Select(i => i.Value).FirstOrDefault(v => v != null)?.Names.Select(n => Tuple.Create(n)).ToList()
				?? new List<Tuple<string>>();
		}

		public List<DictionaryItem<MultiValueItem>> Items { get; } = new List<DictionaryItem<MultiValueItem>>();

		/// <summary>The names of the value slots (Item1), in slot order.</summary>
		public List<Tuple<string>> ItemsValues { get; }

		/// <summary>The multi-value dictionary of that name (or shortcut); null when there is none.</summary>
		public static Dictionary Get(string name) {
			var source = DbObject<Features.Dictionary>.Where(d => d.Name == name || d.Shortcut == name).Get();
			return source?.ValueType == typeof(MultiValueItem) ? new Dictionary(source) : null;
		}
	}
}
