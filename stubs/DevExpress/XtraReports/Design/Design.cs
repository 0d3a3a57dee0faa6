// Stand-in for DevExpress XtraReports.Design (commercial, not served): only the members this project uses.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace DevExpress.XtraReports.Design
{
	public class XRControlDesigner : ComponentDesigner
	{
		/// <summary>
		/// The base adds no action lists in this stub, so a designer shows only what its override
		/// adds; DevExpress's designers add their own lists too.
		/// </summary>
		protected virtual void RegisterActionLists(DesignerActionListCollection list) { }

		public override DesignerActionListCollection ActionLists
		{
			get {
				var list = new DesignerActionListCollection();
				RegisterActionLists(list);
				return list;
			}
		}
	}

	public class XRSubreportDesigner : XRControlDesigner { }

	public class XRSubReportDesignerActionList : DesignerActionList
	{
		public XRSubReportDesignerActionList(XRControlDesigner designer) : base(designer.Component) { }

		protected virtual void FillActionItemCollection(DesignerActionItemCollection actionItems) { }

		protected void AddPropertyItem(DesignerActionItemCollection actionItems, string memberName, string displayName) =>
			actionItems.Add(new DesignerActionPropertyItem(memberName, displayName));

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			var items = new DesignerActionItemCollection();
			FillActionItemCollection(items);
			return items;
		}
	}

	public class BandMouseEventArgs : MouseEventArgs
	{
		public BandMouseEventArgs(MouseButtons button, int clicks, int x, int y) : base(button, clicks, x, y, 0) { }
	}
}
