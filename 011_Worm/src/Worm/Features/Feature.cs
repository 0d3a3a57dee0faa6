using System;
using Worm.Revisions;

namespace Worm.Features {
	/// <summary>The value of one feature of one object.</summary>
	[DbTable("Feature")]
	public class Feature : TypedValueObject<Feature>, IRevisable {
		private FeatureDef _definition;

		[DbField(FieldFlags.Indexed)]
		public int FeatureDefId { get; set; }

		[DbField(FieldFlags.Indexed)]
		public int ObjectId { get; set; }

		public FeatureDef Definition {
			get => _definition != null && _definition.Id == FeatureDefId ? _definition : _definition = DbObject<FeatureDef>.Get(FeatureDefId);
			set {
				_definition = value;
				FeatureDefId = value?.Id ?? ZeroId;
			}
		}

		public string Key => Definition?.Shortcut;

		public override Type ValueType => Definition?.ValueType;

		public DbSet<Revision> Revisions => Revision.Load(this);

		/// <summary>The object's stored feature of the definition, or a new unsaved one.</summary>
		public static Feature GetOrCreate(FeatureDef definition, IDbObject dbObject) {
			int defId = definition.Id, objectId = dbObject.Id;
			return Get(f => f.FeatureDefId == defId && f.ObjectId == objectId) ?? new Feature { Definition = definition, ObjectId = objectId };
		}

		/// <summary>Sets the value and returns the feature (to save it next).</summary>
		public Feature SetValue(object value) {
			Value = value;
			return this;
		}

		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			if (Definition?.IsRevisable == true)
				result.Append(Revision.SaveIfChanged(this));
		}

		public override string ToString() => ValueText;
	}
}
