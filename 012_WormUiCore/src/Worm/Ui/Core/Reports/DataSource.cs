using System;
using Worm.Provider;
using Worm.Tools;

namespace Worm.Ui.Core.Reports {
	/// <summary>
	/// A database reports read from: a provider type with its server, database, user and password
	/// (the program's own database when no provider is named), and the analytic database it is copied to.
	/// </summary>
	[DbTable("DataSource")]
	public class DataSource : DbObject<DataSource> {
		private DbProvider _dbProvider;

		[DbField(100, FieldFlags.Required | FieldFlags.Unique)] public string Name { get; set; }
		[DbField(200)] public string ProviderType { get; set; }
		[DbField(200)] public string Server { get; set; }
		[DbField(200)] public string Database { get; set; }
		[DbField(100)] public string User { get; set; }
		[DbField("Password", 500)] public string EncryptedPassword { get; set; }
		[DbField(FieldFlags.Nullable)] public int? AnalyticSourceId { get; set; }

		public string Password {
			get => string.IsNullOrEmpty(EncryptedPassword) ? EncryptedPassword : new AesCrypto().DecryptBase64String(EncryptedPassword);
			set => EncryptedPassword = string.IsNullOrEmpty(value) ? value : new AesCrypto().EncryptToBase64String(value);
		}

		public DataSource AnalyticSource => Get(AnalyticSourceId);
		public bool HasAnalyticSource => AnalyticSourceId.HasValue;

		/// <summary>The provider of the source (made once); the program's provider when the source names none.</summary>
		public DbProvider DbProvider => string.IsNullOrEmpty(ProviderType) ? Factory.Provider
			: _dbProvider ?? (_dbProvider = (DbProvider)Activator.CreateInstance(TypeResolver.ResolveType(ProviderType)
				?? throw new WormException($"Nie znaleziono dostawcy '{ProviderType}'."), Server, Database, User, Password));

		public static DataSource Get(string name) => Get(ds => ds.Name == name);

		/// <summary>Copies the source's database into its analytic source.</summary>
		public Result SyncAnalyticDataSource() {
			var analytic = AnalyticSource;
			return analytic == null ? new Result().AddError($"Źródło danych '{Name}' nie ma źródła analitycznego.") : DbProvider.CopyDatabaseTo(analytic.DbProvider);
		}

		public override string ToString() => Name;
	}
}
