
/*
 * Pairs a field definition with one database object; Value is read through the definition on every
 * access rather than stored, and Name is the field's CLR name.
 */
namespace Worm.Ui.Usability
{
    public class FieldValue
    {
        private readonly FieldDef _fieldDef;
        private readonly IDbObject _dbObject;

        public FieldValue(FieldDef fieldDef, IDbObject dbObject)
        {
            _fieldDef = fieldDef;
            _dbObject = dbObject;
        }

        public object Value { get { return _fieldDef.GetValue(_dbObject); } }

        public string Name {
            get { return _fieldDef.ClrName; }
        }
    }
}
