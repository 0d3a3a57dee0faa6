/*
 * A phantom BOM kept in the shared BOM table under type 4; the constructor sets that type.
 */
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("BOM", "(Type = 4)"), Permission(Permission.PhantomBoms)]
    public class PhantomBOM : BOMBase<PhantomBOM>
    {
        public PhantomBOM()
        {
            Type = BOMType.PhantomBOM;
        }
    }
}
