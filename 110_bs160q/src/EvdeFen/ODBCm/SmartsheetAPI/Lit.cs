/*
 * Wraps the attribute value in an HTML hyperlink whose href is the first argument. fx describes
 * the required url input, and sQ throws an Lva when no argument is given.
 */
using System;
using System.Security;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lit : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(url)]' desc='Creates a link to the resource specifie" +
				"d by the parameter. The text represented by the attribute value is displayed " +
				"as a hyperlink.'><ns prefix=HTML             name=http://www.vendor.example/" +
				"formatters/html /><input name='url' desc='The location of the resou" +
				"rce.' required='true' /> <output desc='The text represented by the attribute" +
				" value displayed as a hyperlink.' /></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String result;
			bool skip = args.Length >= 1;
			if (!skip)
			{
				throw new Lva(LBL.gV(this), "You must set one parameter.");
			}
			// Only the URL goes through SecurityElement.Escape, so quotes and angle brackets in it
			// cannot break out of the href attribute; arguments after the first are ignored.
			result = "<a href=\"" + SecurityElement.Escape(args[0]) + "\">" + value + "</a>";
			return result;
		}
	}
}
