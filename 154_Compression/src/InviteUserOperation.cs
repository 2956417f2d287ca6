/*
 * Sends a Microsoft Graph invitation for one email address and returns the invitation's
 * identifiers as a single output row. Execute reads the connection's Azure environment (GLOBAL
 * when unset) and its OAuth access token, requires UserEmailAddress and RedirectURL, posts a JSON
 * body to the invitations endpoint and parses the reply.
 */
namespace Compression {
    internal class InviteUserOperation : IRequestPart {
        public void Execute(IRequestContext a) {
            DriverConnection connection = (DriverConnection)a.GetObject("connection");
            string environment = StringUtil.DefaultIfEmpty(connection.GetProperty("AzureEnvironment"), "GLOBAL");
            string url = CloudEndpoints.GetGraphBase(environment) + "v1.0/invitations";
            string emailAddress = a.GetInput("UserEmailAddress");
            string redirectUrl = a.GetInput("RedirectURL");
            string accessToken = connection.GetProperty("OAuthAccessToken");
            if (StringUtil.IsNullOrEmpty(emailAddress)) {
                throw OperationException.CreateError("500", "Column {0} is required", new object[] { "UserEmailAddress" });
            }
            if (StringUtil.IsNullOrEmpty(redirectUrl)) {
                throw OperationException.CreateError("500", "Column {0} is required", new object[] { "RedirectURL" });
            }
            // The request uses the context's HTTP settings, JSON for both content type and accept,
            // and the access token as a bearer authorization header.
            HttpRequest request = new HttpRequest(a.GetContext(), UriFormatter.GetHttpSettings(a));
            request.SetContentType("application/json");
            request.SetAccept("application/json");
            request.SetAuthorization("Bearer " + accessToken);
            JsonBuilder body = new JsonBuilder();
            // The body holds invitedUserEmailAddress and inviteRedirectUrl, both written as text
            // values under the json root path.
            body.Set("/json/invitedUserEmailAddress", emailAddress, ValueKindTable<ValueKind>.Text);
            body.Set("/json/inviteRedirectUrl", redirectUrl, ValueKindTable<ValueKind>.Text);
            request.SetUrl(url);
            ContentKind content = new ContentKind(request, false);
            content.SetBody(body.ToString());
            string response = null;
            // The content is closed in finally, so it is released even when sending throws.
            try {
                response = new HttpSender().Send(content, "POST");
            } finally {
                content.Close();
            }
            // Each output defaults to an empty string and is replaced only when its path exists in
            // the reply, so a reply missing some fields still yields a row.
            string id = "";
            string redeemUrl = "";
            string invitedUserId = "";
            JsonReader reader = new JsonReader();
            reader.SetJson(true);
            reader.Load(response);
            reader.Parse();
            if (reader.HasPath("/json/id")) {
                reader.MoveTo("/json/id");
                id = StringUtil.Decode(reader.GetValue(), true);
            }
            if (reader.HasPath("/json/inviteRedeemUrl")) {
                reader.MoveTo("/json/inviteRedeemUrl");
                redeemUrl = StringUtil.Decode(reader.GetValue(), true);
            }
            if (reader.HasPath("/json/invitedUser/id")) {
                reader.MoveTo("/json/invitedUser/id");
                invitedUserId = StringUtil.Decode(reader.GetValue(), true);
            }
            // Success is set to True whenever execution reaches this point, whichever ids were
            // found.
            a.SetOutput("Success", "True");
            a.SetOutput("Id", id);
            a.SetOutput("ReedemURL", redeemUrl);
            a.SetOutput("InvitedUserId", invitedUserId);
            a.CommitRow();
        }

        public string GetOperationName() {
            return "";
        }
    }
}
