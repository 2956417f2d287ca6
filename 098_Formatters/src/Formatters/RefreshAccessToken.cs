/*
 * Exchanges a refresh token for a new access token with a form-encoded POST to the OAuth token
 * endpoint, sent without authentication. WriteTokens copies the new access token, refresh token,
 * expiry and portal id from the response into one output row.
 */
using System;
using System.Management;
using System.Web;

namespace Formatters
{
    internal class RefreshAccessToken : OperationBase, ICommand, IOperationInfo
    {
		public void Execute(ConnectionHandle rm)
        {
            this.Initialize(rm);

            string url = HubSpotEndpoints.getUrl(HubSpotEndpoints.HubSpotObjectType.OAuthToken);
            // All three values go in the query string: client_id from the connection, and the
            // refresh token from the OAuthRefreshToken parameter.
            url += "?client_id=" + Connection.GetAttr("oauth_client_id");
            url += "&refresh_token=" + rm.getParameter("OAuthRefreshToken");
            url += "&grant_type=refresh_token";
            Connection.SetAttr("requesttype", "POST");
            Connection.SetAttr("contenttype", "application/x-www-form-urlencoded");
			Connection.SetAttr("url", url);
			Connection.SetAttr("repeatelement", HubSpotEndpoints.getRepeatElement(HubSpotEndpoints.HubSpotObjectType.OAuthToken));
			// The request carries no access token, since the refresh token in the URL stands in
			// for it.
			Connection.SetAttr("requiresauthentication", "false");

            rm.executeCommand(new RequestExecutor(), Connection, this);
        }

		public string GetDescription()
		{
			LogBuilder sb = new LogBuilder();
            sb.Append("<rsb:info                     desc='Executes a request against Hubspot.'>");
            sb.Append("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            sb.Append("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            sb.Append("</rsb:info>");

			String xml = sb.ToString();

			return (xml);
		}

        /// <summary>
        /// Snake-case response fields map to output columns, e.g. expires_in becomes ExpiresIn.
        /// </summary>
        public void WriteTokens(ConnectorAttributes t)
        {
            Context.setValue("OAuthAccessToken", t.GetAttr("access_token"));
            Context.setValue("OAuthRefreshToken", t.GetAttr("refresh_token"));
            Context.setValue("ExpiresIn", t.GetAttr("expires_in"));
            Context.setValue("PortalId", t.GetAttr("portal_id"));
            Context.saveRow();
        }
    }
}
