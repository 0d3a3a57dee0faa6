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

        /// <summary>
        /// The gap of a stored event, as the schedule loads it: its text is the event's reason (Description), which
        /// ScheduleControl.SaveScheduleEvents stores back as it is.
        /// </summary>
        public static Gap FromEvent(Resource resource, ScheduleEvent scheduleEvent) =>
            new Gap(resource, scheduleEvent.StartDate, scheduleEvent.FinishDate - scheduleEvent.StartDate, scheduleEvent.Event, scheduleEvent.Id, scheduleEvent.Description);

        public Resource Resource { get; }

        public Event EventType { get; }

        public int? ScheduleEventId { get; set; }

        public string Text { get; }
    }
}
