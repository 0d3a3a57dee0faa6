/*
 * Provides a common base for manufacturing objects saved through an authorized adapter. It adds a
 * status, a Guid, lazily created feature and extended-property sets, loaded revisions and remote
 * edit locking. Save assigns a Guid when it is empty, clears the temporary flag and restores it if
 * saving a formerly temporary object fails, while SaveTemporary and SaveWithoutValidate mark the
 * object temporary. After a save or delete, the hooks save or delete features and, for adapters
 * listed as revisable, record a revision tagged with session and thread. BeginEdit and EndEdit
 * take and release a Notifier lock before raising the adapter's edit events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using Worm;
using Worm.Features;
using Worm.Authentication;
using Worm.Revisions;
using Worm.Notification;
using Worm.Ui.Core;


namespace Lorvirix.Manufacture.Business
{
	public abstract class MRPBase<T> : AuthorizedObject<T>, IFeaturable,
		IRevisable, IGuidObject, IPropertyExtendable, ITemporary, IState
		where T : MRPBase<T>, new()
	{
		#region Fields

		private FeatureSet features;
		private DbSet<Revision> revisions;
		private ExtendedObjectSet extendedObjectSet;

		#endregion


		#region Constructors

		protected MRPBase()
		{
			// New objects start Active.
			State = ObjectState.Active;
		}

		#endregion


		#region Properties

		/// <summary>
		/// Status obiektu zazwyczaj używany przy wyliczaniu
		/// </summary>
		[DbField("Status", FieldFlags.NotNull)]
		public ObjectState State { get; set; }

		public string StateName => State.GetDescription();

		public string StateInfo => State != ObjectState.Inactive ? "" : "[Zablokowana]";

		public FeatureSet Features
		{
			get
			{
				if (features == null)
				{
					features = new FeatureSet(this);
				}

				// The context is reset on every read, not only when the set is created, so the set
				// always refers to this object.
				features.SetContext(this);

				return features;
			}
		}

		public DbSet<Revision> Revisions =>
			this.revisions ?? (this.revisions = Revision.Load(this));

		public ExtendedObjectSet ExtendedObjectSet =>
			extendedObjectSet ?? (extendedObjectSet = new ExtendedObjectSet(this));

		[DbField]
		public Guid Guid { get; set; }

		public bool IsTemp { get; set; }
		public bool IsTempNew { get; set; }
		public bool IsEditing { get; set; }

		public virtual bool CanBeginEdit => !this.IsEditing;

		public string LockInfo
		{
			get
			{
				// Returns an empty string when the object is not locked, but null when it is
				// locked and no lock notification is found.
				if (!IsRemotelyLocked) return "";
				var lockNotification = Notifier.GetRemoteLock(this, false);
				if (lockNotification == null) return null;

				// Info: '<ThreadName> [<UserName>]'
				var locRegexMatch = __locInfoRegex.Match(lockNotification.Info);
				// Info text that does not match the '<thread> [user]' pattern yields an empty
				// string.
				if (!locRegexMatch.Success) return "";

				// The lock's user is compared with the logged user's Name, or with LoginName when
				// Name is blank. If the session user is not an ILorvirixUser, the right side is
				// null and never matches.
				var currentUserName = Session.LoggedUser as ILorvirixUser;
				if (locRegexMatch.Groups["user"].Value ==
				    (string.IsNullOrWhiteSpace(currentUserName?.Name) ? currentUserName?.LoginName : currentUserName?.Name))
				{
					// A matching user means this user's own other session holds the lock, so the
					// message names that session's thread.
					return $"zablokowany do edycji przez inną sesję programu, zapisz zmiany w oknie:" +
					       locRegexMatch.Groups["thread"].Value;
				}

				return $"zablokowany do edycji przez {lockNotification.Info} od {lockNotification.Created}";
			}
		}

		public bool IsRemotelyLocked
		{
			get { return Notifier.IsRemotelyLocked(this); }
			// The assigned value is ignored. Setting the property only raises change notifications
			// for the lock-dependent properties, which re-query Notifier.
			set
			{
				OnPropertyChanged(nameof(IsRemotelyLocked));
				OnPropertyChanged(nameof(IsUpdatable));
				OnPropertyChanged(nameof(IsDeletable));
				OnPropertyChanged(nameof(CanBeginEdit));
				OnPropertyChanged(nameof(LockInfo));
			}
		}

		public IEnumerable<FieldDef> NonRevisableFields
		{
			get
			{
				yield return Adapter.GetFieldDefByClrName("ModifiedDate");
				yield return Adapter.GetFieldDefByClrName("ModifiedBy");
			}
		}

		public override bool IsChanged => base.IsChanged || Features.Any(f => f.IsChanged);

		#endregion


		#region Methods

		public virtual Result SaveTemporary()
		{
			// Existing objects are not saved here, and the method returns null.
			if (!IsNew)
			{//Nie zmieniam tymczasowego flagi dla istniejącego obiektu
				return null;
			}

			IsTemp = true;

			SetGuid();

			// Calling base.Save bypasses the Save override below, so IsTemp stays true.
			return base.Save();
		}

		public Result SetInactiveState()
		{
			return SetState(ObjectState.Inactive);
		}

		public Result SetActiveState()
		{
			return SetState(ObjectState.Active);
		}

		public Result SetState(ObjectState state)
		{
			State = state;
			// This goes through the Save override, so changing the state also clears IsTemp.
			return Save();
		}

		public Result SaveWithoutValidate()
		{
			// Also bypasses the override, leaving the object saved as temporary.
			this.IsTemp = true;
			return base.Save();
		}

		public override void Clear()
		{
			base.Clear();
			// Dropping the cached sets makes them rebuild on next access. The revisions cache is
			// kept.
			features = null;
			extendedObjectSet = null;
		}

		public virtual Result QuickSave() => base.Save();

		public override Result Save()
		{
			// IsTempNew marks that a temporary object is being promoted. It is never reset to
			// false here.
			if (IsTemp)
			{
				IsTempNew = true;
			}

			IsTemp = false;

			SetGuid();

			var result = base.Save();

			// A failed promotion restores the temporary flag: IsTemp goes true, then false, then
			// the save fails, then it is true again.
			if (result.Fail && IsTempNew)
			{
				IsTemp = true;
			}

			return result;
		}

		/// <summary>
		/// Ustawia nowy Guid, jeżeli jest pusty
		/// </summary>
		private void SetGuid()
		{
			if (Guid == Guid.Empty)
			{
				Guid = Guid.NewGuid();
			}
		}

		internal decimal GetLinePrice(Item item)
		{
			var price = default(decimal);

			if (item == null)
			{
				return price;
			}

			// A configured feature name takes precedence over the price type.
			if (!string.IsNullOrEmpty(ManufactureModule.Settings.BOMLinePriceName))
			{
				var fVal = (TypedValueObject<Feature>)item.Features[ManufactureModule.Settings.BOMLinePriceName];

				var fPrice = fVal?.Value;

				// Only a boxed decimal counts. Any other value falls through to the price-type
				// setting.
				if (fPrice is decimal)
				{
					price = Convert.ToDecimal(fPrice);
					return price;
				}
			}

			// Any other price type leaves the price at zero.
			switch (ManufactureModule.Settings.BOMLinePriceType)
			{
				case BOMLinePrice.BasePrice:
					price = item.BasePrice;
					break;
				case BOMLinePrice.ArticleBasePrice:
					price = item.ArticleBasePrice;
					break;
				case BOMLinePrice.ArticlePurchasePrice:
					price = item.ArticlePurchasePrice;
					break;
			}

			return price;
		}

		public static decimal CalculateLaborCost(DbSet<Norm> norms, decimal laborCost, decimal planQty)
		{
			// With no norms the rate is returned unchanged. Otherwise it is multiplied by the
			// first norm's labor hours for the quantity, so a rate of 40 and 1.5 hours gives 60.
			if (!norms.Any())
			{
				return laborCost;
			}

			var norm = norms.FirstOrDefault();

			if (norm != null)
			{
				laborCost *= (decimal)norm.GetLaborTime(planQty, true).TotalHours;
			}

			return laborCost;
		}

		public virtual Result BeginEdit()
		{
			// On success this returns null, so callers must treat null as success.
			if (!Notifier.Lock(this))
			{
				return new Result().AddError($"'{this}' jest {LockInfo}");
			}


			Adapter.OnObjectChanged(OperationType.BeginEdit, this);
			IsEditing = true;
			return null;
		}

		public virtual Result EndEdit()
		{
			if (!Notifier.Unlock(this))
			{
				return new Result().AddError($"Zdjęcie blokady z '{this}' nie powiodło się");
			}


			Adapter.OnObjectChanged(OperationType.EndEdit, this);
			IsEditing = false;
			return null;
		}

		#endregion


		#region s

		protected void SaveFeatures(Result result)
		{
			// Features that were never accessed are not saved.
			if (features == null)
			{
				return;
			}

			foreach (var feature in features)
			{
				// This runs after the main save, so every feature receives this object's Id.
				feature.ObjectId = Id;
			}

			result.Append(features.Save());
		}

		protected void DeleteFeatures(Result result)
		{
			// Unlike saving, deletion goes through Features, so the set is created if it was never
			// accessed.
			result.Append(Features.Delete());
		}

		protected override void OnAfterSave(Result result)
		{
			this.SaveFeatures(result);

			// Only adapters listed in RevisableAdapters get revisions.
			if (ManufactureModule.RevisableAdapters.Contains(Adapter))
			{
				result.Append(Revision.SaveIfChanged(this, null, RevisionInfo));
			}

			base.OnAfterSave(result);
		}


		protected override void OnAfterDelete(Result result)
		{
			this.DeleteFeatures(result);

			if (ManufactureModule.RevisableAdapters.Contains(Adapter))
			{
				result.Append(Revision.SaveOnDelete(this, null, RevisionInfo));
			}

			base.OnAfterDelete(result);
		}

		private string RevisionInfo => $"s:'{Factory.SessionId ?? Factory.WorkstationId}' wt:'{Thread.CurrentThread.Name}'";

		protected DbSet<TOut> LoadOrEmptyIfNew<TOut>(IDbObjectCommand<TOut> predicate)
			where TOut : DbObject<TOut>, new()
		{
			return IsNew ? DbSet<TOut>.Create() : predicate.Load();
		}

		protected static void CopyFeatures(
			IFeaturable source,
			IFeaturable destination,
			bool save = false)
		{
			// Copies the value of each source definition and assigns the destination's Id. The
			// copies are persisted only when save is true.
			foreach (var def in source.Features.Definitions)
			{
				var s = source.Features[def];
				var d = destination.Features[def];

				d.StoreValue(s.RestoreValue());
				d.ObjectId = destination.Id;

				if (save) d.Save();
			}
		}

		#endregion

		#region ExId

		static readonly Regex __locInfoRegex = new Regex(@"<(?<thread>.*)> \[(?<user>.*)\]",
			RegexOptions.Compiled);

		void IPropertyExtendable.OnPropertyChanged(string propertyName)
		{
			// Routes the explicit interface member to the class's own change notification.
			this.OnPropertyChanged(propertyName);
		}

		#endregion
	}
}
