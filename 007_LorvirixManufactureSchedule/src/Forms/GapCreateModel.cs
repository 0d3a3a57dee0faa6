/*
 * Backs the gap dialog in two modes: editing an existing Gap, whose fields are copied in, or
 * creating one at a chosen time on a resource. The user may select several timeline resources.
 * Save validates the input and removes the edited gap, if there is one. It then adds a new Gap
 * with the same start, duration, type and description to each selected resource within one
 * timeline update batch. The resource list and the active event types are loaded on first access
 * and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Schedule.Planer;
using Worm;
using BaseState = Worm.ObjectState;

namespace Lorvirix.Manufacture.Schedule.Forms
{
    internal sealed class GapCreateModel
    {
        private readonly Timeline _timeline;
        private readonly Gap _gap;
        private readonly Resource _resource;
        private SelectableResource[] _resources;
        private bool _selectAllResources;
        private IEnumerable<Event> _eventTypes;

        private GapCreateModel(Timeline timeline, Resource resource)
        {
            _timeline = timeline;
            _resource = resource;
        }

        public GapCreateModel(Timeline timeline, Gap gap) : this(timeline, gap.Resource)
        {
            _gap = gap;
            StartDate = gap.Start;
            EndDate = gap.End;
            Description = gap.Text;
            EventType = gap.EventType;
        }

        public GapCreateModel(Timeline timeline, Resource resource, DateTime dateTime) : this(timeline, resource)
        {
            // Seconds and milliseconds are cut off, so 10:15:42.300 becomes 10:15:00.000. Start
            // and end begin equal, so Validate rejects the gap until the end is moved later.
            EndDate = StartDate = dateTime.AddSeconds(-dateTime.Second).AddMilliseconds(-dateTime.Millisecond);
        }

        /// <summary>
        /// The prefix depends on whether an existing gap was passed in (edit mode) or not (create
        /// mode).
        /// </summary>
        public string Title => (_gap == null ? "Dodawanie" : "Edycja") + " przerwy";

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Description { get; set; }

        public SelectableResource[] Resources => _resources ?? (_resources = LoadResourceItems());

        public Event EventType { get; set; }

        public bool SelectAllResources
        {
            get => _selectAllResources;
            set
            {
                if (value == _selectAllResources) return;
                _selectAllResources = value;
                // Reading Resources forces the lazy load first. Every item is then overwritten,
                // including selections the user made by hand.
                Resources.ForEach(ri => ri.IsSelected = _selectAllResources);
            }
        }

        /// <summary>
        /// Only active event types are loaded, and they are loaded once for the model's lifetime.
        /// </summary>
        public IEnumerable<Event> EventTypes => _eventTypes ?? (_eventTypes = DbObject<Event>.Where(ev => ev.State == BaseState.Active).Load());

        private TimeSpan Duration => EndDate - StartDate;

        private SelectableResource[] LoadResourceItems()
        {
            // Only the resource the dialog was opened for starts out selected.
            return _timeline.Resources.Select(resource => new SelectableResource
            {
                Resource = resource,
                IsSelected = resource == _resource
            }).ToArray();
        }

        public Result Save()
        {
            var result = Validate();
            if (result.Fail) return result;

            // Editing works as a replacement. The old gap is removed and new Gap objects are
            // created, so if its resource is deselected, the gap remains only on the other
            // selected resources.
            if (_gap != null)
                _gap.Resource.Remove(_gap);

            _timeline.BeginUpdate();
            // One new Gap is created for each selected resource, and all of them share StartDate
            // and Duration.
            foreach (var gap in Resources.Where(selRes => selRes.IsSelected).Select(selRes => selRes.Resource)
                .Select(res => new Gap(res, StartDate, Duration, EventType, null, Description)))
            {
                gap.Resource.Add(gap);
            }
            _timeline.EndUpdate();

            return result;
        }

        private Result Validate()
        {
            var result = new Result();

            // All checks run before returning, so every error is reported at once. A zero duration
            // counts as invalid.
            if (Duration <= TimeSpan.Zero)
                result.AddError("Koniec przerwy musi być później niż jej początek");

            if (EventType == null)
                result.AddError("Nie wybrano typu przerwy");

            if (!Resources.Any(ri => ri.IsSelected))
                result.AddError("Nie wybrano zasobów");

            return result;
        }
    }
}
