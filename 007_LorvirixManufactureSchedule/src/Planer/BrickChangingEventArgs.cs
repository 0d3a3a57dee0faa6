namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// Raised while the brick moves, so the handler can still correct its new place.
    /// </summary>
    public class BrickChangingEventArgs : BrickEventArgs
    {
        public BrickChangingEventArgs(Brick brick) : base(brick) { }
    }
}
