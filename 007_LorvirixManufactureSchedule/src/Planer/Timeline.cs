/*
 * Draws resource rows over a horizontal time axis, lets the user select and drag bricks, and finds
 * free time for placing bricks. Time maps to x through VisibleStart and DayWidth in
 * TimeSpanToPixels and PixelsToTimeSpan, and rows map to y through ResourceHeight, collapse state
 * and ScrollY in GetRow; painting, hit testing and dragging all go through these two maps. Between
 * BeginUpdate and EndUpdate the counter holds back ruler events and a pending ScrollY, and the
 * last EndUpdate resets every brick and lays the rows out again. Placement runs OptimizeBrick or
 * GetFreeTime over FindFreeStart, which scans the merged busy periods GetBusy builds from bricks,
 * gaps and calendar time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Lorvirix.Manufacture.Business.Schedules;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// The schedule chart: one row per resource, time running right at DayWidth pixels a day from
    /// VisibleStart. Rows scroll vertically; time is moved by VisibleStart. Sizes are for 96 DPI
    /// and scaled to the screen, as in ResPanel.
    /// </summary>
    public class Timeline : ScrollableControl, IUpdatableControl
    {
        /// <summary>
        /// Clamp for converted pixels, 2^20 either way, so a date far from the view still gives an
        /// int that drawing can take.
        /// </summary>
        private const double PixelLimit = 1 << 20;
        private readonly ToolTip _toolTip = new ToolTip();
        /// <summary>
        /// Drives the smooth scroll of ScrollTo: every 15 ms ScrollStep moves VisibleStart toward
        /// _scrollTarget.
        /// </summary>
        private readonly Timer _scrollTimer = new Timer { Interval = 15 };
        /// <summary>
        /// _scrollTarget is where a smooth scroll ends; ScrollTo sets it even while a scroll runs,
        /// so the timer heads for the newest target.
        /// </summary>
        private DateTime _visibleStart = DateTime.Today, _marker, _scrollTarget;
        private int _dayWidth = 100, _resourceHeight = 25, _updateCounter;
        /// <summary>
        /// Pending ScrollY, applied and cleared by RowsChanged once no update is open; null means
        /// the scroll bar's own position is current.
        /// </summary>
        private int? _scrollY;
        /// <summary>
        /// _dragMoved records whether the current drag really moved the brick, so OnMouseUp raises
        /// BrickDragged only then.
        /// </summary>
        private bool _showConnectors, _showConflicts = true, _hideCollapsedResources = true, _dragMoved;
        /// <summary>
        /// _dragBrick is the brick held by the left button between OnMouseDown and OnMouseUp;
        /// _dragOffset keeps the grabbed point's distance from its start so the brick does not jump
        /// to the cursor.
        /// </summary>
        private Brick _dragBrick, _toolTipBrick;
        private TimeSpan _dragOffset;

        public Timeline()
        {
            // Double-buffered user painting avoids flicker, and ResizeRedraw repaints everything
            // when the width, and with it VisibleDuration, changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            AutoScroll = true;
            BackColor = Color.White;
            _scrollTimer.Tick += (sender, e) => ScrollStep();
        }

        /// <summary>
        /// Raised from ViewChanged when time or rows move, and only while no update is open.
        /// </summary>
        public event EventHandler RulersNeedUpdate;
        public event EventHandler ScaleChanged;
        public event EventHandler<BrickToolTipEventArgs> BrickToolTip;
        public event EventHandler<BrickMouseEventArgs> BrickClick, BrickDoubleClick;
        public event EventHandler<BrickChangingEventArgs> BrickDragging;
        public event EventHandler<BrickEventArgs> BrickDragged;

        public ResourceCollection Resources { get; } = new ResourceCollection();

        public IEnumerable<Brick> Bricks => Resources.SelectMany(resource => resource.Bricks);

        public IEnumerable<Gap> Gaps => Resources.SelectMany(resource => resource.Gaps);

        /// <summary>
        /// Decides which bricks are drawn faded.
        /// </summary>
        public Func<Brick, bool> GetIsBrickShaded { get; set; }

        /// <summary>
        /// Step to which a dragged brick's start is rounded.
        /// </summary>
        public TimeSpan TimeQuant { get; set; }

        public TimeSpan NightStartOffset { get; set; } = TimeSpan.FromHours(22);

        public TimeSpan NightDuration { get; set; } = TimeSpan.FromHours(8);

        /// <summary>
        /// The plan start, drawn as a red line.
        /// </summary>
        public DateTime Marker
        {
            get => _marker;
            set { _marker = value; Invalidate(); }
        }

        public DateTime VisibleStart
        {
            get => _visibleStart;
            set { _visibleStart = value; ViewChanged(); }
        }

        public DateTime VisibleEnd => VisibleStart + VisibleDuration;

        public TimeSpan VisibleDuration
        {
            // The width in pixels read as time; 800 px at DayWidth 100 gives 8 days.
            get => PixelsToTimeSpan(ClientSize.Width);
            set
            {
                // Zero or negative durations are ignored; otherwise DayWidth is chosen so the
                // width holds the duration, rounded down: 800 px for 3 days gives 266 px a day. A
                // zero width counts as 1 px.
                if (value > TimeSpan.Zero)
                    DayWidth = (int)(TimeSpan.TicksPerDay * Math.Max(1, ClientSize.Width) / value.Ticks);
            }
        }

        public int DayWidth
        {
            get => _dayWidth;
            set
            {
                // At least 1, which keeps PixelsToTimeSpan from dividing by zero; an unchanged
                // width raises nothing.
                value = Math.Max(1, value);
                if (value == _dayWidth)
                    return;
                _dayWidth = value;
                // ScaleChanged fires before RulersNeedUpdate, which comes from ViewChanged.
                ScaleChanged?.Invoke(this, EventArgs.Empty);
                ViewChanged();
            }
        }

        public int ResourceHeight
        {
            get => _resourceHeight;
            // At least 1; rows are laid out again since the scroll height depends on it.
            set { _resourceHeight = Math.Max(1, value); RowsChanged(); }
        }

        /// <summary>
        /// Top of the first row in client pixels, 0 or less when scrolled down. A value set during
        /// an update waits for the rows of its EndUpdate.
        /// </summary>
        public int ScrollY
        {
            // A pending value wins over the scroll bar, whose Y is 0 or negative once scrolled.
            get => _scrollY ?? AutoScrollPosition.Y;
            set
            {
                _scrollY = value;
                // Applied now only outside an update; otherwise the RowsChanged of the last
                // EndUpdate applies it.
                if (_updateCounter == 0)
                    RowsChanged();
            }
        }

        public bool HideCollapsedResources
        {
            get => _hideCollapsedResources;
            // Hiding or showing collapsed rows changes the scroll height, so rows are laid out
            // again.
            set { _hideCollapsedResources = value; RowsChanged(); }
        }

        public bool ShowConnectors
        {
            get => _showConnectors;
            set { _showConnectors = value; Invalidate(); }
        }

        public bool ShowConflicts
        {
            get => _showConflicts;
            set { _showConflicts = value; Invalidate(); }
        }

        /// <summary>
        /// The mouse position over this control, also when the mouse is over a panel beside it.
        /// </summary>
        public Point CursorPosition => PointToClient(MousePosition);

        /// <summary>
        /// The control's DPI, used to scale 96-DPI row sizes in GetRow and RowsChanged.
        /// </summary>
        private Dpi ScreenDpi => (Dpi)DeviceDpi;

        public void BeginUpdate() => UpdateHelper.BeginUpdate(this, ref _updateCounter);

        /// <summary>
        /// The last EndUpdate works out bricks' ends again, since gaps and calendars may have
        /// changed, and refreshes the rulers.
        /// </summary>
        public void EndUpdate()
        {
            // UpdateHelper.EndUpdate takes the counter by ref; the rest runs only when it is back
            // at zero, so nested updates wait for the outer one.
            UpdateHelper.EndUpdate(this, true, ref _updateCounter);
            if (_updateCounter > 0)
                return;
            // Every brick on every row is reset here, not only the edited ones.
            foreach (var brick in Bricks)
                brick.Reset();
            RowsChanged();
        }

        /// <summary>
        /// Ticks times DayWidth over ticks a day, clamped to PixelLimit, then cut to int; 6 hours
        /// at DayWidth 100 gives 25 px.
        /// </summary>
        public int TimeSpanToPixels(TimeSpan timeSpan)
            => (int)Math.Max(-PixelLimit, Math.Min(PixelLimit, timeSpan.Ticks * (double)DayWidth / TimeSpan.TicksPerDay));

        /// <summary>
        /// Negative for times before VisibleStart; painting draws these off the left edge.
        /// </summary>
        public int DateTimeToPosition(DateTime dateTime) => TimeSpanToPixels(dateTime - VisibleStart);

        public DateTime GetDateTimeAt(int x) => VisibleStart + PixelsToTimeSpan(x);

        public DateTime GetDateTimeAtCenter() => VisibleStart + VisibleDuration / 2;

        /// <summary>
        /// Row height at 96 DPI; hidden collapsed rows have none.
        /// </summary>
        public int GetResourceHeight(int index)
            => HideCollapsedResources && Resources[index].IsCollapsed ? 0 : ResourceHeight;

        /// <summary>
        /// Sum of the 96-DPI heights of all rows above index, so hidden rows add nothing; with
        /// index Resources.Count it is the total height, as RowsChanged uses.
        /// </summary>
        public int GetResourceYOffest(int index)
        {
            int offset = 0;
            for (int i = 0; i < index; i++)
                offset += GetResourceHeight(i);
            return offset;
        }

        public Resource GetResourceAt(int y)
        {
            // Linear scan over GetRow; rows of zero height are skipped, and a y below the last row
            // gives null.
            for (int i = 0; i < Resources.Count; i++)
            {
                var row = GetRow(i);
                if (row.Height > 0 && y >= row.Top && y < row.Bottom)
                    return Resources[i];
            }
            return null;
        }

        public Resource GetResourceAtCursor() => GetResourceAt(CursorPosition.Y);

        public Gap GetGapAtCursor()
        {
            var point = CursorPosition;
            var time = GetDateTimeAt(point.X);
            // Where gaps overlap, LastOrDefault picks the one added last, which is also the one
            // painted on top.
            return GetResourceAt(point.Y)?.Gaps.LastOrDefault(gap => gap.Start <= time && time < gap.End);
        }

        public IEnumerable<Brick> GetBricksById(int id) => Bricks.Where(brick => brick.Id == id);

        public void SelectAll() => SetSelected(Bricks, true);

        public void UnselectAll() => SetSelected(Bricks, false);

        public void SelectRelated(Brick brick) => SetSelected(brick.Relatives, true);

        /// <summary>
        /// Starts the view half a visible duration before the time, so the time lands in the
        /// middle.
        /// </summary>
        public void CenterOn(DateTime dateTime, bool smooth) => ScrollTo(dateTime - VisibleDuration / 2, smooth);

        /// <summary>
        /// Centres on the middle of a brick or gap and scrolls its row into view.
        /// </summary>
        public void CenterOn(IResourcePeriod period, bool smooth)
        {
            // An index of -1, for a resource that is null or not listed, skips the vertical part
            // and only centres the time.
            var index = Resources.IndexOf(period.Resource);
            if (index >= 0)
            {
                var row = GetRow(index);
                // Only a row not fully visible is scrolled; the new ScrollY puts it at mid-height,
                // held at 0 or below. Example: ScrollY -100, row top 400, row height 25 and client
                // height 300 give -100 - 400 + 137 = -363.
                if (row.Top < 0 || row.Bottom > ClientSize.Height)
                    ScrollY = Math.Min(0, ScrollY - row.Top + (ClientSize.Height - row.Height) / 2);
            }
            CenterOn(period.Start + period.Duration / 2, smooth);
        }

        /// <summary>
        /// Moves the view to start at the time, smoothly in steps unless updating.
        /// </summary>
        public void ScrollTo(DateTime visibleStart, bool smooth)
        {
            // Set in both branches, so a timer already running turns toward the newest target.
            _scrollTarget = visibleStart;
            // Without a handle, or while updating, the view jumps at once instead of stepping.
            if (smooth && _updateCounter == 0 && IsHandleCreated)
            {
                _scrollTimer.Start();
                return;
            }
            // Stops any running smooth scroll so it cannot move the view after the jump.
            _scrollTimer.Stop();
            VisibleStart = visibleStart;
        }

        /// <summary>
        /// Bricks on the resource overlapping this one, or gap time in it that it does not extend
        /// over.
        /// </summary>
        public bool HasConflict(Brick brick)
            => brick.Resource != null
               && (ResourcePeriod.GetIntersectings(brick.Resource.Bricks, brick).Any()
                   || !brick.AutoExtend && brick.ConflictsDuration > TimeSpan.Zero);

        /// <summary>
        /// Places the brick at the first free time from bound (or, backward, the last one ending
        /// by bound) inside the window, on its resource or, unless resourceLocked, on the allowed
        /// resource where it ends first (starts last). Without such time it goes to window.End.
        /// </summary>
        public void OptimizeBrick(Brick brick, DateTime bound, bool backward, bool resourceLocked, ConflictResolveMode mode, Period window)
        {
            // The best resource so far; bestKey is what resources are compared by: the end going
            // forward, where the earliest wins, or the start going backward, where the latest
            // wins.
            Resource best = null;
            DateTime bestStart = default, bestKey = default;
            // The brick's own resource comes first, then its allowed ones unless locked; the
            // strict comparisons keep the earlier resource on a tie, so the own resource wins
            // ties.
            foreach (var resource in GetResources(brick, !resourceLocked))
            {
                // The full duration can differ per resource through its norms.
                var duration = brick.GetDurationOn(resource);
                // In split mode only setup plus one cycle must fit in a free slot; the rest is
                // left to the caller to split.
                var needed = mode == ConflictResolveMode.SplitBetweenResources ? brick.SetupTime + brick.CycleTime : duration;
                var start = FindFreeStart(window, resource, needed, bound, backward, brick);
                if (start == null)
                    continue;
                // Going forward the key uses the full duration, even in split mode. Example: the
                // own resource is free at 8:00 and needs 4 h, so it ends at 12:00; another is free
                // at 9:00 and needs 2 h, ending at 11:00, so it wins.
                var key = backward ? start.Value : start.Value + duration;
                if (best == null || (backward ? key > bestKey : key < bestKey))
                {
                    best = resource;
                    bestStart = start.Value;
                    bestKey = key;
                }
            }
            // No resource had room: the brick is parked at window.End with its resource unchanged,
            // and AddOptimal tests Start against window.End to see this.
            if (best == null)
            {
                brick.Start = window.End;
                return;
            }
            brick.Resource = best;
            brick.Start = bestStart;
        }

        /// <summary>
        /// Places a new brick as OptimizeBrick does, else where its setup and one cycle fit (the
        /// caller splits the rest), and adds it to its resource.
        /// </summary>
        public void AddOptimal(Brick brick, bool backward, Period window)
        {
            // Bound is taken before the first pass, since a failed pass moves Start to window.End
            // and the second pass must search from the original start.
            var bound = brick.Start;
            OptimizeBrick(brick, bound, backward, brick.IsResourceLocked, ConflictResolveMode.DontCrossOverLoads, window);
            // A start at or past window.End means the whole duration fit nowhere.
            if (brick.Start >= window.End)
                OptimizeBrick(brick, bound, backward, brick.IsResourceLocked, ConflictResolveMode.SplitBetweenResources, window);
            // Adds the brick to the Bricks list of its resource, if it has one, even when it fit
            // nowhere and sits at window.End.
            brick.Resource?.Add(brick);
        }

        /// <summary>
        /// The first start from min for a free slot of duration, or backward its end by min. With
        /// no slot in the window: window.End forward, a time past it (less the brick) backward.
        /// </summary>
        public DateTime GetFreeTime(Period window, Resource resource, TimeSpan duration, DateTime min, bool backward, Brick brick)
        {
            var start = FindFreeStart(window, resource, duration, min, backward, brick);
            if (!backward)
                return start ?? window.End;
            // Backward, the slot's end is returned; with no slot it is window.End plus the brick's
            // duration, or the asked duration without a brick, which lies past the window.
            return start.HasValue ? start.Value + duration : window.End + (brick?.Duration ?? duration);
        }

        /// <summary>
        /// Free time of the resource inside the window, leaving out the brick itself.
        /// </summary>
        public List<ResourcePeriod> GetAvailablePeriods(Resource resource, Period window, Brick brick)
        {
            var free = new List<ResourcePeriod>();
            var start = window.Start;
            // Walks the merged busy periods with a cursor that only moves forward; each space
            // between the cursor and the next busy start is free. Example: window 6-22 with busy
            // 8-12 and 15-16 gives 6-8, 12-15 and 16-22.
            foreach (var busy in GetBusy(resource, window, brick, true))
            {
                if (busy.Start > start)
                    free.Add(new ResourcePeriod(resource, start, busy.Start));
                // A busy period ending before the cursor leaves the cursor in place.
                if (busy.End > start)
                    start = busy.End;
            }
            // Time after the last busy period up to the window end is free too; busy time reaching
            // past the window end leaves nothing.
            if (start < window.End)
                free.Add(new ResourcePeriod(resource, start, window.End));
            return free;
        }

        /// <summary>
        /// Free time on every resource the brick may use, by start; its own resource first on a
        /// tie.
        /// </summary>
        public List<ResourcePeriod> GetAvailableRegionsInAllowedResources(Period window, Brick brick)
            => GetResources(brick, !brick.IsResourceLocked)
                .SelectMany(resource => GetAvailablePeriods(resource, window, brick))
                .OrderBy(period => period.Start)
                .ToList();

        /// <summary>
        /// Paints back to front: night bands, midnight lines, then for each visible row its tint,
        /// gaps and bricks, then connectors over all rows and the marker on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(BackColor);
            int width = ClientSize.Width, height = ClientSize.Height;

            // Starts a day before VisibleStart, so a night that began yesterday (22:00 plus 8 h by
            // default) still shades the early morning.
            using (var night = new SolidBrush(Color.FromArgb(16, Color.Black)))
                for (var day = VisibleStart.Date.AddDays(-1) + NightStartOffset; day < VisibleEnd; day = day.AddDays(1))
                    g.FillRectangle(night, DateTimeToPosition(day), 0, TimeSpanToPixels(NightDuration), height);

            // A light line at each midnight in view.
            for (var day = VisibleStart.Date; day < VisibleEnd; day = day.AddDays(1))
                g.DrawLine(Pens.LightGray, DateTimeToPosition(day), 0, DateTimeToPosition(day), height);

            using (var gapBrush = new HatchBrush(HatchStyle.BackwardDiagonal, Color.Gray, Color.Transparent))
                for (int i = 0; i < Resources.Count; i++)
                {
                    var row = GetRow(i);
                    // Hidden rows and rows outside the clip rectangle are skipped, so a partial
                    // repaint draws only the rows it touches.
                    if (row.Height <= 0 || row.Bottom < e.ClipRectangle.Top || row.Top > e.ClipRectangle.Bottom)
                        continue;
                    var resource = Resources[i];
                    using (var rowBrush = new SolidBrush(Color.FromArgb(64, resource.Color)))
                        g.FillRectangle(rowBrush, row);
                    g.DrawLine(Pens.Gainsboro, 0, row.Bottom - 1, width, row.Bottom - 1);

                    // Only periods overlapping the view are drawn, gaps before bricks so bricks
                    // cover them.
                    foreach (var gap in resource.Gaps.Where(gap => gap.IsIn(VisibleStart, VisibleEnd)))
                    {
                        var rect = GetRectangle(gap, row);
                        g.FillRectangle(gapBrush, rect);
                        g.DrawRectangle(Pens.Gray, rect);
                        g.DrawString(gap.Text, Font, Brushes.DimGray, rect);
                    }

                    foreach (var brick in resource.Bricks.Where(brick => brick.IsIn(VisibleStart, VisibleEnd)))
                        PaintBrick(g, brick, row);
                }

            if (ShowConnectors)
                PaintConnectors(g);

            // Drawn last, the marker line stays above rows, bricks and connectors.
            var marker = DateTimeToPosition(Marker);
            using (var markerPen = new Pen(Color.Red, 2))
                g.DrawLine(markerPen, marker, 0, marker, height);
        }

        private void PaintBrick(Graphics g, Brick brick, Rectangle row)
        {
            // A missing delegate or a false result means not shaded; shaded bricks use alpha 48 of
            // their colours and grey text.
            var shaded = GetIsBrickShaded?.Invoke(brick) == true;
            using (var fill = new SolidBrush(shaded ? Color.FromArgb(48, brick.Color) : brick.Color))
            using (var state = new SolidBrush(shaded ? Color.FromArgb(48, brick.Color2) : brick.Color2))
                foreach (var segment in brick.Segments)
                {
                    // Each segment is filled on its own, so time between segments shows the row; a
                    // 4 px strip at its bottom takes Color2.
                    var rect = GetRectangle(segment, row);
                    g.FillRectangle(fill, rect);
                    g.FillRectangle(state, rect.X, rect.Bottom - 4, rect.Width, 4);
                }

            // The outline and text span the whole brick from Start to End, over all its segments.
            var all = GetRectangle(brick, row);
            var conflict = ShowConflicts && HasConflict(brick);
            // Selection beats conflict: a selected brick gets black at 2 px, a conflict red at 2
            // px, otherwise dim grey at 1 px; conflicts are checked only when ShowConflicts is on.
            using (var pen = new Pen(brick.IsSelected ? Color.Black : conflict ? Color.Red : Color.DimGray, brick.IsSelected || conflict ? 2 : 1))
            {
                // Locked bricks get a dashed outline.
                if (brick.IsLocked)
                    pen.DashStyle = DashStyle.Dash;
                g.DrawRectangle(pen, all);
            }
            // DrawString with a rectangle wraps and clips the text inside the brick.
            g.DrawString(brick.Caption + "\n" + brick.Text, Font, shaded ? Brushes.Gray : Brushes.Black, all);
        }

        private void PaintConnectors(Graphics g)
        {
            // Draws a line from each brick's end to the start of its Next, between row centres; a
            // Next without a resource is skipped.
            foreach (var brick in Bricks.Where(brick => brick.Next != null && brick.Next.Resource != null))
            {
                var from = GetRow(Resources.IndexOf(brick.Resource));
                var to = GetRow(Resources.IndexOf(brick.Next.Resource));
                // A line is drawn only when both rows are shown.
                if (from.Height > 0 && to.Height > 0)
                    g.DrawLine(Pens.SteelBlue, DateTimeToPosition(brick.End), from.Top + from.Height / 2,
                        DateTimeToPosition(brick.Next.Start), to.Top + to.Height / 2);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus so keys and the wheel go to the chart after a click.
            Focus();
            var brick = GetBrickAt(e.Location);
            if (brick == null)
            {
                // A left click on empty space clears the selection, unless Ctrl is held.
                if (e.Button == MouseButtons.Left && (ModifierKeys & Keys.Control) == 0)
                    UnselectAll();
                return;
            }
            // Ctrl with the left button toggles the brick in the selection; otherwise an
            // unselected brick becomes the only selected one, while a selected brick keeps the
            // whole selection.
            if ((ModifierKeys & Keys.Control) != 0 && e.Button == MouseButtons.Left)
                brick.IsSelected = !brick.IsSelected;
            else if (!brick.IsSelected)
            {
                SetSelected(Bricks, false);
                brick.IsSelected = true;
            }
            // Only the left button on an unlocked brick starts a drag; the offset keeps the
            // grabbed point under the cursor.
            if (e.Button == MouseButtons.Left && !brick.IsLocked)
            {
                _dragBrick = brick;
                _dragOffset = GetDateTimeAt(e.X) - brick.Start;
                _dragMoved = false;
            }
            Invalidate();
        }

        /// <summary>
        /// Drags the pressed brick to the time under the mouse, rounded down to TimeQuant, and to
        /// the row under it if that resource is allowed and the brick's resource is not locked.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Without a held brick or the left button, the move only updates the tooltip.
            var brick = _dragBrick;
            if (brick == null || e.Button != MouseButtons.Left)
            {
                UpdateToolTip(e.Location);
                return;
            }
            // The cursor time less the grab offset gives the new start.
            var start = GetDateTimeAt(e.X) - _dragOffset;
            // Floors to a multiple of TimeQuant counted from DateTime ticks; with 15 minutes,
            // 10:07 becomes 10:00. A quant of zero or less means no rounding.
            if (TimeQuant > TimeSpan.Zero)
                start = new DateTime(start.Ticks - start.Ticks % TimeQuant.Ticks);
            // The resource is kept on a row the brick may not use, on any row when its resource is
            // locked, and outside all rows.
            var resource = GetResourceAt(e.Y);
            if (resource != null && (brick.IsResourceLocked || !resource.IsBrickAllowed(brick)))
                resource = brick.Resource;
            // Nothing changed, so there is no event and no repaint.
            if (start == brick.Start && (resource == null || resource == brick.Resource))
                return;

            if (resource != null)
                brick.Resource = resource;
            // Set before BrickDragging, so a handler sees, and may correct, the new place.
            brick.Start = start;
            _dragMoved = true;
            BrickDragging?.Invoke(this, new BrickChangingEventArgs(brick));
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Drag state is cleared before raising, so a handler starts with no drag; a press
            // without a move raises nothing.
            var brick = _dragBrick;
            _dragBrick = null;
            if (brick != null && _dragMoved)
                BrickDragged?.Invoke(this, new BrickEventArgs(brick));
        }

        /// <summary>
        /// MouseClick goes to its handlers first, then BrickClick for a brick under the mouse.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            var brick = GetBrickAt(e.Location);
            if (brick != null)
                BrickClick?.Invoke(this, new BrickMouseEventArgs(brick, e.Button));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var brick = GetBrickAt(e.Location);
            if (brick != null)
                BrickDoubleClick?.Invoke(this, new BrickMouseEventArgs(brick, e.Button));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Forgetting the brick lets its tooltip show again when the mouse comes back to it.
            _toolTipBrick = null;
            _toolTip.Hide(this);
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            // Vertical scrolling moves the rows, so repaint and tell the rulers.
            ViewChanged();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // The wheel scrolls rows vertically, so the view is refreshed the same way.
            ViewChanged();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The width sets VisibleDuration and VisibleEnd, so the view has changed.
            ViewChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The tooltip and timer are owned here and disposed with the control.
                _toolTip.Dispose();
                _scrollTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Pixels times ticks a day over DayWidth, in long arithmetic; 50 px at DayWidth 100 gives
        /// 12 hours. Negative pixels give negative spans.
        /// </summary>
        private TimeSpan PixelsToTimeSpan(int pixels) => TimeSpan.FromTicks(pixels * TimeSpan.TicksPerDay / DayWidth);

        /// <summary>
        /// 96-DPI offsets and heights are scaled here, while ScrollY is already in screen pixels
        /// and is added unscaled.
        /// </summary>
        private Rectangle GetRow(int index)
            => new Rectangle(0, ScrollY + ScreenDpi.Scale(GetResourceYOffest(index)), ClientSize.Width, ScreenDpi.Scale(GetResourceHeight(index)));

        private Rectangle GetRectangle(IPeriod period, Rectangle row)
        {
            int left = DateTimeToPosition(period.Start), right = DateTimeToPosition(period.End);
            // Inset 2 px at the top and 3 at the bottom, and at least 1 px wide and high, so very
            // short periods stay visible.
            return new Rectangle(left, row.Top + 2, Math.Max(1, right - left), Math.Max(1, row.Height - 5));
        }

        private Brick GetBrickAt(Point point)
        {
            var time = GetDateTimeAt(point.X);
            // Hit test like GetGapAtCursor: the last brick listed on the row that covers the time,
            // which is the one painted last.
            return GetResourceAt(point.Y)?.Bricks.LastOrDefault(brick => brick.Start <= time && time < brick.End);
        }

        private void SetSelected(IEnumerable<Brick> bricks, bool selected)
        {
            foreach (var brick in bricks)
                brick.IsSelected = selected;
            Invalidate();
        }

        private void UpdateToolTip(Point point)
        {
            var brick = GetBrickAt(point);
            // Acts only when the brick under the mouse changes, so the handler is asked once per
            // brick entered.
            if (brick == _toolTipBrick)
                return;
            _toolTipBrick = brick;
            _toolTip.Hide(this);
            if (brick == null)
                return;
            var args = new BrickToolTipEventArgs(brick);
            BrickToolTip?.Invoke(this, args);
            // Unless a handler sets ShowToolTip, the old tip stays hidden and nothing new shows.
            if (!args.ShowToolTip)
                return;
            _toolTip.ToolTipTitle = args.ToolTipTitle;
            // Shown offset from the cursor so it does not cover the pointer.
            _toolTip.Show(args.ToolTipText, this, point.X + 12, point.Y + 16);
        }

        /// <summary>
        /// Moves a third of the way to the scroll target each tick, landing on it within 2 pixels.
        /// </summary>
        private void ScrollStep()
        {
            // At DayWidth 100 with the target 3 days ahead, the steps are 1 day, 2/3 day, 4/9 day
            // and so on, until 2 px or less remain.
            var left = _scrollTarget - VisibleStart;
            if (Math.Abs(TimeSpanToPixels(left)) <= 2)
            {
                _scrollTimer.Stop();
                // Snaps exactly to the target, since steps of a third alone would never reach it.
                VisibleStart = _scrollTarget;
            }
            else
                VisibleStart += left / 3;
        }

        private void ViewChanged()
        {
            Invalidate();
            // While updating, only a repaint is queued; the rulers are told through the
            // RowsChanged of the last EndUpdate.
            if (_updateCounter == 0)
                RulersNeedUpdate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the scroll height to the rows and applies a waiting ScrollY.
        /// </summary>
        private void RowsChanged()
        {
            // The scroll height is the scaled total of all shown rows; the width is 0 since time
            // moves by VisibleStart, not by scrolling.
            AutoScrollMinSize = new Size(0, ScreenDpi.Scale(GetResourceYOffest(Resources.Count)));
            if (_scrollY.HasValue && _updateCounter == 0)
            {
                var y = _scrollY.Value;
                _scrollY = null;
                // AutoScrollPosition takes positive values but returns negative ones, hence -y.
                AutoScrollPosition = new Point(0, -y);
            }
            ViewChanged();
        }

        /// <summary>
        /// Own resource first, then the allowed ones when asked; nulls are dropped and duplicates
        /// removed, so the own resource appears once.
        /// </summary>
        private static IEnumerable<Resource> GetResources(Brick brick, bool allowed)
            => new[] { brick.Resource }
                .Concat(allowed && brick.AllowedResourcesVars != null ? brick.AllowedResourcesVars.Select(vars => vars.Resource) : Enumerable.Empty<Resource>())
                .Where(resource => resource != null)
                .Distinct();

        /// <summary>
        /// Merged busy time of the resource in the window: its other bricks and, with gaps, its
        /// gaps and non-working calendar time.
        /// </summary>
        private static List<Period> GetBusy(Resource resource, IPeriod window, Brick except, bool withGaps)
        {
            // The brick being placed is left out, so it never clashes with itself.
            IEnumerable<IPeriod> busy = resource.Bricks.Where(brick => brick != except && brick.IsIn(window));
            if (withGaps)
                busy = busy.Concat(resource.Gaps.Where(gap => gap.IsIn(window))).Concat(resource.GetCalendarOccurances(window));
            // Merge combines the collected periods into the list that GetAvailablePeriods and
            // FindFreeStart scan.
            return busy.Merge().ToList();
        }

        /// <summary>
        /// Start of the first free slot from bound (backward: of the last one ending by bound) in
        /// the window. An auto-extending brick may cover gaps and grows by them; others may not.
        /// </summary>
        private static DateTime? FindFreeStart(IPeriod window, Resource resource, TimeSpan duration, DateTime bound, bool backward, Brick brick)
        {
            // An auto-extending brick does not treat gaps and calendar time as obstacles: they are
            // left out of busy, and Length adds the gap time it would cover.
            var extend = brick != null && brick.AutoExtend;
            var busy = GetBusy(resource, window, brick, !extend);
            // For an auto-extending brick, the length from a start is its duration plus the gap
            // conflicts that a period of that duration there reports.
            TimeSpan Length(DateTime from)
                => extend ? duration + new ResourcePeriod(resource, from, duration).GetGapConflictsDuration(true) : duration;

            if (!backward)
            {
                // From the later of bound and window start, each clash moves the start to the
                // clash's end until a slot fits or its end passes the window. Example: 2 h from
                // 8:00 with busy 9-10 and 11-14 goes 8 to 10, then 10 to 14, then gives 14:00.
                for (var start = bound > window.Start ? bound : window.Start; ;)
                {
                    var end = start + Length(start);
                    // Null tells callers that no slot fits in the window.
                    if (end > window.End)
                        return null;
                    var clash = busy.FirstOrDefault(period => period.Start < end && period.End > start);
                    if (clash == null)
                        return start;
                    start = clash.End;
                }
            }
            // Backward mirrors this from the earlier of bound and window end: the slot ends at
            // end, and a clash moves end to the clash's start. Example: 2 h by 16:00 with busy
            // 15-17 moves end to 15, giving 13:00.
            for (var end = bound < window.End ? bound : window.End; ;)
            {
                // Length is taken from end less duration, the slot's start before any extension.
                var start = end - Length(end - duration);
                // A start before the window gives null.
                if (start < window.Start)
                    return null;
                var clash = busy.LastOrDefault(period => period.Start < end && period.End > start);
                if (clash == null)
                    return start;
                end = clash.Start;
            }
        }
    }
}
