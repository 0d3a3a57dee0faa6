using Worm;

namespace Lorvirix.Manufacture.Location
{
	/// <summary>
	/// A stand definition: its kind (StandAi) and cart type, from which new stands take their
	/// shortcut.
	/// </summary>
	public class StandDef : DbObject<StandDef>
	{
		[DbField]
		public StandAi Ai { get; set; }

		[DbField]
		public int TypeId { get; set; }

		private StandType _type;
		public StandType Type
		{
			get => _type ?? (_type = DbObject<StandType>.Get(TypeId));
			set
			{
				_type = value;
				TypeId = _type?.Id ?? ZeroId;
			}
		}
	}
}
