/*
 * Tests whether the attribute value contains the first parameter and returns "true" or "false", or
 * the second and third parameters in their place.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQW : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contain the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contains the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			string iftrue = "true";
			string iffalse = "false";
			// The search string is required; with no parameters a CodedException naming this
			// formatter is thrown.
			if(p.Length < 1)
				throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
			// Giving only the search string keeps both defaults, and giving two parameters
			// replaces only the true result.
			if(p.Length > 1)
				iftrue = p[1];
			if(p.Length > 2)
				iffalse = p[2];
			// IndexOf(string) compares using the current culture, and an empty search string is
			// found at index 0, so it always returns iftrue.
			return (attrValue.IndexOf(p[0]) >= 0 ? iftrue : iffalse);
		} // end OB
	} // end class
} // end namespace
