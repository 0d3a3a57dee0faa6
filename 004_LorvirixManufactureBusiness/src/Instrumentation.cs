/*
 * Maps measuring equipment onto the rows of the shared Item table whose Type column is 5; it is
 * tagged with permission 1007.
 */
using Hydra.Core;
using Hydra.Enova;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Worm;
using Worm.Authentication;
using Worm.Settings;
using Worm.Ui.Core;


namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// 测量设备
    /// </summary>
    [Serializable]
    [Permission(1007)]
    [DbTable("Item", "(Type = 5)")]
    [SubjectSubtypeOrder(2)]
    public class Instrumentation : ItemBase<Instrumentation>, IBomLineSubject
    {
        public Instrumentation()
        {
            // Stamps each new instance with the Instrumentation item type as soon as it is
            // constructed.
            Type = ItemType.Instrumentation;
        }
    }
}
