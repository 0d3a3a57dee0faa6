namespace Worm {
	/// <summary>An object extending the properties of its Context.</summary>
	public interface IExtendedObject {
		IPropertyExtendable Context { get; set; }
	}
}
