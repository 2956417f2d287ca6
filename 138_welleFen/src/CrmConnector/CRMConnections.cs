/*
 * Authenticates a connector context against a CRM server in four ways. Each way is a class that
 * derives from EndpointBuilder and implements IConnector through one Authenticate method. Every
 * Authenticate calls S(context), rejects an empty URL, user or password, sets A from
 * EndpointBuilder.d and sets F from the second entry of ConnectorBase.y(). It then runs its own
 * login step and writes crf, cre, F, crd and n back through aR before calling Ks. The SPNEGO class
 * keeps one part of a split reply, the discovery class fills crf from a SOAP ticket reply, the
 * online class sends a WS-Trust issue request, and the direct class has no login step.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;
using System.Security.Cryptography;

namespace CrmConnector
{
    class SpnegoAuthenticator : EndpointBuilder, IConnector
    {
        /// <summary>
        /// Builds a SOAP client from the context settings plus the given user and password, gets
        /// crd, and stores its fourth ';'-separated part in F. This overwrites the F that
        /// Authenticate set just before the call.
        /// </summary>
        private void Login(ConnectorContext context, string user, string password)
        {
            // Declared outside the try and set to null so the finally block can tell whether a
            // client was ever constructed.
            SoapClient client = null;
            string serviceUrl, logFile;
            int verbosity;
            ClientSettings settings;
            int index;
            SoapClient localClient;
            string recordFile, connectionId;
            string[] parts;
            try
            {
                serviceUrl = A + "/XRMServices/2011/Organization.svc";
                logFile = context.no(AttributeNames.jS);
                verbosity = StringUtil.m(context.no(AttributeNames.jz), 0);
                settings = context.Ke();
                // Setting user, password and authscheme after this call means these three values
                // replace whatever the context settings held for the same keys.
                StringUtil.UH(context.KR(), settings, false);
                settings.Io("user", user);
                settings.Io("password", password);
                settings.Io("authscheme", "none");
                client = new SoapClient(settings);
                client.G("application/soap+xml");
                client.O(serviceUrl);
                // Each indexed "internalconfig" value is handed to client.V in index order before
                // crd is read. A count of zero skips the loop.
                for (index = 0; index < context.nI("internalconfig"); index++)
                {
                    client.V(context.aM("internalconfig", index));
                }

                if (StringUtil.Na(context.no("")))
                {
                    crd = client.V("SpnegoSecurityData");
                }
                else
                {
                    // A second client built from context.KR() is used for this branch, and E is
                    // called on it right after f() returns.
                    localClient = new SoapClient(context.KR());
                    localClient.P();
                    crd = localClient.f();
                    localClient.E();
                }
                recordFile = context.no("RecordToFile");
                // crd is written to the named file only when a RecordToFile value is present.
                if (!StringUtil.Na(recordFile))
                {
                    StringUtil.L(crd, recordFile);
                }

                // The trace line is written only when verbosity is at least 3 and a log file name
                // was given. A verbosity value that StringUtil.m cannot turn into a number falls
                // to its default of 0, so nothing is traced.
                if (verbosity >= 3 && logFile != null)
                {
                    connectionId = context.no("connectionid");
                    TraceLogger.P(logFile).r(3, "[Connection: " + connectionId + "] SPNEGO DATA received.");
                }

                parts = StringUtil.Ux(crd, ";");
                // The reply must split into exactly five parts. For "a;b;c;d;e" F becomes "d",
                // while four or six parts throw.
                if (parts.Length != 5)
                {
                    throw ExceptionFactory.u("CoreException", "Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.");
                }

                F = parts[3];
            }
            catch (System.Exception ex)
            {
                throw ExceptionFactory.u("CoreException", "Failed to login CRM Server: {0}", new object[]
                {
                    StringUtil.bU(ex)
                });
            }
            finally
            {
                // Runs on success and failure alike, so E is called on the main client even when a
                // later step throws.
                if (client != null)
                {
                    client.E();
                }
            }
        }

        /// <summary>
        /// Validation happens before Login, so a missing URL, user or password fails without any
        /// client being built. The context is only updated after Login returns without throwing.
        /// </summary>
        public void Authenticate(ConnectorContext context)
        {
            S(context);

            string url = context.no(AttributeNames.Q);
            if (StringUtil.Na(url))
            {
                throw ExceptionFactory.u("CoreException", "The URL attribute is null or empty.");
            }

            // The organization is derived from the Q and M attributes and passed to
            // EndpointBuilder.d. The other three authenticators pass null here.
            string organization = EndpointBuilder.L(context.no(AttributeNames.Q), context.no(AttributeNames.M));
            A = EndpointBuilder.d(organization, url);
            string user = context.no(AttributeNames.c);
            string password = context.no(AttributeNames.v);
            if (StringUtil.Na(user))
            {
                throw ExceptionFactory.u("CoreException", "The user attribute is null or empty");
            }

            if (StringUtil.Na(password))
            {
                throw ExceptionFactory.u("CoreException", "The password attribute is null or empty");
            }

            string[] timestamps = ConnectorBase.y();
            F = timestamps[1];
            this.Login(context, user, password);
            // Five values are written back, and Ks is called only after all of them are set.
            context.aR(AttributeNames.TU, crf);
            context.aR(AttributeNames.Tc, cre);
            context.aR(AttributeNames.Tx, F);
            context.aR(AttributeNames.TQ, crd);
            context.aR(AttributeNames.Tv, n);
            context.Ks();
        }
    }

    /// <summary>
    /// Shares the validation and write-back sequence of the other authenticators, but nothing runs
    /// between setting F and writing the values. crf, cre, crd and n therefore hold whatever they
    /// already held.
    /// </summary>
    class DirectAuthenticator : EndpointBuilder, IConnector
    {
        public void Authenticate(ConnectorContext context)
        {
            S(context);
            string url = context.no(AttributeNames.Q);
            if (StringUtil.Na(url))
            {
                throw ExceptionFactory.u("CoreException", "The URL attribute is null or empty.");
            }

            A = EndpointBuilder.d(null, url);
            string user = context.no(AttributeNames.c);
            string password = context.no(AttributeNames.v);
            if (StringUtil.Na(user))
            {
                throw ExceptionFactory.u("CoreException", "The user attribute is null or empty");
            }

            if (StringUtil.Na(password))
            {
                throw ExceptionFactory.u("CoreException", "The password attribute is null or empty");
            }

            string[] timestamps = ConnectorBase.y();
            F = timestamps[1];
            context.aR(AttributeNames.TU, crf);
            context.aR(AttributeNames.Tc, cre);
            context.aR(AttributeNames.Tx, F);
            context.aR(AttributeNames.TQ, crd);
            context.aR(AttributeNames.Tv, n);
            context.Ks();
        }
    }

    class DiscoveryTicketAuthenticator : EndpointBuilder, IConnector
    {
        /// <summary>
        /// Placeholder order differs from the element order: {0} is the user, {1} the password and
        /// {2} the organization.
        /// </summary>
        private static string TicketRequestTemplate = @"
<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
   <soap:Body>
      <Execute xmlns=""http://schemas.microsoft.com/crm/2007/CrmDiscoveryService"">
         <Request xsi:type=""RetrieveCrmTicketRequest"">
            <OrganizationName>{2}</OrganizationName>
            <UserId>{0}</UserId>
            <Password>{1}</Password>
         </Request>
      </Execute>
   </soap:Body>
</soap:Envelope>";

        /// <summary>
        /// Appends the discovery service path, adding a slash first when the base lacks one. Bases
        /// "srv" and "srv/" therefore both give
        /// "srv/mscrmservices/2007/SPLA/CrmDiscoveryService.asmx".
        /// </summary>
        private string GetDiscoveryServiceUrl(string baseUrl)
        {
            bool endsWithSlash = baseUrl.EndsWith("/");
            if (!endsWithSlash)
            {
                baseUrl += "/";
            }

            string serviceUrl = baseUrl + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";
            return serviceUrl;
        }

        /// <summary>
        /// Sends a ticket request to the discovery service built from A and stores the CrmTicket
        /// element of the reply in crf.
        /// </summary>
        private void RetrieveTicket(string user, string password, string organization)
        {
            // Each value is XML-escaped before insertion, so characters such as '<' or '&' in a
            // password do not break the envelope.
            string request = string.Format(TicketRequestTemplate,
                System.Security.SecurityElement.Escape(user),
                System.Security.SecurityElement.Escape(password),
                System.Security.SecurityElement.Escape(organization));
            string response = ConnectorBase.t(cpc, (SecureMessageBuilder)null, GetDiscoveryServiceUrl(A), request, "text/xml");
            XmlResultSet result = new XmlResultSet();
            // The path is registered with V before f parses the reply, and then read back with c.
            // The same path string is used in both places.
            result.V("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
            result.f(response);
            crf = result.c("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
        }

        public void Authenticate(ConnectorContext context)
        {
            S(context);
            string url = context.no(AttributeNames.Q);
            if (StringUtil.Na(url))
            {
                throw ExceptionFactory.u("CoreException", "The URL attribute is null or empty.");
            }

            A = EndpointBuilder.d(null, url);
            string user = context.no(AttributeNames.c);
            string password = context.no(AttributeNames.v);
            if (StringUtil.Na(user))
            {
                throw ExceptionFactory.u("CoreException", "The user attribute is null or empty");
            }

            if (StringUtil.Na(password))
            {
                throw ExceptionFactory.u("CoreException", "The password attribute is null or empty");
            }

            string[] timestamps = ConnectorBase.y();
            F = timestamps[1];
            // The organization is computed from the Q and M attributes in the same way as in the
            // SPNEGO class, but here it goes only into the ticket request and not into A.
            this.RetrieveTicket(user, password, EndpointBuilder.L(context.no(AttributeNames.Q), context.no(AttributeNames.M)));
            context.aR(AttributeNames.TU, crf);
            context.aR(AttributeNames.Tc, cre);
            context.aR(AttributeNames.Tx, F);
            context.aR(AttributeNames.TQ, crd);
            context.aR(AttributeNames.Tv, n);
            context.Ks();
        }
    }

    class OnlineTrustAuthenticator : EndpointBuilder, IConnector
    {
        /// <summary>
        /// Used only in the non-federated case, where it becomes placeholder {2} of the token
        /// request inside the Security header.
        /// </summary>
        private static string UsernameTokenTemplate = @"
            <o:UsernameToken u:Id=""uuid-14bed392-2320-44ae-859d-fa4ec83df57a-1"">
                <o:Username>{0}</o:Username>
                <o:Password
                    Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText"">{1}</o:Password>
            </o:UsernameToken>";

        /// <summary>
        /// Placeholders: {0} and {1} are the created and expiry times (a "Z" suffix is appended in
        /// the template), {2} the security token, {3} a message id, {4} the AppliesTo address and
        /// {5} the To address.
        /// </summary>
        private static string TokenRequestTemplate = @"
<soap:Envelope xmlns:soap=""http://www.w3.org/2003/05/soap-envelope""
    xmlns:a=""http://www.w3.org/2005/08/addressing""
    xmlns:u=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
    <soap:Header>
        <a:Action soap:mustUnderstand=""1"">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue
        </a:Action>
        <a:MessageID>urn:uuid:{3}
        </a:MessageID>
        <a:ReplyTo>
            <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>
        </a:ReplyTo>
        <a:To soap:mustUnderstand=""1"">{5}
        </a:To>
        <o:Security soap:mustUnderstand=""1""
            xmlns:o=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"">
            <u:Timestamp u:Id=""_0"">
                <u:Created>{0}Z</u:Created>
                <u:Expires>{1}Z</u:Expires>
            </u:Timestamp>{2}
        </o:Security>
    </soap:Header>
    <soap:Body>
        <t:RequestSecurityToken xmlns:t=""http://schemas.xmlsoap.org/ws/2005/02/trust"">
            <wsp:AppliesTo xmlns:wsp=""http://schemas.xmlsoap.org/ws/2004/09/policy"">
                <a:EndpointReference>
                    <a:Address>{4}</a:Address>
                </a:EndpointReference>
            </wsp:AppliesTo>
            <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue
            </t:RequestType>
        </t:RequestSecurityToken>
    </soap:Body>
</soap:Envelope>";

        /// <summary>
        /// An empty federationUrl selects a plain username token. Otherwise a token obtained from
        /// federationUrl through SecurityTokenBuilder is placed in the header, and the issue
        /// request always goes to stsUrl.
        /// </summary>
        private void RequestToken(string user, string password, string stsUrl, string federationUrl)
        {
            string[] timestamps = ConnectorBase.y();
            string securityToken = "";
            bool isFederated = !StringUtil.Na(federationUrl);
            if (!isFederated)
            {
                securityToken = string.Format(UsernameTokenTemplate,
                    System.Security.SecurityElement.Escape(user),
                    System.Security.SecurityElement.Escape(password));
            }
            else
            {
                SecurityTokenBuilder tokenBuilder = new SecurityTokenBuilder();
                string federationRequest = tokenBuilder.x(user, password, "urn:federation:MicrosoftOnline", federationUrl);
                string federationResponse = ConnectorBase.y(cpc, (SecureMessageBuilder)null, federationUrl, federationRequest);
                tokenBuilder.N(federationResponse);
                securityToken = tokenBuilder.I;
            }

            ClientSettings settings = cpc;
            string targetUrl = stsUrl;
            string template = TokenRequestTemplate;
            // A fresh Guid gives each request its own MessageID. K fills the AppliesTo address and
            // stsUrl the To address.
            object[] arguments = new object[]
            {
                timestamps[0],
                timestamps[1],
                securityToken,
                System.Guid.NewGuid().ToString(),
                K,
                stsUrl
            };
            string response = ConnectorBase.y(settings, (SecureMessageBuilder)null, targetUrl, string.Format(template, arguments));
            N(response);
        }

        /// <summary>
        /// Chooses the token service address and K, then picks direct or federated token requests
        /// from the address.
        /// </summary>
        private void Login(ConnectorContext context, string user, string password)
        {
            // An empty x attribute falls back to the built-in service address.
            a = context.no(AttributeNames.x);
            bool missing = StringUtil.Na(a);
            if (missing)
            {
                a = "https://login.microsoftonline.com/RST2.srf";
            }

            // K is derived from A only when Authenticate has not already set it from the w
            // attribute, so an explicit value wins.
            missing = StringUtil.Na(K);
            if (missing)
            {
                K = EndpointBuilder.c(A);
            }

            missing = (StringUtil.Na(K) || StringUtil.Na(a));
            if (missing)
            {
                throw ExceptionFactory.u("CoreException", "The urnAddress or stsEndpoint could not be obtained.");
            }

            // The comparison is case-insensitive and uses a prefix match, so an address differing
            // only in case or with extra trailing text still counts as the default.
            bool isDefaultSts = a.ToLower().StartsWith("https://login.microsoftonline.com/RST2.srf".ToLower());
            if (isDefaultSts)
            {
                RequestToken(user, password, a, "");
            }
            else
            {
                // Any other address is treated as a federation endpoint, and the built-in address
                // becomes the service that issues the final token.
                RequestToken(user, password, "https://login.microsoftonline.com/RST2.srf", a);
            }
        }

        public void Authenticate(ConnectorContext context)
        {
            S(context);
            string url = context.no(AttributeNames.Q);
            if (StringUtil.Na(url))
            {
                throw ExceptionFactory.u("CoreException", "The URL attribute is null or empty.");
            }

            A = EndpointBuilder.d(null, url);
            string user = context.no(AttributeNames.c);
            string password = context.no(AttributeNames.v);
            if (StringUtil.Na(user))
            {
                throw ExceptionFactory.u("CoreException", "The user attribute is null or empty");
            }

            if (StringUtil.Na(password))
            {
                throw ExceptionFactory.u("CoreException", "The password attribute is null or empty");
            }

            string[] timestamps = ConnectorBase.y();
            F = timestamps[1];
            // Copies the w attribute into K only when K is empty and the attribute is present,
            // before Login looks at K.
            if (StringUtil.Na(K) && !StringUtil.Na(context.no(AttributeNames.w)))
            {
                K = context.no(AttributeNames.w);
            }

            this.Login(context, user, password);
            context.aR(AttributeNames.TU, crf);
            context.aR(AttributeNames.Tc, cre);
            context.aR(AttributeNames.Tx, F);
            context.aR(AttributeNames.TQ, crd);
            context.aR(AttributeNames.Tv, n);
            context.Ks();
        }
    }
}
