using System;
using System.Data.Common;

namespace Worm.Core {
	/// <summary>An open connection of a provider; disposing closes it unless a transaction shares it.</summary>
	public sealed class WormConnection : IDisposable {
		private readonly bool _owned;

		public DbConnection Connection { get; }

		public WormConnection(DbConnection connection) : this(connection, true) { }

		internal WormConnection(DbConnection connection, bool owned) {
			Connection = connection;
			_owned = owned;
			if (connection.State != System.Data.ConnectionState.Open)
				connection.Open();
		}

		public void Dispose() {
			if (_owned)
				Connection.Dispose();
		}
	}
}
