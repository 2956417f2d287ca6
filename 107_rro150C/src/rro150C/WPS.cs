/*
 * Trims leading and trailing white space with String.Trim, which removes every Unicode white space
 * character, including tabs and newlines; parameters are ignored.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;

	internal class WPS : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Trims leading and trailing white space from an attribute.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The trimmed string.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			string WiTrim = WiString.Trim();

			return WiTrim;
		}
	}
}
