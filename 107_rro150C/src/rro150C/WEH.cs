/*
 * Formats an attribute value as bold HTML, and jD returns the descriptor markup for that
 * formatter, with a title built from WIS.Px(this) at call time.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;

	internal class WEH : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Renders the text represented by the attribute value in bold typeface.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The text rendered in bold typeface.' /></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			// A null value concatenates as empty, which gives an empty bold element.
			string WiBold = "<b>" + WiString + "</b>";

			return WiBold;
		}
	}
}
