using System;

namespace QueryEngine
{
	internal class SoundexFunction : FunctionBase
	{
		public SoundexFunction() : base("SOUNDEX", 16, 1, 1)
		{
		}

		/// <summary>
		/// Null or an empty string yields "0000". The result is the upper-cased first character
		/// plus digit codes, padded with '0' to four characters.
		/// </summary>
		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (d[0] == null)
			{
				return "0000";
			}
			if (d[0] is string && ((string)d[0]).Length == 0)
			{
				return "0000";
			}
			string text = FunctionBase.ValueCast.ll(d[0], null);
			text = text.ToUpper();
			string value = text[0].ToString();
			for (int i = 1; i < text.Length; i++)
			{
				// Stops after the first letter and three digits. Letters with no code (vowels, H,
				// W, Y) add nothing, and repeated codes are not merged.
				if (value.Length >= 4)
				{
					break;
				}
				char c = text[i];
				switch (c)
				{
				case 'B':
				case 'F':
				case 'P':
				case 'V':
					value += '1';
					break;
				case 'C':
				case 'G':
				case 'J':
				case 'K':
				case 'Q':
				case 'S':
				case 'X':
				case 'Z':
					value += '2';
					break;
				case 'D':
				case 'T':
					value += '3';
					break;
				case 'L':
					value += '4';
					break;
				case 'M':
				case 'N':
					value += '5';
					break;
				case 'R':
					value += '6';
					break;
				}
			}
			// Pads short codes, so "A" becomes "A000".
			for (; value.Length < 4; value += '0')
			{
			}
			return value;
		}
	}
}
