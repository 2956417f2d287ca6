/*
 * Takes a substring of the attribute value from a start index and an optional length given as
 * parameters. The value is left unchanged when the start is out of range.
 */
namespace rro150C
{
	using System;
	using rro150V;
	using rro150k;
	using rro150s;
	using rro150F;
	using rro150Q;

	internal class WEc : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='index' desc='The zero-based index at which the substring starts.' required='true' /><input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{

			// At least one parameter is required; otherwise a CodedException is thrown.
			if (WiParams.Length < 1)
			{
				throw new CodedException(WIS.Px(this), "You must set one parameter.");
			}

			int WiStartIndex = WIS.r(WiParams[0], 0);
			
			// A missing second parameter, or one that WIS.r turns into a negative number, selects
			// the to-end branch below.
			int WiLength = WiParams.Length > 1 ? WIS.r(WiParams[1], -1) : -1;

			// A negative start, or one at or past the end, returns the input unchanged; for
			// example, 'abc' with start 3 stays 'abc'.
			if (WiStartIndex >= 0 && WiString.Length > WiStartIndex)
			{
				if (WiLength >= 0)
				{
					// Here WiLength becomes the end position clamped to the string length. For
					// 'abcdef' with start 2 and length 3, it is min(6, 5) = 5, which goes to WgZ.o
					// along with 2.
					WiLength = Math.Min(WiString.Length, WiStartIndex + WiLength);
					WiString = WgZ.o(WiString, WiStartIndex, WiLength);
				}
				else
				{
					WiString = WgZ.a(WiString, WiStartIndex);
				}
			}

			return WiString;
		}
	}
}
