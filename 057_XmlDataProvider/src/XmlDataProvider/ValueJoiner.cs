using System.Text;

namespace XmlDataProvider {
	/// <summary>
	/// Builds text by appending; y sets the length, so y(0) starts over.
	/// </summary>
	internal class ValueJoiner {
		private readonly StringBuilder text = new StringBuilder();
		public void y(int length) {
			text.Length = length;
		}
		public ValueJoiner CX(char value) {
			text.Append(value);
			return this;
		}
		public ValueJoiner CX(int value) {
			text.Append(value);
			return this;
		}
		public ValueJoiner CX(string value) {
			text.Append(value);
			return this;
		}
		public override string ToString() {
			return text.ToString();
		}
	}
}
