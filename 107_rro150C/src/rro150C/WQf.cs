using rro150C;
using WanEA;

namespace rro150C {
	// Path Formatter
	internal class WQf : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
			return myFormatString;
		} // end jD

		/// <summary>
		/// Returns the first parameter, or "true", when the checks on the attribute value pass, and
		/// the second parameter, or "false", otherwise; p may be null or short.
		/// </summary>
		public override string OB(string attrValue, string[] p) {
			string iftrue = p != null && p.Length > 0 ? p[0] : "true";
			string iffalse = p != null && p.Length > 1 ? p[1] : "false";
			// All three checks must pass in order: WIS.dl must not hold, then WIS.z and WIS.c must
			// hold. The && stops at the first check that fails.
			if(!WIS.dl(attrValue) && WIS.z(attrValue) && WIS.c(attrValue)) {
				return iftrue;
			}
			return iffalse;
		} // end OB
	} // end class
} // end namespace
