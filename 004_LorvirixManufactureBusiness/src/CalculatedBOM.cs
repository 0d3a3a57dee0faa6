/*
 * A costing BOM kept in the shared BOM table under type 5, with an optional contractor and
 * operations that copy it. CreateBaseBOM and CreateBOMCopy both go through CopyCalculatedBOM,
 * which calls the base CopyBOM with this BOM's batch size. When the target is a base BOM,
 * CopyCalculatedBOM also records a link from the source to the copy. A missing produced item only
 * raises a warning during validation.
 */
using Hydra.Enova;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("BOM", "(Type = 5)"), Permission(Permission.CalulatedBoms)]
    public class CalculatedBOM : BOMBase<CalculatedBOM>
    {
        #region Properties

        private Contractor _contractor;

        public CalculatedBOM()
        {
            Type = BOMType.CalculatedBOM;
        }

        public Contractor Contractor
        {
            get { return (_contractor ?? (_contractor = DbObject<Contractor>.GetOrCreate(ContractorId))); }
            set
            {
                _contractor = value;
                // The field is cleared right after the Id is stored, so the next read loads the
                // contractor again from ContractorId; null maps to NullId.
                ContractorId = _contractor == null ? NullId : _contractor.Id;
                _contractor = null;
                OnPropertyChanged("Contractor");
            }
        }

        #endregion

        #region Methods

        public Result CreateBaseBOM()
        {
            // The copy keeps this BOM's batch size, and the new BOM comes back in retValue.Data.
            Result retValue = CopyCalculatedBOM(this, BatchSize, BOMType.BaseBOM);
            var newBaseBom = (CalculatedBOM)retValue.Data;


            if (newBaseBom != null && retValue.Succeed)
                retValue.AddInfo("Skopiowano Strukturę Kalkulacyjną do Struktury bazowej: " + newBaseBom.Shortcut);

            return retValue;
        }

        public Result CreateBOMCopy()
        {
            // Passing this BOM's own Type keeps the copy a calculated BOM.
            Result retValue = CopyCalculatedBOM(this, BatchSize, Type);
            var newCalcBom = (CalculatedBOM)retValue.Data;

            if (newCalcBom != null && retValue.Succeed)
                retValue.AddInfo("Skopiowano Strukturę Kalkulacyjną do nowej struktury " + newCalcBom.Shortcut);

            return retValue;
        }

        public override void Clear()
        {
            base.Clear();
            _contractor = null;
        }

        #endregion

        #region Statics

        public static Result CopyCalculatedBOM(int sourceBomId, decimal destBatchSize, BOMType destBomType)
        {
            // Fetches or creates the source by Id before copying it.
            return CopyCalculatedBOM(DbObject<CalculatedBOM>.GetOrCreate(sourceBomId), destBatchSize, destBomType);
        }

        public static Result CopyCalculatedBOM(CalculatedBOM sourceBom, decimal destBatchSize, BOMType destBomType)
        {
            Result retValue = CopyBOM(sourceBom, destBatchSize, destBomType, null);

            // The link is made only for a successful base BOM copy whose Data is an IBOM; the
            // link's result is appended to the copy's result.
            if (retValue.Succeed && destBomType == BOMType.BaseBOM)
            {
                IBOM copiedBom = retValue.Data as IBOM;
                if (copiedBom != null)
                    retValue.Append(Link.CreateLink(BusinessObject.CalculatedBOM, BusinessObject.BOM, sourceBom.Id,
                        copiedBom.Id));
            }

            return retValue;
        }

        #endregion

        #region Overrides

        protected override void ValidateItem(Result result)
        {
            // Reported as a warning rather than an error.
            if (ItemId == DbObject.ZeroId)
                result.AddWarning("Nie wybrano indeksu produkowanego dla struktury!");
        }

        #endregion
    }
}
