/*
 * Wraps the attribute value in an HTML hyperlink whose href is the first parameter, and jD returns
 * the descriptor.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;

	internal class WPW : WIN, Yx
	{

		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "(url)]' desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{

			// With no parameter a CodedException is thrown, and extra parameters are ignored.
			if (WiParams.Length < 1)
			{
				throw new CodedException(WIS.Px(this), "You must set one parameter.");
			}

			string WiLink = "<a href=\"" + WiParams[0] + "\">" + WiString + "</a>";

			return WiLink;
		}
	}
}
