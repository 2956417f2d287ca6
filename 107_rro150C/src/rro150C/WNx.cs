/*
 * Returns the last write time of the file named by the attribute value, wrapped in a WIB and
 * written through xC with the "s" format.
 */
using rro150C;
using WanEA;

namespace rro150C {
	// Directory Formatter
	internal class WNx : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The last modification time of a file.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			if(WIS.dl(attrValue))
				return "";
			// No existence check is made first; the only early return is for values where WIS.dl
			// holds.
			System.IO.FileInfo fi = new System.IO.FileInfo(attrValue);
			WIB importDate = new WIB(fi.LastWriteTime);
			return importDate.xC("s");
		} // end OB
	} // end class
} // end namespace
