/*
 * Keeps connection data in static fields set by SetConnection. LoadAsync then copies that data and
 * opens the company on a thread-pool task, so SetConnection must be called first.
 */
using System;
using System.Threading.Tasks;
using Enova;

namespace Hydra.Enova {
	/// <summary>Opens the Enova company through the Enova host, in the background.</summary>
	public static class EnovaLoader {
		private static string _company, _operatorName, _password;
		private static bool _integrated;

		/// <summary>Whether the host also loads the company's extensions.</summary>
		public static bool WithExtensions { get; set; }

		public static void SetConnection(string company, string operatorName, string password, bool integrated) {
			_company = company;
			_operatorName = operatorName;
			_password = password;
			_integrated = integrated;
		}

		public static Task LoadAsync() {
			// The values are copied before the task starts, so a later SetConnection call doesn't
			// change a load that is already running.
			string company = _company, operatorName = _operatorName, password = _password;
			bool integrated = _integrated, withExtensions = WithExtensions;
			return Task.Run(() => {
				// A missing company faults the returned task rather than throwing from LoadAsync
				// itself.
				if (string.IsNullOrEmpty(company))
					throw new InvalidOperationException("Nie wskazano firmy enova.");
				var host = new EnovaHost(company, operatorName, password, integrated);
				host.Load(withExtensions);
			});
		}
	}
}
