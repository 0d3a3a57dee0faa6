/*
 * A package read tied to a work-order labor entry. It is stored in the same table as PackageIssue,
 * but only in rows whose EmployeeLaborId is null. Unlike PackageIssue, the date is passed in by
 * the caller instead of being taken from the labor entry.
 */
using Hydra.Enova;
using System;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [Serializable()]
    [DbTable("PackageIssue", "(EmployeeLaborId IS NULL)")]
    public class PackageRead : PackageIssueBase<PackageRead>
    {
        public PackageRead()
            : base()
        {
        }

        public PackageRead(Package package, DateTime date, WorkOrderLabor labor)
            : base(package)
        {
            WorkCenter = labor.WorkCenter;
            WorkOrderLabor = labor;
            Date = date;
        }

        private WorkOrderLabor _workOrderLabor;
        public WorkOrderLabor WorkOrderLabor
        {
            get { return _workOrderLabor ?? (_workOrderLabor = DbObject<WorkOrderLabor>.Get(WorkOrderLaborId)); }
            set
            {
                _workOrderLabor = value;
                // A null labor entry is stored as NullId rather than ZeroId.
                WorkOrderLaborId = _workOrderLabor == null ? NullId : _workOrderLabor.Id;
            }
        }
    }
}
