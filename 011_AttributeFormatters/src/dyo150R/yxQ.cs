/*
 * Holds two strings starting empty and a newly constructed yfU in P.
 */
using System.Web;
using System.Windows.Forms;
using System.Xml.XPath;
using static dyo150R.yIA;
using static dyo150R.yfr;
namespace dyo150R
{
	sealed class yxQ
	{
		public string q = "";
		public string D = "";
		public yfU P = new yfU();
	}
}
