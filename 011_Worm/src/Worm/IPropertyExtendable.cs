namespace Worm {
	/// <summary>An object that other assemblies extend with objects marked [ExtendedObject] for its type.</summary>
	public interface IPropertyExtendable {
		ExtendedObjectSet ExtendedObjectSet { get; }
		void OnPropertyChanged(string propertyName);
	}
}
