/*
 * Generator for jUa's flow: ut keeps the context so nw can read the Resource input, and asks for a
 * SAML2 token type via param:requested_token_type.
 */
using System.Web;
using MelmeTro;
using System.Resources;
using dwo230R.DataTypes;

namespace dwo230R
{
	internal class jUy : jUd
	{
	    private RSBContext currentContext;

	    public override RSBItem ut(RSBContext context)
	    {
	        this.currentContext = context;
	        RSBItem item = base.ut(context);
	        item.SetAttr("param:requested_token_type", "urn:ietf:params:oauth:token-type:saml2");
	        RSBItem item2 = item;
	        return item2;
	    }

	    public override string nw()
	    {
	        string text;
	        try
	        {
	            text = this.currentContext.GetInput("Resource");
	        }
	        catch (RSBException)
	        {
	            text = null;
	        }
	        return text;
	    }
	}
}
