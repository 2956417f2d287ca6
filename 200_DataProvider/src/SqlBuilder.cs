using System.Text;

namespace DataProvider {
	/// <summary>
	/// Growable text buffer: I() is its length, A(i) the character at i, NM appends and returns the
	/// buffer, W sets the length (W(0) empties it).
	/// </summary>
	internal class SqlBuilder {
		private readonly StringBuilder text = new StringBuilder();

		public int I() {
			return text.Length;
		}

		public char A(int index) {
			return text[index];
		}

		public SqlBuilder NM(string value) {
			text.Append(value);
			return this;
		}

		public SqlBuilder NM(char value) {
			text.Append(value);
			return this;
		}

		public void W(int length) {
			text.Length = length;
		}

		public override string ToString() {
			return text.ToString();
		}
	}
}
