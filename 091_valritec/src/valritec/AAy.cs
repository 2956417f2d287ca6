using System;
namespace valritec
{
	/// <summary>
	/// This class is the implementation of the SUBSTRING(expression,integer_start,integer_length) primitive
	/// <para />&lt;rsb:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='expression' desc='The character string.' req='true' /&gt;
	/// &lt;input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/&gt;
	/// &lt;input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/&gt;
	/// &lt;output desc='The part of the string.'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAy : gh, gU
	{
		/// <summary>
		/// Descriptor text for SUBSTRING.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The character string.' req='true' /><input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/><input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/><output desc='The part of the string.'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			if (args == null || args.Length != 3)
			{
				throw Fj.o(Any.Ql(this), "You must set three parameters.");
			}
			if (args[0] == null)
			{
				return null;
			}
			string text = args[0];
			// Start text that cannot be parsed leaves -1, which becomes index 0 below.
			int start = -1;
			try
			{
				start = int.Parse(args[1]) - 1;
			}
			catch (Exception)
			{
			}
			// Start values of 0 or less are treated as the first character.
			if (start < 0)
			{
				start = 0;
			}
			// A start past the end returns an empty string, not null.
			if (start >= text.Length)
			{
				return "";
			}
			int length = -1;
			try
			{
				length = int.Parse(args[2]);
			}
			catch (Exception)
			{
			}
			// A length that is missing, cannot be parsed, or is negative raises an error.
			if (length < 0)
			{
				throw Fj.o(Any.Ql(this), "You must specify a positive number for the length.");
			}
			// The third argument of AUB.k here is an end index, capped at the string length.
			return AUB.k(text, start, Math.Min(text.Length, start + length));
		}
	}
}
