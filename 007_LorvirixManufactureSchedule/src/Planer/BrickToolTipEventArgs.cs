namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// The handler fills the texts and sets ShowToolTip; without it no tip is shown.
    /// </summary>
    public class BrickToolTipEventArgs : BrickEventArgs
    {
        public BrickToolTipEventArgs(Brick brick) : base(brick) { }

        public string ToolTipTitle { get; set; }

        public string ToolTipText { get; set; }

        public bool ShowToolTip { get; set; }
    }
}
