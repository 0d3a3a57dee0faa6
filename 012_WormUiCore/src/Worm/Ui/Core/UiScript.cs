using System.Xml;

namespace Worm.Ui.Core {
	/// <summary>A script of a view; its C# source is kept as CDATA.</summary>
	public class UiScript : UiControl {
		public XmlCDataSection Script { get; set; }
	}
}
