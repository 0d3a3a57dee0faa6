/*
 * Paints the time-ruler header over the Timeline's visible range. Each day's non-working night
 * period is shaded first. The date is then written at every midnight in the top half and the time
 * at every tick in the bottom half. The tick step is picked so that its pixel width stays within
 * MaxStepWidth and is then rounded to a whole number of minutes. The panel repaints on resize and
 * whenever the Timeline raises RulersNeedUpdate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    public sealed class ScalePanel : Control, IUpdatableControl
    {
        public ScalePanel() : this(null) { }
        private Timeline _timeline;
        private int _maxStepWidth = 50;
        private int updateCounter;

        public ScalePanel(Timeline tl)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint |
                    ControlStyles.UserMouse |
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.OptimizedDoubleBuffer, true);

            this.Timeline = tl;
        }

        [DefaultValue(50)]
        public int MaxStepWidth
        {
            get { return _maxStepWidth; }
            // Every assignment invalidates the panel, even when the value is unchanged.
            set { _maxStepWidth = value; Invalidate(); }
        }

        public Timeline Timeline
        {
            get { return _timeline; }
            set
            {
                _timeline = value;
                if (_timeline != null)
                    _timeline.RulersNeedUpdate += Timeline_RulersNeedUpdate;
                Invalidate();
            }
        }

        void Timeline_RulersNeedUpdate(object sender, EventArgs e)
        {
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            Rectangle clipRect = this.ClientRectangle;
            g.FillRectangle(new SolidBrush(Color.Beige), clipRect);
            if (this.Timeline == null)
                return;

            // The step starts at one day and halves while it is wider than MaxStepWidth, except
            // that 12 hours goes to 8 hours. That gives 1d, 12h, 8h, 4h, 2h, 1h, 30m, 15m, 7.5m,
            // 3.75m and so on.
            TimeSpan step = TimeSpan.FromDays(1);
            while (this.Timeline.TimeSpanToPixels(step) > MaxStepWidth)
                step = step == TimeSpan.FromHours(12) ? TimeSpan.FromHours(8) : TimeSpan.FromTicks(step.Ticks / 2);
            // Fractional steps are rounded up: 7.5 minutes becomes 10 and 3.75 or 1.875 minutes
            // becomes 5. The rounded tick can therefore end up wider than MaxStepWidth.
            if ((step < TimeSpan.FromMinutes(10)) && (step > TimeSpan.FromMinutes(5)))
                step = TimeSpan.FromMinutes(10);
            else if ((step < TimeSpan.FromMinutes(5)) && (step > TimeSpan.FromMinutes(1)))
                step = TimeSpan.FromMinutes(5);
            // One minute is the smallest step drawn.
            if (step < TimeSpan.FromMinutes(1))
                step = TimeSpan.FromMinutes(1);

            using (Brush brush = new SolidBrush(Color.FromArgb(32, Color.Black)))
            {
                // The band is NightDuration wide in pixels and reaches the panel's bottom; only
                // its X changes from day to day.
                var nightNotWorkDayRect = new Rectangle(0, clipRect.Top, this.Timeline.TimeSpanToPixels(this.Timeline.NightDuration), clipRect.Bottom);
                // Starting from midnight of the first visible day means a night that began before
                // VisibleStart is still partly shaded.
                for (var day = this.Timeline.VisibleStart.Date + this.Timeline.NightStartOffset; day < this.Timeline.VisibleEnd; day += TimeSpan.FromDays(1))
                {
                    nightNotWorkDayRect.X = this.Timeline.DateTimeToPosition(day);
                    g.FillRectangle(brush, nightNotWorkDayRect);
                }
            }

            string Format;
            // The label gets shorter as days get narrower. A DayWidth of 70 gives "yyyy-MM-dd ddd"
            // with the abbreviated day name, while 40 or less gives "MM-dd".
            if (this.Timeline.DayWidth > 100)
                Format = "yyyy-MM-dd dddd";
            else if (this.Timeline.DayWidth > 60)
                Format = "yyyy-MM-dd ddd";
            else if (this.Timeline.DayWidth > 50)
                Format = "yyyy-MM-dd";
            else if (this.Timeline.DayWidth > 40)
                Format = "yy-MM-dd";
            else
                Format = "MM-dd";

            // The width of one date label, used below to decide whether the label is pinned to the
            // left edge.
            var size = g.MeasureString(this.Timeline.VisibleStart.Date.ToString(Format), this.Font).ToSize();

            for (DateTime t = this.Timeline.VisibleStart.Date; t < this.Timeline.VisibleEnd; t += step)
            {
                int pos = this.Timeline.DateTimeToPosition(t);
                // A tick whose hour and minute are both zero is a day start: it gets a full-height
                // line and a date label.
                if (((t.Hour + t.Minute) == 0))//цифры полночь
                {
                    //Вертикальная тонкая линия начала дня (00:00)
                    g.DrawLine(Pens.Gray, pos, clipRect.Top, pos, clipRect.Bottom);
                    //формат даты в верхней строке панели
                    var tdr = pos + this.Timeline.DayWidth;
                    // When the midnight has scrolled off the left but the rest of that day is
                    // still wider than the label, the date is pinned to the left edge. For
                    // example, pos -30, DayWidth 120 and label width 80 give tdr 90 > 80, so the
                    // date is drawn at the left edge.
                    g.DrawString(t.ToString(Format), this.Font, Brushes.Black, pos < 0 && tdr > size.Width ? clipRect.Left : pos, clipRect.Top);
                }
                else
                {
                    // Ticks other than midnight get a line only in the lower half, below the date
                    // row.
                    g.DrawLine(Pens.Gray, pos, clipRect.Top + clipRect.Height / 2, pos, clipRect.Bottom);//остальные цифры
                }
                //формат времён в нижней строке панели
                g.DrawString(t.ToShortTimeString(), this.Font, Brushes.Black, pos, clipRect.Top + clipRect.Height / 2);
            }
        }

        public void BeginUpdate() => UpdateHelper.BeginUpdate(this, ref updateCounter);

        public void EndUpdate() => UpdateHelper.EndUpdate(this, true, ref updateCounter);
    }

}
