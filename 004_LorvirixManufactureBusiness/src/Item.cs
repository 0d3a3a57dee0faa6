/*
 * Defines the Item entity stored in the Item table and adds a lookup that returns the item whose
 * Shortcut equals the given text.
 */
using System;
using System.Linq.Expressions;
using Hydra.Core;
using Worm;
using Worm.Authentication;
using Worm.Attachments;
using Lorvirix.Manufacture.Business.Schedules;

namespace Lorvirix.Manufacture.Business
{
    [Serializable]
    [PermissionAttribute(1007)]
    [DbTable("Item")]
    public class Item : ItemBase<Item>, IBomLineSubject
    {
        public static Item Get(string shortcut)
        {
            return DbObject<Item>.Get(it => it.Shortcut == shortcut);
        }
        
    }
}
