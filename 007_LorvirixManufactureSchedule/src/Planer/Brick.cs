using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Lorvirix.Manufacture.Business.Schedules;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// One operation on a resource: setup time, then whole cycles of ItemsPerCycle items. Bricks of
    /// one work order are chained by Prev and Next. End and conflicts are worked out lazily and
    /// kept until a change resets them.
    /// </summary>
    public class Brick : IResourcePeriod
    {
        private DateTime _start;
        private TimeSpan _setupTime;
        private TimeSpan? _cyclesDuration;
        private double _planQty;
        private bool _autoExtend;
        private Resource _resource;
        private Brick _prev, _next;
        private TimeSpan? _conflicts;
        private List<Period> _segments;

        public Brick() { }

        /// <summary>
        /// Copies the values and links without joining a resource or changing the chain.
        /// </summary>
        public Brick(Brick brick)
        {
            Ex = brick.Ex;
            Id = brick.Id;
            Caption = brick.Caption;
            Text = brick.Text;
            Color = brick.Color;
            Color2 = brick.Color2;
            CompletedQty = brick.CompletedQty;
            AllowedResourceType = brick.AllowedResourceType;
            AllowedResourcesVars = brick.AllowedResourcesVars;
            IsLocked = brick.IsLocked;
            IsResourceLocked = brick.IsResourceLocked;
            _start = brick._start;
            _setupTime = brick._setupTime;
            _cyclesDuration = brick._cyclesDuration;
            _planQty = brick._planQty;
            _autoExtend = brick._autoExtend;
            _resource = brick._resource;
            _prev = brick._prev;
            _next = brick._next;
        }

        /// <summary>
        /// The business data behind the brick (work order line, routing line, schedule).
        /// </summary>
        public BrickEx Ex { get; set; }

        public int Id { get; set; }

        public string Caption { get; set; }

        public string Text { get; set; }

        public Color Color { get; set; }

        /// <summary>
        /// The state colour, drawn as a strip along the bottom.
        /// </summary>
        public Color Color2 { get; set; }

        public double CompletedQty { get; set; }

        public int AllowedResourceType { get; set; }

        public ResourceDependableVars[] AllowedResourcesVars { get; set; }

        public bool IsLocked { get; set; }

        public bool IsResourceLocked { get; set; }

        public bool IsSelected { get; set; }

        public DateTime Start
        {
            get => _start;
            set { _start = value; Reset(); }
        }

        /// <summary>
        /// Setting it moves the brick so that it ends there.
        /// </summary>
        public DateTime End
        {
            get => _start + SetupTime + CyclesDuration + (AutoExtend ? ConflictsDuration : TimeSpan.Zero);
            set => Start = value - Duration;
        }

        public TimeSpan Duration => End - Start;

        public TimeSpan SetupTime
        {
            get => _setupTime;
            set { _setupTime = value; Reset(); }
        }

        /// <summary>
        /// A quantity change keeps a duration set by hand in proportion: half the items, half the
        /// time.
        /// </summary>
        public double PlanQty
        {
            get => _planQty;
            set
            {
                if (_cyclesDuration.HasValue && _planQty > 0)
                    _cyclesDuration = TimeSpan.FromTicks((long)(_cyclesDuration.Value.Ticks * value / _planQty));
                _planQty = value;
                Reset();
            }
        }

        public int ItemsPerCycle => Math.Max(1, Vars?.ItemsPerCycle ?? 1);

        public int Cycles => (int)Math.Ceiling(PlanQty / ItemsPerCycle);

        /// <summary>
        /// Time of all cycles: set by hand, else the norm's cycle time on this resource times
        /// Cycles.
        /// </summary>
        public TimeSpan CyclesDuration
        {
            get => _cyclesDuration ?? TimeSpan.FromTicks((Vars?.CycleTime ?? TimeSpan.Zero).Ticks * Cycles);
            set { _cyclesDuration = value; Reset(); }
        }

        public TimeSpan CycleTime
        {
            get => Cycles > 0 ? TimeSpan.FromTicks(CyclesDuration.Ticks / Cycles) : Vars?.CycleTime ?? TimeSpan.Zero;
            set => CyclesDuration = TimeSpan.FromTicks(value.Ticks * Math.Max(1, Cycles));
        }

        /// <summary>
        /// Gap and calendar time inside the brick; an auto-extending brick grows by it.
        /// </summary>
        public TimeSpan ConflictsDuration
            => _conflicts ??= Resource == null
                ? TimeSpan.Zero
                : new ResourcePeriod(Resource, Start, SetupTime + CyclesDuration).GetGapConflictsDuration(AutoExtend);

        public bool AutoExtend
        {
            get => _autoExtend;
            set { _autoExtend = value; Reset(); }
        }

        /// <summary>
        /// Moving a placed brick moves it into the new resource's list. A resource with a norm
        /// brings its own setup and cycle time.
        /// </summary>
        public Resource Resource
        {
            get => _resource;
            set
            {
                if (ReferenceEquals(_resource, value))
                    return;
                var vars = VarsOf(value);
                if (vars != null)
                {
                    if (vars.SetupTime.HasValue)
                        _setupTime = vars.SetupTime.Value;
                    _cyclesDuration = null;
                }
                if (_resource != null && _resource.Bricks.Remove(this))
                    value?.Bricks.Add(this);
                _resource = value;
                Reset();
            }
        }

        public Brick Prev
        {
            get => _prev;
            set
            {
                if (_prev != null && _prev._next == this)
                    _prev._next = null;
                _prev = value;
                if (value != null)
                    value._next = this;
            }
        }

        public Brick Next
        {
            get => _next;
            set
            {
                if (_next != null && _next._prev == this)
                    _next._prev = null;
                _next = value;
                if (value != null)
                    value._prev = this;
            }
        }

        /// <summary>
        /// The whole chain, this brick included, from its first brick on.
        /// </summary>
        public IEnumerable<Brick> Relatives
        {
            get
            {
                var first = this;
                while (first.Prev != null)
                    first = first.Prev;
                for (var brick = first; brick != null; brick = brick.Next)
                    yield return brick;
            }
        }

        /// <summary>
        /// Place in the chain, 0 for the first brick.
        /// </summary>
        public int Order
        {
            get
            {
                int order = 0;
                for (var brick = Prev; brick != null; brick = brick.Prev)
                    order++;
                return order;
            }
        }

        /// <summary>
        /// Part number, from 1, among the split parts of one operation standing together in the
        /// chain.
        /// </summary>
        public int Number
        {
            get
            {
                int number = 1;
                for (var brick = Prev; brick != null && brick.Id == Id && brick.Text == Text; brick = brick.Prev)
                    number++;
                return number;
            }
        }

        /// <summary>
        /// Working parts of the brick between gaps, for painting.
        /// </summary>
        internal List<Period> Segments
            => _segments ??= ResourcePeriod.GetSegments(this).Select(segment => new Period(segment)).ToList();

        private ResourceDependableVars Vars => VarsOf(Resource);

        /// <summary>
        /// Takes the brick out of its chain and joins its neighbours.
        /// </summary>
        public void Unchain()
        {
            if (_prev != null)
                _prev._next = _next;
            if (_next != null)
                _next._prev = _prev;
            _prev = _next = null;
        }

        /// <summary>
        /// Length of the brick if it ran on the resource, with that resource's norm.
        /// </summary>
        internal TimeSpan GetDurationOn(Resource resource)
        {
            var vars = VarsOf(resource);
            if (vars == null || ReferenceEquals(resource, Resource))
                return SetupTime + CyclesDuration;
            var cycles = (long)Math.Ceiling(PlanQty / Math.Max(1, vars.ItemsPerCycle));
            return (vars.SetupTime ?? SetupTime) + TimeSpan.FromTicks(vars.CycleTime.Ticks * cycles);
        }

        internal void Reset()
        {
            _conflicts = null;
            _segments = null;
        }

        private ResourceDependableVars VarsOf(Resource resource)
            => resource == null ? null : AllowedResourcesVars?.FirstOrDefault(vars => ReferenceEquals(vars.Resource, resource));
    }
}
