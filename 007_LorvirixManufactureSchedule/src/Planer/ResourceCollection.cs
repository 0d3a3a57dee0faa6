/*
 * List of timeline rows with lookups: the first resource with a machine id, or all resources of
 * one work-centre type.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    public sealed class ResourceCollection : List<Resource>
    {
        public Resource GetById(int id) => this.FirstOrDefault(resource => resource.Id == id);

        public IEnumerable<Resource> GetByType(int type) => this.Where(resource => resource.Type == type);
    }
}
