/*
 * Holds two integer fields starting at zero and one string starting empty.
 */
using System.Windows.Forms;
using static dyo150R.yIA;
using static dyo150R.yfr;
namespace dyo150R
{
	sealed class yxJ
	{
		public int X = 0;
		public int r = 0;
		public string N = "";
	}
}
