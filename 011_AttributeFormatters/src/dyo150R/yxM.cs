/*
 * Holds four strings starting empty and two string lists, v and K, each created new.
 */
using System.Windows.Forms;
using static dyo150R.yIA;
namespace dyo150R
{
	sealed class yxM
	{
		public string r = "";
		public yfA<string> v = new yfA<string>();
		public string E = "";
		public yfA<string> K = new yfA<string>();
		public string Y = "";
		public string q = "";
	}
}
