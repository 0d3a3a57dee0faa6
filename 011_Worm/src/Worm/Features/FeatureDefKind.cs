namespace Worm.Features {
	/// <summary>Simple: a value per object; SimpleSelectable: a text feature chosen from the definition's dictionary in feature trees.</summary>
	public enum FeatureDefKind {
		Simple,
		SimpleSelectable
	}
}
