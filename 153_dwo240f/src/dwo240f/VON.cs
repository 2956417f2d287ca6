/*
 * Obtains an OAuth 2.0 access token for SharePoint. U configures a JfC from context inputs, and
 * VOr reuses U too. Exec derives the host with c and the realm with l from siteURL, points the
 * token request at the realm-based template, and adds client_id and resource parameters before
 * running JfB.d. It then writes the results through t. l finds the realm by sending a Bearer
 * request to the site and reading the realm from the WWW-Authenticate response header.
 */
using dwo240f;

namespace dwo240f
{
    using DNf = MelmeTro.RSBException;
    using J = MelmeTro.RSBOperation;
    using Vf = MelmeTro.RSBContext;

    /// <summary>
    /// SharePoint Online
    /// </summary>
    internal class VON : J
    {
        /// <summary>
        /// The single {0} placeholder is filled with the realm returned by l.
        /// </summary>
        protected internal static string TokenUrlTemplate = "https://accounts.accesscontrol.windows.net/{0}/tokens/OAuth/2";

        protected internal static string SharePointPrincipalId = "00000003-0000-0ff1-ce00-000000000000";

        /// <summary>
        /// Init object.
        /// </summary>
        public static JfC U(Vf context)
        {
            // VOr's Exec also calls U before adding scope and response_type, so changes here
            // affect both the token flow and the authorization URL flow.
            JfC oauth = JfC.bM(context);
            oauth.i("2.0");
            oauth.v(context.GetInput("siteurl") + "/_layouts/oauthauthorize.aspx");
            oauth.R(context.GetInput("CallbackUrl"));
            oauth.kQ("SharePoint Authorization Successful!");
            oauth.ko("SharePoint Authorization Failed!");
            oauth.b(context.GetInput("access_token_url"));
            JfC result = oauth;
            return result;
        }

        public static void t(Vf context, JfC oauth)
        {
            // Exec calls t only after JfB.d. The refresh_token and expires_in entries are cast to
            // string, so an entry of any other type throws InvalidCastException.
            context.SetOutput("OAuthAccessToken", oauth.XL());
            context.SetOutput("OAuthRefreshToken", (string)oauth.XM().S("refresh_token"));
            context.SetOutput("ExpiresIn", (string)oauth.XM().S("expires_in"));
            context.PushItem();
        }

        /// <summary>
        /// get information overview of the data connector command with all parameters
        /// </summary>
        public string Info()
        {
            string info = "";
            return info;
        }

        /// <summary>
        /// Run SharePoint Online - based on OAuth2
        /// </summary>
        public void Exec(Vf context)
        {
            JfC oauth = U(context);

            // The realm is looked up before the host name is checked, so l's network request is
            // made even when the host check then fails.
            string hostName = c(context.GetInput("siteURL"));
            string realm = l(context, context.GetInput("siteURL"));

            if (LA.Gh(hostName))
            {
                throw new MelmeTro.RSBException("SharePoint Exception", "Retrieving SharePoint host name failed.");
            }

            if (LA.Gh(realm))
            {
                throw new MelmeTro.RSBException("SharePoint Exception", "Retrieving SharePoint realm failed.");
            }

            oauth.U(LA.EV(TokenUrlTemplate, new string[] { realm }));

            JAC parameters = new JAC();
            // For example, client id abc, host h and realm r give client_id abc@r and resource as
            // the principal id followed by /h@r.
            parameters.j("client_id", context.GetInput("client_id") + "@" + realm);
            parameters.j("resource", SharePointPrincipalId + "/" + hostName + "@" + realm);

            oauth.JR(parameters);

            JfB.d(oauth, context, true, 1);

            t(context, oauth);
        }

        protected internal static string c(string url)
        {
            string host;
            int index = url.IndexOf("//");
            if (index != -1)
            {
                int colonIndex = url.IndexOf(':', index + 2);
                int slashIndex = url.IndexOf('/', index + 2);
                if (colonIndex == -1)
                {
                    host = slashIndex == -1 ? JqD.H(url, index + 2) : JqD.Q(url, index + 2, slashIndex);
                }
                else
                {
                    host = JqD.Q(url, index + 2, slashIndex);
                }
            }
            else
            {
                // An input without "//" yields null, which Exec tests with LA.Gh before building
                // the resource string.
                host = null;
            }
            return host;
        }

        protected internal static string l(Vf context, string siteUrl)
        {
            MelmeTro.RSBItem item = context.CreateItem();
            LA.bP(context.GetInputItem(), item, false);
            VJ request = new VJ(item, IO.cQ(context));
            Ju call = new Ju(request);

            try
            {
                // The request carries the Bearer scheme without a token. Any exception from the
                // call is swallowed, so the response headers below are still read.
                request.Q("Bearer");
                request.jQ(siteUrl);
                call.c();
            }
            catch (System.Exception)
            {
            }

            // Parsing response.
            JAC headers = call.x();
            JAN headerNames = headers.H();

            string authenticateHeader = null;
            string realm = null;

            // Each matching header overwrites authenticateHeader, so when several match, the last
            // one read is used.
            while (headerNames.Tq())
            {
                string headerName = (string)headerNames.TA();

                if (LA.NL("www-authenticate", headerName))
                {
                    authenticateHeader = (string)headers.S(headerName);
                }
            }

            if (!LA.Gh(authenticateHeader))
            {
                // Only a comma-separated piece that starts exactly with "Bearer realm=" is taken,
                // and a later matching piece replaces an earlier one.
                string[] parts = JqD.j(authenticateHeader, ",");
                if (parts != null && parts.Length > 0)
                {
                    for (int i = 0; i < parts.Length; i++)
                    {
                        string part = parts[i];
                        if (part.StartsWith("Bearer realm="))
                        {
                            // 13 is the length of "Bearer realm=", so the offset lands just past
                            // the "=". For a quoted value such as "abc" with its quotes (length
                            // 5), the bounds passed to JqD.Q are 1 and 4.
                            realm = JqD.H(part, 13);
                            if (realm.StartsWith("\""))
                            {
                                realm = JqD.Q(realm, 1, realm.Length - 1);
                            }
                        }
                    }
                }
            }

            // realm stays null when there is no matching header or piece; Exec then tests it with
            // LA.Gh and throws its realm error.
            string result = realm;
            return result;
        }
    }
}
