/*
 * Holds three public string fields, C, S and W, each starting empty.
 */
using System.Windows.Forms;
using static dyo150R.yIA;
namespace dyo150R
{
	sealed class yxE
	{
		public string C = "";
		public string S = "";
		public string W = "";
	}
}
