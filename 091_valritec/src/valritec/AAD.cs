using System;
namespace valritec
{
	/// <summary>
	/// This class is the implementation of the STUFF(character_expression , integer_start , integer_length , replaceWith_expression) primitive
	/// <para />&lt;rsb:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='character_expression' desc='The string expression.' req='true' /&gt;
	/// &lt;input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' /&gt;
	/// &lt;input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' /&gt;
	/// &lt;input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /&gt;
	/// &lt;output desc='The new string.'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAD : gh, gU
	{
		/// <summary>
		/// Descriptor text for STUFF.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The string expression.' req='true' /><input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' /><input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' /><input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /><output desc='The new string.'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			// Exactly four arguments are required; a null array gives the same error.
			if (args == null || args.Length != 4)
			{
				throw Fj.o(Any.Ql(this), "You must set four parameters.");
			}
			// A null source string returns null before the numbers are parsed.
			if (args[0] == null)
			{
				return null;
			}
			string text = args[0];
			string replacement = args[3];
			int start;
			try
			{
				// The start position counts from 1 in SQL and is changed here to a 0-based index.
				start = int.Parse(args[1]) - 1;
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "You must specify an integer for the start position.");
			}
			int length;
			try
			{
				length = int.Parse(args[2]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "You must specify an integer for the length.");
			}
			// Returns null when start is before the first character or past the last, or when
			// length is negative.
			if (start < 0 || start >= text.Length || length < 0)
			{
				return null;
			}
			// The deletion stops at the end of the string, so a long length removes everything
			// after start. For example, STUFF('abcdef', 2, 3, 'X') gives "aXef".
			return text.Substring(0, start) + replacement + text.Substring(Math.Min(text.Length, start + length));
		}
	}
}
