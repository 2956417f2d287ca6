/*
 * Holds three public string fields, j, w and g, each starting empty.
 */
using System.Windows.Forms;
using System.Xml.XPath;
using static dyo150R.yIA;
using static dyo150R.yfr;
namespace dyo150R
{
	sealed class yxK
	{
		public string j = "";
		public string w = "";
		public string g = "";
	}
}
