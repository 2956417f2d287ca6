/*
 * Filters the attribute value down to its ASCII letters, keeping them in their original order.
 */
namespace rro150C
{
	using rro150V;
	using rro150k;
	using rro150s;
	using rro150F;

	internal class WEl : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns only the letters in a string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='A string of letters.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			string WiNointegers = "";
			char[] WiChars = WiString.ToCharArray();
			int WiIndex = 0;

			while (WiIndex < WiChars.Length)
			{
				char WiChar = WiChars[WiIndex];

				// Only A to Z and a to z pass; accented letters, digits, spaces and punctuation
				// are dropped, so 'Café 42' gives 'Caf'.
				if ((WiChar >= 'a' && WiChar <= 'z') || (WiChar >= 'A' && WiChar <= 'Z'))
				{
					WiNointegers += WiChar;
				}

				WiIndex++;
			}

			return WiNointegers;
		}
	}
}
