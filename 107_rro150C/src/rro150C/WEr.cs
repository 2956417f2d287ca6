/*
 * Filters the attribute value down to its ASCII letters and digits, keeping them in their original
 * order.
 */
namespace rro150C
{
	using rro150V;
	using rro150k;
	using rro150s;
	using rro150F;

	internal class WEr : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns only the alphanumeric characters in a string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='An alphanumeric string.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			string WiNospecial = "";
			char[] WiChars = WiString.ToCharArray();
			int WiIndex = 0;

			while (WiIndex < WiChars.Length)
			{
				char WiChar = WiChars[WiIndex];

				// Characters outside A-Z, a-z and 0-9 are dropped, including accented letters, so
				// 'Café-42!' gives 'Caf42'.
				if ((WiChar >= 'a' && WiChar <= 'z') || (WiChar >= 'A' && WiChar <= 'Z') || (WiChar >= '0' && WiChar <= '9'))
				{
					WiNospecial += WiChar;
				}

				WiIndex++;
			}

			return WiNospecial;
		}
	}
}
