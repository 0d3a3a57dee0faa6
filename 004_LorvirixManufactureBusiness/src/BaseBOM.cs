/*
 * Binds the BOMBase behaviour to the BOM database table and carries a Permission attribute.
 */
using Worm;
using Worm.Attachments;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    [Permission(1002)]
    [DbTable("BOM")]
    public class BaseBOM : BOMBase<BaseBOM>
    {
    }
}
