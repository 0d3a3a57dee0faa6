/*
 * Models one routing process line, stored among BOM items filtered by type, and ties it to its
 * schedules, operations, norms, child item lines, labor records and packages, each loaded lazily
 * and cached. Cost, quantity and progress values are derived from those collections and from the
 * base BOM. After a save, norms, operations and schedules that were loaded take this line's Id and
 * are saved in that order, each step running only if the steps before it succeeded. Deletion is
 * refused while schedules or labor records exist, and UpdateIssueQty passes issued quantities to
 * the parent and child routing lines.
 */
using System;
using System.Linq;
using Worm;
using Worm.Core;
using Worm.Features;
using Hydra.Core;
using Hydra.Enova;
using Lorvirix.Manufacture.Business.Schedules;

namespace Lorvirix.Manufacture.Business
{
	[DbTable( "BOMItem", "(Type = 3)", default(TableFlags) )]
    [Worm.Authentication.Permission( 1006 )]
	[Serializable, System.Xml.Serialization.XmlInclude(typeof(Norm))]
	public class RoutingLine : LineBase<RoutingLine>
	{
		private DbSet<Schedules.Schedule> _schedules;
		private DbSet<BOMLine> _itemLines;
		private DbSet<Operation> _operations;
		private decimal? _scheduleQty;
		private BOMLine _bomLine;
		private DbSet<WorkOrderLabor> _labors;
		private DbSet<Package> _packages;

		#region Constructors

        public RoutingLine()
		{
			Type = BOMLineType.RoutingLine;
		}

		#endregion Constructors

		#region Propeties

		public decimal EstimatedCost
		{
			get
			{
				// LaborCost acts as an hourly rate. Example: a rate of 50 with a schedule of 1 h
				// setup plus 2 h labor gives 150, and setup, fixed and variable costs are then
				// added. With neither a schedule nor a norm, LaborCost is added unscaled.
				decimal laborCost = LaborCost;

				// This queries the database on every read instead of using the cached Schedules,
				// and it matches on the work order line as well as on this line.
				Schedule schedule = Schedule.Where( s => s.WorkOrderLineId == WorkOrderLineId && s.RoutingLineId == Id ).Get();
				if( schedule != null )
				{
					laborCost *= ( decimal )( schedule.SetupTime + schedule.LaborTime ).TotalHours;
				}
				else
				{
					Norm laborNorm = Norms.FirstOrDefault();
					if( laborNorm != null )
					{
						// Without a schedule, the first norm's labor time for the base BOM's batch
						// size supplies the hours.
						laborCost *= ( decimal )laborNorm.GetLaborTime( BaseBom.BatchSize, true ).TotalHours;
					}
				}

				return SetupCost + laborCost + FixedCost + VariableCost;
			}
		}

		public DbSet<Schedules.Schedule> Schedules
		{
			get
			{
				return _schedules ?? (_schedules = Schedule.Select(this).Load());
			}
		}

		public Schedule Schedule
		{
			get
			{
				// The first loaded schedule; it can be null when none exist, which Machine handles
				// with ?..
				return Schedules.FirstOrDefault();
			}
		}

		public Machine Machine
		{
			get
			{
				return Schedule?.Machine;
			}
		}

		public DbSet<BOMLine> ItemLines
		{
			get { return _itemLines ?? (_itemLines = LoadOrEmptyIfNew<BOMLine>(BOMLine.Where(bl => bl.ParentId == Id))); }
		}

		public DbSet<Operation> Operations
		{
			get { return _operations ?? (_operations = Operation.Load( this, ProcessType.RoutingProcessOperation ) ); }
		}


		/// <summary>
		/// Ilosc zaplanowana, rezerwowana w harmonogramie
		/// </summary>
		public decimal ScheduleQty
		{
			get
			{
                // Loaded schedules are summed if present; otherwise a query is summed without
                // caching the set. The total stays in _scheduleQty, which Clear does not reset.
                return _scheduleQty ?? (_scheduleQty = (_schedules?.Sum(s => s.PlanQty) ?? Schedule.Select(this).Sum(s => s.PlanQty))).Value;
			}
		}

        /// <summary>
        /// Ilosc planowana z pliku BOM
        /// </summary>
        public decimal PlanQty
        {
            get
            {
                if ( BaseBom.Type != BOMType.CalculatedBOM )
                {
                    IBOM baseBom = BaseBom;
                    if (baseBom.Manufacture != null)
                        return baseBom.Manufacture.PlanQty;
                }

                // A calculated BOM, or one without a manufacture, falls back to 0.1, which keeps
                // Progress's divisor above zero.
                return .1m;
            }
        }

        /// <summary>
		/// Linia BOMLine odpowiadająca procesowi z marszruty
		/// </summary>
		public BOMLine BOMLine
		{
			get
			{
				return _bomLine ?? (_bomLine = GetOrCreate<BOMLine>(Id));
			}
		}

		#endregion Properties

		#region Methods

		protected override void OnAfterSave(Result result)
		{
			// Norms are saved first, and a failure stops the later steps; NotifyLineChanged and
			// the base handler still run.
			SaveNorms(result);

			if(result.Succeed)
				SaveOperations(result);

			if(result.Succeed)
				SaveSchedules(result);

			NotifyLineChanged<BOMLine>();

			base.OnAfterSave(result);
		}

		private void SaveSchedules(Result result)
		{
			if( _schedules == null )
                return;

            // Schedules is non-null at this point, so it returns the same set whose items were
            // just updated.
            _schedules.ForEach( sch => sch.RoutingLineId = Id );
            result.Append(Schedules.Save());
		}

		private void SaveOperations(Result result)
		{
            if( _operations == null )
                return;

            foreach( Operation operation in Operations )
			{
				operation.RoutingLineId = Id;
				operation.Type = ProcessType.RoutingProcessOperation;
			}

			result.Append(Operations.Save());
		}

		private void SaveNorms(Result result)
		{
			if (_norms == null)
				return;

			foreach (Norm norm in Norms)
			{
				norm.RoutingLineId = Id;
				norm.Type = NormType.RoutingProcessNorm;
			}

			result.Append(Norms.Save());
		}

		protected override void OnBeforeDelete(Result result)
		{
			base.OnBeforeDelete(result);

			// The permission check and the related-record check both add their errors to result,
			// so every reason is reported together.
			BOMLine.CheckUserPermition( BaseBom , result );
			ValidateRelated(result);
		}

		internal void ValidateRelated(Result result)
		{
			if( Schedules.Any() )
			{
				result.AddError( "Linia procesu marszruty " + Shortcut + " posiada utworzone harmonogramy, usuń je przed usunięciem linii procesu." );
			}

			if( Labors.Any() )
			{
				result.AddError( "Linia procesu marszruty " + Shortcut + " posiada realizacje zlecenia, usuń je przed usunięciem linii procesu." );
			}
		}

        protected override DbSet<Norm> LoadNorms()
        {
            return LoadOrEmptyIfNew( Norm.Select(this));
        }
        
        public override void Clear()
        {
			base.Clear();

			_labors = null;
			_operations = null;
			_itemLines = null;
			_schedules = null;
        }

		#endregion Methods

		#region Orders

        [System.Xml.Serialization.XmlIgnore]
		public DbSet<WorkOrderLabor> Labors
		{
			get
			{
				return _labors ?? ( _labors = WorkOrderLabor.Load( this ) );
			}
		}

		public override decimal LaborQty
        {
			get
			{
				// Scrap counts as labor done; with no labor records the total is zero.
				return Labors.Any() ? Labors.Sum( labor => labor.LaborQty + labor.ScrapQty ) : decimal.Zero;
			}
		}

		public decimal ToDoLaborQty
		{
			get
			{
				return Quantity - IssueQty;
			}
        }

        public TimeSpan ToDoLaborTime { get; set; }

        public int Progress
        {
            get
            {
                // Example: LaborQty 30 and PlanQty 120 give 30·100/120 = 25; Convert.ToInt32
                // rounds a fractional percent to the nearest integer.
                return PlanQty > 0 ? Convert.ToInt32(LaborQty * 100 / PlanQty) : 0;
            }
        }

		#endregion Orders

		#region Packages

		public DbSet<Package> Packages
		{
			get { return _packages ?? ( _packages = Package.Load( this ) ); }
		}

		#endregion Packages

		#region IsLast


		public bool IsLast
		{
			get
			{
				// Checking Any first avoids Max on an empty set; the line is last when its LineNr
				// equals the highest LineNr among the base BOM's routing lines.
				return
					BaseBom.RoutingLines.Any()
					&&
					BaseBom.RoutingLines.Max( rl => rl.LineNr ) == LineNr;
			}
		}

		#endregion IsLast

		#region AddToSchedule

		public void AddToSchedule(Machine machine, DateTime startDate)
		{
			Schedules.Delete();
			Schedules.Add(new Schedule()
			{
				StartDate = startDate,
				Item = WorkOrderLine.Item,
				LaborTime = ToDoLaborTime,
				MachineId = machine.Id,
				WorkCenterId = machine.WorkCenterId,
				RoutingLineId = Id,
				WorkOrderId = WorkOrderId,
				WorkOrderLineId = WorkOrderLineId,
				ProcessNr = LineNr,
				PlanQty = Quantity
			});
		}

		#endregion AddToSchedule
		public static DbSet<RoutingLine> Load(Process process)
        {
            return Where(rl => rl.ProcessId == process.Id)
                .OnLoad(rl => rl._process = process)
                .Load();
        }


        public void UpdateIssueQty()
        {
            // Only LaborQty is summed here, without scrap, unlike the LaborQty property.
            decimal issued = WorkOrderLabor.Select(this).Sum(l => l.LaborQty);
            if (issued != IssueQty)
            {
                SaveIssueQty(issued);
                
                RoutingLine parentLine = Parent as RoutingLine;
                if (parentLine != null && parentLine.IsRoutingLine)
                {
                    // The parent's issued quantity is the minimum over its routing children, so it
                    // only counts what all of them have issued.
                    var minIssueQty = parentLine.RoutingChildren.Min(cl => cl.IssueQty);
                    if (minIssueQty != parentLine.IssueQty)
                    {
                        parentLine.SaveIssueQty(minIssueQty);
                    }
                }

                // Children are scaled by their share of this line's quantity. Example: child
                // Quantity 20, this Quantity 10 and issued 4 give the child 20·4/10 = 8.
                foreach (RoutingLine child in RoutingChildren) child.SaveIssueQty(child.Quantity * issued / Quantity);
            }
        }

        private void SaveIssueQty(decimal issueQty)
        {
            IssueQty = issueQty;
            // QuickSave stores the new value immediately instead of waiting for a full save of the
            // line.
            QuickSave();
        }
	}
}
