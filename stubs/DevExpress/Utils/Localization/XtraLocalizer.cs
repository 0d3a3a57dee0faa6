// Stand-in for DevExpress Utils.Localization (commercial, not served): only the members this project uses.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Localization
{
	public abstract class XtraLocalizer<T> where T : struct, Enum
	{
		Dictionary<T, string> _table;

		public static XtraLocalizer<T> Active { get; set; }

		internal Dictionary<T, string> StringTable
		{
			get {
				if (_table == null) {
					_table = new Dictionary<T, string>();
					PopulateStringTable();
				}
				return _table;
			}
		}

		protected virtual void PopulateStringTable()
		{
			foreach (T id in Enum.GetValues(typeof(T))) _table[id] = id.ToString();
		}
	}
}
