/*
 * Records quantity moves of work order lines between stands and rebuilds a stand's current
 * contents from them. Add checks that the source stand holds enough of the line before saving.
 * Dump saves a source-only, zero-quantity record, and GetDump finds the newest such record for a
 * stand. LoadStocks passes that record so only later operations are summed. Related stands and
 * lines load lazily from their stored ids.
 */
#region

using System.Linq;
using Hydra.Core;
using Hydra.Enova;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Authentication;

#endregion

namespace Lorvirix.Manufacture.Location
{
	public class StandOperation : OperationBase<StandOperation>
	{
		private Stand               _source;
		private Stand               _target;
		private WorkOrderLine _workOrderLine;

		public StandOperation()
		{
		}

		private StandOperation (Stand source)
		: base (0)
		{
			Source = source;
		}

		private StandOperation ( Stand source, Stand target, WorkOrderLine workOrderLine, double quantity ) : base (quantity)
		{
			Source        = source;
			Target        = target;
			WorkOrderLine = workOrderLine;
		}

		[DbField(FieldFlags.Indexed)]
		public int? SourceId { get; set; }

		[DbField(FieldFlags.Indexed)]
		public int? TargetId { get; set; }

		[DbField(FieldFlags.Indexed)]
		public int? WorkOrderLineId { get; set; }

		public Stand Source
		{
			// Loads the stand once from SourceId and caches it; the setter keeps the id and the
			// cached object in step, storing NullId when cleared.
			get { return _source ?? (_source = DbObject<Stand>.Get(SourceId)); }
			set
			{
				_source  = value;
				SourceId = _source == null ? NullId : _source.Id;
			}
		}

		public Stand Target
		{
			get { return _target ?? (_target = DbObject<Stand>.Get(TargetId)); }
			set
			{
				_target  = value;
				TargetId = _target == null ? NullId : _target.Id;
			}
		}

		public WorkOrderLine WorkOrderLine
		{
			get { return _workOrderLine ?? (_workOrderLine = DbObject<WorkOrderLine>.Get(WorkOrderLineId)); }
			set
			{
				_workOrderLine = value;
				WorkOrderLineId  = _workOrderLine == null ? NullId : _workOrderLine.Id;
			}
		}

		

		/// <summary>
		/// Validation only runs when both a source and a line are given; a move with no source,
		/// such as placing goods onto a stand, skips the stock check. On any error, including
		/// errors already in the passed result, nothing is saved and null is returned.
		/// </summary>
		public static StandOperation Add ( Stand source, Stand target, WorkOrderLine workOrderLine, double quantity, Result result )
		{
			if (source != null && workOrderLine != null)
			{
				// Compares against the quantity of the first stock entry on the source stand for
				// this work order line. For example, 3 on the stand and a request of 5 adds the
				// shortage error.
				var wo = source.Stocks.FirstOrDefault(s=> s.WorkOrderLineId == workOrderLine.Id);
				if (wo == null)
				{
					result.AddError ($"Na {source.Shortcut} nie występuje {workOrderLine.WorkOrderShortcut}");
				} else if (wo.Quantity < quantity)
				{
					result.AddError ($"Nie wystarczająca ilość {workOrderLine.WorkOrderShortcut} na {source.Shortcut}");
				}
			}
			if (result.Fail)
				return null;

			var so = new StandOperation (source, target, workOrderLine, quantity);
			result.Append (so.Save ());
			return so;
		}

		/// <summary>
		/// The saved record has only a source and quantity 0. It marks the point after which
		/// LoadStocks counts operations for this stand.
		/// </summary>
		public static Result Dump ( Stand stand )
		{
			return new StandOperation (stand).Save ();
		}

		public static StandOperation GetDump ( Stand stand )
		{
			// Matches records with no line and no target for this stand, and takes the newest one
			// by id.
			return DbObject<StandOperation>.Where (so => so.WorkOrderLineId == null && so.TargetId == null && so.SourceId == stand.Id).OrderByDesc (so => so.Id).Get ();
		}

		public static System.Collections.Generic.List<StandOperation> LoadStocks(Stand stand, StandOperation dump)
		{
			// Loads every operation where the stand is source or target. When a dump exists, only
			// operations with a higher id count.
			var q = DbObject<StandOperation>.Where(os => os.TargetId == stand.Id || os.SourceId == stand.Id);
			q = dump != null ? q.Where(os => os.Id > dump.Id) : q;
			// Groups by work order line and sums signed quantities: leaving the stand is negative
			// and arriving is positive. For example, +5 in and 2 out gives 3. The results are new,
			// unsaved objects with the stand as target.
			return q.Load().GroupBy(os => os.WorkOrderLineId).Select(s => new StandOperation(null, stand, s.First().WorkOrderLine, s.Sum(so=> so.Quantity* (so.SourceId == stand.Id? -1:1)))).ToList();
		}

		#region Db Members

		protected override void OnBeforeSave ( Result result )
		{
			base.OnBeforeSave (result);
			var user = Session.LoggedUser;
			// The logged-in user is only stamped on new records, and only if base validation
			// succeeded.
			if (result.Succeed && IsNew && user != null)
			{
				UserId = user.Id;
			}
			// Rejects records with neither stand set; a dump passes because it has a source.
			if (Source == null && Target == null)
			{
				result.AddError ("Musi być określony przynajmniej jeden stojak");
			}
		}
		#endregion
	}
}
