using System.Text;

namespace App.Items
{
	/// <summary>
	/// Reads a connection string pair by pair. Values may be quoted with ' or " (a doubled quote
	/// stands for one inside the value), so a quoted value can hold ';' and '='.
	/// </summary>
	internal sealed class ConnectionStringParser
	{
		private string text;
		private int position;

		public ConnectionStringParser(string connectionString)
		{
			text = connectionString ?? "";
			position = 0;
		}

		/// <summary>
		/// Returns the next pair, or null once the string is consumed. Empty segments such as ";;"
		/// are skipped.
		/// </summary>
		public ConnectionStringPair f()
		{
			while (position < text.Length && (text[position] == ';' || char.IsWhiteSpace(text[position])))
				position++;
			if (position >= text.Length)
				return null;

			int equals = text.IndexOf('=', position);
			int semicolon = text.IndexOf(';', position);
			ConnectionStringPair pair = new ConnectionStringPair();
			if (equals == -1 || (semicolon != -1 && semicolon < equals))
			{
				// A key with no '=' has no value.
				int end = semicolon == -1 ? text.Length : semicolon;
				pair.Q = text.Substring(position, end - position).Trim();
				position = end;
				return pair;
			}
			pair.Q = text.Substring(position, equals - position).Trim();
			position = equals + 1;
			while (position < text.Length && char.IsWhiteSpace(text[position]))
				position++;

			StringBuilder value = new StringBuilder();
			if (position < text.Length && (text[position] == '\'' || text[position] == '"'))
			{
				char quote = text[position];
				value.Append(quote);
				position++;
				while (position < text.Length)
				{
					char ch = text[position++];
					value.Append(ch);
					if (ch == quote)
					{
						if (position < text.Length && text[position] == quote)
						{
							value.Append(quote);
							position++;
						}
						else
							break;
					}
				}
				while (position < text.Length && text[position] != ';')
					position++;
			}
			else
			{
				while (position < text.Length && text[position] != ';')
					value.Append(text[position++]);
			}
			string s = value.ToString().Trim();
			pair.u = s.Length == 0 ? null : s;
			return pair;
		}
	}
}
