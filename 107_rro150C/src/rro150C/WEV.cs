/*
 * Turns the attribute value into a file name. Null stays null, and a value made only of dots
 * becomes the same number of underscores. Any other value over 255 characters is first passed
 * through WgZ.o(value, 0, 255). Each of nine reserved characters then becomes an underscore, and
 * the result is lowercased.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;
	using rro150F;
	using System;
	using System.Text;

	internal class WEV : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='A valid file name.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			string WiTempString = WiString;
			// Only these nine characters are replaced; every other character is copied as it is.
			char[] WiInvalidChars = new char[9] { '\"', ':', '/', '*', '<', '>', '?', '\\', '|' };

			if (WiTempString == null)
			{
				return null;
			}
			else if ((WiTempString.Replace(".", "")).Equals(""))
			{
				StringBuilder WiFileName = new StringBuilder();
				for (int WiIndex = 0; WiIndex < WiTempString.Length; WiIndex++)
				{
					WiFileName.Append('_');
				}

				return WiFileName.ToString();
			}

			if (WiTempString.Length > 255)
			{	
				WiTempString = WgZ.o(WiTempString, 0, 255);
			}

			string WiOutputFileName = "";
			int WiInvalidCount = 0;
			for (int WiIndex = 0; WiIndex < WiTempString.Length; WiIndex++)
			{
				// The inner loop leaves WiInvalidCount equal to the array length only when no
				// reserved character matched.
				for (WiInvalidCount = 0; WiInvalidCount < WiInvalidChars.Length; WiInvalidCount++)
				{
					if (WiTempString[WiIndex] == WiInvalidChars[WiInvalidCount])
					{
						break;
					}
				}

				if (WiInvalidCount != WiInvalidChars.Length)
				{
					WiOutputFileName += "_";
				}
				else
				{
					WiOutputFileName += WiTempString[WiIndex];
				}
			}

			// Lowercasing uses the current culture; for example, 'My:File?' becomes 'my_file_'.
			return WiOutputFileName.ToLower();
		}
	}
}
