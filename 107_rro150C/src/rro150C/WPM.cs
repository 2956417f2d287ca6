/*
 * Builds a mailto hyperlink. The first parameter is the address, an optional second parameter
 * becomes the subject query, and the attribute value is the visible link text.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;

	internal class WPM : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='email' desc='The email address of the recipient.' required='true' /><input name='subject' desc='The optional default subject to use for the email.' /><output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			string WiLink;
			// With no parameters a CodedException is thrown, and a third or later parameter is
			// ignored.
			if (WiParams.Length < 1)
			{
				throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
			}

			if (WiParams.Length > 1)
			{
				// With two parameters, the href joins mailto:, the address, '?subject=' and the
				// second parameter in that order, with nothing between them.
				WiLink = "<a href=\"mailto:" + WiParams[0] + "?subject=" + WiParams[1] + "\">" + WiString + "</a>";
			}
			else
			{
				WiLink = "<a href=\"mailto:" + WiParams[0] + "\">" + WiString + "</a>";
			}

			return WiLink;
		}
	}
}
