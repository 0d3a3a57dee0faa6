// Stand-in for the Enova ERP host program (Soneta enova, not served): opens a company as an operator and loads its extensions.
namespace Enova {
	public class EnovaHost {
		public EnovaHost(string company, string operatorName, string password, bool integrated) {
			Company = company;
			OperatorName = operatorName;
			Password = password;
			IsIntegrated = integrated;
		}

		public string Company { get; }
		public string OperatorName { get; }
		public string Password { get; }
		public bool IsIntegrated { get; }
		public bool IsLoaded { get; private set; }
		public bool ExtensionsLoaded { get; private set; }

		public void Load(bool withExtensions) {
			IsLoaded = true;
			ExtensionsLoaded = withExtensions;
		}
	}
}
