using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Worm.Features {
	/// <summary>The features of one object, one per definition of its class, read from the database on first use.</summary>
	public class FeatureSet : IEnumerable<Feature>, IFeatureSet {
		private IDbObject _owner;
		private List<Feature> _features;

		public FeatureSet(IDbObject owner) {
			_owner = owner;
		}

		/// <summary>Points the set at the object (a copy after cloning).</summary>
		public void SetContext(IDbObject owner) {
			_owner = owner;
		}

		public IEnumerable<FeatureDef> Definitions => FeatureDef.GetDefinitions(_owner.GetType());

		public IEnumerable<IFeatureDef> GetDefinitions() => Definitions;

		private List<Feature> Features {
			get {
				if (_features != null)
					return _features;
				var features = new List<Feature>();
				if (!_owner.IsNew) {
					int[] ids = Definitions.Select(d => d.Id).ToArray();
					int objectId = _owner.Id;
					if (ids.Length > 0)
						features.AddRange(DbObject<Feature>.WhereIn(f => f.FeatureDefId, ids).Where(f => f.ObjectId == objectId).Load());
				}
				return _features = features;
			}
		}

		/// <summary>The feature of the definition, made (unsaved) when the object has none.</summary>
		public Feature this[FeatureDef def] {
			get {
				if (def == null)
					return null;
				Feature feature = Features.FirstOrDefault(f => f.FeatureDefId == def.Id);
				if (feature == null) {
					feature = new Feature { Definition = def, ObjectId = _owner.Id };
					Features.Add(feature);
				}
				return feature;
			}
		}

		/// <summary>The feature of the definition with the shortcut, or null when the class has no such feature.</summary>
		public Feature this[string shortcut] => this[Definitions.FirstOrDefault(d => d.Shortcut == shortcut)];

		public void ForEach(Action<Feature> action) {
			foreach (Feature f in this)
				action(f);
		}

		/// <summary>Saves the features that were given a value or changed, under the object's id.</summary>
		public Result Save() {
			var result = new Result();
			foreach (Feature f in Features.Where(f => f.IsChanged || f.IsNew && f.ValueText != null)) {
				f.ObjectId = _owner.Id;
				result.Append(f.Save());
			}
			return result;
		}

		public Result Delete() {
			var result = new Result();
			foreach (Feature f in Features.Where(f => !f.IsNew))
				result.Append(f.Delete());
			_features = null;
			return result;
		}

		public IEnumerator<Feature> GetEnumerator() => Definitions.Select(d => this[d]).ToList().GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
