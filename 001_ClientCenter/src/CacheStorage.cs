using System.Collections.Generic;

namespace ClientCenter
{
    /// <summary>
    /// A list of licences that adds no members of its own.
    /// </summary>
    public class CacheStorage : List<Licence>
    {
    }
}
