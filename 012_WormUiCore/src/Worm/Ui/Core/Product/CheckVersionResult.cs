using System;

namespace Worm.Ui.Core.Product {
	/// <summary>The program's version against the one its database was last brought up to.</summary>
	public class CheckVersionResult {
		public CheckVersionResult(Version appVersion, Version dbVersion) {
			AppVersion = appVersion;
			DbVersion = dbVersion;
		}

		public Version AppVersion { get; }
		public Version DbVersion { get; }
		public bool IsAppOrDbUnknown => AppVersion == null || DbVersion == null;
		public bool AreVersionsEquals => !IsAppOrDbUnknown && AppVersion == DbVersion;
		public bool IsAppNewerThanDb => !IsAppOrDbUnknown && AppVersion > DbVersion;
		public bool IsAppOlderThanDb => !IsAppOrDbUnknown && AppVersion < DbVersion;
	}
}
