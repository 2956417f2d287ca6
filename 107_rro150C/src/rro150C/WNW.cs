/*
 * Reports whether a file exists by returning one of two strings, "true" and "false" unless the
 * first and second parameters replace them.
 */
using rro150C;
using WanEA;

namespace rro150C {
	// Directory Formatter
	internal class WNW : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			// p may be null or short, and each missing position keeps its default, so
			// fileexists(yes) returns "yes" or "false".
			string iftrue = p != null && p.Length > 0 ? p[0] : "true";
			string iffalse = p != null && p.Length > 1 ? p[1] : "false";
			// The && means WIS.c runs only when WIS.dl does not hold for the value; either test
			// failing returns iffalse.
			if(!WIS.dl(attrValue) && WIS.c(attrValue)) {
				return iftrue;
			}
			return iffalse;
		} // end OB
	} // end class
} // end namespace
