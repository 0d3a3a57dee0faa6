// Stand-in for System.Windows.Interactivity behaviours (not served): only the members this project uses.

namespace System.Windows.Interactivity {
	public abstract class Behavior : DependencyObject {
		private readonly Type _associatedType;

		internal Behavior(Type associatedType) {
			_associatedType = associatedType;
		}

		protected DependencyObject AssociatedObject { get; private set; }

		public void Attach(DependencyObject dependencyObject) {
			if (dependencyObject == AssociatedObject)
				return;
			if (AssociatedObject != null)
				throw new InvalidOperationException("The behavior is already attached to another element.");
			if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
				throw new InvalidOperationException("The behavior cannot be attached to " + dependencyObject.GetType().Name + ".");
			AssociatedObject = dependencyObject;
			OnAttached();
		}

		public void Detach() {
			if (AssociatedObject == null)
				return;
			OnDetaching();
			AssociatedObject = null;
		}

		protected virtual void OnAttached() {
		}

		protected virtual void OnDetaching() {
		}
	}
}
