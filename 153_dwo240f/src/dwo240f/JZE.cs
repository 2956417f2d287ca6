/*
 * Sets token_access_type to "offline" on each request passed to Eh, through request.XM().
 */
using System.Web;
using MelmeTro;
using TJ;
using MelmeTro.ConnectionServer;
using System.Security.Cryptography;

namespace dwo240f
{
    internal class JZE : JYk
    {
	    	
   		public override void Eh(RSBContext context, JfC request)
		{
			request.XM().j("token_access_type", "offline");
		}
	}
}
