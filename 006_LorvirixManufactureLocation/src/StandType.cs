/*
 * Persisted stand kind, identified by a unique shortcut, with a name and a stackable flag.
 */
#region

using Worm;

#endregion

namespace Lorvirix.Manufacture.Location
{
	public class StandType : DbObject<StandType>
	{

		[DbField ( FieldFlags.Unique | FieldFlags.Indexed)]
		public string Shortcut { get; set; }
		[DbField]
		public string Name { get; set; }
		[DbField] 
		public bool Stackable { get; set; }

		public static StandType Create ( string shortuct, string name, bool stackable )
		{
			return new StandType { Shortcut = shortuct, Name = name, Stackable = stackable };
		}

		public static StandType Get ( string shortuct )
		{
			// Looks the type up by its unique shortcut.
			return Get (st => st.Shortcut == shortuct);
		}
	}
}
