namespace Worm {
	/// <summary>One message of a Result: its kind, the property (or module) it concerns and its text.</summary>
	public class ResultMessage {
		public ResultMessageType Type { get; }
		public string PropertyName { get; }
		public string Text { get; }

		public ResultMessage(ResultMessageType type, string propertyName, string text) {
			Type = type;
			PropertyName = propertyName;
			Text = text;
		}

		public override string ToString() {
			return string.IsNullOrEmpty(PropertyName) ? Text : PropertyName + ": " + Text;
		}
	}
}
