using System;

namespace Worm.Ui.Core.Product {
	/// <summary>A setup of the database for a program version: when, from which workstation (the history of Product.UpdateProduct).</summary>
	[DbTable("ProductSetup")]
	public class ProductSetup : DbObject<ProductSetup> {
		[DbField(FieldFlags.Indexed)] public int ProductId { get; set; }
		[DbField("Version", 50)] public string VersionText { get; set; }
		[DbField] public DateTime Date { get; set; }
		[DbField(100)] public string WorkstationId { get; set; }
	}
}
