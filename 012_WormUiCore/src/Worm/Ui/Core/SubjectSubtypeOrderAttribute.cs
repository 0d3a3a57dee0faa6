using System;

namespace Worm.Ui.Core {
	/// <summary>The place of a subject type among the other types of its ISubject interface.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SubjectSubtypeOrderAttribute : Attribute {
		public int Order { get; }

		public SubjectSubtypeOrderAttribute(int order) {
			Order = order;
		}
	}
}
