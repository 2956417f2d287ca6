/*
 * Provider that requests the SAML 2 token type and takes the resource from the context's Resource
 * input. CreateRequestItem stores the context, so it must run before GetResource.
 */
using MelmeTro;

namespace dwo200f
{
	internal class AzureSaml2Provider: AzureOAuthProvider
	{
		private RSBContext context = null;

		public override RSBItem CreateRequestItem(RSBContext a)
		{
			this.context = a;
			RSBItem rSBItem = base.CreateRequestItem(a);
			rSBItem.SetAttr("param:requested_token_type", "urn:ietf:params:oauth:token-type:saml2");
			RSBItem result = rSBItem;
			return result;
		}

		public override string GetResource()
		{
			string result;
			try
			{
				// Before CreateRequestItem runs, the context is null and this throws a
				// NullReferenceException, which the catch does not handle; only an RSBException
				// yields null.
				result = this.context.GetInput("Resource");
			}
			catch (RSBException)
			{
				result = null;
			}
			return result;
		}
	}
}
