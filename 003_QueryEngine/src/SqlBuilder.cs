using System.Text;

namespace QueryEngine
{
	/// <summary>
	/// Growing text buffer that the connection-string parser and writer fill one piece at a time.
	/// </summary>
	internal class SqlBuilder
	{
		private readonly StringBuilder text = new StringBuilder();

		/// <summary>Cuts the text to the given length; 0 empties it.</summary>
		public void f(int length)
		{
			text.Length = length;
		}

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
