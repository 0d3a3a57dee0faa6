namespace Worm {
	/// <summary>Handler of TableAdapter.ObjectChanged: the adapter of the changed object and the change.</summary>
	public delegate void ObjectChangedEventHandler(TableAdapter sender, ObjectChangedEventArgs e);
}
