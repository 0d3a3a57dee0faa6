/*
 * Maps tolerance items onto the rows of the shared Item table whose Type column is 4.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// ToleranceItem
    /// </summary>
    [Serializable]
    [DbTable("Item", "(Type = 4)")]
    public class Tolerance
        : ItemBase<Tolerance>
    {
        public Tolerance()
        {
            // The raw value 4 equals the table filter's Type value.
            Type = (ItemType)4;
        }
    }

}
