namespace Worm.Ui.Core {
	/// <summary>A stored named content, e.g. a Uit container (Type Uit) saved in the database.</summary>
	[DbTable("Template")]
	public class Template : DbObject<Template> {
		[DbField(100, FieldFlags.Indexed)] public string Name { get; set; }
		[DbField] public TemplateType Type { get; set; }
		[DbField(FieldFlags.Clob | FieldFlags.Nullable)] public byte[] Content { get; set; }

		/// <summary>The Uit container stored under the name, or null.</summary>
		public static Template GetUit(string name) => Where(t => t.Name == name && t.Type == TemplateType.Uit).Get();
	}
}
