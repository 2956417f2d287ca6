/*
 * Signs a connection in through a WS-Trust token service and stores the results on that
 * connection. Qh checks the URL, user and password, sets f, and stores the expiry timestamp in l.
 * It then fills Q from the connection if Q is still empty and calls Authenticate. Authenticate
 * chooses the token service endpoint and whether a federation step comes first.
 * RequestSecurityToken builds the SOAP issue request, posts it and passes the reply to n.
 * Authenticate depends on Qh having set f first, because Q may be derived from f.
 */
using System;

using ralriRen;
	
namespace ralriRen {
  internal class BnB : Bxn, wT {
    /// <summary>
    /// Fragment for the security header: {0} is the user and {1} the password, both XML-escaped by
    /// the caller, and the password type is plain text.
    /// </summary>
    private static string usernameTokenTemplate = "\n            <o:UsernameToken u:Id=\"uuid-14bed392-2320-44ae-859d-fa4ec83df57a-1\">\n                <o:Username>{0}</o:Username>\n                <o:Password\n                    Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{1}</o:Password>\n            </o:UsernameToken>";
    /// <summary>
    /// Placeholders are {0} Created, {1} Expires, {2} the security header fragment, {3} the message
    /// GUID, {4} the AppliesTo address and {5} the To address; a literal Z follows each timestamp,
    /// so the values must not carry their own zone suffix.
    /// </summary>
    private static string issueRequestTemplate = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"\n    xmlns:a=\"http://www.w3.org/2005/08/addressing\"\n    xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">\n    <soap:Header>\n        <a:Action soap:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue\n        </a:Action>\n        <a:MessageID>urn:uuid:{3}\n        </a:MessageID>\n        <a:ReplyTo>\n            <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n        </a:ReplyTo>\n        <a:To soap:mustUnderstand=\"1\">{5}\n        </a:To>\n        <o:Security soap:mustUnderstand=\"1\"\n            xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n            <u:Timestamp u:Id=\"_0\">\n                <u:Created>{0}Z</u:Created>\n                <u:Expires>{1}Z</u:Expires>\n            </u:Timestamp>{2}\n        </o:Security>\n    </soap:Header>\n    <soap:Body>\n        <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">\n            <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n                <a:EndpointReference>\n                    <a:Address>{4}</a:Address>\n                </a:EndpointReference>\n            </wsp:AppliesTo>\n            <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue\n            </t:RequestType>\n        </t:RequestSecurityToken>\n    </soap:Body>\n</soap:Envelope>";
    private void RequestSecurityToken(string user, string password, string stsEndpoint, string federationEndpoint) {
      // Index 0 becomes Created and index 1 becomes Expires in the envelope.
      string[] timestamps = BPd.o();
      string securityToken = "";
      // An empty federation endpoint means the username token is used directly; otherwise a
      // federation round trip produces the header fragment.
      if (BYn.kj(federationEndpoint)) {
        // Escaping stops characters such as & or < in credentials from breaking the XML.
        securityToken = string.Format(usernameTokenTemplate, System.Security.SecurityElement.Escape(user), System.Security.SecurityElement.Escape(password));
      } else {
        BPn federation = new BPn();
        string federationRequest = federation.B(user, password, "urn:federation:MicrosoftOnline", federationEndpoint);
        string federationResponse = BPd.U(I, null, federationEndpoint, federationRequest);
        // The reply must be fed back into the same BPn before V is read.
        federation.B(federationResponse);
        securityToken = federation.V;
      }
      BTA settings = I;
      string endpoint = stsEndpoint;
      string template = issueRequestTemplate;
      object[] args = new object[6];
      args[0] = timestamps[0];
      args[1] = timestamps[1];
      args[2] = securityToken;
      // Each call sends a fresh message id.
      args[3] = System.Guid.NewGuid().ToString();
      // Authenticate has already checked that Q is non-empty.
      args[4] = this.Q;
      args[5] = stsEndpoint;
      string response = BPd.U(settings, null, endpoint, string.Format(template, args));
      n(response);
    }
    private void Authenticate(BuM connection, string user, string password) {
      // c falls back to the fixed token service URL when the connection gives no value.
      c = connection.bQ(InputNames.r);
      if (BYn.kj(c)) {
        c = "https://login.microsoftonline.com/RST2.srf";
      }
      if (BYn.kj(this.Q)) {
        this.Q = Bxn.e(f);
      }
      // An empty Q is still possible if neither the connection nor Bxn.e(f) supplied one.
      if (BYn.kj(this.Q) || BYn.kj(c)) {
        throw Bni.i("CoreException", "The urnAddress or stsEndpoint could not be obtained.");
      }
      // Case-insensitive prefix test; for example, a c in upper case with a query string appended
      // still counts as the default service and needs no federation. Any other c is used as the
      // federation endpoint, and the request still goes to the default service.
      if (c.ToLower().StartsWith("https://login.microsoftonline.com/RST2.srf".ToLower())) {
        RequestSecurityToken(user, password, c, "");
      } else {
        RequestSecurityToken(user, password, "https://login.microsoftonline.com/RST2.srf", c);
      }
    }
    public void Qh(BuM connection) {
      x(connection);
      string url = connection.bQ(InputNames.m);
      if (BYn.kj(url)) {
        throw Bni.i("CoreException", "The URL attribute is null or empty.");
      }
      f = Bxn.U(null, url);
      string user = connection.bQ(InputNames.A);
      string password = connection.bQ(InputNames.N);
      if (BYn.kj(user)) {
        throw Bni.i("CoreException", "The user attribute is null or empty");
      }
      if (BYn.kj(password)) {
        throw Bni.i("CoreException", "The password attribute is null or empty");
      }
      string[] timestamps = BPd.o();
      l = timestamps[1];
      // A Q that is already set wins over the connection's value.
      if (BYn.kj(this.Q) && !BYn.kj(connection.bQ(InputNames.v))) {
        this.Q = connection.bQ(InputNames.v);
      }
      Authenticate(connection, user, password);
      // The values gathered during authentication are copied onto the connection before YG is
      // called.
      connection.mu(InputNames.WB, cld);
      connection.mu(InputNames.WA, G);
      connection.mu(InputNames.Wr, l);
      connection.mu(InputNames.Wm, a);
      connection.mu(InputNames.WN, this.H);
      connection.YG();
    }
  }
}
