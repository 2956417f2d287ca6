/*
 * Holds three strings starting empty, two new ynZ instances and a new list of yxf items.
 */
using System.Windows.Forms;
using System.Xml.XPath;
using static dyo150R.yIA;
using static dyo150R.yfr;
namespace dyo150R
{
	sealed class yxU
	{
		public string x = "";
		public string D = "";
		public string B = "";
		public ynZ U = new ynZ();
		public ynZ W = new ynZ();
		public yfA<yxf> l = new yfA<yxf>();
	}
}
