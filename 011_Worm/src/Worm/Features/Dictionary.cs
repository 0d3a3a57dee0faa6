/*
 * Stores a named list of values in the Dictionary table and its items as DictionaryItem rows
 * linked by DictionaryId. Items load on first use: an empty set for a new dictionary, otherwise
 * the rows queried by Id. Saving the dictionary then saves each loaded item, and deleting it
 * deletes all its item rows.
 */
using System;

namespace Worm.Features {
	/// <summary>A named list of values a feature (or a field) takes its value from.</summary>
	[DbTable("Dictionary")]
	public class Dictionary : DbObject<Dictionary> {
		private DbSet<DictionaryItem> _items;

		[DbField(100, FieldFlags.Required | FieldFlags.Unique)]
		public string Shortcut { get; set; }

		[DbField(200)]
		public string Name { get; set; }

		[DbField(200)]
		public string ValueTypeName { get; set; }

		public Type ValueType {
			// An empty or unresolvable type name falls back to string.
			get => TypeResolver.ResolveType(ValueTypeName) ?? typeof(string);
			set => ValueTypeName = value?.FullName;
		}

		public DbSet<DictionaryItem> Items => _items ?? (_items = IsNew ? new DbSet<DictionaryItem>() : DbObject<DictionaryItem>.Where(i => i.DictionaryId == Id).Load());

		/// <summary>Adds a value (saved with the dictionary).</summary>
		public DictionaryItem AddItem(string value) {
			var item = new DictionaryItem { DictionaryId = Id, ValueText = value };
			Items.Add(item);
			return item;
		}

		public override void Clear() {
			base.Clear();
			_items = null;
		}

		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			if (_items == null)
				return;
			foreach (DictionaryItem item in _items) {
				// Items added before the dictionary's first save carry the Id it had then, so the
				// saved Id is written into each one here.
				item.DictionaryId = Id;
				result.Append(item.Save());
			}
		}

		protected override void OnAfterDelete(Result result) {
			base.OnAfterDelete(result);
			result.Append(DbObject<DictionaryItem>.Where(i => i.DictionaryId == Id).Delete());
		}

		public override string ToString() => string.IsNullOrEmpty(Name) ? Shortcut : Name;
	}
}
