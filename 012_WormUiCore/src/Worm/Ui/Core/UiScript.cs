using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Worm.Scripting;

namespace Worm.Ui.Core {
	/// <summary>A script of a view; its C# source is kept as CDATA.</summary>
	public class UiScript : UiControl {
		private ScriptExecuter _executer;

		public XmlCDataSection Script { get; set; }

		/// <summary>Runs the methods of the compiled script.</summary>
		[XmlIgnore] public ScriptExecuter Executer => _executer ?? (_executer = new ScriptExecuter(GetAssembly));

		/// <summary>The compiled script (kept until its source changes); errors go to the result.</summary>
		public Assembly GetAssembly(Result result) => ScriptExecuter.GetCompilate("UiScript_" + Name, Script?.Value ?? "", result);
	}
}
