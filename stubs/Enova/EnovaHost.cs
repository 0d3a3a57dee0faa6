// Stand-in for the Enova ERP host program (Soneta enova, not served): opens a company as an operator and loads its extensions.
namespace Enova {
	public class EnovaHost {
		public EnovaHost(string company, string operatorName, string password, bool integrated) {
		}

		public bool IsLoaded { get; private set; }
		public bool ExtensionsLoaded { get; private set; }

		public void Load(bool withExtensions) {
			IsLoaded = true;
			ExtensionsLoaded = withExtensions;
		}
	}
}
