/*
 * Overrides EZ to attach a VJ, built from the input item with "application/json" passed to its H,
 * to the token request.
 */
using MelmeTro;
using MelmeTro.Providers;
using MelmeTro.ConnectionServer;

namespace dwo240f
{
	internal class JZu : JXs
	{		
		public override void EZ(RSBContext context, JfC request)
		{		
        	VJ tokenRequest = new VJ(context.GetInputItem(), IO.cQ(context));
            tokenRequest.H("application/json");
            request.bJ(tokenRequest);
		}
	}
}
