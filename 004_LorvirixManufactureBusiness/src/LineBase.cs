/*
 * Models one line of a bill of materials. Each line belongs to a BOM through BOMId, can sit under
 * a parent line in a tree, and refers to one subject: an item, an instrumentation or a process.
 * The subject decides the line's Type and its Input/Output flags. Related objects are loaded
 * lazily by their ids and cached in private fields, and Clear drops most of these caches. Stores,
 * document types and series come from the work order type that matches the linked work order line.
 * OnBeforeSave checks access rights, schedule locks and the fields each Type requires, and
 * OnAfterDelete removes norms, children and the routing record and detaches child lines.
 */
using Hydra.Enova;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
	/// <summary>
	/// The self-referencing constraint on T lets the static Select and Load helpers return and
	/// populate the concrete derived line type.
	/// </summary>
	public abstract class LineBase<T> : MRPObject<T>, ITreeLine, INumberedLine, IMrpObject where T : LineBase<T>, new()
	{
		#region Fields

		/// <summary>
		/// Kept as a field so the static selectors can order by it and so the LineNr setter can
		/// raise notifications.
		/// </summary>
		[DbField("ItemNr")]
		private int _lineNr;
		[DbField("ParentId", FieldFlags.Optional)]
		private int? _parentId;
		/// <summary>
		/// Cached parent line; the ParentId setter drops it when the stored id changes to one it no
		/// longer matches.
		/// </summary>
		private ITreeLine _parent;
		private WorkOrderLine _workOrderLine;
		private WorkCenter _workCenter;
		[DbField("LaborCost", 20, 4)]
		private decimal _laborCost;
		[DbField("SetupCost", 20, 4)]
		private decimal _setupCost;
		[DbField("FixedCost", 20, 4)]
		private decimal _fixedCost;
		[DbField("VariableCost", 20, 4)]
		private decimal _variableCost;
		/// <summary>
		/// One backing field shared by the BOM, CalculatedBOM, WorkOrderBOM, PhantomBOM and BaseBom
		/// properties, holding whichever BOM type was last assigned or loaded.
		/// </summary>
		protected IBOM _bom;
		private Item _item;
		private Instrumentation _instrumentation;
		protected Process _process;
		private Store _store;
		private string _documentType;
		protected DbSet<Norm> _norms;
		private DbSet<BOMLine> _children;
		private DbSet<RoutingLine> _routingChildren;

		#endregion

		#region Properties

		[DbField(FieldFlags.Required)]
		public int BOMId { get; set; }

		[DbFieldAlias("_lineNr")]
		public int LineNr
		{
			get { return _lineNr; }
			set
			{
				Set(ref _lineNr, value, nameof(LineNr));
				OnPropertyChanged(nameof(TreeLineNr));
			}
		}

		[DbField]
		public int LevelLineNr { get; set; }

		/// <summary>
		/// Built recursively from the ancestors' LevelLineNr values. For example, a parent showing
		/// "2" and this line's LevelLineNr of 3 give "2.3", and a top-level line gives just "3".
		/// </summary>
		public string TreeLineNr
		{
			get
			{
				var parent = Parent;
				return parent == null ? LevelLineNr.ToString() : (parent.TreeLineNr + "." + LevelLineNr);
			}
		}

		public int? ParentId
		{
			get { return _parentId; }
			set
			{
				// When Set reports a change, the cached parent is kept only if its Id still
				// matches, so the next Parent read reloads it.
				if (Set(ref _parentId, value, nameof(ParentId)))
				{
					if (_parent?.Id != _parentId)
						_parent = null;
				}
			}
		}

		public ITreeLine Parent
		{
			get { return _parent ?? (_parent = Get(ParentId)); }
			set
			{
				// The object is stored before ParentId is written, so the ParentId setter sees a
				// matching Id and keeps this cached instance.
				_parent = value;
				ParentId = _parent?.Id;
				OnPropertyChanged(nameof(Parent));
				OnPropertyChanged(nameof(TreeLineNr));
			}
		}

		ITreeLine ITreeLine.Parent
		{
			get { return Parent; }
			// Casting to T means assigning an ITreeLine of another type throws
			// InvalidCastException.
			set { Parent = (T)value; }
		}

		/// <summary> Ilość bazowa składnika </summary>
		[DbField(22, 6)]
		public decimal Quantity { get; set; }

		/// <summary> Procent braków produkcyjnych </summary>
		[DbField(22, 6)]
		public decimal Scrap { get; set; }

		/// <summary> Jednostka miary składnika </summary>
		[DbField(10, FieldFlags.Readonly)]
		public string Um { get; set; }

		/// <summary> Flaga określająca czy składnik jest wejściowy w dokumencie rozbioru </summary>
		[DbField("ItemInput", FieldFlags.Required)]
		public bool Input { get; set; }

		/// <summary> Flaga określająca czy składnik jest wyjściowy w dokumencie rozbioru </summary>
		[DbField("ItemOutput", FieldFlags.Required)]
		public bool Output { get; set; }

		/// <summary> Typ linii rozbioru </summary>
		[DbField(FieldFlags.Required)]
		public BOMLineType Type { get; set; }

		[DbField(FieldFlags.Optional)]
		public int? WorkOrderLineId { get; set; }

		public WorkOrderLine WorkOrderLine
		{
			get { return _workOrderLine ?? (_workOrderLine = Get<WorkOrderLine>(WorkOrderLineId)); }
			set
			{
				_workOrderLine = value;
				WorkOrderLineId = _workOrderLine?.Id;
			}
		}

		[DbField(FieldFlags.Required)]
		public int ItemId { get; set; }

		[DbField(FieldFlags.Optional)]
		public int? ProcessId { get; set; }

		[DbField(FieldFlags.Optional)]
		public int? WorkCenterId { get; set; }

		public WorkCenter WorkCenter
		{
			// Assigning a work center copies its four cost rates onto the line. Clearing it resets
			// only WorkCenterId and leaves the copied costs in place.
			get { return _workCenter ?? (_workCenter = GetOrCreate<WorkCenter>(WorkCenterId)); }
			set
			{
				_workCenter = value;
				if (_workCenter == null)
				{
					WorkCenterId = NullId;
				}
				else
				{
					WorkCenterId = _workCenter.Id;
					SetupCost = _workCenter.SetupCost;
					LaborCost = _workCenter.LaborCost;
					FixedCost = _workCenter.FixedCost;
					VariableCost = _workCenter.VariableCost;
				}
				OnPropertyChanged(nameof(WorkCenter));
			}
		}

		/// <summary> Poziom na liście materiałowej </summary>
		[DbField]
		public int Level { get; set; }

		/// <summary> Ilość składnika w dokumentcie rozbioru </summary>
		[DbField(22, 6)]
		public decimal IssueQty { get; set; }

		/// <summary> Czas operacji </summary>
		public virtual decimal LaborQty
		{
			// Looks up a RoutingLine that has this line's Id and returns zero when none exists.
			// Derived lines can override this.
			get { return Get<RoutingLine>(Id)?.LaborQty ?? decimal.Zero; }
		}

		public decimal LaborCost
		{
			get { return _laborCost; }
			set { Set(ref _laborCost, value); }
		}

		public decimal SetupCost
		{
			get { return _setupCost; }
			set { Set(ref _setupCost, value); }
		}

		public decimal FixedCost
		{
			get { return _fixedCost; }
			set { Set(ref _fixedCost, value); }
		}

		public decimal VariableCost
		{
			get { return _variableCost; }
			set { Set(ref _variableCost, value); }
		}

		/// <summary>
		/// Ilość składnika na partię transferową
		/// </summary>
		[DbField(20, 4)]
		public decimal TransferBatch { get; set; }

		public BOM BOM
		{
			// GetBom returns the cached BOM when it has the requested type. Otherwise it reloads
			// by BOMId and replaces the cache.
			get { return GetBom<BOM>(); }
			set { SetBom(value, ref _bom); }
		}

		public CalculatedBOM CalculatedBOM
		{
			get { return GetBom<CalculatedBOM>(); }
			set { SetBom(value, ref _bom); }
		}

		public WorkOrderBOM WorkOrderBOM
		{
			get { return GetBom<WorkOrderBOM>(); }
			set { SetBom(value, ref _bom); }
		}

		public PhantomBOM PhantomBOM
		{
			get { return GetBom<PhantomBOM>(); }
			set { SetBom(value, ref _bom); }
		}

		[Browsable(false)]
		public IBOM BaseBom
		{
			// Returns the cached BOM of any type, and otherwise loads one as BaseBOM.
			get { return _bom ?? GetBom<BaseBOM>(); }
		}

		public BOMType BOMType
		{
			get { return BaseBom.Type; }
		}

		/// <summary> Gets line kind. </summary>
		/// <value> Komponent wejściowy, wyjściowy, technologia </value>
		public BOMLineKind LineKind
		{
			get
			{
				// Input is checked before Output. An issue line with neither flag set, or any
				// unlisted Type, falls back to ComponentInput.
				switch (Type)
				{
					case BOMLineType.IssueLine:
						if (Input) return BOMLineKind.ComponentInput;
						if (Output) return BOMLineKind.ComponentOutput;
						break;
					case BOMLineType.RoutingLine:
						return BOMLineKind.RoutingLine;
					case BOMLineType.PhantomLine:
						return BOMLineKind.PhantomLine;
					case BOMLineType.InstrumentationLine:
						return BOMLineKind.InstrumentationLine;
				}
				return BOMLineKind.ComponentInput;
			}
		}

		public string ItemShortcut
		{
			get { return Item?.Shortcut; }
		}

		public string ItemName
		{
			get { return Item?.Name; }
		}

		public Item Item
		{
			// Assigning an item requires BaseBom to resolve, because its Item decides the
			// direction.
			get { return _item ?? (_item = Get<Item>(ItemId)); }
			set
			{
				_item = value;
				if (_item == null)
				{
					ItemId = ZeroId;
				}
				else
				{
					SetSubject(_item);
					SetItem(_item);
					// An item equal to the BOM's own item becomes the output; any other item
					// becomes an input. Only the matching flag is set here.
					if (_item != BaseBom.Item)
						Input = true;
					else
						Output = true;
					// A phantom item turns the line into a PhantomLine; any other item makes it an
					// IssueLine.
					Type = _item.Type == ItemType.Phantom ? BOMLineType.PhantomLine : BOMLineType.IssueLine;
					// Runs after the flags are set, because SetStore chooses the store from
					// Input/Output.
					SetStore();
					OnPropertyChanged(nameof(Type));
					OnPropertyChanged(nameof(Store));
				}
				OnPropertyChanged(nameof(Item));
			}
		}

		public Instrumentation Instrumentation
		{
			// Instrumentation and Item share ItemId, so which of them is meaningful depends on
			// Type.
			get { return _instrumentation ?? (_instrumentation = Get<Instrumentation>(ItemId)); }
			set
			{
				_instrumentation = value;
				if (_instrumentation == null)
				{
					ItemId = ZeroId;
				}
				else
				{
					SetSubject(_instrumentation);
					SetItem(_instrumentation);
					// Instrumentation lines are neither input nor output, which the OnBeforeSave
					// checks do not require for this Type.
					Input = Output = false;
					Type = BOMLineType.InstrumentationLine;
					OnPropertyChanged(nameof(Type));
				}
				OnPropertyChanged(nameof(Instrumentation));
			}
		}

		public Process Process
		{
			get { return _process ?? (_process = Get<Process>(ProcessId)); }
			set
			{
				_process = value;
				if (_process == null)
				{
					ProcessId = NullId;
				}
				else
				{
					SetSubject(_process);
					// Setting these to null resets ItemId to ZeroId, so the line refers only to
					// the process.
					Item = null;
					Instrumentation = null;
					ProcessId = _process.Id;
					// Goes through the WorkCenter setter, so the process's work center costs are
					// copied onto the line.
					WorkCenter = _process.WorkCenter;
					Description = !string.IsNullOrEmpty(_process.Description) ? _process.Description : _process.Name;
					Quantity = decimal.Zero;
                    Um = null;

					Type = BOMLineType.RoutingLine;
					Input = Output = false;
					// Norms are copied only when the line has none yet, so reselecting a process
					// keeps norms already on the line.
					if (!Norms.Any())
						CopyNormsFrom(_process);
					OnPropertyChanged(nameof(Type));
					OnPropertyChanged(nameof(Um));
				}
				OnPropertyChanged(nameof(Process));
			}
		}

		public IBomLineSubject Subject
		{
			get
			{
				// Issue and phantom lines both return Item.
				switch (Type)
				{
					case BOMLineType.RoutingLine:
						return Process;
					case BOMLineType.InstrumentationLine:
						return Instrumentation;
					default:
						return Item;
				}
			}
			set
			{
				// Dispatches on the runtime type. A null value or an unlisted subject type matches
				// no case and changes nothing.
				switch (value)
				{
					case Process process:
						Process = process;
						break;
					case Instrumentation instrumentation:
						Instrumentation = instrumentation;
						break;
					case Item item:
						Item = item; // If is Fantom -> Type := Fantom
						break;
				}
			}
		}
        
		public DateTime IssueDate { get; set; } = Factory.DbNow;

		public bool ToIssue { get; set; }

		public decimal ToIssueQty { get; set; }

		public decimal ToIssueScrapQty { get; set; }

		public decimal StockQty { get; set; }

		public WorkOrder WorkOrder
		{
			get
			{
				// Never returns null. When there is no work order line, each call returns a new
				// empty WorkOrder.
				return WorkOrderLine != null ? WorkOrderLine.WorkOrder : new WorkOrder();
			}
		}

		public int WorkOrderId
		{
			get { return WorkOrderLine?.WorkOrderId ?? ZeroId; }
		}

		public Store Store
		{
			get
			{
				// Derived on first read. It can stay null, and in that case SetStore runs again on
				// the next read.
				if (_store == null)
					SetStore();
				return _store;
			}
			set
			{
				_store = value;
				// Refreshes StockQty whenever both a store and an item are present.
				if (_store != null && Item != null)
					StockQty = Item.GetStock(_store);
				OnPropertyChanged(nameof(Store));
			}
		}

		public int StoreId
		{
			get { return Store?.Id ?? ZeroId; }
		}

		/// <summary> Gets issue plan qty. </summary>
		/// <value> ilość z dodanymi przewidywanymi brakami produkcyjnymi </value>
		public decimal IssuePlanQty
		{
			// Scrap is a percentage. For example, Quantity 10 with Scrap 5 gives 10 + 10 * 5 / 100
			// = 10.5.
			get { return (Quantity + Quantity * Scrap / 100m); }
		}

		public string DocumentType
		{
			get
			{
				// When SetDocumentType returns early, the value stays null and is recomputed on
				// the next read.
				if (_documentType == null)
					SetDocumentType();
				return _documentType;
			}
			set { _documentType = value; }
		}

		public string DocumentSeries { get; set; }

		public DbSet<Norm> Norms
		{
			// Loaded through the virtual LoadNorms. The base version returns an empty set.
			get { return _norms ?? (_norms = LoadNorms()); }
		}

		public TimeSpan LaborTime
		{
			// Only the first norm is used, scaled by the BOM's batch size.
			get { return Norms.FirstOrDefault()?.GetLaborTime(BaseBom.BatchSize, true) ?? TimeSpan.Zero; }
		}

		public bool IsRoutingLine
		{
			get { return Type == BOMLineType.RoutingLine; }
		}

		public bool IsIssueLine
		{
			get { return Type == BOMLineType.IssueLine; }
		}

		public bool IsPhantomLine
		{
			get { return Type == BOMLineType.PhantomLine; }
		}

		public bool IsInstrumentationLine
		{
			get { return Type == BOMLineType.InstrumentationLine; }
		}

		public DbSet<BOMLine> Children
		{
			// Child lines are selected by ParentId equal to this line's Id, and each loaded child
			// gets this line preset as its parent.
			get { return _children ?? (_children = LoadOrEmptyIfNew(Select<BOMLine>(this))); }
		}

		public DbSet<RoutingLine> RoutingChildren
		{
			get { return _routingChildren ?? (_routingChildren = LoadOrEmptyIfNew(Select<RoutingLine>(this))); }
		}
		#endregion
		#region Access

		public void SetStore()
		{
			// A store is derived only for lines linked to a work order line and marked as input or
			// output. The stock refresh at the end runs in every case.
			if (WorkOrderLineId != null && WorkOrderLineId != ZeroId && WorkOrderLine != null)
			{
				if (!Input && !Output)
					return;
				var name = WorkOrderLine.WorkOrderName;
				// The work order type is matched by the work order line's WorkOrderName.
				var type = GetOrCreate<WorkOrderType>(wot => wot.WorkOrderName == name);
				if (Input)
				{
					// Input lines use the type's OutputStore. A manufactured input item switches
					// to SubOutputStore when that store has a non-zero id and
					// CreateSubOutputDocument is set.
					if (Item.Type == ItemType.Manufacture)
					{
						_store = ManufactureModule.Settings.UseDefaultStoreToIssue ? Item.Store : (type.SubOutputStore != null && type.SubOutputStore.Id != ZeroId && type.CreateSubOutputDocument ? type.SubOutputStore : type.OutputStore);
					}
					else
					{
						_store = ManufactureModule.Settings.UseDefaultStoreToIssue ? Item.Store : type.OutputStore;
					}
				}
				else
				{
					// Output lines use the type's InputStore. In every branch, the
					// UseDefaultStoreToIssue setting overrides with the item's own store.
					_store = ManufactureModule.Settings.UseDefaultStoreToIssue ? Item.Store : type.InputStore;
				}
			}
			if (_store != null && Item != null)
				StockQty = Item.GetStock(_store);
		}

		/// <summary>
		/// Output lines take InputType. Non-manufactured inputs take OutputType. Manufactured
		/// inputs take SubOutputType when it is non-empty and CreateSubOutputDocument is set,
		/// otherwise OutputType or "". An Item must be present.
		/// </summary>
		public void SetDocumentType()
		{
			if (WorkOrderLineId == null || WorkOrderLineId == ZeroId || WorkOrderLine == null)
				return;
			if (!Input && !Output)
				return;
			var name = WorkOrderLine.WorkOrderName;
			var type = GetOrCreate<WorkOrderType>(wot => wot.WorkOrderName == name);
			var isManufactureItem = Item.Type == ItemType.Manufacture;
			if (!Input)
				_documentType = type.InputType;
			else if (!isManufactureItem)
				_documentType = type.OutputType;
			else if (!string.IsNullOrEmpty(type.SubOutputType) && type.CreateSubOutputDocument)
				_documentType = type.SubOutputType;
			else
				_documentType = type.OutputType ?? "";

			// The series follows the same branch order as the document type above.
			if (!Input)
				DocumentSeries = type.InputSeries;
			else if (!isManufactureItem)
				DocumentSeries = type.OutputSeries;
			else if (!string.IsNullOrEmpty(type.SubOutputSeries) && type.CreateSubOutputDocument)
				DocumentSeries = type.SubOutputSeries;
			else
				DocumentSeries = type.OutputSeries ?? "";
		}
		#endregion

		protected LineBase() { }

		#region Load/Save/Delete

		/// <summary>
		/// Copies the subject's shortcut and name onto the line.
		/// </summary>
		private void SetSubject(IBomLineSubject subject)
		{
			Shortcut = subject.Shortcut;
			Name = subject.Name;
		}

		/// <summary>
		/// Clears any process first, so that selecting an item or instrumentation moves the line
		/// off its routing subject.
		/// </summary>
		private void SetItem(IItem item)
		{
			Process = null;
			ItemId = item.Id;
			Description = item.Name;
			Um = item.Um;
			OnPropertyChanged(nameof(Um));
			OnPropertyChanged(nameof(DocumentType));
            OnPropertyChanged(nameof(DocumentSeries));
		}

		/// <summary>
		/// Passing null clears the cached BOM but leaves BOMId unchanged.
		/// </summary>
		private void SetBom(IBOM value, ref IBOM back)
		{
			back = value;
			if (back != null)
			{
			   BOMId = back.Id;
			   SetMaxLineNr();
			}
		}

		/// <summary>
		/// Assigns a number only while LineNr is 0, using the highest LineNr among lines of the
		/// same BOM and Type plus one. For example, existing numbers 1, 2 and 5 give 6, and no
		/// lines gives 1.
		/// </summary>
		protected void SetMaxLineNr()
		{
			if (LineNr != 0)
				return;
			
			var source = Where<BOMLine>(bl => bl.BOMId == BOMId && bl.Type == Type);
			var maxLineNr = (source.Any()) ? source.Max(line => line.LineNr) : 0;
			
			maxLineNr++;
			LineNr = maxLineNr;
		}

		private TBom GetBom<TBom>() where TBom : BOMBase<TBom>, IBOM, new()
		{
			var bom = _bom as TBom;
			if (bom != null)
				return bom;
			_bom = Get<TBom>(BOMId);
			return (TBom)_bom;
		}

		/// <summary>
		/// Derived lines override this to load their stored norms.
		/// </summary>
		protected virtual DbSet<Norm> LoadNorms()
		{
			return new DbSet<Norm>();
		}

		/// <summary>
		/// Drops the cached related objects so they reload by id on the next access.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			_bom = null;
			_workCenter = null;
			_item = null;
			_process = null;
			_store = null;
			_workOrderLine = null;
			_norms = null;
			_children = null;
			_routingChildren = null;
		}

		/// <summary>
		/// Access rights and the schedule lock are checked before the IsTemp return, so temporary
		/// saves are still checked for both.
		/// </summary>
		protected override void OnBeforeSave(Result result)
		{
			CheckAccessRights(result);

			if (BOMId != ZeroId && !IsRoutingLine)
			{
				// Jest w harmonogramie
				var bomId = BaseBom.Id;
				// Finds links from master schedules to this BOM. Each accepted or closed schedule
				// adds its own error.
				var links = Where<Link>(l => l.BusinessObjectParent == BusinessObject.MasterScheduleManufacture && l.BusinessObjectChild == BusinessObject.BOM && l.ChildId == bomId).Load();

				if (links.Any())
				{
					foreach (var schedule in links.Select(scheduleLink => Get<MasterSchedule>(scheduleLink.ParentId)))
					{
						if (schedule != null && schedule.ScheduleState == MasterScheduleState.Accept)
						{
							result.AddError("Nie można modyfikować Struktury " + BaseBom.Shortcut + ", ponieważ jest użyta w Zatwierdzonym Harmonogramie Zgrubnym!");
						}
						else if (schedule != null && schedule.ScheduleState == MasterScheduleState.Closed)
						{
							result.AddError("Nie można modyfikować Struktury " + BaseBom.Shortcut + ", ponieważ jest użyta w Zamkniętym Harmonogramie Zgrubnym!");
						}
					}
				}
			}

			// Temporary saves skip the field checks below.
			if (IsTemp)
				return;

			#region Common

			// Without a BOM, no other checks run.
			if (BOMId == ZeroId)
			{
				result.AddError($"Nie określono struktury w pozycji {LineNr}.");
				return;
			}

			#endregion
			#region RoutingLine

			if (IsRoutingLine)
			{
				if (string.IsNullOrEmpty(Shortcut))
					result.AddError($"Brak kodu procesu w pozycji {LineNr}.");

				if (ProcessId == null || ProcessId == ZeroId)
					result.AddError($"Nie wybrano procesu technologicznego w pozycji {LineNr}.");

				if (WorkCenterId == null || WorkCenterId == ZeroId)
					result.AddError($"Nie wybrano stanowiska roboczego w pozycji {LineNr}.");

				// Missing norms on a routing line produce only a warning.
				if (!Norms.Any())
					result.AddWarning($"Nie zdefiniowano norm produkcyjnych w pozycji {LineNr} '{Shortcut}'.");
			}

			#endregion
			#region InstrumentationLine

			else if (IsInstrumentationLine)
			{
				if (Instrumentation == null)
					result.AddError($"Brak oprzyrządowania w pozycji {LineNr} struktury '{BaseBom.Shortcut}'");
				else if (Quantity <= decimal.Zero)
					result.AddError($"Linia {LineNr}: Należy podać ilość składnika '{Instrumentation.Shortcut}' w strukturze {BaseBom.Shortcut}!");
			}

			#endregion
			#region Item

			else
			{
				if (Item == null)
				{
					result.AddError($"Brak indeksu w pozycji {LineNr} struktury '{BaseBom.Shortcut}'");
				}
				else
				{
					var identifier = $"{LineNr} '{Item.Shortcut}'";
					if (Quantity <= decimal.Zero)
						result.AddError("Należy podać ilość składnika " + identifier + " w Strukturze " + BaseBom.Shortcut + ".");
					if (Item.Type == ItemType.Phantom && Type != BOMLineType.PhantomLine)
						result.AddError("Indeks " + identifier + " jest typu Fantom, pozycja Struktury " + BaseBom.Shortcut + " nie jest typu Fantom.");

					if (Item.Type != ItemType.Phantom && IsPhantomLine)
						result.AddError("Pozycja Struktury " + BaseBom.Shortcut + " nie jest typu Fantom, a Indeks " + identifier + " jest typu Fantom.");

					// For the BOM's own output item, the planned quantity must equal BatchSize.
					// For example, Quantity 100 with Scrap 2 gives 102 and warns against a batch
					// of 100.
					if (IsIssueLine && Output && ItemId == BaseBom.ItemId)
						if (IssuePlanQty != BaseBom.BatchSize)
							result.AddWarning("Niezgodna ilość składnika wyjściowego z wielkością wsadu Struktury " + BaseBom.Shortcut + ".");

					if (Input && Output)
						result.AddError("Pozycja '" + identifier + "' Struktury '" + BaseBom.Shortcut + "' zaznaczona jako wejściowa i wyjściowa");
					// Phantom lines are exempt from the input/output requirement.
					if (!Input && !Output && !IsPhantomLine)
						result.AddError("Pozycja '" + identifier + "' Struktury '" + BaseBom.Shortcut + "' nie zaznaczono typu wejście/wyście");
				}
			}
			#endregion
		}

		/// <summary>
		/// New lines need the Add right and existing lines need the Modify right, under the
		/// permission that matches the BOM type. A BOM type not listed here gets no check.
		/// </summary>
		private void CheckAccessRights(Result result)
		{
			if (BaseBom == null)
				return;

			var user = (User)Session.LoggedUser;
			void CheckAccess(BOMType bomType, Permission permission, bool isNew)
			{
				if (!user.HasAccess(permission, isNew ? AccessRights.Add : AccessRights.Modify))
					result.AddError($"Użytkownik {user.LoginName} nie ma uprawnień do {(isNew ? "dodania" : "modyfikacji")} składnika {bomType.GetDescription()}!");
			}

			switch (BaseBom.Type)
			{
				case BOMType.BaseBOM:
					CheckAccess(BOMType.BaseBOM, Permission.Boms, IsNew);
					break;
				case BOMType.WorkOrderBOM:
					CheckAccess(BOMType.WorkOrderBOM, Permission.WorkOrderBoms, IsNew);
					break;
				case BOMType.PhantomBOM:
					CheckAccess(BOMType.PhantomBOM, Permission.PhantomBoms, IsNew);
					break;
				case BOMType.CalculatedBOM:
					CheckAccess(BOMType.CalculatedBOM, Permission.CalulatedBoms, IsNew);
					break;
			}
		}

		/// <summary>
		/// A routing line also deletes the RoutingLine that has the same Id, and a phantom line
		/// deletes its children. Every line then deletes its norms and moves child lines to the top
		/// level, saving each one and reporting it as modified.
		/// </summary>
		protected override void OnAfterDelete(Result result)
		{
			if (IsRoutingLine)
			{
				var line = Get<RoutingLine>(Id);
				line?.Delete();
			}

			if (IsPhantomLine)
			{
				result.Append(Children.Delete());
			}

			result.Append(Norms.Delete());
			Where<BOMLine>(bl => bl.BOMId == BOMId && bl.ParentId == Id).Load().ForEach(bl =>
			{
				bl.ParentId = null;
				result += bl.QuickSave();
				BOMLine.Adapter.OnObjectChanged(OperationType.Modify, bl);
			});
			base.OnAfterDelete(result);
		}

		/// <summary>
		/// Replaces the current norms with copies of the process norms. Each copy is bound to this
		/// line's Id as a RoutingProcessNorm and is saved temporarily before features are copied
		/// onto it.
		/// </summary>
		public void CopyNormsFrom(Process process)
		{
			Norms.Clear();
			foreach (var origin in process.Norms)
			{
				var copy = new Norm
				{
					SetupTime = origin.SetupTime,
					CycleTime = origin.CycleTime,
					MachineId = origin.MachineId,
					Priority = origin.Priority,
					ItemsPerCycle = origin.ItemsPerCycle,
					WorkCenterId = origin.WorkCenterId,
					RoutingLineId = Id,
					Type = NormType.RoutingProcessNorm
				};

				copy.SaveTemporary();
				MRPBase<T>.CopyFeatures(origin, copy, true);
				Norms.Add(copy);
			}
		}

		/// <summary>
		/// Walks up the ParentId chain through the BOM's lines and returns true when any ancestor
		/// has obj's Id.
		/// </summary>
		public bool IsDescendantOf(ITreeLine obj)
		{
			var parent = BaseBom.Lines.FirstOrDefault(bl => bl.Id == ParentId);
			while (parent != null)
			{
				if (parent.Id == obj.Id)
					return true;
				parent = BaseBom.Lines.FirstOrDefault(bl => parent.ParentId == bl.Id);
			}
			return false;
		}

		public Result CanBeParentOf(ITreeLine line)
		{
			var result = new Result();

			if (line != null)
			{
				// The cast throws if the line is not a LineBase<T>. A null line passes with an
				// empty result.
				var other = (LineBase<T>)line;
				if (other.BOMId != BOMId)
					return result.AddError("Nie można przenieść składnika! Wskazany składnik pochodzi z innej struktury!");
				// A line cannot become the parent of itself or of one of its own ancestors, because
				// that would create a cycle in the tree.
				if (other.Id == Id || IsDescendantOf(other))
					return result.AddError("Nie można przenieść składnika! Wskazany składnik jest podrzędny!");
			}
			return result;
		}

		/// <summary>
		/// All nodes must share one Type, and the first failing node's result is returned. An empty
		/// sequence succeeds.
		/// </summary>
		public Result CanBeParentOf(IEnumerable<ITreeLine> nodes)
		{
			var result = new Result();
			BOMLineType? type = null;

			foreach (LineBase<T> node in nodes)
			{
				if (type == null)
					type = node.Type;
				if (type != node.Type)
					return result.AddError("Zaznaczone składniki muszą być tego samego typu.");

				var r = CanBeParentOf(node);
				if (r.Fail)
					return r;
			}
			return result;
		}

		public static DbSet<T> Load(IBOM bom)
		{
			return Select(bom).Load();
		}

		/// <summary>
		/// A null BOM yields None(). Loaded lines get the BOM preset, so BaseBom does not need a
		/// lookup.
		/// </summary>
		public static IDbObjectCommand<T> Select(IBOM bom)
		{
			return bom == null
				? None()
				: Where<T>(line => line.BOMId == bom.Id)
				.OrderBy(line => line._lineNr)
				.OnLoad(
					line =>
					{
						line._bom = bom;
					});
		}

		/// <summary>
		/// workOrderLine must not be null. Loaded lines get it preset, ordered by line number.
		/// </summary>
		public static DbObjectSelector<T> Select(WorkOrderLine workOrderLine)
		{
			return Where<T>(line => line.WorkOrderLineId == workOrderLine.Id)
				.OrderBy(line => line._lineNr)
				.OnLoad(
					line =>
					{
						line._workOrderLine = workOrderLine;
					});
		}

		/// <summary>
		/// Selects the direct children of parent in line-number order and presets their cached
		/// parent.
		/// </summary>
		public static DbObjectSelector<TOut> Select<TOut>(ITreeLine parent) where TOut : LineBase<TOut>, new()
		{
			return Where<TOut>(line => line.ParentId == parent.Id)
				.OrderBy(line => line._lineNr)
				.OnLoad(
					line =>
					{
						line._parent = parent;
					});
		}

		/// <summary>
		/// Adapter powiadamia o zmianie linii statycznie.
		/// Przy zmianach, które nie zostaną wykryte np po bezpośrednim update na bazie wymusza zmianę.
		/// </summary>
		protected void NotifyLineChanged<TLine>() where TLine : DbObject<TLine>, new()
		{
			DbObject<TLine>.Adapter.Cache.Remove(Id);
			DbObject<TLine>.Adapter.OnObjectChanged(OperationType.Modify, Id);
		}

		#endregion
	}
}
