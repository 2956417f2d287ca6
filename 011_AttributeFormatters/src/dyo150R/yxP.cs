/*
 * Extends yxc with a type name defaulting to Edm.Int32, a flag starting false and a new yfU.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Xml.XPath;
using static dyo150R.yIA;
using static dyo150R.yfr;
namespace dyo150R
{
	sealed class yxP : yxc
	{
		public string O = "Edm.Int32";
		public bool m = false;
		public yfU E = new yfU();
	}
}
