/*
 * Builds SOAP 1.2 messages with WS-Security headers, posts them, and turns the replies back into
 * plain XML. The first constructor takes the five login parts from Bns and derives a signature key
 * and an encryption key from a base key; d then uses it to request a security context token. The
 * second constructor takes stored context values and is used with W, which under the "WSS" setting
 * first rebuilds the base key from client and issuer entropy. Both paths reserialize the body
 * through the parser callbacks (G, u, Qb) into output. They sign the addressing headers, timestamp
 * and body through BuildSignature and BuildReference, encrypt the signature and the body, and hand
 * the filled envelope to Post. Post sends it and unwraps the reply through c. Message ID,
 * timestamp and nonces are set once in each constructor and reused by every message the instance
 * builds.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using System.Security.Authentication;

namespace dpp230u
{
    class BnC : WX
    {
        /// <summary>
        /// Passed as the label to every key derivation in this class, including the decryption key
        /// in c.
        /// </summary>
        private static Byte[] emptyLabel = new Byte[] { };
        private static string nonce = "871CjXAloRv/Q3hUnom80A==";
        // Entropy String
        private static string clientEntropy = "8Rjj2T3WDZn1ePMQzymso7mDOHKzHsdCTQ4TBf6Li8g=";
        /// <summary>
        /// Placeholders are {0} for the reference URI and {1} for its digest. BuildSignature fills
        /// one copy per signed part to build the emitted Signature element.
        /// </summary>
        private static string referenceTemplate = "<Reference URI=\"{0}\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>{1}</DigestValue></Reference>";
        /// <summary>
        /// Placeholders are {0} for the concatenated references, {1} for the signature value and
        /// {2} for the u:Id of the derived-key token that KeyInfo points at.
        /// </summary>
        private static string signatureTemplate = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#{2}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo></Signature>";
        /// <summary>
        /// The timestamp format has millisecond precision and a literal trailing Z.
        /// CreateTimestamps passes it with true to rW.H.
        /// </summary>
        public static string Q = "yyyy-MM-dd'T'HH:mm:ss.fffZ";
        /// <summary>
        /// Placeholders are {0} message ID, {1} target URL, {2} timestamp ID, {3}/{4}
        /// created/expires, {5} context token u:Id, {6} identifier, {7}/{8} signature/encryption
        /// nonce, {9} encrypted signature and {10} encrypted body. The u:Ids _2, _4 to _7 and _0
        /// must match the references and key ID that d signs with. Token _0 declares Length 24, the
        /// byte size of the 192-bit signature key.
        /// </summary>
        private static string tokenRequestTemplate = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_4\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/SCT</a:Action><a:MessageID u:Id=\"_5\">{0}</a:MessageID><a:ReplyTo u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_7\">{1}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{2}\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"_0\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{7}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"_1\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Nonce>{8}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_3\"/><e:DataReference URI=\"#_8\"/></e:ReferenceList><e:EncryptedData Id=\"_8\" Type=\"http://www.w3.org/2001/04/xmlenc#Element\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference><o:Reference URI=\"#_1\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{9}</e:CipherValue></e:CipherData></e:EncryptedData></o:Security></s:Header><s:Body u:Id=\"_2\"><e:EncryptedData Id=\"_3\" Type=\"http://www.w3.org/2001/04/xmlenc#Content\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#_1\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{10}</e:CipherValue></e:CipherData></e:EncryptedData></s:Body></s:Envelope>";

        // Properties for generating soap request string
        private byte[] baseKey;
        /// <summary>
        /// securityContext is the base used to build derived-key token IDs ("-9", "-10") and the
        /// Context attribute ("-1"). tokenId marks whether replies are decrypted in Post.
        /// </summary>
        private string tokenId, securityContext, identifier, issuerEntropy, url, action, requestBody, messageId, timestampId;
        private string[] timestamps;
        private byte[] signatureNonce, encryptionNonce, signatureKey, encryptionKey;
        /// <summary>
        /// Qb stores an append failure here instead of throwing, and Reserialize throws it once
        /// parsing returns.
        /// </summary>
        private string parseError = "";
        private Bnm keyDerivation;
        /// <summary>
        /// Buffer that the parser callbacks write the reserialized XML into. It is never cleared by
        /// the shown code.
        /// </summary>
        private BBB output = new BBB();
        /// <summary>
        /// Holds digest strings in the order BuildReference adds them. BuildSignature reads them
        /// back by the same index.
        /// </summary>
        private Bda digests;
        private pWp parser;
        /// <summary>
        /// Number of parser namespace declarations already written by G. Only declarations past
        /// this count are emitted, so each is written once.
        /// </summary>
        private int namespaceCount = 0;
        private Xd connection;

        /// <summary>
        /// Expects at least five parts: [0] decoded by YW.nl into the base key, [1] token ID, [2]
        /// identifier, and [4] the context with its last "-1" removed. Nonces must exist before
        /// DeriveKeys, and keyDerivation must be built from baseKey first.
        /// </summary>
        public BnC(string[] parts, string serviceUrl, Xd conn)
        {
            connection = conn;
            baseKey = YW.nl(parts[0]);
            tokenId = parts[1];
            identifier = parts[2];
            url = serviceUrl;
            securityContext = this.StripContextSuffix(parts[4]);
            NewMessageId();
            this.NewTimestamp();
            keyDerivation = new Bnm(baseKey);
            this.InitNonces();
            DeriveKeys();
            digests = new Bda();
        }

        /// <summary>
        /// Sets no keys. Under WSS, W derives them from issuerEntropy before use; without WSS, no
        /// keys are needed.
        /// </summary>
        public BnC(string serviceUrl, string soapAction, string body, string context, string contextIdentifier, string entropy, string contextTokenId)
        {
            url = serviceUrl;
            action = soapAction;
            requestBody = body;
            securityContext = context;
            identifier = contextIdentifier;
            tokenId = contextTokenId;
            issuerEntropy = entropy;
            NewMessageId();
            this.NewTimestamp();
            this.InitNonces();
            digests = new Bda();
        }

        /// <summary>
        /// A fresh urn:uuid message ID is used in both the signed MessageID part and the envelope,
        /// so both stay equal.
        /// </summary>
        private void NewMessageId()
        {
            this.messageId = ("urn:uuid:" + System.Guid.NewGuid().ToString());
        }

        /// <summary>
        /// The "uuid-" ID is both the Timestamp u:Id in the header and the last signed reference,
        /// so the two must be set together.
        /// </summary>
        private void NewTimestamp()
        {
            this.timestampId = ("uuid-" + System.Guid.NewGuid().ToString());
            this.timestamps = CreateTimestamps();
        }

        /// <summary>
        /// Two independent 16-byte random nonces. They are sent base64-encoded in the derived-key
        /// token Nonce elements next to the keys derived from them.
        /// </summary>
        private void InitNonces()
        {
            this.signatureNonce = new Byte[16];
            this.encryptionNonce = new Byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(this.signatureNonce);
                rng.GetBytes(this.encryptionNonce);
            }
        }

        /// <summary>
        /// Requires keyDerivation and both nonces. 192 bits gives the 24-byte signature key
        /// matching Length 24 in the header; 256 bits gives the key for the aes256-cbc data.
        /// </summary>
        private void DeriveKeys()
        {
            this.signatureKey = keyDerivation.i(emptyLabel, this.signatureNonce, 192);
            encryptionKey = keyDerivation.i(emptyLabel, this.encryptionNonce, 256);
        }

        /// <summary>
        /// Passes the index of the last "-1" as the end bound to Bdz.X. d later appends "-1" again
        /// when writing the Context attribute.
        /// </summary>
        private string StripContextSuffix(string value)
        {
            int end = value.LastIndexOf("-1");
            string context = Bdz.X(value, 0, end);
            return context;
        }

        /// <summary>
        /// Returns the processed reply from Post. Any failure, including one from Post, is
        /// rewrapped with the URL and action in the message.
        /// </summary>
        protected internal string W(dms f)
        {
            try
            {
                string body = this.Reserialize(requestBody);
                string header;
                string envelopeBody;
                // The value of f.NG("") chooses between the signed and encrypted envelope and the
                // plain unsigned one.
                if (YW.QK(f.NG(""), "WSS"))
                {
                    Byte[] serverEntropy = YW.nl(issuerEntropy);
                    Byte[] clientKey = YW.nl(clientEntropy);
                    Bnz keyGenerator = new Bnz(clientKey);
                    // A 256-bit base key is derived from the client entropy as key and the server
                    // entropy as seed. Each WSS call rebuilds keyDerivation and both keys from it,
                    // reusing the nonces from the constructor.
                    baseKey = keyGenerator.R(new Byte[0], serverEntropy, 256, 0);
                    keyDerivation = new Bnm(baseKey);
                    DeriveKeys();
                    // Entry i names the u:Id of signedParts[i]. The IDs must equal the u:Id values
                    // in the header and body formats below, or the digests will not match the sent
                    // elements.
                    String[] references = new String[] { "#_0", "#_2", "#_3", "#_4", "#_5", "#" + this.timestampId };
                    String[] signedParts = new String[]
                    {
                        "<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\">" + Canonicalize(body) + "</s:Body>",
                        "<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\" s:mustUnderstand=\"1\">" + action + "</a:Action>",
                        "<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_3\">" + this.messageId + "</a:MessageID>",
                        "<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>",
                        "<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\" s:mustUnderstand=\"1\">" + url + "</a:To>",
                        "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"" + this.timestampId + "\"><u:Created>" + this.timestamps[0] + "</u:Created><u:Expires>" + this.timestamps[1] + "</u:Expires></u:Timestamp>"
                    };
                    // The key ID securityContext + "-9" is the u:Id given as {8} to the signature
                    // derived-key token in the header.
                    string signature = BuildSignature(references, signedParts, securityContext + "-9");
                    // Separate fresh random IVs are used for the signature and for the body of
                    // each message.
                    Byte[] iv = new Byte[16];
                    Byte[] signatureIv = new Byte[16];
                    Byte[] signatureBytes = YW.qb(signature);
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(signatureIv);
                        rng.GetBytes(iv);
                    }
                    string encryptedSignature = YF.H(YW.qb(signature), signatureIv, encryptionKey);
                    string encryptedBody = YF.H(YW.qb(body), iv, encryptionKey);
                    // Placeholders {8} and {10} are the "-9" signature and "-10" encryption token
                    // IDs, and {9}/{11} their nonces. The ReferenceList points at _1 (the body)
                    // and _6 (the encrypted signature) as defined in this string and the body
                    // below.
                    header = string.Format(
                        "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_2\">{0}</a:Action><a:MessageID u:Id=\"_3\">{1}</a:MessageID><a:ReplyTo u:Id=\"_4\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_5\">{2}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{3}\"><u:Created>{4}</u:Created><u:Expires>{5}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{6}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{7}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"{8}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{6}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{9}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"{10}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{6}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Nonce>{11}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_1\"/><e:DataReference URI=\"#_6\"/></e:ReferenceList><e:EncryptedData Id=\"_6\" Type=\"http://www.w3.org/2001/04/xmlenc#Element\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference><o:Reference URI=\"#{10}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{12}</e:CipherValue></e:CipherData></e:EncryptedData></o:Security></s:Header>",
                        action, this.messageId, url, this.timestampId, this.timestamps[0], this.timestamps[1],
                        tokenId, identifier, securityContext + "-9", Convert.ToBase64String(this.signatureNonce), securityContext + "-10", Convert.ToBase64String(this.encryptionNonce), encryptedSignature);
                    // The encrypted body names the "-10" token, so the receiver uses the
                    // encryption key to decrypt it.
                    envelopeBody = string.Format(
                        "<s:Body u:Id=\"_0\"><e:EncryptedData Id=\"_1\" Type=\"http://www.w3.org/2001/04/xmlenc#Content\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#{0}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{1}</e:CipherValue></e:CipherData></e:EncryptedData></s:Body></s:Envelope>",
                        securityContext + "-10", encryptedBody);
                }
                else
                {
                    // Without WSS, the addressing headers and the reserialized body are sent
                    // as-is, with no Security header.
                    header = string.Format(
                        "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" ><s:Header><a:Action s:mustUnderstand=\"1\">{0}</a:Action><a:MessageID>{1}</a:MessageID><a:ReplyTo><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\">{2}</a:To></s:Header>",
                        action, this.messageId, url);
                    envelopeBody = "<s:Body>" + body + "</s:Body></s:Envelope>";
                }

                // The header and body strings are built so that their concatenation forms one
                // closed Envelope.
                String response = this.Post(f, header + envelopeBody);
                return response;
            }
            catch (Exception ex)
            {
                string[] message = new String[] { "Failed to post request to ", url, ", action ", action, ". Error message: ", YW.qI(ex) };
                throw new an(string.Concat(message));
            }
        }

        /// <summary>
        /// Sends the message and returns either the decrypted payload from c or the body content,
        /// depending on tokenId. On a transport error it always throws.
        /// </summary>
        private string Post(dms f, string message)
        {
            // The request options come from f. A proxy or connection setting from the connection,
            // when present, is applied on top.
            BO options = new BO(f.SC(), ha.Gu(f));
            if (connection != null && connection.eS() != null)
            {
                options.cW(connection.eS());
            }

            options.JE(url);
            options.Gh("application/soap+xml; charset=utf-8;");
            BV request = new BV(options);
            request.J(message);
            BI client = new BI();
            String response;
            try
            {
                response = client.V(request);
            }
            catch (Exception ex)
            {
                // The error reply body is read from the client after the failed send.
                response = client.Y();
                // Timeouts are rethrown at once without trying to parse the reply.
                if (YW.qI(ex).Contains("Timeout"))
                {
                    throw new an(ex);
                }

                try
                {
                    // c returns the Body content of a SOAP fault, and decrypts the reply when it
                    // carries an encrypted token.
                    response = c(response);
                }
                catch (Exception parseEx)
                {
                    throw new an("Parse error response failed: " + YW.qI(parseEx));
                }
                finally
                {
                    // Runs whether or not parsing succeeded, so Bnn.R always sees the error
                    // response.
                    Bnn.R(f, response, false);
                }

                // The fault's detail message becomes the thrown text, so this path never returns a
                // value.
                pY faultReader = new pY(null, response);
                faultReader.J("/Fault/Detail/ExceptionDetail/Message");
                string faultMessage = faultReader.n();
                throw new an("Server Error: " + faultMessage);
            }
            finally
            {
                // Releases the request on both the success path and the error path.
                request.q();
            }

            string contentType = request.n();
            String result = null;
            // The check applies only when f.NG("") returns null. A reply whose content type lacks
            // "xml" then throws a "500" error.
            if ((contentType == null || !contentType.ToLower().Contains("xml")) && f.NG("") == null)
            {
                throw WE.c("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { contentType });
            }

            // When tokenId is set, the reply is treated as encrypted and goes through c. Otherwise
            // only the content under the SOAP Body is returned.
            if (!YW.AW(tokenId))
            {
                result = c(response);
            }
            else
            {
                pY reader = new pY(null, response);
                result = reader.B("/s:Envelope/s:Body/");
            }

            return result;
        }

        // Get Security Token
        protected internal string d(dms f)
        {
            try
            {
                // Context re-appends the "-1" that the constructor stripped. KeySize 256 matches
                // the 256-bit base key that W later rebuilds from the issuer entropy.
                string tokenRequest = "<RequestSecurityToken Context=\"" + securityContext + "-1\" xmlns=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"><TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</TokenType><RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</RequestType><Entropy><BinarySecret Type=\"http://schemas.xmlsoap.org/ws/2005/02/trust/Nonce\">" + clientEntropy + "</BinarySecret></Entropy><KeySize>256</KeySize></RequestSecurityToken>";
                tokenRequest = this.Reserialize(tokenRequest);
                // These IDs match the u:Id values in tokenRequestTemplate: _2 body, _4 Action, _5
                // MessageID, _6 ReplyTo, _7 To, plus the timestamp.
                string[] references = new String[] { "#_2", "#_4", "#_5", "#_6", "#_7", "#" + this.timestampId };
                string[] signedParts = new String[]
                {
                    "<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\">" + Canonicalize(tokenRequest) + "</s:Body>",
                    "<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\" s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/SCT</a:Action>",
                    "<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\">" + this.messageId + "</a:MessageID>",
                    "<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>",
                    "<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_7\" s:mustUnderstand=\"1\">" + url + "</a:To>",
                    "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"" + this.timestampId + "\"><u:Created>" + this.timestamps[0] + "</u:Created><u:Expires>" + this.timestamps[1] + "</u:Expires></u:Timestamp>"
                };
                // "_0" is the u:Id of the signature derived-key token in tokenRequestTemplate.
                string signature = BuildSignature(references, signedParts, "_0");
                Byte[] iv = new byte[16];
                Byte[] signatureIv = new byte[16];
                Byte[] signatureBytes = YW.qb(signature);
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(signatureIv);
                    rng.GetBytes(iv);
                }
                // Needs the keys set by DeriveKeys, so d works only with an instance built by the
                // first constructor.
                string encryptedSignature = YF.H(YW.qb(signature), signatureIv, encryptionKey);
                string encryptedBody = YF.H(YW.qb(tokenRequest), iv, encryptionKey);
                string message = string.Format(tokenRequestTemplate, this.messageId, url, this.timestampId, this.timestamps[0], this.timestamps[1],
                                tokenId, identifier, Convert.ToBase64String(this.signatureNonce), Convert.ToBase64String(this.encryptionNonce), encryptedSignature, encryptedBody);
                string response = this.Post(f, message);
                return response;
            }
            catch (Exception ex)
            {
                throw new an("Get Security Token failed: " + YW.qI(ex));
            }
        }

        /// <summary>
        /// The signature value is built over SignedInfo written with explicit end tags, the form
        /// exclusive canonicalization produces. The emitted copy uses the self-closing templates
        /// instead. references and parts are read by the same index, so parts must have at least as
        /// many entries as references.
        /// </summary>
        private string BuildSignature(string[] references, string[] parts, string keyId)
        {
            // A fresh Bda is used so the digests read back below start at index 0 for this
            // signature.
            digests = new Bda();
            try
            {
                string signedInfo = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
                for (int index = 0; index < references.Length; index++)
                {
                    signedInfo = signedInfo + this.BuildReference(parts[index], references[index]);
                }

                signedInfo = signedInfo + "</SignedInfo>";
                Byte[] signedInfoBytes = YW.qb(signedInfo);
                // The SignedInfo bytes and signatureKey go to YF.n, and YW.nG encodes the result
                // as the SignatureValue.
                Byte[] hash = YF.n(signedInfoBytes, this.signatureKey);
                string signatureValue = YW.nG(hash);
                string referenceList = "";
                for (int index = 0; index < references.Length; index++)
                {
                    // The digest at index i was added by BuildReference for references[i], so the
                    // emitted references carry the digests that were signed.
                    referenceList = referenceList + string.Format(referenceTemplate, references[index], digests.H(index).ToString());
                }

                string signature = string.Format(signatureTemplate, referenceList, signatureValue, keyId);
                return signature;
            }
            catch (Exception ex)
            {
                throw new an("Build signature failed, error message: " + YW.qI(ex));
            }
        }

        /// <summary>
        /// Both values come from one rW instance, with expires taken from created and advanced by
        /// rW.B(5). The pair therefore shares a single clock reading.
        /// </summary>
        private static string[] CreateTimestamps()
        {
            rW created = rW.W();
            rW expires = new rW(created.XK());
            expires.B(5);
            string[] result = new String[] { created.H(Q, true), expires.H(Q, true) };
            return result;
        }

        /// <summary>
        /// The first R call sets exclusive canonicalization; the second passes the XML and returns
        /// the transformed text.
        /// </summary>
        private static string Canonicalize(string xml)
        {
            pWa transform = new pWa();
            transform.R("TransformOptions=EXC_C14N");
            string result = transform.R("Transform=" + xml);
            return result;
        }

        // Re-serialize the request body
        private string Reserialize(string xml)
        {
            xml = xml.Replace("</soap:Body>", "");
            xml = xml.Replace("<soap:Body>", "");
            xml = xml.Replace("</soap:Envelope>", "");
            string result;
            try
            {
                parser = new pWp(this);
                parser.E(false);
                parser.SE(xml);
                // Append errors caught in Qb do not stop the parser, so they are raised here after
                // parsing finishes.
                if (!YW.AW(parseError)) throw new an(parseError);
                result = output.ToString();
            }
            catch (Exception ex)
            {
                throw new an(ex);
            }

            return result;
        }

        /// <summary>
        /// YF.O hashes the part's bytes and YW.nG encodes the hash. The digest is recorded in
        /// digests at the next index and embedded in a Reference with explicit end tags.
        /// </summary>
        private string BuildReference(string part, string uri)
        {
            try
            {
                Byte[] hash = YF.O(YW.qb(part));
                string digest = YW.nG(hash);
                digests.Add(digest);
                string reference = "<Reference URI=\"" + uri + "\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>" + digest + "</DigestValue></Reference>";
                return reference;
            }
            catch (Exception)
            {
                throw new an("Build HTTP Xml Digest failed");
            }
        }

        // Extract response
        protected internal string c(string f)
        {
            try
            {
                string prefix = "s";
                pY reader = new pY(null, f);
                for (int index = 0; index < reader.bw(); index++)
                {
                    if ("http://www.w3.org/2003/05/soap-envelope".Equals(reader.LL(index)))
                    {
                        prefix = reader.LR(index);
                        break;
                    }
                }

                // A second derived-key token carries the nonce for the response's encryption key.
                if (reader.n("/Envelope/Header/Security/DerivedKeyToken[2]/Nonce"))
                {
                    reader.J("/Envelope/Header/Security/DerivedKeyToken[2]/Nonce");
                    string responseNonce = reader.n();
                    reader.J("/Envelope/Body/EncryptedData/CipherData/CipherValue");
                    Byte[] cipher = YW.nl(reader.n());
                    Byte[] iv = new byte[16];
                    // The first 16 bytes of the cipher value are taken as the IV, and the full
                    // cipher array is passed to YF.O with it.
                    BdW.c(cipher, 0, iv, 0, 16);
                    // The decryption key is derived like the encryption key: 256 bits from the
                    // current keyDerivation with the empty label and the reply's nonce.
                    Byte[] key = keyDerivation.i(emptyLabel, YW.nl(responseNonce), 256);
                    string plain = YF.O(cipher, iv, key);
                    return plain;
                }

                if (reader.n("/Envelope/Body/Fault"))
                {
                    string fault = reader.B("/Envelope/" + prefix + ":Body");
                    return fault;
                }

                throw new an("Decrypt response message failed.");
            }
            catch (Exception)
            {
                throw new an("Decrypt response message failed.");
            }
        }

        protected internal string Y()
        {
            string f = securityContext;
            return f;
        }

        /// <summary>
        /// Returns tokenId up to its last "-", the bound passed to Bdz.X.
        /// </summary>
        protected internal string W()
        {
            int end = tokenId.LastIndexOf("-");
            string result = Bdz.X(tokenId, 0, end);
            return result;
        }

        /// <summary>
        /// Parser text callback that appends character data to output. A failure is stored in
        /// parseError for Reserialize instead of being thrown.
        /// </summary>
        public void Qb(string text)
        {
            try
            {
                output.Mj(text);
            }
            catch (Exception ex)
            {
                parseError = YW.qI(ex);
            }
        }

        /// <summary>
        /// This callback and the other empty ones below add nothing to output, so their parse
        /// events are left out of the reserialized XML.
        /// </summary>
        public void Qf(string f)
        {
        }

        /// <summary>
        /// Elements reported as empty were already closed with "/&gt;" by G, so only non-empty
        /// elements get an end tag.
        /// </summary>
        public void u(string uri, string localName, string name, bool isEmpty)
        {
            if (isEmpty)
            {
                return;
            }

            output.Mj("</").Mj(name).Mj(">");
        }

        public void QQ(string f)
        {
        }

        public void fM(int f, string g)
        {
        }

        public void fS(string f, string[] g)
        {
        }

        public void QK(string f)
        {
        }

        public void Qe(string f)
        {
        }

        public void QC(string f)
        {
        }

        public void fa(string f, string g)
        {
        }

        /// <summary>
        /// Writes the start tag with the qualified name and each attribute, prefixed when the
        /// parser reports a prefix. Any namespace declarations not yet written follow, then "/&gt;"
        /// or "&gt;".
        /// </summary>
        public void G(string uri, string localName, string name, bool isEmpty)
        {
            output.Mj("<").Mj(name);
            int attributeCount = parser.J();
            for (int index = 0; index < attributeCount; index++)
            {
                output.Mj(" ");
                string attributePrefix = parser.J(index);
                if (!attributePrefix.Equals(""))
                {
                    output.Mj(attributePrefix).Mj(":");
                }

                output.Mj(parser.l(index));
                output.Mj("=\"");
                output.Mj(parser.d(index));
                output.Mj("\"");
            }

            int declarationCount = parser.R();
            if (declarationCount > namespaceCount)
            {
                // Only declarations beyond namespaceCount are written, and the counter is then
                // advanced to the parser's total.
                for (int index = namespaceCount; index < declarationCount; index++)
                {
                    output.Mj(" ").Mj("");
                    string namespacePrefix = parser.U(index);
                    if (!namespacePrefix.Equals(""))
                    {
                        output.Mj(":").Mj(namespacePrefix);
                    }

                    output.Mj("=\"").Mj(parser.g(index)).Mj("\"");
                }

                namespaceCount = declarationCount;
            }

            if (isEmpty)
            {
                output.Mj("/>");
                return;
            }

            output.Mj(">");
        }

        public void fI(string f, string g)
        {
        }
    }
}
