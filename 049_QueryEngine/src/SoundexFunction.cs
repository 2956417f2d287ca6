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
			string prev = "";
			for (int i = 0; i < text.Length; i++)
			{
				// Stops after the first letter and three digits. Letters with no code (vowels, H,
				// W, Y) add nothing; adjacent equal codes are merged (H and W do not separate
				// them), and the first letter's own code is dropped.
				if (value.Length >= 4)
				{
					break;
				}
				char c = text[i];
				int len = value.Length;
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
				string digit = value.Substring(len);
				if (digit.Length > 0 && (i == 0 || digit == prev))
				{
					value = value.Substring(0, len);
				}
				if (c != 'H' && c != 'W')
				{
					prev = digit;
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
