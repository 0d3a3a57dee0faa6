using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Worm.Features {
	/// <summary>A user-defined feature of a class: its shortcut and value type. All definitions are kept in memory once read.</summary>
	[DbTable("FeatureDef")]
	public class FeatureDef : DbObject<FeatureDef>, IFeatureDef {
		private static List<FeatureDef> _all;

		public FeatureDef() { }

		public FeatureDef(FeatureDefKind kind, Type objectType, Type valueType, string shortcut) {
			Kind = kind;
			ObjectType = objectType;
			ValueType = valueType;
			Shortcut = Name = shortcut;
		}

		[DbField(200, FieldFlags.Required | FieldFlags.Indexed)]
		public string ObjectTypeName { get; set; }

		[DbField(100, FieldFlags.Required)]
		public string Shortcut { get; set; }

		[DbField(200)]
		public string Name { get; set; }

		[DbField(200)]
		public string ValueTypeName { get; set; }

		[DbField]
		public bool IsRevisable { get; set; }

		[DbField]
		public FeatureDefKind Kind { get; set; }

		/// <summary>C# of a calculated feature: a class with Get(object) and/or Set(object, object) (see Worm.Ui.Core.FeatureDefinition).</summary>
		[DbField(FieldFlags.Clob)]
		public string Script { get; set; }

		[DbField(FieldFlags.Nullable)]
		public int? DictionaryId { get; set; }

		public Dictionary Dictionary {
			get => DbObject<Dictionary>.Get(DictionaryId);
			set => DictionaryId = value?.Id;
		}

		public Type ObjectType {
			get => TypeResolver.ResolveType(ObjectTypeName);
			set => ObjectTypeName = value?.FullName;
		}

		public Type ValueType {
			get => TypeResolver.ResolveType(ValueTypeName) ?? typeof(string);
			set => ValueTypeName = value?.FullName;
		}

		public static List<FeatureDef> Definitions => _all ?? (_all = All().Load());

		public static IEnumerable<FeatureDef> GetDefinitions(Type type) => Definitions.Where(d => d.ObjectTypeName == type.FullName);

		public static FeatureDef Get(Type type, string shortcut) => GetDefinitions(type).FirstOrDefault(d => d.Shortcut == shortcut);

		/// <summary>The first definition matching the condition, tested in memory (it may use ObjectType and ValueType).</summary>
		public new static FeatureDef Get(Expression<Func<FeatureDef, bool>> predicate) => Definitions.FirstOrDefault(predicate.Compile());

		/// <summary>Saves a new definition of a TValue feature for TObject.</summary>
		public static FeatureDef Create<TObject, TValue>(string shortcut) {
			var def = new FeatureDef { ObjectType = typeof(TObject), ValueType = typeof(TValue), Shortcut = shortcut, Name = shortcut };
			Result result = def.Save();
			return result.Succeed ? def : null;
		}

		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			_all = null;
		}

		protected override void OnAfterDelete(Result result) {
			base.OnAfterDelete(result);
			_all = null;
		}

		public override string ToString() => string.IsNullOrEmpty(Name) ? Shortcut : Name;
	}
}
