using System.Text;

namespace QueryEngine
{
	/// <summary>
	/// Growing text buffer that the connection-string writer fills one piece at a time.
	/// </summary>
	internal class SqlBuilder
	{
		private readonly StringBuilder text = new StringBuilder();

		public SqlBuilder eW(string value)
		{
			text.Append(value);
			return this;
		}

		public SqlBuilder eW(char value)
		{
			text.Append(value);
			return this;
		}

		/// <summary>The number of characters held.</summary>
		public int B()
		{
			return text.Length;
		}

		/// <summary>The character at the given index.</summary>
		public char T(int index)
		{
			return text[index];
		}

		public override string ToString()
		{
			return text.ToString();
		}
	}
}
