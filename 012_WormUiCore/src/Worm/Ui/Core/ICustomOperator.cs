namespace Worm.Ui.Core {
	/// <summary>A function expressions may call by Name, e.g. UniGetValue([Order], 'Customer.Name').</summary>
	public interface ICustomOperator {
		string Name { get; }
		object Evaluate(params object[] operands);
	}
}
