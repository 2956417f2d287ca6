using System;

namespace Aggregates
{
	class SpnegoLogin: IRequestHandler
	{
		public string GetTitle()
		{
			string title = null;
			return title;
		}

		public void Run(RequestContext2 context)
		{
			// get out the url.
			string url = context.sq("url");

			// make sure we are https.
			url = GpOperationBase.NormalizeUrl(url);

			// connect, get a name and then close and we are good.
			MetadataRequest request = null;
			try
			{
				// add some stuff.
				ServiceConfigurator configurator = new ServiceConfigurator(context.CR(), ServiceUtil.nv(context));
				ConnectionContext connection = (ConnectionContext) context.sE("connection");
				if(connection != null && connection.AU() != null)
				{
					configurator.GG(connection.AU());
				}

				// Sets the mime-type
				configurator.aR("application/soap+xml");

				// get a token.
				configurator.IO(url);
				request = new MetadataRequest(configurator);

				// get the security token request.
				string securityData = null;

				// determine what method we are using.
				if(StringUtil.xD(context.sq("")))
				{
					securityData = request.ho("SpnegoSecurityData");
				}
				else
				{
					// this is an odd thing.
					// if you authenticate with it you will get a token where we can get the source.
					// however it won't work.
					// 1.  Authenticate and get data as real authenticated user.
					// 2. Authenticate as GPService user and get data as authenticated user (this will popup a warning).
					// 3. Authenticate as GPService user and get data as GPService user.

					// get out a token
					ServiceConfigurator tokenConfigurator = new ServiceConfigurator(context.CR(), ServiceUtil.nv(context));
					tokenConfigurator.GG(configurator.cx());
					tokenConfigurator.IO(GpOperationBase.NormalizeUrl(tokenConfigurator.vw()));
					MetadataRequest tokenRequest = new MetadataRequest(tokenConfigurator);
					securityData = new MetadataDownloader().N(tokenRequest);
					tokenRequest.W();
				}

				// one of the return tokens is expected to be the realm.
				string[] tokens = StringUtil.hD(securityData, ";");
				if(tokens == null || tokens.Length != 5)
				{
					throw new RequestException("Spengo authentication failed.");
				}

				// create the service definition.
				SecurityTokenClient client = new SecurityTokenClient(tokens, url, connection);

				// get the fun
				string response = client.RequestSecurityToken(context);

				// process the security account.
				XmlDocumentReader reader = new XmlDocumentReader(null, response);
				reader.aI("/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
				string identifier = reader.V();
				context.fg("identifier", identifier);

				// get the issuer.
				reader.aI("/RequestSecurityTokenResponse/Entropy/BinarySecret");
				string issuerEntropy = reader.V();
				context.fg("issuerentropy", issuerEntropy);

				// set the context.
				context.fg("securitycontext", client.GetContextBase());
				context.fg("tokenid", client.GetAppliesToBase());

				// gets the expires
				reader.aI("/RequestSecurityTokenResponse/Lifetime/Expires");
				string expires = reader.V();
				context.fg("expires", expires);

				// saves.
				context.Cp();
			}
			catch(System.Exception ex)
			{
				// throw error.
				throw new RequestException("Failed to log into Dynamics GP Server, please check your settings. Error message: " + StringUtil.IP(ex));
			}
			finally
			{
				// close the connection.
				if(request != null)
				{
					request.W();
				}
			}
		}
	}
}
