// Stand-in for System.Windows.Interactivity behaviours (not served): only the members this project uses.

namespace System.Windows.Interactivity {
	public static class Interaction {
		private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

		public static BehaviorCollection GetBehaviors(DependencyObject obj) {
			var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
			if (behaviors == null) {
				behaviors = new BehaviorCollection(obj);
				obj.SetValue(BehaviorsProperty, behaviors);
			}
			return behaviors;
		}
	}
}
