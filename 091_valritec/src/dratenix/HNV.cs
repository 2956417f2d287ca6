/*
 * Gets a WS-Trust security token from the login.microsoftonline.com RST2.srf endpoint and passes
 * the reply to g. Mq checks the settings, fills J from setting i when J is empty, and then calls
 * Authenticate. Authenticate picks the STS endpoint h from setting P, falling back to the default
 * address, and derives J from K if J is still empty. When h is the default endpoint,
 * RequestSecurityToken embeds a UsernameToken with the escaped credentials directly. For any other
 * h, it first sends a federation request to h through HSo and uses its b output as the
 * credentials. The issue request itself always goes to the default endpoint. Mq then writes Q, W,
 * G, o and r into settings and calls Fa.
 */
using System.Security;

namespace dratenix {
    internal class HNV : HNo, JC {

        private void RequestSecurityToken(string user, string password, string endpoint, string federationEndpoint)
        {
            // timestamps[0] and timestamps[1] fill Created and Expires; the template appends "Z"
            // to each, so these strings carry no zone suffix of their own.
            string[] timestamps = HKC.x();
            string credentials = "";
            HSo federation;
            string federationRequest;
            string federationResponse;
            string response;
            // An empty federationEndpoint selects the direct username and password path;
            // Authenticate passes "" exactly when h is the default endpoint.
            if (HWT.SK(federationEndpoint))
            {
                credentials = string.Format(UsernameTokenTemplate, SecurityElement.Escape(user), SecurityElement.Escape(password));
            }
            else
            {
                federation = new HSo();
                // The literal "urn:federation:MicrosoftOnline" is passed to S together with the
                // credentials and the federation endpoint, and the reply is handed back to the
                // same HSo through n before b is read.
                federationRequest = federation.S(user, password, "urn:federation:MicrosoftOnline", federationEndpoint);
                federationResponse = HKC.D(cce, (HSW)null, federationEndpoint, federationRequest);
                federation.n(federationResponse);
                credentials = federation.b;
            }
            HIT httpSettings = cce;
            string address = endpoint;
            string template = SecurityTokenRequestTemplate;
            // Placeholder mapping: {0} Created, {1} Expires, {2} credentials block, {3} MessageID
            // GUID, {4} the AppliesTo address taken from J, and {5} the To header, which is the
            // endpoint being posted to.
            object[] args = new object[6];
            args[0] = timestamps[0];
            args[1] = timestamps[1];
            args[2] = credentials;
            // A new GUID is made for each call, so each request carries its own MessageID.
            args[3] = System.Guid.NewGuid().ToString();
            args[4] = this.J;
            args[5] = endpoint;
            response = HKC.D(httpSettings, (HSW)null, address, string.Format(template, args));
            this.g(response);
        }

        private void Authenticate(HMb settings, string user, string password)
        {
            h = settings.NM(HSf.P);
            if (HWT.SK(h))
            {
                h = "https://login.microsoftonline.com/RST2.srf";
            }
            // J is derived from K only when neither an earlier value nor setting i supplied it.
            if (HWT.SK(this.J))
            {
                this.J = HNo.u(this.K);
            }
            if (HWT.SK(this.J) || HWT.SK(h))
            {
                throw HNW.R("CoreException", "The urnAddress or stsEndpoint could not be obtained.", new object[0]);
            }
            if (h.ToLower().StartsWith("https://login.microsoftonline.com/RST2.srf".ToLower()))
            {
                this.RequestSecurityToken(user, password, h, "");
            }
            else
            {
                // On the federation path, the roles swap: h becomes the federation endpoint and
                // the token request still goes to the default address.
                this.RequestSecurityToken(user, password, "https://login.microsoftonline.com/RST2.srf", h);
            }
        }

        public void Mq(HMb settings)
        {
            this.u(settings);
            string url = settings.NM(HSf.k);
            string user;
            string password;
            string[] timestamps;

            if (HWT.SK(url))
            {
                throw HNW.R("CoreException", "The URL attribute is null or empty.", new object[0]);
            }
            this.K = HNo.L(null, url);
            user = settings.NM(HSf.T);
            password = settings.NM(HSf.f);
            if (HWT.SK(user))
            {
                throw HNW.R("CoreException", "The user attribute is null or empty", new object[0]);
            }
            if (HWT.SK(password))
            {
                throw HNW.R("CoreException", "The password attribute is null or empty", new object[0]);
            }
            timestamps = HKC.x();
            G = timestamps[1];
            // Setting i is used only when J is empty, so a J that is already set takes precedence.
            if (HWT.SK(this.J) && !HWT.SK(settings.NM(HSf.i)))
            {
                this.J = settings.NM(HSf.i);
            }
            this.Authenticate(settings, user, password);
            settings.hO(HSf.Yx, Q);
            settings.hO(HSf.YT, this.W);
            settings.hO(HSf.YP, G);
            settings.hO(HSf.Yk, this.o);
            settings.hO(HSf.Yf, r);
            settings.Fa();
        }

        // Fields
        private static string UsernameTokenTemplate = "\n            <o:UsernameToken u:Id=\"uuid-14bed392-2320-44ae-859d-fa4ec83df57a-1\">\n                <o:Username>{0}</o:Username>\n                <o:Password\n                    Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{1}</o:Password>\n            </o:UsernameToken>";
        private static string SecurityTokenRequestTemplate = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"\n    xmlns:a=\"http://www.w3.org/2005/08/addressing\"\n    xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">\n    <soap:Header>\n        <a:Action soap:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue\n        </a:Action>\n        <a:MessageID>urn:uuid:{3}\n        </a:MessageID>\n        <a:ReplyTo>\n            <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n        </a:ReplyTo>\n        <a:To soap:mustUnderstand=\"1\">{5}\n        </a:To>\n        <o:Security soap:mustUnderstand=\"1\"\n            xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n            <u:Timestamp u:Id=\"_0\">\n                <u:Created>{0}Z</u:Created>\n                <u:Expires>{1}Z</u:Expires>\n            </u:Timestamp>{2}\n        </o:Security>\n    </soap:Header>\n    <soap:Body>\n        <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">\n            <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n                <a:EndpointReference>\n                    <a:Address>{4}</a:Address>\n                </a:EndpointReference>\n            </wsp:AppliesTo>\n            <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue\n            </t:RequestType>\n        </t:RequestSecurityToken>\n    </soap:Body>\n</soap:Envelope>";
    }
}
