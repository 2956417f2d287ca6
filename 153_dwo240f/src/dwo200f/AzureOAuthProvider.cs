/*
 * Base provider that builds and configures the request item for the Azure token operations and
 * supplies values subclasses can replace. CreateRequestItem copies the context input into a new
 * item and hands it to ConfigureItem. ConfigureItem records the Azure environment, applies
 * connection data, sets the JSON error paths and runs ApplyAzurePasswordAuth. The four getters
 * return null here and are virtual so subclasses can override them.
 */
using MelmeTro;

namespace dwo200f
{
	internal class AzureOAuthProvider
	{
		private static string[] ErrorMessagePaths = new string[]
		{
			"/json/error_description"
		};

		private static string[] ErrorCodePaths = new string[]
		{
			"/json/error_codes"
		};

		public virtual RSBItem CreateRequestItem(RSBContext context)
		{
			RSBItem rSBItem = context.CreateItem();
			Hv.iL(context.GetInputItem(), rSBItem, true);
			RSBItem result = ConfigureItem(context, rSBItem);
			return result;
		}

		public virtual RSBItem ConfigureItem(RSBContext context, RSBItem item)
		{
			ro connection = (ro)context.GetObject("connection");
			string value = Hv.om(connection.QC("AzureEnvironment"), "GLOBAL");
			item.SetAttr("AzureEnvironment", value);
			ok.E(item, connection);
			Hv.Fe(item, AzureOAuthProvider.ErrorMessagePaths, AzureOAuthProvider.ErrorCodePaths);
			ApplyAzurePasswordAuth(context, item);
			RSBItem result = item;
			return result;
		}

		public virtual string GetResource()
		{
			string result = null;
			return result;
		}

		public virtual string GetEmbeddedClientId()
		{
			string result = null;
			return result;
		}

		public virtual string GetEmbeddedClientSecret()
		{
			string result = null;
			return result;
		}

		public virtual string GetPublicClientId()
		{
			string result = null;
			return result;
		}

		public void ApplyAzurePasswordAuth(RSBContext context, RSBItem item)
		{
			ro connection = (ro)context.GetObject("connection");
			// This applies only for the AzurePassword auth scheme. The result of dUf.J on a
			// scratch item chooses between the saml_1 grant, with the scratch item's attributes
			// copied onto the request item, and the password grant.
			if (Hv.of(connection.QC("AuthScheme"), "AzurePassword"))
			{
				RSBItem rSBItem = context.CreateItem();
				RSBItem rSBItem2 = context.CreateItem();
				ok.E(rSBItem2, connection);
				rSBItem2.SetAttr("user", connection.QC("user"));
				if (dUf.J(rSBItem2, rSBItem, connection))
				{
					item.SetAttr("GrantType", "saml_1");
					Hv.iL(rSBItem, item, false);
				}
				else
				{
					item.SetAttr("GrantType", "password");
				}
			}
		}
	}
}
