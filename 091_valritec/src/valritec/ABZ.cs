using System;
namespace valritec
{
	/// <summary>
	/// This class is the implementation of SOUNDEX primitive
	/// <para />&lt;rsb:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='character_expression' desc='The alphanumeric expression of character data.' req='true' /&gt;
	/// &lt;output desc='The four-character Soundex code.'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class ABZ : gh, gU
	{
		/// <summary>
		/// Descriptor text for SOUNDEX.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			if (args.Length != 1)
			{
				throw Fj.o(Any.Ql(this), "You must set one parameter.");
			}
			// Null or empty input returns "0000" instead of a code that starts with a letter.
			if (string.IsNullOrEmpty(args[0]))
			{
				return "0000";
			}
			// Upper-casing first lets the switch below list only capital letters.
			args[0] = args[0].ToUpper();
			// The first character is kept as it is and does not receive a digit.
			string text = args[0][0].ToString();
			string prev = "";
			for (int i = 0; i < args[0].Length; i++)
			{
				// The loop stops as soon as four characters are built, so the rest of the input is
				// ignored.
				if (text.Length >= 4)
				{
					break;
				}
				// Vowels and unlisted characters add nothing. Adjacent equal codes are merged (H and W
				// do not separate them) and the first letter's own code is dropped, so "BOB" gives
				// "B100" and "BBOB" gives "B100".
				int len = text.Length;
				switch (args[0][i])
				{
					case 'B':
					case 'F':
					case 'P':
					case 'V':
						text += '1';
						break;
					case 'C':
					case 'G':
					case 'J':
					case 'K':
					case 'Q':
					case 'S':
					case 'X':
					case 'Z':
						text += '2';
						break;
					case 'D':
					case 'T':
						text += 3;
						break;
					case 'L':
						text += 4;
						break;
					case 'M':
					case 'N':
						text += 5;
						break;
					case 'R':
						text += 6;
						break;
				}
				string digit = text.Substring(len);
				if (digit.Length > 0 && (i == 0 || digit == prev))
				{
					text = text.Substring(0, len);
				}
				if (args[0][i] != 'H' && args[0][i] != 'W')
				{
					prev = digit;
				}
			}
			// Short results are padded with zeros up to four characters.
			while (text.Length < 4)
			{
				text += '0';
			}
			return text;
		}
	}
}
