using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Business.Schedules;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// A machine as one timeline row, holding its bricks and gaps. Texts follow the machine, so a
    /// reloaded machine shows at once.
    /// </summary>
    public sealed class Resource
    {
        public Resource(Machine machine, Color color)
        {
            Machine = machine;
            Color = color;
        }

        public Machine Machine { get; }

        public Color Color { get; }

        public int Id => Machine.Id;

        /// <summary>
        /// The work centre id; rows of one type form a group.
        /// </summary>
        public int Type => Machine.WorkCenterId;

        public string TypeText => Machine.WorkCenter?.ToString();

        public string Text => Machine.ToString();

        public bool IsCollapsed { get; set; }

        public BrickCollection Bricks { get; } = new BrickCollection();

        public List<Gap> Gaps { get; } = new List<Gap>();

        /// <summary>
        /// The machine's calendar, else its work centre's, else the company's default.
        /// </summary>
        public Calendar Calendar => Machine.Calendar ?? ManufactureModule.Settings.ScheduleDefaultCalendar;

        /// <summary>
        /// Non-working time of the calendar inside the window; none without a calendar.
        /// </summary>
        public IEnumerable<Period> GetCalendarOccurances(IPeriod window)
            => Calendar?.GetOccurrences(window, true) ?? Enumerable.Empty<Period>();

        /// <summary>
        /// With norms the resource must be one of them, else it must be of the allowed type.
        /// </summary>
        public bool IsBrickAllowed(Brick brick)
            => brick.AllowedResourcesVars != null
                ? brick.AllowedResourcesVars.Any(vars => ReferenceEquals(vars.Resource, this))
                : Type == brick.AllowedResourceType;

        public void Add(Brick brick)
        {
            brick.Resource = this;
            if (!Bricks.Contains(brick))
                Bricks.Add(brick);
        }

        public void Remove(Brick brick) => Bricks.Remove(brick);

        public void Add(Gap gap)
        {
            if (!Gaps.Contains(gap))
                Gaps.Add(gap);
        }

        public void Remove(Gap gap) => Gaps.Remove(gap);

        public override string ToString() => Text;
    }
}
