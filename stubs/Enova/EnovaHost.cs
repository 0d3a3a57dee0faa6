// Stand-in for the Enova ERP host program (Soneta enova, not served): it takes the loader's company and operator; no company is opened here.
namespace Enova {
	public class EnovaHost {
		public EnovaHost(string company, string operatorName, string password, bool integrated) {
		}

		public void Load(bool withExtensions) {
		}
	}
}
