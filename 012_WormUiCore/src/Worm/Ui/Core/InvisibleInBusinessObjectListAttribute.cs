using System;

namespace Worm.Ui.Core {
	/// <summary>Keeps a mapped type out of the list of business objects (UiHelper.AllDbObjectsTypes).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class InvisibleInBusinessObjectListAttribute : Attribute {
	}
}
