// Stand-in for System.Windows.Interactivity behaviours (not served): only the members this project uses.

namespace System.Windows.Interactivity {
	public abstract class Behavior<T> : Behavior where T : DependencyObject {
		protected Behavior() : base(typeof(T)) {
		}

		protected new T AssociatedObject {
			get { return (T)base.AssociatedObject; }
		}
	}
}
