/*
 * Models splitting a brick into two parts measured in whole cycles, storing cycle counts rather
 * than quantities. Setting either quantity rounds it down to whole cycles, clamps it to the total
 * and gives the remainder to the other part. Set stops this back-and-forth once a value no longer
 * changes. Durations come from the brick's cycle time, and the texts attach word forms chosen
 * through NumeralTip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lorvirix.Manufacture.Schedule.Planer;
using Worm;
using Worm.Core;

namespace Lorvirix.Manufacture.Schedule.Forms
{
    public sealed class SplitBrickModel : INotifyPropertyChanged
    {
        private readonly NumeralTip unit1Tip = new NumeralTip("jednostki", "jednostki", "jednostek", "jednostek");
        private readonly NumeralTip unit2Tip = new NumeralTip("jednostki", "jednostka", "jednostki", "jednostek");
        private readonly NumeralTip cycleTip = new NumeralTip("cyklu", "cykl", "cykle", "cykli");
        private int _cycles1;
        private int _cycles2;
        private bool _addTpz;
        private bool _auto;

        public Brick Brick { get; set; }

        public int TotalCycles { get; set; }
        
        public int ItemsPerCycle { get; set; }

        public double TotalQty => TotalCycles * ItemsPerCycle;

        public double Qty1
        {
            get => _cycles1 * ItemsPerCycle;
            set
            {
                // For example, with 10 cycles of 6 items, setting Qty1 = 25 gives 4 cycles (24
                // units) and sets Qty2 to 36, which is 6 cycles. That setter computes Qty1 as 24
                // again, which is still 4 cycles, so the chain stops.
                if (Set(ref _cycles1, GetCycles(value)))
                    Qty2 = TotalQty - _cycles1 * ItemsPerCycle;
            }
        }

        public double Qty2
        {
            get => _cycles2 * ItemsPerCycle;
            set
            {
                if (Set(ref _cycles2, GetCycles(value)))
                    Qty1 = TotalQty - _cycles2 * ItemsPerCycle;
            }
        }

        public bool AddTpz
        {
            get => _addTpz;
            set => Set(ref _addTpz, value);
        }

        public bool Auto
        {
            get => _auto;
            set
            {
                if (Set(ref _auto, value))
                    OnPropertyChanged("Manual");
            }
        }

        public bool Manual => !Auto;

        public int Cycles1
        {
            get => _cycles1;
            // This goes through Qty1 so that clamping and the Qty2 recompute apply to cycle input
            // too.
            set => Qty1 = value * ItemsPerCycle;
        }

        public int Cycles2 => _cycles2;

        public TimeSpan Time1 => GetTime(Cycles1);

        public TimeSpan Time2 => GetTime(Cycles2);

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is valid when both parts are non-empty,
        /// or in Auto mode when there are at least two cycles to split.
        /// </summary>
        public bool IsOk => Qty1 > 0 && Qty2 > 0 || Auto && TotalCycles > 1;

        public string SummaryText => "Dzielenie " + TotalQty.WithTip(unit1Tip) + " (" + TotalCycles.WithTip(cycleTip) + " x " + ItemsPerCycle.WithTip(unit2Tip) + " na cykl)";

        public string Cycles1Text => Cycles1.WithTip(cycleTip);

        public string Cycles2Text => Cycles2.WithTip(cycleTip);

        private int GetCycles(double qty)
        {
            if (qty < 0) qty = 0;
            else if(qty > TotalQty) qty = TotalQty;

            // Integer truncation drops partial cycles, so 17 units at 6 items per cycle give 2
            // cycles.
            return (int)(qty / ItemsPerCycle);
        }

        private TimeSpan GetTime(int cycles)
        {
            // This multiplies tick counts, so 3 cycles at a 20-minute cycle time give one hour.
            return TimeSpan.FromTicks(cycles * Brick.CycleTime.Ticks);
        }

        /// <summary>
        /// Callers pass no name, so OnPropertyChanged receives null. Listeners treat that as all
        /// properties changed, which also refreshes the derived texts and times.
        /// </summary>
        private bool Set<TVal>(ref TVal backField, TVal value, [CanBeNull] string propertyName = null) 
        { 
            // Returning false without notifying on an equal value is what ends the mutual updates
            // between Qty1 and Qty2.
            if (EqualityComparer<TVal>.Default.Equals(backField, value)) 
                return false; 

            backField = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
