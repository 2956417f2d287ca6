/*
 * Shortens the attribute value to the count given as the first parameter.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;

	internal class WPQ : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='count' desc='The number of characters in the resulting string.' required='true' /><output desc='The truncated string.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{

			// With no parameter a CodedException is thrown.
			if (WiParams.Length < 1)
			{
				throw new CodedException(WIS.Px(this), "You must set one parameter.");
			}

			int WiCount = WIS.r(WiParams[0], 1);

			// Only a non-negative count smaller than the length changes the value. 'abcdef' with 3
			// calls WgZ.o('abcdef', 0, 3), while a negative count or a count of 6 or more returns
			// 'abcdef' unchanged.
			if (WiCount >= 0 && WiString.Length > WiCount)
			{
				WiString = WgZ.o(WiString, 0, WiCount);
			}

			return WiString;
		}
	}
}
