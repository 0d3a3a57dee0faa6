/*
 * Draws a vertical list of the Timeline's resources, one row per resource at the height the
 * Timeline reports, starting at Timeline.ScrollY. Consecutive rows that share TypeText are covered
 * by a shaded band on the left with their type drawn as vertical text. When ShowCheckers is on,
 * each row also gets a small square in its bottom-right corner. Clicks are first resolved to a
 * resource by the Timeline and then sent to the checker, group or resource events according to
 * where the pointer is. _dpi is refreshed in OnPaint and read by GetCheckerRectangle, so
 * hit-testing uses the DPI of the last paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    public class ResPanel : Control, IUpdatableControl
    {
        public ResPanel() : this(null) { }
        private Timeline _timeline;
        /// <summary>
        /// Starting DPI used until the first OnPaint replaces it with the DPI of the Graphics
        /// object.
        /// </summary>
        private Dpi _dpi = (Dpi)96f;
        private int _updateCounter;
        private int _groupPanelWidth = 20;

        public ResPanel(Timeline tl)
        {
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.UserMouse |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);

            this.Timeline = tl;
        }

        public Timeline Timeline
        {
            get { return _timeline; }
            // Each assignment of a non-null Timeline subscribes to RulersNeedUpdate, so the panel
            // repaints whenever the Timeline asks its rulers to refresh.
            set
            {
                _timeline = value;
                if (_timeline != null)
                    _timeline.RulersNeedUpdate += Timeline_RulersNeedUpdate;
                Invalidate();
            }
        }

        [DefaultValue(20)]
        public int GroupPanelWidth
        {
            get { return _groupPanelWidth; }
            set
            {
                // The panel is only invalidated when the width actually changes.
                if (_groupPanelWidth != value)
                {
                    _groupPanelWidth = value;
                    Invalidate();
                }
            }
        }

        public bool ShowCheckers { get; set; }

        public event ResourceMouseEventHandler ResourceClick, ResourceDoubleClick;
        public event ResourceMouseEventHandler ResourceGroupClick, ResourceGroupDoubleClick;
        public event ResourceCheckerEventHandler ResourceCheckerClick;

        void Timeline_RulersNeedUpdate(object sender, EventArgs e)
        {
            // Refresh repaints at once, so the rows stay in step with the Timeline's scroll
            // position and row heights.
            Refresh();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // The resource comes from the Timeline's own cursor lookup, not from e.Location; the
            // click position only decides which event is raised.
            var res = this.Timeline?.GetResourceAtCursor();
            if (res == null)
                return;

            //проверка на клик по Checker
            int index = this.Timeline.Resources.IndexOf(res);
            // The checker test comes first, so a click on the square raises ResourceCheckerClick
            // instead of ResourceClick.
            if (ShowCheckers && this.CheckersHitTest(index, e.Location))
            {
                this.ResourceCheckerClick?.Invoke(this, new ResourceMouseEventArgs(res, e.Button));
            }
            else
            {
                // Points left of GroupPanelWidth fall on the shaded type band.
                if (e.X < GroupPanelWidth)
                {
                    this.ResourceGroupClick?.Invoke(this, new ResourceMouseEventArgs(res, e.Button));
                }
                else
                {
                    this.ResourceClick?.Invoke(this, new ResourceMouseEventArgs(res, e.Button));
                }
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            var res = this.Timeline?.GetResourceAtCursor();
            if (res == null)
                return;

            // There is no checker test here, so only the X position against GroupPanelWidth
            // chooses between the group and resource double-click events.
            if (e.X < GroupPanelWidth)
            {
                this.ResourceGroupDoubleClick?.Invoke(this, new ResourceMouseEventArgs(res, e.Button));
            }
            else
            {
                this.ResourceDoubleClick?.Invoke(this, new ResourceMouseEventArgs(res, e.Button));
            }
        }

        static bool HitTest(Rectangle area, Point point)
        {
            // The test is inclusive on all four edges, so a point on Right or Bottom counts as
            // inside.
            return point.X >= area.Left && point.X <= area.Right
                && point.Y >= area.Top && point.Y <= area.Bottom;
        }

        private bool CheckersHitTest(int resourceIndex, Point point)
        {
            return HitTest(this.GetCheckerRectangle(resourceIndex), point);
        }

        /// <summary>
        /// The square sits padding pixels in from the row's right and bottom edges, shifted by the
        /// Timeline's scroll offset. For example, with scaled values checkerSize 10, padding 3, row
        /// offset 40, row height 25 and scroll 0, Y is 40 + 25 - 10 - 3 = 52 and X is Width - 13.
        /// </summary>
        private Rectangle GetCheckerRectangle(int resourceIndex)
        {
            int checkerSize = _dpi.Scale(10);  //размер квадрата
            int padding = _dpi.Scale(3);  //ототсуп квадрата от краев ячейки

            int resourcePosY = _dpi.Scale(this.Timeline.GetResourceYOffest(resourceIndex));
            int resourceHeight = _dpi.Scale(this.Timeline.GetResourceHeight(resourceIndex));
            int checkerPosY = this.Timeline.AutoScrollPosition.Y + resourcePosY + resourceHeight - checkerSize - padding;

            // A row no taller than the square gets Rectangle.Empty, so no square is placed on it.
            if (resourceHeight > checkerSize)
                return new Rectangle(this.Width - checkerSize - padding, checkerPosY, checkerSize, checkerSize);
            else
                return Rectangle.Empty;
        }

        private static void DrawChecker(Graphics g, Brush brush, Rectangle rectangle, bool check)
        {
            g.FillRectangle(Brushes.WhiteSmoke, rectangle);
            g.DrawRectangle(Pens.Gray, rectangle);
            if (check)
            {
                // The fill is inset inside the border. A 10-pixel square gets a 7-by-7 fill that
                // starts 2 pixels in from its top-left corner.
                rectangle.X += 2;
                rectangle.Y += 2;
                rectangle.Width -= 3;
                rectangle.Height -= 3;
                g.FillRectangle(brush, rectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this._dpi = (Dpi)e.Graphics.DpiY;
            int posY;
            var g = e.Graphics;
            g.Clear(Color.White);

            if (this.Timeline == null)
                return;

            // Group labels run vertically, so a type name fits inside the narrow band.
            StringFormat sform = new StringFormat(StringFormatFlags.DirectionRightToLeft | StringFormatFlags.DirectionVertical);
            var clipRect = this.ClientRectangle;
            var resourceRectangle = clipRect;
            resourceRectangle.X += this.GroupPanelWidth;
            resourceRectangle.Width -= this.GroupPanelWidth;
            var rectGroup = new Rectangle { Width = this.GroupPanelWidth };
            // All the rectangles start at the Timeline's ScrollY, so the rows scroll together with
            // the Timeline.
            resourceRectangle.Y = rectGroup.Y = posY = clipRect.Y = this.Timeline.ScrollY;
            string typeText = "";

            using (var brushGroup = new SolidBrush(Color.FromArgb(32, Color.Black)))
            using (var foreBrush = new SolidBrush(this.ForeColor))
            using (var checkersBrush = new SolidBrush(Color.Green))
            {
                // Draws the group band built up so far. The guard skips an empty group, for
                // example when there are no rows.
                void DrawGroup()
                {
                    if (rectGroup.Height > 0)
                    {
                        g.FillRectangle(brushGroup, rectGroup);
                        g.DrawString(typeText, this.Font, foreBrush, rectGroup, sform);
                    }
                }

                for (int i = 0; i < this.Timeline.Resources.Count; i++)
                {
                    // Get the current resource
                    Resource resource = this.Timeline.Resources[i];
                    // Taking the type from the first row means that row never closes an empty
                    // group.
                    if (i == 0)
                        typeText = resource.TypeText;

                    resourceRectangle.Height = posY = _dpi.Scale(this.Timeline.GetResourceHeight(i));
                    // clipRect spans the full width, group band included. The semi-transparent
                    // band is drawn later, over rows that are already filled.
                    clipRect.Height = posY;

                    if (clipRect.Height > 0)
                    {
                        // Draw with the associated brush
                        using (Brush brush = new SolidBrush(resource.Color))
                            g.FillRectangle(brush, clipRect);
                        g.DrawString(resource.Text, this.Font, foreBrush, resourceRectangle);


                        if (this.ShowCheckers)
                        {
                            var checkerRectangle = this.GetCheckerRectangle(i);
                            // The square is filled when the resource is not collapsed.
                            DrawChecker(g, checkersBrush, checkerRectangle, !resource.IsCollapsed);
                        }
                    }
                    // This check runs before the row's height is added, so a row whose type
                    // differs starts the new group. For example, with types A, A, B and heights
                    // 20, 20, 30, the A band is drawn 40 high when row 2 is reached, and the final
                    // call draws the B band 30 high.
                    if (resource.TypeText != typeText)
                    {
                        DrawGroup();
                        rectGroup.Y += rectGroup.Height;
                        rectGroup.Height = 0;
                        typeText = resource.TypeText;
                    }
                    clipRect.Y += clipRect.Height;
                    resourceRectangle.Y += resourceRectangle.Height;
                    rectGroup.Height += clipRect.Height;
                }
                // Draws the last group, which no type change closes inside the loop.
                DrawGroup();
            }
        }

        /// <summary>
        /// The counter belongs to this panel and is passed by reference to UpdateHelper; pair each
        /// BeginUpdate with an EndUpdate.
        /// </summary>
        public void BeginUpdate() => UpdateHelper.BeginUpdate(this, ref _updateCounter);

        public void EndUpdate() => UpdateHelper.EndUpdate(this, true, ref _updateCounter);
    }
}
