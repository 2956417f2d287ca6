/*
 * Builds, signs, encrypts and posts WS-Security SOAP 1.2 messages that use a security context
 * token and derived keys, and decrypts the replies. t sends the request for a context token, using
 * keys derived in the array constructor. W derives a base key from the shared secret and the
 * Entropy value, derives the signing and encryption keys again, and sends a caller-given action.
 * Both sign six message parts through BuildSignature, encrypt the signature and body with UA.A,
 * fill a template and pass it to Post, which sends it and decrypts the reply with c. The class is
 * also the parser callback target that ToCanonicalXml uses to rebuild request XML.
 */
using System;
using System.Windows.Forms;
namespace calneRen
{
    using System;
    using System.Security.Cryptography;
    using System.Xml;
    class TBm : EH
    {
        /// <summary>
        /// Every derivation here passes this empty label, so the TBU seed is the nonce alone.
        /// </summary>
        private static byte[] EmptyLabel = new byte[] { };
        private static string Nonce = "871CjXAloRv/Q3hUnom80A==";
        /// <summary>
        /// Sent as the client entropy in t's token request and used in W as the key for deriving
        /// the base key; both uses read this one constant.
        /// </summary>
        private static string Entropy = "8Rjj2T3WDZn1ePMQzymso7mDOHKzHsdCTQ4TBf6Li8g=";
        /// <summary>
        /// Reference form written into the emitted signature, with self-closing elements;
        /// BuildReference hashes an equivalent form that has explicit end tags.
        /// </summary>
        private static string ReferenceTemplate = "<Reference URI=\"{0}\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>{1}</DigestValue></Reference>";
        /// <summary>
        /// {0} holds the references, {1} the signature value, and {2} the id of the derived-key
        /// token whose key made that value.
        /// </summary>
        private static string SignatureTemplate = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#{2}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo></Signature>";
        /// <summary>
        /// {0} message id, {1} endpoint, {2} timestamp id, {3} and {4} created and expires, {5}
        /// context token id, {6} its identifier, {7} nonce of signing token _0 (24 bytes), {8}
        /// nonce of encryption token _1, {9} encrypted signature, {10} encrypted body. The u:Id
        /// values _2 and _4 to _7 must match the ids hashed in t.
        /// </summary>
        private static string TokenRequestTemplate = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_4\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/SCT</a:Action><a:MessageID u:Id=\"_5\">{0}</a:MessageID><a:ReplyTo u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_7\">{1}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{2}\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"_0\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{7}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"_1\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Nonce>{8}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_3\"/><e:DataReference URI=\"#_8\"/></e:ReferenceList><e:EncryptedData Id=\"_8\" Type=\"http://www.w3.org/2001/04/xmlenc#Element\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference><o:Reference URI=\"#_1\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{9}</e:CipherValue></e:CipherData></e:EncryptedData></o:Security></s:Header><s:Body u:Id=\"_2\"><e:EncryptedData Id=\"_3\" Type=\"http://www.w3.org/2001/04/xmlenc#Content\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#_1\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{10}</e:CipherValue></e:CipherData></e:EncryptedData></s:Body></s:Envelope>";
        /// <summary>
        /// Header half of a request, left open after &lt;/s:Header&gt; so that RequestBodyTemplate
        /// can close the envelope. {8} and {10} name the signing and encryption derived-key tokens,
        /// which carry nonces {9} and {11}; {12} is the encrypted signature.
        /// </summary>
        private static string RequestHeaderTemplate = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_2\">{0}</a:Action><a:MessageID u:Id=\"_3\">{1}</a:MessageID><a:ReplyTo u:Id=\"_4\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_5\">{2}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{3}\"><u:Created>{4}</u:Created><u:Expires>{5}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{6}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{7}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"{8}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{6}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{9}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"{10}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{6}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Nonce>{11}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_1\"/><e:DataReference URI=\"#_6\"/></e:ReferenceList><e:EncryptedData Id=\"_6\" Type=\"http://www.w3.org/2001/04/xmlenc#Element\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference><o:Reference URI=\"#{10}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{12}</e:CipherValue></e:CipherData></e:EncryptedData></o:Security></s:Header>";
        /// <summary>
        /// {0} is the encryption key token id and {1} the encrypted body. Body id _0 must match the
        /// first digest reference in W.
        /// </summary>
        private static string RequestBodyTemplate = "<s:Body u:Id=\"_0\"><e:EncryptedData Id=\"_1\" Type=\"http://www.w3.org/2001/04/xmlenc#Content\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#{0}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{1}</e:CipherValue></e:CipherData></e:EncryptedData></s:Body></s:Envelope>";
        /// <summary>
        /// The key that both derived keys come from. One constructor sets it from values[0], and W
        /// computes it again.
        /// </summary>
        private byte[] baseKey;
        private string tokenId;
        /// <summary>
        /// Base for generated ids: t sends it with "-1" appended, and W uses "-9" and "-10" for its
        /// two key tokens.
        /// </summary>
        private string idPrefix;
        private string tokenIdentifier;
        private string sharedSecret;
        private string endpoint;
        private string action;
        private string requestXml;
        private string messageId;
        private string timestampId;
        /// <summary>
        /// Two entries, created and expires, each already formatted with the Z suffix.
        /// </summary>
        private string[] timestamps;
        /// <summary>
        /// Sixteen random bytes, sent in the message and used to derive the 24-byte signing key.
        /// </summary>
        private byte[] signatureNonce;
        /// <summary>
        /// Sixteen random bytes, sent in the message and used to derive the 32-byte encryption key.
        /// </summary>
        private byte[] encryptionNonce;
        private byte[] signatureKey;
        private byte[] encryptionKey;
        private TBE keyDerivation;
        /// <summary>
        /// Digest strings in reference order. BuildSignature replaces it on each call and reads
        /// entry j back for reference j.
        /// </summary>
        private TcS digests;
        /// <summary>
        /// Set by kC when converting a text chunk fails; ToCanonicalXml throws it once parsing
        /// ends.
        /// </summary>
        private string parseError = "";
        /// <summary>
        /// Text written by the parser callbacks over the life of the instance; ToCanonicalXml
        /// returns all of it.
        /// </summary>
        private TNG canonicalXml = new TNG();
        private EK xmlParser;
        /// <summary>
        /// How many in-scope namespace declarations i has already written, so that each index is
        /// emitted at most once.
        /// </summary>
        private int namespaceCount = 0;

        /// <summary>
        /// values[0] is the base key, values[1] the context token id, values[2] its identifier, and
        /// values[4] a context that StripSuffix turns into idPrefix. Keys are derived here, so t
        /// and c can run right after construction.
        /// </summary>
        public TBm(string[] values, string url)
        {
            this.baseKey = TSm.wS(values[0]);
            this.tokenId = values[1];
            this.tokenIdentifier = values[2];
            this.endpoint = url;
            this.idPrefix = this.StripSuffix(values[4]);
            this.NewMessageId();
            this.NewTimestamp();
            this.keyDerivation = new TBE(this.baseKey);
            this.LoadNonces();
            this.DeriveKeys();
            digests = new TcS();
        }

        /// <summary>
        /// Leaves baseKey, keyDerivation and both keys unset. W derives them from the secret before
        /// signing, and c relies on keyDerivation, so W must run first.
        /// </summary>
        public TBm(string url, string soapAction, string request, string prefix, string identifier, string secret, string id)
        {
            this.endpoint = url;
            this.action = soapAction;
            this.requestXml = request;
            this.idPrefix = prefix;
            this.tokenIdentifier = identifier;
            this.tokenId = id;
            this.sharedSecret = secret;
            this.NewMessageId();
            this.NewTimestamp();
            this.LoadNonces();
            digests = new TcS();
        }

        private void NewMessageId()
        {
            this.messageId = "urn:uuid:" + System.Guid.NewGuid().ToString();
        }

        private void NewTimestamp()
        {
            string[] strArray = GetTimestamps();
            // A fresh id per instance; W and t both use it for the u:Id and for the '#' digest
            // reference, so the two agree.
            this.timestampId = "uuid-" + System.Guid.NewGuid().ToString();
            this.timestamps = strArray;
        }

        private void LoadNonces()
        {
            this.signatureNonce = new byte[0x10];
            this.encryptionNonce = new byte[0x10];
            // Each nonce is 16 bytes from the system cryptographic generator, so every instance
            // gets new nonces.
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(this.signatureNonce);
                rng.GetBytes(this.encryptionNonce);
            }
        }

        private void DeriveKeys()
        {
            // 192 bits gives a 24-byte signing key, matching the Length 24 of the first
            // derived-key token in both templates. 256 bits gives the 32-byte key that aes256-cbc
            // needs.
            this.signatureKey = this.keyDerivation.m(EmptyLabel, this.signatureNonce, 0xc0);
            this.encryptionKey = this.keyDerivation.m(EmptyLabel, this.encryptionNonce, 0x100);
        }

        private string StripSuffix(string text)
        {
            // Keeps the text before the last "-1", through TNN.U(text, 0, num), which drops the
            // "-1" form that t appends to the token request Context.
            int num = text.LastIndexOf("-1");
            return TNN.U(text, 0, num);
        }

        protected internal string W(TdN context)
        {
            string response;
            try
            {
                // The shared secret becomes the seed and Entropy the key: 256 bits from offset 0
                // give the 32-byte base key.
                byte[] pwdBytes = TSm.wS(sharedSecret);
                byte[] entropyBytes = TSm.wS(Entropy);
                TBW derivation = new TBW(entropyBytes);
                this.baseKey = derivation.f(new byte[0], pwdBytes, 0x100, 0);
                this.keyDerivation = new TBE(this.baseKey);
                this.DeriveKeys();
                // The canonical request text is both hashed and encrypted, so the server decrypts
                // the same bytes it verifies.
                string xml = this.ToCanonicalXml(this.requestXml);
                // Ids match the u:Id values in the templates: _0 body, _2 Action, _3 MessageID, _4
                // ReplyTo, _5 To, then the timestamp. Each value element spells out the namespace
                // declarations that exclusive canonicalization puts on it, because the digest is
                // taken over this exact text.
                string[] digestElements = new string[] { "#_0", "#_2", "#_3", "#_4", "#_5", "#" + this.timestampId };
                string[] valueElements = new string[] { "<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\">" + Canonicalize(xml) + "</s:Body>", "<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\" s:mustUnderstand=\"1\">" + this.action + "</a:Action>", "<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_3\">" + this.messageId + "</a:MessageID>", "<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>", "<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\" s:mustUnderstand=\"1\">" + this.endpoint + "</a:To>", "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"" + this.timestampId + "\"><u:Created>" + this.timestamps[0] + "</u:Created><u:Expires>" + this.timestamps[1] + "</u:Expires></u:Timestamp>" };
                // Signs with the key of token idPrefix-9, which is the header token that carries
                // signatureNonce.
                string signatureString = this.BuildSignature(digestElements, valueElements, this.idPrefix + "-9");
                byte[] iv = new byte[0x10];
                byte[] signatureIv = new byte[0x10];
                byte[] signatureBytes = TSm.wK(signatureString);
                // Separate random 16-byte IVs for the signature and for the body.
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(signatureIv);
                    rng.GetBytes(iv);
                }
                string encryptedSignature = UA.A(TSm.wK(signatureString), signatureIv, this.encryptionKey);
                string encryptedBody = UA.A(TSm.wK(xml), iv, this.encryptionKey);
                // Order follows RequestHeaderTemplate placeholders {0} to {12}. idPrefix-10 is
                // also passed to the body template, so header and body point to the same
                // encryption key token.
                object[] objArray1 = new object[13] { this.action, this.messageId, this.endpoint, this.timestampId, this.timestamps[0], this.timestamps[1], this.tokenId, this.tokenIdentifier, this.idPrefix + "-9", Convert.ToBase64String(this.signatureNonce), this.idPrefix + "-10", Convert.ToBase64String(this.encryptionNonce), encryptedSignature };
                string header = string.Format(RequestHeaderTemplate, objArray1);
                string body = string.Format(RequestBodyTemplate, this.idPrefix + "-10", encryptedBody);
                // The header template leaves the envelope open, and the body template closes it,
                // so they are sent joined.
                response = this.Post(context, header + body);
            }
            catch (Exception exception)
            {
                // Any failure, including a server fault raised by Post, is thrown again with the
                // endpoint and action added.
                throw new TSG("Failed to post request to " + this.endpoint + ", action " + this.action + ". Error message: " + TSm.wy(exception));
            }
            return response;
        }

        private string Post(TdN context, string envelope)
        {
            TyG httpRequest = context.Nb();
            // Authentication is set to none after TSm.mg applies the context.Nd() settings, so
            // this value replaces whatever those settings chose.
            TSm.mg(context.Nd(), httpRequest, false);
            httpRequest.FL("authscheme", "none");
            TrS client = new TrS(httpRequest);
            client.K(this.endpoint);
            client.y(envelope);
            // SOAP 1.2 content type, matching the envelope namespace.
            client.W("application/soap+xml; charset=utf-8;");
            string xml;
            try
            {
                xml = client.x();
            }
            catch (Exception)
            {
                // When x throws, D supplies the error body. It is decrypted if possible and logged
                // through TBc.t, and then the Fault Detail message is thrown.
                xml = client.D();
                try
                {
                    xml = this.c(xml);
                }
                catch (Exception exception)
                {
                    throw new TSG("Parse error response failed: " + TSm.wy(exception));
                }
                finally
                {
                    // Runs even when decryption fails; in that case xml still holds the raw error
                    // body from D.
                    TBc.t(context, xml, false);
                }
                // Parses whichever text xml ended with, decrypted or raw.
                TrP parser = new TrP(null, xml);
                parser.v("/Fault/Detail/ExceptionDetail/Message");
                string errorMessage = parser.W();
                throw new TSG("Server Error: " + errorMessage);
            }
            finally
            {
                // The client is released on both the success path and the error path.
                client.t();
            }
            // A successful reply is always decrypted through c before it is returned.
            string decrypted = this.c(xml);
            return decrypted;
        }

        protected internal string t(TdN context)
        {
            string token;
            try
            {
                // Requests a 256-bit security context token. Context is idPrefix plus "-1", the
                // form StripSuffix strips, and the entropy is the same constant W later uses as a
                // key.
                string request = "<RequestSecurityToken Context=\"" + this.idPrefix + "-1\" xmlns=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"><TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</TokenType><RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</RequestType><Entropy><BinarySecret Type=\"http://schemas.xmlsoap.org/ws/2005/02/trust/Nonce\">" + Entropy + "</BinarySecret></Entropy><KeySize>256</KeySize></RequestSecurityToken>";
                request = this.ToCanonicalXml(request);
                // Token request ids are _2 body, _4 Action, _5 MessageID, _6 ReplyTo and _7 To,
                // plus the timestamp; they must match TokenRequestTemplate.
                string[] strArray = new string[] { "#_2", "#_4", "#_5", "#_6", "#_7", "#" + this.timestampId };
                string[] strArray2 = new string[] { "<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\">" + Canonicalize(request) + "</s:Body>", "<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\" s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/SCT</a:Action>", "<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\">" + this.messageId + "</a:MessageID>", "<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>", "<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_7\" s:mustUnderstand=\"1\">" + this.endpoint + "</a:To>", "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"" + this.timestampId + "\"><u:Created>" + this.timestamps[0] + "</u:Created><u:Expires>" + this.timestamps[1] + "</u:Expires></u:Timestamp>" };
                // Key id _0 is the derived-key token that carries signatureNonce, so the server
                // can derive the same 24-byte key.
                string signature = this.BuildSignature(strArray, strArray2, "_0");
                byte[] iv = new byte[0x10];
                byte[] signatureIv = new byte[0x10];
                byte[] signatureBytes = TSm.wK(signature);
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(signatureIv);
                    rng.GetBytes(iv);
                }
                string encryptedSignature = UA.A(TSm.wK(signature), signatureIv, this.encryptionKey);
                // Needs encryptionKey from the array constructor; the other constructor leaves it
                // unset until W runs.
                string encryptedBody = UA.A(TSm.wK(request), iv, this.encryptionKey);
                // Order follows TokenRequestTemplate placeholders {0} to {10}.
                object[] objArray1 = new object[11] { this.messageId, this.endpoint, this.timestampId, this.timestamps[0], this.timestamps[1], this.tokenId, this.tokenIdentifier, Convert.ToBase64String(this.signatureNonce), Convert.ToBase64String(this.encryptionNonce), encryptedSignature, encryptedBody };
                string envelope = string.Format(TokenRequestTemplate, objArray1);
                token = this.Post(context, envelope);
            }
            catch (Exception exception)
            {
                throw new TSG("Get Security Token failed: " + TSm.wy(exception));
            }
            return token;
        }

        private string BuildSignature(string[] ids, string[] elements, string keyId)
        {
            // A fresh list for each signature keeps digest j aligned with ids[j].
            this.digests = new TcS();
            try
            {
                // The hashed SignedInfo declares its namespace and uses explicit end tags. This
                // matches what exclusive canonicalization gives for the SignedInfo inside
                // SignatureTemplate, which takes its namespace from the enclosing Signature
                // element.
                string signInfo = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
                for (int i = 0; i < ids.Length; i++)
                {
                    signInfo += this.BuildReference(elements[i], ids[i]);
                }
                signInfo += "</SignedInfo>";
                byte[] signInfoBytes = TSm.wK(signInfo);
                // Keyed hash over the SignedInfo bytes with the 24-byte signing key, as the
                // hmac-sha1 signature method in the template states.
                byte[] signValue = UA.U(signInfoBytes, this.signatureKey);
                string signValueStr = TSm.wq(signValue);
                string references = "";
                // References are rebuilt from the stored digests in the template's self-closing
                // form, which canonicalizes to the same text that was signed.
                for (int j = 0; j < ids.Length; j++)
                {
                    references += string.Format(ReferenceTemplate, ids[j], this.digests.K(j).ToString());
                }
                string content = string.Format(SignatureTemplate, references, signValueStr, keyId);
                return content;
            }
            catch (Exception exception)
            {
                throw new TSG("Build signature failed, error message: " + TSm.wy(exception));
            }
        }

        private static string[] GetTimestamps()
        {
            string[] strArray = new string[2];
            TSA created = TSA.P();
            // Expiry is a fixed amount added to created.v(); both values are then formatted with
            // u.
            TSA expires = new TSA(created.v() + 3000000000L);
            // Z is added as a literal suffix, because the format in u ends at milliseconds.
            strArray[0] = created.TH(u) + "Z";
            strArray[1] = expires.TH(u) + "Z";

            return strArray;
        }

        protected internal string c(string response)
        {
            try
            {
                TrP parser = new TrP(null, response);
                // The second derived-key token in the reply gives the nonce of the key that
                // encrypted the body.
                parser.v("/Envelope/Header/Security/DerivedKeyToken[2]/Nonce");
                string clientNonce = parser.W();
                parser.v("/Envelope/Body/EncryptedData/CipherData/CipherValue");
                byte[] wrappedData = TSm.wS(parser.W());
                byte[] iv = new byte[0x10];
                // The first 16 bytes of the decoded cipher value are copied out as the IV, and the
                // whole array goes to UA.O.
                TcN.X(wrappedData, 0, iv, 0, 0x10);
                // Derived through the same keyDerivation as the outgoing keys, so it must be set,
                // by the array constructor or by W, before any reply arrives.
                byte[] key = this.keyDerivation.m(EmptyLabel, TSm.wS(clientNonce), 0x100);
                return UA.O(wrappedData, iv, key);
            }
            catch (Exception)
            {
                // Any parse, conversion or decryption error is reported as this one message.
                throw new TSG("Decrypt response message failed.");
            }
        }

        private static string Canonicalize(string xml)
        {
            Ey transformer = new Ey();
            // The option call comes first, so the transform that follows uses exclusive
            // canonicalization.
            transformer.K("TransformOptions=EXC_C14N");
            string ds = transformer.K("Transform=" + xml);
            return ds;
        }

        private string ToCanonicalXml(string xml)
        {
            // Removes the SOAP Body and Envelope end tags and the Body start tag before parsing.
            xml = xml.Replace("</soap:Body>", "");
            xml = xml.Replace("<soap:Body>", "");
            xml = xml.Replace("</soap:Envelope>", "");
            try
            {
                // This instance receives the parse events: i, Q and kC write the rebuilt XML into
                // canonicalXml.
                this.xmlParser = new EK(this);
                this.xmlParser.g(false);
                this.xmlParser.x(xml);
                // A text-conversion error recorded by kC during parsing is thrown here.
                if (!TSm.Pn(this.parseError)) throw new TSG(this.parseError);
                else return canonicalXml.ToString();
            }
            catch (Exception e)
            {
                throw new TSG(e);
            }
        }

        private string BuildReference(string element, string id)
        {
            try
            {
                // The digest from UA.P is recorded in call order so that BuildSignature can reuse
                // it when it rebuilds the references.
                byte[] hash = UA.P(TSm.wK(element));
                string str = TSm.wq(hash);
                this.digests.Add(str);
                string str2 = "<Reference URI=\"" + id + "\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>" + str + "</DigestValue></Reference>";
                return str2;
            }
            catch (Exception)
            {
                throw new TSG("Build HTTP Xml Digest failed");
            }
        }

        protected internal string B()
        {
            string prefix = this.idPrefix;
            return prefix;
        }

        protected internal string l()
        {
            // Returns tokenId up to its last '-'.
            int num = this.tokenId.LastIndexOf("-");
            string id = TNN.U(this.tokenId, 0, num);
            return id;
        }

        public void kC(byte[] data)
        {
            try
            {
                // Text chunks are appended as they come. A failure is recorded instead of thrown,
                // because this runs inside the parser.
                this.canonicalXml.Hi(TSm.wU(data));
            }
            catch (Exception e)
            {
                this.parseError = TSm.wy(e);
            }
        }

        /// <summary>
        /// This event and the other empty handlers add nothing to canonicalXml.
        /// </summary>
        public void kH(string value)
        {
        }

        public void Q(string uri, string localName, string qName, bool isEmpty)
        {
            // Empty elements were already closed with /> in i, so only non-empty ones get an end
            // tag here.
            if (!isEmpty)
            {
                this.canonicalXml.Hi("</").Hi(qName).Hi(">");
            }
        }

        public void kL(string value)
        {
        }

        public void Ga(int code, string value)
        {
        }

        public void GX(string name, string[] values)
        {
        }

        public void kp(string value)
        {
        }

        public void kd(string value)
        {
        }

        public void kM(string value)
        {
        }

        public void Go(string name, string value)
        {
        }

        public void i(string uri, string localName, string qName, bool isEmpty)
        {
            this.canonicalXml.Hi("<").Hi(qName);
            // Attributes are written in parser order as prefix:name="value", with their values
            // unchanged.
            int num = this.xmlParser.E();
            for (int i = 0; i < num; i++)
            {
                this.canonicalXml.Hi(" ");
                string prefix = this.xmlParser.R(i);
                if (!"".Equals(prefix))
                {
                    this.canonicalXml.Hi(prefix).Hi(":");
                }
                this.canonicalXml.Hi(this.xmlParser.S(i));
                this.canonicalXml.Hi("=\"");
                this.canonicalXml.Hi(this.xmlParser.y(i));
                this.canonicalXml.Hi("\"");
            }
            // Only namespace declarations with an index at or above namespaceCount are written on
            // this element, and then namespaceCount moves past them.
            int queryCount = this.xmlParser.W();
            if (queryCount > this.namespaceCount)
            {
                for (int i = this.namespaceCount; i < queryCount; i++)
                {
                    this.canonicalXml.Hi(" ").Hi("");
                    string prefix = this.xmlParser.K(i);
                    if (!"".Equals(prefix))
                    {
                        this.canonicalXml.Hi(":").Hi(prefix);
                    }
                    this.canonicalXml.Hi("=\"").Hi(this.xmlParser.D(i)).Hi("\"");
                }
                this.namespaceCount = queryCount;
            }
            // isEmpty chooses between closing the element here and an end tag written later by Q.
            if (isEmpty)
            {
                this.canonicalXml.Hi("/>");
            }
            else
            {
                this.canonicalXml.Hi(">");
            }
        }

        public void GZ(string name, string value)
        {
        }

        /// <summary>
        /// Millisecond timestamp format used by GetTimestamps.
        /// </summary>
        public static string u = "yyyy-MM-dd'T'HH:mm:ss.fff";
    }
}
