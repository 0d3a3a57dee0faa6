using Lorvirix.Manufacture.Business.Schedules;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// A period taken on a resource: a brick, a gap or a part of them.
    /// </summary>
    public interface IResourcePeriod : IPeriod
    {
        Resource Resource { get; }
    }
}
