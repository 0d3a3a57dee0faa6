using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Numbers lines in the order given: LineNr 1, 2, 3… over all lines, LevelLineNr 1, 2, 3… among
    /// the lines of one parent (so TreeLineNr reads 1, 1.1, 1.2, 2). Nothing is saved.
    /// </summary>
    public static class Orderer
    {
        public static void Renumber(IEnumerable lines)
        {
            var levels = new Dictionary<int, int>();
            var lineNr = 0;
            foreach (var line in lines.OfType<INumberedLine>().ToArray())
            {
                var parentId = (line as ITreeLine)?.Parent?.Id ?? DbObject.ZeroId;
                levels.TryGetValue(parentId, out var levelNr);
                levels[parentId] = ++levelNr;
                line.LineNr = ++lineNr;
                line.LevelLineNr = levelNr;
            }
        }
    }
}
