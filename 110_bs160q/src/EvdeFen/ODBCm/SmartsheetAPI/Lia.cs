/*
 * Builds a mailto hyperlink around the attribute value. sQ requires an email address as the first
 * argument and uses an optional subject as the second, and fx describes both inputs.
 */
using System;
using System.Security;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lia : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(email[, subject])]' desc='Creates a mail-to link to the email" +
				" address specified by the parameter. The text represented by the attribute va" +
				"lue is displayed as a hyperlink.'><ns prefix=HTML             name=http" +
				"://www.vendor.example/formatters/html /><input name='email' desc='The" +
				" email address of the recipient.' required='true' /><input name='" +
				"subject' desc='The optional default subject to use for the email." +
				"' /><output desc='The text represented by the attribute value displ" +
				"ayed as a hyperlink.' /></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String result;
			// With no arguments, an Lva is thrown before any HTML is built.
			bool skip = args.Length >= 1;
			if (!skip)
			{
				throw new Lva(LBL.gV(this), "You must set at least one parameter.");
			}
			// Exactly one argument gives a plain mailto link. Two or more add ?subject= with
			// args[1], and arguments after the second are ignored.
			skip = args.Length <= 1;
			if (!skip)
			{
				// Both the address and the subject pass through SecurityElement.Escape, which
				// replaces XML special characters; the displayed value is inserted without
				// escaping.
				result = "<a href=\"mailto:" + SecurityElement.Escape(args[0]) + "?subject=" + SecurityElement.Escape(args[1]) + "\">" + value + "</a>";
			}
			else
			{
				result = "<a href=\"mailto:" + SecurityElement.Escape(args[0]) + "\">" + value + "</a>";
			}
			return result;
		}
	}
}
