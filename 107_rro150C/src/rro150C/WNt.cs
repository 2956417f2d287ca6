/*
 * Returns the file name and extension from the path in the attribute value through
 * System.IO.Path.GetFileName.
 */
using rro150C;
using WanEA;

namespace rro150C {
	// Directory Formatter
	internal class WNt : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The name of the file including the file extension.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			// If either WIS.dl or WIS.z holds for the value, the empty string is returned before
			// GetFileName is reached.
			if(WIS.dl(attrValue) || WIS.z(attrValue))
				return "";
			return System.IO.Path.GetFileName(attrValue);	
		} // end OB
	} // end class
} // end namespace
