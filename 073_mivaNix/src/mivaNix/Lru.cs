/*
 * Lru derives from Gm and forwards gb and Dl to its own LrL instance, returning that instance's
 * results unchanged.
 */
using System.Security;
using System.Security.Permissions;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Web;
using System.Windows.Forms;

namespace mivaNix
{
	class Lru : Gm
	{
		LrL inner=new LrL();
		public override LAP<string> gb()
		{
			LAP<string> result=this.inner.gb();
			return result;
		}
		public override string Dl(string a, dS b)
		{
			string result=this.inner.Dl(a,b);
			return result;
		}
	}
}
