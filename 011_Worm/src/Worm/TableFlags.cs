/*
 * Table options combined bitwise; TableAdapter reads IsReadOnly and IsCached.
 */
using System;

namespace Worm {
	[Flags]
	public enum TableFlags {
		None = 0,
		VolatileCache = 1,
		IgnoreCompany = 2,
		WitholdVirtualFields = 4,
		UseCustomQuery = 8,
		IsReadOnly = 16,
		IsCached = 32
	}
}
