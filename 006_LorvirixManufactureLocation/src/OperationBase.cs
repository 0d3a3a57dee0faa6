/*
 * OperationBase gives operation records a date, a user id, a quantity and a lazily created
 * FeatureSet. SaveFeatures writes features only if they were created, and stamps each one with the
 * owner's Id first.
 */
namespace Lorvirix.Manufacture.Location
{
    using System;
    using Worm;
    using Worm.Features;

    public abstract class OperationBase<T> : DbObject<T>, IFeaturable where T : OperationBase<T>, new()
    {
        protected OperationBase() { }

        /// <summary>
        /// Used for new operations, with Date defaulting to the database's current time.
        /// </summary>
        protected OperationBase(double quantity)
        {
            this.Quantity = quantity;
            this.Date = Factory.DbNow;
        }

        [DbField]
        public DateTime Date { get; set; }

        [DbField(FieldFlags.Required)]
        public int UserId { get; set; }

        [DbField]
        public double Quantity { get; set; }

        public FeatureSet Features {
            get {
                if (this._features == null)
                    this._features = new FeatureSet(this);
                this._features.SetContext(this); 
                return this._features;
            }
        }

        private FeatureSet _features;

        protected void SaveFeatures(Result result)
        {
            // If Features was never read, there is nothing to save.
            if (this._features is null)
            {
                return;
            }
            foreach (var item in this._features)
            {
                item.ObjectId = this.Id;
            }
            result.Append(this._features.Save());
        }
    }
}
