/*
 * Represents an operation that belongs either to a process or to a routing line, with Type
 * deciding which link OnBeforeSave requires. The RoutingLine and Process setters store the owner's
 * id and, for an operation still numbered 0, assign the next number after the highest one already
 * stored for that owner and type. Static helpers copy a process's or another routing line's
 * operations onto a routing line. The Load overloads fetch operations by owner and type and preset
 * the owner on each result.
 */
using System;
using System.Linq;
using System.Data;
using Worm;
using Worm.Features;

namespace Lorvirix.Manufacture.Business
{    
	public class Operation : MRPBase<Operation>
	{   
		private RoutingLine _routingLine;
		private Process _process;

		public Operation()
		{
			// New operations start as process operations; assigning RoutingLine does not change
			// Type.
			Type = ProcessType.ProcessOperation;
		}

		#region Propeties

		[DbField("RoutingProcessId", FieldFlags.Mandatory)]
		public int? RoutingLineId { get; set; }

		[DbField(FieldFlags.Mandatory)]
		public int? ProcessId { get; set; }

		[DbField]
		public int OperationNr { get; set; }

		[DbField(250, FieldFlags.Safe)]
		public string Name { get; set; }

		[DbField(int.MaxValue, FieldFlags.Safe)]
		public string Description { get; set; }

		[DbField(FieldFlags.NotNull)]
		public ProcessType Type { get; set; }

		[DbField(FieldFlags.Safe)]
		public TimeSpan? Time { get; set; }

		/// <summary>
		/// Linia Marszruty
		/// </summary>
		public RoutingLine RoutingLine
		{
			get
			{
				return _routingLine ?? (_routingLine = RoutingLineId.GetOrCreate<RoutingLine>());
			}
			set
			{
				_routingLine = value;

				if (_routingLine != null)
				{
					RoutingLineId = _routingLine.Id;
                    if (OperationNr == 0)
                    {
                        // Numbering queries stored operations and runs only while OperationNr is
                        // 0, so an already numbered operation keeps its number. Example: stored
                        // numbers 1, 2 and 5 on the routing line give 6; with none stored, 0
                        // becomes 1.
                        int newOperationNr = Where(bl => bl.RoutingLineId == RoutingLineId  && bl.Type == ProcessType.RoutingProcessOperation).Any() ? Where(bl => bl.RoutingLineId == RoutingLineId  && bl.Type == ProcessType.RoutingProcessOperation).Max(line => line.OperationNr) : 0;
                        newOperationNr++;                        
                        OperationNr = newOperationNr;
                    }
				}
				else
				{
					// Removing the owner leaves the id null, and OnBeforeSave treats both null and
					// ZeroId as missing.
					RoutingLineId = NullId;
				}
			}
        }

		/// <summary>
		/// Proces
		/// </summary>
		public Process Process
		{
			get { return _process ?? (_process = ProcessId.GetOrCreate<Process>()); }

			set
			{
				_process = value;
				if (_process != null)
				{
					ProcessId = _process.Id;
                    if (OperationNr == 0)
                    {
                        int newOperationNr = Where(bl => bl.ProcessId == ProcessId  && bl.Type == ProcessType.ProcessOperation).Any() ? Where(bl => bl.ProcessId == ProcessId && bl.Type == ProcessType.ProcessOperation).Max(line => line.OperationNr): 0;
                        newOperationNr++;
                        OperationNr = newOperationNr;
                    }
				}
				else
				{
					ProcessId = NullId;
				}
			}
		}

		#endregion Propeties

		protected override void OnBeforeSave(Result result)
		{
			// Temporary objects skip both link checks.
			if (IsTemp)
			{
				return;
			}

            // Errors only go into result; whether the save then stops depends on how the caller
            // treats the result.
            if( Type == ProcessType.RoutingProcessOperation && ( RoutingLineId == null || RoutingLineId == ZeroId ) )
			{
                result.AddError( "Nieokreślony Proces Marszruty dla Operacji!" );
			}

            if( Type == ProcessType.ProcessOperation && ( ProcessId == null || ProcessId == ZeroId ) )
			{
                result.AddError( "Nieokreślony Proces dla Operacji!" );
            }
		}

		public override void Clear()
		{
			base.Clear();

			_process = null;
			_routingLine = null;
		}

		public static Result CopyOperations(Process sourceProcess, RoutingLine destRoutingLine)
		{
			Result result = new Result();

			// Each source operation is cloned as new, pointed at the destination line, retyped and
			// saved at once, and every save result is appended.
			foreach (Operation operation in sourceProcess.Operations.Select(sourceOperation => sourceOperation.CloneAsNew()))
			{
				operation.RoutingLineId = destRoutingLine.Id;
				operation.Type = ProcessType.RoutingProcessOperation;

				result.Append(operation.Save());
			}

			return result;
		}

		public static Result CopyOperations(RoutingLine sourceRoutingLine, RoutingLine destRoutingLine)
		{
			// Unlike the process overload, the copies are not saved here: they are added to the
			// destination's Operations and stored when that routing line is saved, where
			// SaveOperations sets their RoutingLineId. The returned Result is always empty.
			foreach (Operation operation in sourceRoutingLine.Operations)
			{
				Operation copy = operation.CloneAsNew();
				copy.Type = ProcessType.RoutingProcessOperation;
				CopyFeatures(operation, copy, false);

				destRoutingLine.Operations.Add(copy);
			}

			return new Result();
		}

		public static DbSet<Operation> Load(Process process, ProcessType processType)
		{
			return Where(o => o.ProcessId == process.Id  && o.Type == processType )
			.OnLoad( o  => o._process = process )
			.Load();
		}
		public static DbSet<Operation> Load(RoutingLine routingLine, ProcessType processType)
		{
			return Where(n => n.RoutingLineId == routingLine.Id && n.Type == processType)
			.OnLoad( n => n._routingLine = routingLine )
			.Load();
		}
	}
}
