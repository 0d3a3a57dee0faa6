using System;
using System.Data;
using Worm.Features;

namespace Worm.Ui.Core {
	/// <summary>
	/// The features of a report row (a DataRowView) kept under the row's key field: the definitions
	/// are those of GlobalFeature, the object id is the key's value.
	/// </summary>
	public class GlobalFeature : IFeaturable {
		private FeatureSet _features;

		public GlobalFeature(DataRowView row, string keyName) {
			var key = row?.Row.Table.Columns.Contains(keyName) == true ? row[keyName] : null;
			Id = key == null || key is DBNull ? DbObject.ZeroId : Convert.ToInt32(key);
		}

		public int Id { get; private set; }
		public bool IsNew => Id <= DbObject.ZeroId;
		public bool IsReadOnly => IsNew;
		public FeatureSet Features => _features ?? (_features = new FeatureSet(this));

		/// <summary>None: a row is no mapped class.</summary>
		public TableAdapter GetAdapter() => null;

		public Result Save() => Features.Save();
		public Result Delete() => Features.Delete();

		public Result Load(int id) {
			Id = id;
			_features = null;
			return new Result();
		}

		public Result Reload(bool bypassCache) => Load(Id);
	}
}
