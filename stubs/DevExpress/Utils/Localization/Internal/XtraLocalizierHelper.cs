// Stand-in for DevExpress Utils.Localization.Internal (commercial, not served): only the members this project uses.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Localization.Internal
{
	public static class XtraLocalizierHelper<T> where T : struct, Enum
	{
		public static IDictionary<T, string> GetStringTable(XtraLocalizer<T> localizer) => localizer.StringTable;
	}
}
