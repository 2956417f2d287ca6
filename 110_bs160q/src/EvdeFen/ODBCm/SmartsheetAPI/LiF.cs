/*
 * Wraps the attribute value in an HTML named anchor whose name comes from the first argument. fx
 * returns the info block describing the url input, and sQ rejects a call with no arguments before
 * building the tag.
 */
using System;
using System.Security;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LiF : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(url)]' desc='Creates a named anchor.'><ns prefix=H" +
				"TML             name=http://www.vendor.example/formatters/html /><inpu" +
				"t name='url' desc='The location of the resource.' required='true" +
				"' /> <output desc='The named anchor.' /></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String result;
			// At least one argument is needed; with none, an Lva carrying LBL.gV(this) and a
			// message is thrown, and any arguments after the first are ignored.
			bool skip = args.Length >= 1;
			if (!skip)
			{
				throw new Lva(LBL.gV(this), "You must set one parameter.");
			}
			// Only args[0] passes through SecurityElement.Escape, which replaces XML special
			// characters such as '"' and '<', so a quote in the name cannot close the attribute.
			result = "<a name=\"" + SecurityElement.Escape(args[0]) + "\">" + value + "</a>";
			return result;
		}
	}
}
