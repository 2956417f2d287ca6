/*
 * Groups a string Y with a ynZ built with argument 2 and a new yxM.
 */
using System.Windows.Forms;
using static dyo150R.yIA;
using static dyo150R.yfr;
namespace dyo150R
{
	sealed class yxI
	{
		public string Y = "";
		public ynZ S = new ynZ(2);
		public yxM O = new yxM();
	}
}
