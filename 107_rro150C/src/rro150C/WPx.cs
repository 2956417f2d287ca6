/*
 * Maps a month number given as the attribute value to its English month name; parameters are
 * ignored.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150F;
	using rro150s;

	internal class WPx : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><output desc='The name of the month.' /></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			string[] WiMonths = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

			// The result of WIS.r is shifted to a zero-based index, so 3 gives index 2, which is
			// 'March'.
			int WiIndex = WIS.r(WiString, 1);
			WiIndex--;

			// Numbers outside 1 to 12 return the original attribute text unchanged, not an error.
			if (WiIndex < 0 || WiIndex >= WiMonths.Length)
			{
				return WiString;
			}

			return WiMonths[WiIndex];
		}
	}
}
