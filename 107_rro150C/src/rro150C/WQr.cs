/*
 * Tests whether the attribute value ends with the first parameter and returns "true" or "false",
 * or the second and third parameters in their place.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQr : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			// The suffix is required; with no parameters a CodedException naming this formatter is
			// thrown before any defaults are set.
			if(p.Length < 1)
				throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
			// The optional results keep their defaults when they are absent, so endswith(.pdf,
			// yes) returns "yes" or "false".
			string iftrue = p != null && p.Length > 1 ? p[1] : "true";
			string iffalse = p != null && p.Length > 2 ? p[2] : "false";
			// EndsWith(string) compares using the current culture, and an empty suffix always
			// matches; "report.pdf" with ".pdf" selects iftrue.
			return (attrValue.EndsWith(p[0]) ? iftrue : iffalse);
		} // end OB
	} // end class
} // end namespace
