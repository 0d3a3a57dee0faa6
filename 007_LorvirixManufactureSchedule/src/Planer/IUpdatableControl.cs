/*
 * Pair of calls bracketing a batch of changes; Timeline counts nested pairs.
 */
namespace Lorvirix.Manufacture.Schedule.Planer
{
    public interface IUpdatableControl
    {
        void BeginUpdate();

        void EndUpdate();
    }
}
