/*
 * Caching switch for a type's objects; Disabled, being zero, is the default.
 */
namespace Worm {
	public enum CacheMode {
		Disabled,
		Enabled
	}
}
