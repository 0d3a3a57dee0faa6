// Stand-in for DevExpress XtraReports.Parameters (commercial, not served): only the members this project uses.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.XtraReports.Parameters
{
	public class Parameter
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public bool Visible { get; set; } = true;
		public Type Type { get; set; } = typeof(string);
		public object Value { get; set; }
	}

	public class ParameterCollection : Collection<Parameter> { }
}
