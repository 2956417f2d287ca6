/*
 * Builds an OAuthRequest from the request attributes after ConnectionHelper has filled them, and
 * points it at a token URL derived from RESTEndpoint. It sends the request through
 * RequestSender.V, then writes OAuthAccessToken and ExpiresIn to the context. On failure, the
 * error text uses an oauth_error_description entry from the response when one is present, and the
 * exception's own message otherwise.
 */
using System;
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class MarketoAuthenticateOperation : ConnectorBase
	{
		public string GetDescription()
		{
			TextBuilder builder = new TextBuilder();
			builder.mN("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
			builder.mN("<input name='OAuthClientId'         desc='The Client Id provided by Marketo to authenticate to the Marketo REST web service.' />");
			builder.mN("<input name='OAuthClientSecret'     desc='The Client Secret provided by Marketo to authenticate to the Marketo REST web service.' />");
			builder.mN("<output name='OAuthAccessToken'     desc='The access token used for communication with Marketo.' />");
			builder.mN("<output name='ExpiresIn'            desc='The remaining lifetime on the access token.' />");
			builder.mN("</rsb:info>");
			string result = builder.ToString();
			return result;
		}
		public void Execute(RequestContext context)
		{
			AttributeBag attributes = context.pp();
			ConnectionHelper.CopyConnectionAttributes(context, attributes);
			string url = ValueHelper.G(attributes.GetAttr("RESTEndpoint"), "");
			// The endpoint must end in "rest", optionally followed by one character. "x/rest"
			// (length 6) gives index 2 = 6-4, and "x/rest/" (length 7) gives 2 = 7-5. An empty URL
			// gives -1, which matches neither.
			int restIndex = url.LastIndexOf("rest");
			if (restIndex == url.Length - 4 || restIndex == url.Length - 5)
			{
				// The URL range 0..restIndex is kept and identity/oauth/token is appended to it.
				url = StringHelper.w(url, 0, restIndex) + "identity/oauth/token";
			}
			else
			{
				throw new MarketoException2("MarketoOpsReceiveData", "Invalid URL specified.  Please ensure that you the Marketo REST API Endpoint URL is properly specified (the URL should end with 'rest').");
			}
			OAuthRequest request = new OAuthRequest();
			request = OAuthRequest.bH(attributes);
			request.w("2.0");
			request.y("client");
			request.b(url);
			request.bX(true);
			try
			{
				RequestSender.V(request, context, true, 0);
			}
			catch (Exception ex)
			{
				string errorDescription = "";
				ColumnMap response = request.Hq();
				if (response != null && response.n() > 0)
				{
					KeyEnumerator keys = response.G();
					while (keys.pg())
					{
						string key = (string)keys.pU();
						if (key.Equals("oauth_error_description"))
						{
							errorDescription = (string)response.H(key);
						}
					}
				}
				if (!ValueHelper.xD(errorDescription))
				{
					throw new MarketoException2("MarketoCore", "Authorization failed: " + errorDescription);
				}
				throw new MarketoException2("MarketoCore", "Authorization failed: " + ex.Message);
			}
			context.Sm("OAuthAccessToken", request.HC());
			// ExpiresIn comes from the expires_in entry of request.Hq(), with "0" as the second
			// argument to ValueHelper.G.
			context.Sm("ExpiresIn", ValueHelper.G((string)request.Hq().H("expires_in"), "0"));
			context.pm();
		}
	}
}
