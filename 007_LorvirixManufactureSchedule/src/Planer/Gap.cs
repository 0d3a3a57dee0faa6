using System;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Business.Schedules;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// Downtime of a resource. It joins its resource when made.
    /// </summary>
    public sealed class Gap : Period, IResourcePeriod
    {
        public Gap(Resource resource, DateTime start, TimeSpan duration, Event eventType, int? scheduleEventId, string text)
            : base(start, duration)
        {
            Resource = resource;
            EventType = eventType;
            ScheduleEventId = scheduleEventId;
            Text = text;
            resource?.Add(this);
        }

        public Resource Resource { get; }

        public Event EventType { get; }

        public int? ScheduleEventId { get; set; }

        public string Text { get; }
    }
}
