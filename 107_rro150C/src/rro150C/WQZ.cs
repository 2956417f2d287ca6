/*
 * Returns the creation time of the file named by the attribute value, wrapped in a WIB and written
 * through xC with "s". It follows the last-write-time formatter, except that it reads a different
 * FileInfo property.
 */
using rro150C;
using WanEA;

namespace rro150C {
	// Directory Formatter
	internal class WQZ : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns the creation time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The creation time of a file.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			if(WIS.dl(attrValue))
				return "";
			System.IO.FileInfo fi = new System.IO.FileInfo(attrValue);
			WIB importDate = new WIB(fi.CreationTime);
			return importDate.xC("s");
		} // end OB
	} // end class
} // end namespace
