/*
 * Wraps a Brick for two-way binding, and every setter writes straight into the brick. Each setter
 * then raises change notifications for its own property and for the values the brick derives from
 * it, such as End and ConflictsDuration. Each notification also marks the brick as changed on its
 * resource inside a timeline update batch. A second Brick is built from the original at
 * construction, and Restore reads the editable values back from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Lorvirix.Manufacture.Schedule.Planer;
using Worm.Core;

namespace Lorvirix.Manufacture.Schedule.Forms
{
    public sealed class BrickPropertiesModel : INotifyPropertyChanged
    {
        private readonly Brick _brick;
        private readonly Timeline _timeline;
        private readonly Brick _backup;

        public BrickPropertiesModel(Brick brick, Timeline timeline)
        {
            _brick = brick;
            _timeline = timeline;
            // The snapshot must be taken here, before any setter runs, because Restore reads its
            // values from this object.
            _backup = new Brick(_brick);
        }

        public string Title => _brick.Caption + " - " + _brick.Text;

        public Resource Resource
        {
            get => _brick.Resource;
            set 
            { 
                _brick.Resource = value;
                // An empty property name tells binding listeners that every property may have
                // changed. Moving to another resource can affect all the derived values.
                OnPropertyChanged("");
            }
        }

        public double PlanQty
        {
            get => _brick.PlanQty;
            set 
            { 
                _brick.PlanQty = value;
                OnPropertyChanged();
            }
        }

        public DateTime Start
        {
            get => _brick.Start;
            set
            {
                _brick.Start = value;
                OnPropertyChanged();
                // The brick derives End and ConflictsDuration from Start, so the views bound to
                // those values are refreshed as well.
                OnPropertyChanged("ConflictsDuration");
                OnPropertyChanged("End");
            }
        }

        public TimeSpan SetupTime
        {
            get => _brick.SetupTime;
            set
            {
                _brick.SetupTime = value;
                OnPropertyChanged();
                OnPropertyChanged("CyclesDuration");
                OnPropertyChanged("ConflictsDuration");
                OnPropertyChanged("End");
            }
        }

        public TimeSpan CyclesDuration
        {
            get => _brick.CyclesDuration;
            set
            {
                _brick.CyclesDuration = value;
                OnPropertyChanged();
                OnPropertyChanged("CycleTime");
                OnPropertyChanged("End");
                OnPropertyChanged("ConflictsDuration");
            }
        }

        public TimeSpan ConflictsDuration => _brick.ConflictsDuration;

        public bool AutoExtend
        {
            get => _brick.AutoExtend;
            set
            {
                _brick.AutoExtend = value;
                OnPropertyChanged();
                OnPropertyChanged("ConflictsDuration");
                OnPropertyChanged("End");
            }
        }

        public DateTime End => _brick.End;

        public int ItemsPerCycle => _brick.ItemsPerCycle;

        public int Cycles => _brick.Cycles;

        public TimeSpan CycleTime
        {
            get => _brick.CycleTime;
            set
            {
                _brick.CycleTime = value;
                OnPropertyChanged();
                OnPropertyChanged("CyclesDuration");
                OnPropertyChanged("ConflictsDuration");
                OnPropertyChanged("End");
            }
        }

        /// <summary>
        /// This is evaluated again on each read and offers only the timeline resources that accept
        /// this brick.
        /// </summary>
        public IEnumerable<Resource> AllowedResources => _timeline.Resources.Where(resource => resource.IsBrickAllowed(_brick));

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Every notification in a setter's chain triggers its own timeline update. For
            // example, one CycleTime change raises four notifications and therefore four updates.
            UpdateTimeline();
        }

        /// <summary>
        /// Restore goes through the public setters, so each restored value notifies the view and
        /// refreshes the timeline. Resource is restored first, so the remaining values are applied
        /// with the brick back on its original resource.
        /// </summary>
        public void Restore()
        {
            Resource = _backup.Resource;
            PlanQty = _backup.PlanQty;
            Start = _backup.Start;
            AutoExtend = _backup.AutoExtend;
            SetupTime = _backup.SetupTime;
            CyclesDuration = _backup.CyclesDuration;
            CycleTime = _backup.CycleTime;
        }

        private void UpdateTimeline()
        {
            _timeline.BeginUpdate();
            // _brick.Resource is read when the call runs. After a Resource change, the brick is
            // therefore marked in the list of its new resource.
            _brick.Resource.Bricks.SetItemChanged(_brick);
            _timeline.EndUpdate();
        }
    }
}
