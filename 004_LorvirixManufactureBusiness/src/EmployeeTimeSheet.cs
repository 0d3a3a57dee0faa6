/*
 * Records one employee's attendance on a time sheet as a labor row of type 6. Assigning a
 * TimeSheet copies its labor time and shift, then SetDate turns the sheet date and the matching
 * EmployeeShift times into a start and a finish. Select loads a sheet's entries with that sheet
 * already cached on each one.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Lorvirix.Manufacture;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("EmployeeAllocation", "(Type = 6)")]
    public class EmployeeTimeSheet : LaborBase<EmployeeTimeSheet>, IManufactureLabor, IEmployeeLabor
    {
        private TimeSheet _timeSheet;

        public EmployeeTimeSheet()
        {
            // Uses the same value as the condition in the DbTable attribute above.
            Type = 6;
            StartDate = Factory.DbNow;
        }

        public TimeSheet TimeSheet
        {
            get => _timeSheet ?? (_timeSheet = DbObject<TimeSheet>.GetOrCreate(TimeSheetId));
            set
            {
                _timeSheet = value;

                if (_timeSheet != null)
                {
                    TimeSheetId = _timeSheet.Id;
                    LaborTime = _timeSheet.LaborTime;
                    Shift = _timeSheet.Shift;
                    // Runs after LaborTime and Shift are copied, because SetDate reads the labor
                    // time when no shift matches.
                    SetDate();
                }
                else
                {
                    TimeSheetId = ZeroId;
                }
            }
        }

        /// <summary>
        /// Needs _timeSheet to be set, as the TimeSheet setter ensures. A 22:00–06:00 shift on
        /// sheet day D gives D 22:00 to D+1 06:00. With no matching shift, the start is the sheet
        /// date and the finish adds LaborTime.
        /// </summary>
        public void SetDate()
        {
            EmployeeShift vShift = DbObject<EmployeeShift>
                .Where(es => es.Shortcut == _timeSheet.Shift)
                .Get();

            if (vShift != null && vShift.Id != ZeroId)
            {
                DateTime vStart = DateTime.Parse(_timeSheet.SheetDate.ToString("yyyy-MM-dd " + vShift.Start));
                DateTime vEnd = DateTime.Parse(_timeSheet.SheetDate.ToString("yyyy-MM-dd " + vShift.End));

                if (vEnd < vStart)
                {
                    vEnd = vEnd.AddDays(1d);
                }

                StartDate = vStart;
                FinishDate = vEnd;
            }
            else
            {
                StartDate = _timeSheet.SheetDate;
                FinishDate = StartDate.Add(LaborTime);
            }
        }

        public override void Clear()
        {
            base.Clear();
            _timeSheet = null;
        }

        public static IDbObjectCommand<EmployeeTimeSheet> Select(TimeSheet timeSheet)
        {
            // OnLoad presets each entry's cached sheet, so reading TimeSheet later does not fetch
            // it again.
            return Where(ets => ets.TimeSheetId == timeSheet.Id)
                .OnLoad(ets => ets._timeSheet = timeSheet);
        }
    }
}
