/*
 * Returns the file extension of the path in the attribute value as System.IO.Path.GetExtension
 * gives it, or the empty string when WIS.dl holds for the value; jD puts the WIS.Px name in the
 * title.
 */
using rro150C;
using WanEA;

namespace rro150C {
	// Directory Formatter
	internal class WNB : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc=" + "\"\"" + "The extension of the file; i.e., '.htm'." + "\"\"" + "/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			if(WIS.dl(attrValue))
				return "";
			return System.IO.Path.GetExtension(attrValue);
		} // end OB
	} // end class
} // end namespace
