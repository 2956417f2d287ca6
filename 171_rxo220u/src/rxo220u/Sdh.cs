/*
 * Provider for SAML-token requests. Jt keeps the context, builds the base parameters and adds the
 * SAML2 requested token type. cJ reads Resource from that kept context.
 */
namespace rxo220u
{
	internal class Sdh : SdX
	{
		private cef requestContext;
		public override cOA Jt(cef context)
		{
			this.requestContext = context;
			cOA parameters = base.Jt(context);
			parameters.NI("param:requested_token_type", "urn:ietf:params:oauth:token-type:saml2");
			cOA result = parameters;
			return result;
		}
		public override string cJ()
		{
			string result;
			try
			{
				result = this.requestContext.kc("Resource");
			}
			catch (Af)
			{
				// An Af from kc is swallowed, so a missing Resource gives null instead of an
				// error.
				result = null;
			}
			return result;
		}
	}
}
