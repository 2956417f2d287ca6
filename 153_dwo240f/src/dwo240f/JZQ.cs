/*
 * Before the token request, adds token_access_type "offline" when AuthMode matches "APP". It then
 * attaches a VJ built from the input item, with "application/json" passed to its H.
 */
using System;
using System.Web;
using System.Security.Cryptography;

using MelmeTro;
using MelmeTro.Providers;
using MelmeTro.ConnectionServer;

namespace dwo240f
{
    internal class JZq : JYr
    {		
    		public override void EX(RSBContext context, JfC request)
		    {            
		        System.String AuthMode = context.GetInput("AuthMode");
		        
				if (LA.NL(AuthMode, "APP")) {
					request.XM().j("token_access_type", "offline");
				}
		    
            	VJ req = new VJ(context.GetInputItem(), IO.cQ(context));
            	
                req.H("application/json");
            	
                request.bJ(req);
            }			
			
    }
}
