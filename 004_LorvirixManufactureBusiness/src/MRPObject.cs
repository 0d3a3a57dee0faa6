/*
 * Base for entities with a required short code, stored as ShortName, and a description Name; both
 * setters route through Set with the property name, and ToString shows the code.
 */
using Worm;
using Worm.Ui;

namespace Lorvirix.Manufacture.Business
{
	public abstract class MRPObject<T> : MRPObjectBase<T>
        where T : MRPObject<T>, new()
	{
        private string _shortcut;
        public override string ToString()
        {
            return Shortcut;
        }
		[DbField("ShortName", 100, FieldFlags.Required)]
		public string Shortcut
		{
			get { return _shortcut; }
			set { Set(ref _shortcut, value, "Shortcut"); }
		}

		private string _name;
		[DbField(int.MaxValue, FieldFlags.Description)]
		public string Name
		{
			get { return _name; }
			set { Set(ref _name, value, "Name"); }
		}
	}
}
