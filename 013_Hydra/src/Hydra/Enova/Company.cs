using Worm;

namespace Hydra.Enova {
	/// <summary>A company known to the licence by its VAT number (table Firmy).</summary>
	[DbTable("Firmy", Schema = "")]
	public class Company : NamedEnovaObject<Company> {
		[DbField("NIP", 20, FieldFlags.Indexed)]
		public string VatRegNo { get; set; }
	}
}
