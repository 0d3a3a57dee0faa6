/*
 * Maps a stored event type that holds only a description.
 */
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public class SerialEventType : DbObject<SerialEventType>
    {
        [DbField]
        public string Description { get; set; }
    }
}
