/*
 * Reads business units as rows of the Role table filtered by IsUnit=1, with a required name that
 * serves as display text. Features are created once per instance and then reused.
 */
using Worm;
using Worm.Authentication;
using Worm.Features;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("Role", whereExpression: "IsUnit=1")]
    public class Unit : DbObject<Unit>, IFeaturable
    {
        private FeatureSet _features;

        [DbField(FieldFlags.Required)]
        public string Name { get; set; }


        public FeatureSet Features
        {
            get
            {
                if (_features == null)
                    _features = new FeatureSet(this);
                // The context is set again on every read, not only when the set is first created.
                _features.SetContext(this);
                return _features;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
