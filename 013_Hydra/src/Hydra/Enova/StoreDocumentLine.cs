using System;
using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>A line of a store document; an input line is the delivery of its lot.</summary>
	public class StoreDocumentLine : DocumentLine<StoreDocument, StoreDocumentLine> {
		private LotGroup _lotGroup;
		private NativeFeatureSet _nativeFeatures;

		[DbField("Data")]
		public DateTime Date { get; set; }

		/// <summary>The line of the parent document this line comes from.</summary>
		[DbField("PozycjaNadrzedna", FieldFlags.Nullable)]
		public int? ParentDocId { get; set; }

		/// <summary>The delivery (input line) this line takes its lot from.</summary>
		[DbField("Dostawa")]
		public int LotId { get; set; }

		[DbField("Partia")]
		public int LotGroupId { get; set; }

		public LotGroup LotGroup {
			get => _lotGroup ?? (_lotGroup = DbObject<LotGroup>.Get(LotGroupId));
			set {
				_lotGroup = value;
				LotGroupId = value?.Id ?? ZeroId;
			}
		}

		/// <summary>The line's features (Enova "cechy") by name.</summary>
		public NativeFeatureSet NativeFeatures => _nativeFeatures ?? (_nativeFeatures = new NativeFeatureSet(Adapter.Name, Id));

		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			if (_nativeFeatures != null)
				result.Append(_nativeFeatures.Save(Id));
		}

		public override void Clear() {
			base.Clear();
			_lotGroup = null;
			_nativeFeatures = null;
		}
	}
}
