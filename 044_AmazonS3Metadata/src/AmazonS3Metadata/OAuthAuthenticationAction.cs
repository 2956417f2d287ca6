/*
 * Refreshes an OAuth token for a SharePoint site and saves the new tokens. Execute derives the
 * host and realm from "siteURL" and builds the token URL from TokenUrlFormat with the realm. It
 * sets the client id and resource parameters, sends the refresh request and stores the tokens. If
 * a FlattenException occurs, the response body is parsed as JSON with this action as handler. An
 * exception raised while reading or parsing that body causes the original exception to be thrown
 * instead.
 */
using System;

namespace AmazonS3Metadata
{
    internal class OAuthAuthenticationAction : ActionBase, IAuthenticatedAction
    {
        public void Execute(IActionContext input)
        {
            OAuthRequest request = OAuthTokenHelper.CreateRequest(input);
            try
            {
                request.SetGrantType("refresh");
                string host = OAuthTokenHelper.GetHostName(input.GetInput("siteURL"));
                string realm = OAuthTokenHelper.GetRealm(input, input.GetInput("siteURL"));
                // Host and realm are both looked up before either check, and the host is checked
                // first.
                if (ResponseDecoder.IsNullOrEmpty(host))
                {
                    throw new FlattenException("SharePoint Exception", "Retrieving SharePoint host name failed.");
                }
                if (ResponseDecoder.IsNullOrEmpty(realm))
                {
                    throw new FlattenException("SharePoint Exception", "Retrieving SharePoint realm failed.");
                }
                request.SetTokenUrl(ResponseDecoder.Format(OAuthTokenHelper.TokenUrlFormat, new string[] { realm }));
                KeyDictionary parameters = new KeyDictionary();
                // For example, a client_id of "abc" and a realm of "r1" give "abc@r1". The
                // resource becomes ClientPrincipal + "/h@r1" for host "h".
                parameters.Put("client_id", input.GetInput("client_id") + "@" + realm);
                parameters.Put("resource", string.Concat(OAuthTokenHelper.ClientPrincipal, "/", host, "@", realm));
                request.SetParameters(parameters);
                request.SetRefreshToken(input.GetInput("oauthrefreshtoken"));
                HttpRequestSender.Send(request, input, true, 0);
                OAuthTokenHelper.SaveTokens(input, request);
            }
            catch (FlattenException ex)
            {
                // If the body parses without throwing, the original exception is not rethrown and
                // Execute returns normally.
                try
                {
                    string response = request.GetResponseText();
                    JsonResponseReader reader = new JsonResponseReader(input);
                    reader.SetHandler(this);
                    reader.Parse(response);
                }
                catch (Exception)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Reads "message" from the current record and throws it with code "500". The text goes
        /// through the catalog lookup, so an untranslated message stays as given.
        /// </summary>
        public void ThrowServiceError(IActionContext output)
        {
            string message = output.GetCurrentRecord().GetValue("message");
            throw ErrorMessages.CreateException("500", message);
        }

        public void ReceiveResponse(StringCollection<IPropertyBag> response)
        {
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }
    }
}
