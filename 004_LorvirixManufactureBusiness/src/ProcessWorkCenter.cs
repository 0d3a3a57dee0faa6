/*
 * Keeps the link rows between processes and work centers. Both id fields are immutable, so a link
 * is never edited in place. Save compares the stored links for a process with its current
 * WorkCenters list, inserting the missing links and deleting the surplus ones, and Clear deletes
 * them all. The two Load methods turn one side's ids into a query for the other side.
 */
using System.Linq;
using System.Linq.Expressions;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [DbTable]
    public sealed class ProcessWorkCenter : DbObject<ProcessWorkCenter>
    {
        public ProcessWorkCenter()
        {
        }

        private ProcessWorkCenter(Process process, WorkCenter workCenter)
        {
            // Ids are copied at construction, so both the process and the work center must already
            // have their ids assigned.
            ProcessId = process.Id;
            WorkCenterId = workCenter.Id;
        }

        #region Properties

        /// <summary>
        /// Nie chowac w config-u
        /// </summary>
        [DbField(FieldFlags.Immutable | FieldFlags.Private)]
        internal int ProcessId { get; set; }

        /// <summary>
        /// Nie chowac w config-u
        /// </summary>
        [DbField(FieldFlags.Immutable | FieldFlags.Private)]
        internal int WorkCenterId { get; set; }

        #endregion Properties

        #region Members

        public static DbSet<WorkCenter> Load(Process process)
        {
            var ids = ProcessCommand(process).GetVector<int>(nameof(WorkCenterId));

            return DbObject<WorkCenter>.WhereIn(wc => wc.Id, ids).Load();
        }

        public static DbSet<Process> Load(WorkCenter workCenter)
        {
            var ids = Where(pw => pw.WorkCenterId == workCenter.Id).GetVector<int>(nameof(ProcessId));

            return DbObject<Process>.WhereIn(p => p.Id, ids).Load();
        }

        public static Result Clear(Process process)
        {
            return ProcessCommand(process).Load().Delete();
        }

        private static IDbObjectCommand<ProcessWorkCenter> ProcessCommand(Process process)
        {
            return Where(pw => pw.ProcessId == process.Id);
        }

        public static Result Save(Process process)
        {
            Result result = new Result();

            // Example: stored links {1, 2} and current work centers {2, 3} insert a link for 3,
            // delete the one for 1 and leave 2 untouched. Each save or delete result is added to
            // result, and the loop carries on after a failure.
            var existed = ProcessCommand(process).Load();
            var existedIds = existed.Select(ex => ex.WorkCenterId).ToArray();

            // dodanie nowych WorkCenters
            process.WorkCenters
                .Where(wc => !existedIds.Contains(wc.Id))
                .ForEach(nwc => result += new ProcessWorkCenter(process, nwc).Save());

            var currentIds = process.WorkCenters.Select(wc => wc.Id).ToArray();

            // usunięcie usuniętych WorkCenters
            existed
                .Where(ex => !currentIds.Contains(ex.WorkCenterId))
                .ForEach(dwc => result += dwc.Delete());

            return result;
        }

        #endregion Members
    }
}
