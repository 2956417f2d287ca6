/*
 * Opens a workbook handle. For requests Wqy.c rejects, it registers a new unopened Wgq in Wgg
 * under a fresh key and returns that key as "handle". Otherwise it throws.
 */
using System.Data.Common;
using System.Windows.Forms;
using System.Resources;
//custom using

namespace rxo200P
{
	class WgB : Wqy, qL
	{
		public string Dx()
		{
			string result="";
			return result;
		}
		
		public void DD(iVj request)
		{
			if(!Wqy.c(request)){
				string str = Wqy.Q();
				WqR options = Wqy.r(request);
				options.r = str;
				Wgg.s(options, false);
				request.Rv("handle", str);
				request.KP();
			}else throw WqA.X("OpenException", "This Excel file version is not supported.");
		}
	}
}
