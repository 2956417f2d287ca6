/*
 * Talks to a SOAP 1.2 endpoint under a security context token in two ways: RequestSecurityToken
 * asks the server to issue a token, and SendSecureRequest sends an application request under an
 * existing context. Both paths build a fixed list of header and body elements and digest each one.
 * They then compute a signature over the SignedInfo with signingKey, encrypt the signature and the
 * body with encryptionKey, fill an envelope template and post it through PostMessage, which
 * decrypts the reply with DecryptResponse. The class is also the XmlNavigator target for
 * NormalizeBody, which collects re-serialized markup in canonicalOutput. The first constructor
 * derives both keys at once, while the second leaves them unset until SendSecureRequest derives a
 * session key.
 */
using System;
using App.Lookups;
namespace App.Lookups
{
	internal class WsTrustClient : IXmlTarget
	{

		/// <summary>
		/// Passed as the label to every Derive call, so each derived key's seed is just its nonce.
		/// </summary>
		private static byte[] EmptyLabel = new byte[]{ };
		private static string Nonce = "871CjXAloRv/Q3hUnom80A==";
		/// <summary>
		/// Sent as the Entropy of the token request. In SendSecureRequest its bytes are the secret
		/// from which the session key is derived, with serverEntropy as the seed.
		/// </summary>
		private static string ClientEntropy = "8Rjj2T3WDZn1ePMQzymso7mDOHKzHsdCTQ4TBf6Li8g=";
        /// <summary>
        /// Comes from tokenValues[0] through CodecHelper.AS in the first constructor.
        /// SendSecureRequest replaces it with a freshly derived 32-byte value.
        /// </summary>
        private byte[] sessionKey;
        private string contextTokenId;
        private string endpointUrl;
        private string tokenContext;
        private string action;
        private string contextIdentifier;
        private string requestBody;
        private string serverEntropy;
        private string messageId;
        private string timestampId;
        private string[] timestamps;
        /// <summary>
        /// Each nonce is 16 random bytes from InitNonces. Each is written in base64 as the Nonce of
        /// its DerivedKeyToken, so the receiver can derive the same key.
        /// </summary>
        private byte[] signatureNonce;
        private byte[] encryptionNonce;
        /// <summary>
        /// signingKey is 24 bytes (192 bits), which matches the Length 24 declared for the signing
        /// DerivedKeyToken. encryptionKey is 32 bytes (256 bits).
        /// </summary>
        private byte[] signingKey;
        private byte[] encryptionKey;
		/// <summary>
		/// {0} is the reference URI and {1} the digest. This form appears only in the emitted
		/// Signature, not in the SignedInfo text that is signed.
		/// </summary>
		private static string ReferenceTemplate = "<Reference URI=\"{0}\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>{1}</DigestValue></Reference>";
		/// <summary>
		/// {0} takes the list of references, {1} the signature value and {2} the id of the
		/// DerivedKeyToken whose key produced it.
		/// </summary>
		private static string SignatureTemplate = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#{2}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo></Signature>";
		/// <summary>
		/// Ids _0 and _1 are fixed here. _0 is the signing DerivedKeyToken (nonce {7}) and _1 the
		/// encryption token (nonce {8}) that both EncryptedData blocks point to. The u:Id values _2
		/// and _4 to _7 must match the reference list built in RequestSecurityToken.
		/// </summary>
		private static string TokenRequestTemplate = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_4\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/SCT</a:Action><a:MessageID u:Id=\"_5\">{0}</a:MessageID><a:ReplyTo u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_7\">{1}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{2}\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"_0\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{7}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"_1\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Nonce>{8}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_3\"/><e:DataReference URI=\"#_8\"/></e:ReferenceList><e:EncryptedData Id=\"_8\" Type=\"http://www.w3.org/2001/04/xmlenc#Element\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference><o:Reference URI=\"#_1\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{9}</e:CipherValue></e:CipherData></e:EncryptedData></o:Security></s:Header><s:Body u:Id=\"_2\"><e:EncryptedData Id=\"_3\" Type=\"http://www.w3.org/2001/04/xmlenc#Content\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#_1\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{10}</e:CipherValue></e:CipherData></e:EncryptedData></s:Body></s:Envelope>";
		/// <summary>
		/// Holds only the envelope start and the header; RequestBodyTemplate supplies the body and
		/// the closing envelope tag. The two DerivedKeyToken ids are parameters {8} and {10}, and
		/// {10} must equal the id that RequestBodyTemplate receives as {0}.
		/// </summary>
		private static string RequestHeaderTemplate = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_2\">{0}</a:Action><a:MessageID u:Id=\"_3\">{1}</a:MessageID><a:ReplyTo u:Id=\"_4\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_5\">{2}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{3}\"><u:Created>{4}</u:Created><u:Expires>{5}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{6}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{7}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"{8}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{6}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{9}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"{10}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{6}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference><c:Nonce>{11}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_1\"/><e:DataReference URI=\"#_6\"/></e:ReferenceList><e:EncryptedData Id=\"_6\" Type=\"http://www.w3.org/2001/04/xmlenc#Element\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference><o:Reference URI=\"#{10}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{12}</e:CipherValue></e:CipherData></e:EncryptedData></o:Security></s:Header>";
		private static string RequestBodyTemplate = "<s:Body u:Id=\"_0\"><e:EncryptedData Id=\"_1\" Type=\"http://www.w3.org/2001/04/xmlenc#Content\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#{0}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{1}</e:CipherValue></e:CipherData></e:EncryptedData></s:Body></s:Envelope>";
		private DerivedKeyGenerator keyGenerator;
        private DigestCollection digests;
        private XmlNavigator navigator;
        /// <summary>
        /// Set by AppendBinaryText when it fails and checked by NormalizeBody after parsing. A
        /// non-empty value rejects the parse.
        /// </summary>
        private string parseError = "";
        /// <summary>
        /// Filled by WriteStartElement, WriteEndElement and AppendBinaryText while NormalizeBody
        /// parses. It is a field, so text from an earlier parse on the same instance stays in it.
        /// </summary>
        private TextBuilder canonicalOutput = new TextBuilder();
        /// <summary>
        /// Counts how many of the navigator's namespace declarations have already been written, so
        /// WriteStartElement writes each one only once.
        /// </summary>
        private int namespaceCount = 0;
        /// <summary>
        /// Has no zone designator; CreateTimestamps appends "Z" to each formatted value.
        /// </summary>
        public static string TimestampFormat = "yyyy-MM-dd'T'HH:mm:ss.fff";
        /// <summary>
        /// Reads tokenValues[0] as the session key text and [1], [2] and [4] as the token id, the
        /// identifier and the context. Both keys are derived right away, so RequestSecurityToken
        /// and DecryptResponse can be used directly after this constructor.
        /// </summary>
        public WsTrustClient(string[] tokenValues, string url)
        {
            sessionKey = CodecHelper.AS(tokenValues[0]);
            contextTokenId = tokenValues[1];
            this.contextIdentifier = tokenValues[2];
            this.endpointUrl = url;
            // RequestSecurityToken appends "-1" to tokenContext for its Context attribute, and
            // that is the suffix located here with LastIndexOf.
            this.tokenContext = this.StripContextSuffix(tokenValues[4]);
            this.NewMessageId();
            NewTimestamp();
            keyGenerator = new DerivedKeyGenerator(sessionKey);
            InitNonces();
            this.DeriveKeys();
            digests = new DigestCollection();
        }
        /// <summary>
        /// Creates neither keyGenerator nor any derived key. They stay unset until
        /// SendSecureRequest derives them from serverEntropy and ClientEntropy.
        /// </summary>
        public WsTrustClient(string url, string soapAction, string body, string context, string identifier, string entropy, string tokenId)
        {
            this.endpointUrl = url;
            this.action = soapAction;
            this.requestBody = body;
            this.tokenContext = context;
            this.contextIdentifier = identifier;
            contextTokenId = tokenId;
            serverEntropy = entropy;
            this.NewMessageId();
            NewTimestamp();
            InitNonces();
            digests = new DigestCollection();
        }
        /// <summary>
        /// Called once per constructor, so every message built by one instance carries the same
        /// MessageID, timestamp id and timestamps.
        /// </summary>
        private void NewMessageId()
        {
            messageId = "urn:uuid:" + (System.Guid.NewGuid().ToString());
        }
        private void NewTimestamp()
        {
            timestampId = "uuid-" + (System.Guid.NewGuid().ToString());
            timestamps = CreateTimestamps();
        }
        /// <summary>
        /// Fills each 16-byte nonce from a cryptographic random generator. The nonces are drawn
        /// once per instance and reused by every DeriveKeys call on it.
        /// </summary>
        private void InitNonces()
        {
            signatureNonce = new byte[16];
            this.encryptionNonce = new byte[16];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(signatureNonce);
                rng.GetBytes(this.encryptionNonce);
            }
        }
        /// <summary>
        /// GenerateBytes returns bits/8 bytes, so 192 bits gives 24 bytes and 256 gives 32. Each
        /// call starts a new stream at offset 0 whose seed is only that call's nonce.
        /// </summary>
        private void DeriveKeys()
        {
            this.signingKey = keyGenerator.Derive(EmptyLabel, signatureNonce, 192);
            encryptionKey = keyGenerator.Derive(EmptyLabel, this.encryptionNonce, 256);
        }
        private string StripContextSuffix(string context)
        {
            int suffixIndex = context.LastIndexOf("-1");
            string stripped = TextUtil.Y(context, 0, suffixIndex);
            return stripped;
        }
        /// <summary>
        /// Build the request message, send it to the server and return the decrypted response.
        /// </summary>
        /// <param name="context"> the execution context
        /// </param>
        /// <returns> the decrypted response message.
        /// </returns>
        protected internal string SendSecureRequest(IExecutionContext context)
        {
            byte[] serverEntropyBytes, clientEntropyBytes;
            SessionKeyGenerator sessionKeyGenerator;
            string body;
            string[] references, elements;
            string signature;
            byte[] iv, signatureData;
            string headerCipher, bodyCipher, header, bodyXml, response, result;
            string[] parts;
            try
            {
                // The session key is 256 bits (32 bytes), derived with the ClientEntropy bytes as
                // the secret, the server entropy as the seed, an empty label and offset 0.
                // keyGenerator and both keys are then rebuilt from it, replacing any set by a
                // constructor.
                serverEntropyBytes = CodecHelper.AS(serverEntropy);
                clientEntropyBytes = CodecHelper.AS(ClientEntropy);
                sessionKeyGenerator = new SessionKeyGenerator(clientEntropyBytes);
                sessionKey = sessionKeyGenerator.Derive(new byte[0], serverEntropyBytes, 256, 0);
                keyGenerator = new DerivedKeyGenerator(sessionKey);
                this.DeriveKeys();
                // The normalized text is the one both digested (through Canonicalize) and
                // encrypted, so the signature covers exactly what is sent.
                body = this.NormalizeBody(requestBody);
                parts = new string[6];
                // Each URI matches a u:Id in RequestHeaderTemplate (_2 Action, _3 MessageID, _4
                // ReplyTo, _5 To) or RequestBodyTemplate (_0 Body). Entry i here must describe
                // elements[i].
                parts[0]="#_0";
parts[1]="#_2";
parts[2]="#_3";
parts[3]="#_4";
parts[4]="#_5";
parts[5]=("#" + timestampId);
references = parts;
                elements = new string[6];
                // Each element string repeats the namespace declarations it uses, so the digest is
                // taken over a self-contained form of the element as placed in the envelope.
                elements[0]=("<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\">" + Canonicalize(body) + ("</s:Body>"));
elements[1]=("<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\" s:mustUnderstand=\"1\">" + action + ("</a:Action>"));
elements[2]=("<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_3\">" + messageId + ("</a:MessageID>"));
elements[3]="<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>";
elements[4]=("<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\" s:mustUnderstand=\"1\">" + endpointUrl + ("</a:To>"));
                string[] elementList = elements;
                int timestampIndex = 5;
                parts = new string[7];
                parts[0]="<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"";
parts[1]=timestampId;
parts[2]="\"><u:Created>";
parts[3]=timestamps[0];
parts[4]="</u:Created><u:Expires>";
parts[5]=timestamps[1];
parts[6]="</u:Expires></u:Timestamp>";
// The timestamp goes last, at index 5, to pair with the "#" + timestampId reference.
elementList[timestampIndex] = string.Concat(parts);
                // The signature names tokenContext + "-9", the same id given to the signing
                // DerivedKeyToken as values[8].
                signature = BuildSignature(references, elements, tokenContext + "-9");
                // The encrypted signature and the encrypted body each get their own random 16-byte
                // IV.
                iv = new byte[16];
                byte[] signatureIv = new byte[16];
                signatureData = CodecHelper.Ad(signature);
                using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                {
                    rng.GetBytes(signatureIv);
                    rng.GetBytes(iv);
                }
                // Both ciphers use encryptionKey, the key behind DerivedKeyToken id tokenContext +
                // "-10", whose nonce is values[11].
                headerCipher = CryptoHelper.D(CodecHelper.Ad(signature), signatureIv, encryptionKey);
                bodyCipher = CryptoHelper.D(CodecHelper.Ad(body), iv, encryptionKey);
                string template = RequestHeaderTemplate;
                // values[6] is both the SecurityContextToken's u:Id and the target of both
                // DerivedKeyToken references. values[9] and values[11] publish the nonces the
                // receiver needs to derive the two keys.
                object[] values = new object[13];
                values[0] = action;
values[1] = messageId;
values[2] = endpointUrl;
values[3] = timestampId;
values[4] = timestamps[0];
values[5] = timestamps[1];
values[6] = contextTokenId;
values[7] = contextIdentifier;
values[8] = tokenContext + "-9";
values[9] = Convert.ToBase64String(signatureNonce);
values[10] = tokenContext + "-10";
values[11] = Convert.ToBase64String(this.encryptionNonce);
values[12] = headerCipher;
header=string.Format(template, values);
                // Header and body are formatted separately and joined. The body points to
                // tokenContext + "-10", the same id as values[10].
                bodyXml=string.Format(RequestBodyTemplate, tokenContext + "-10", bodyCipher);
response=PostMessage(context, header + bodyXml);
result=response;
            }
            catch (System.Exception ex)
            {
// Any failure above, including one from PostMessage, is rethrown as one GpException that names the
// endpoint and the action.
parts=new string[6];
parts[0]="Failed to post request to ";
parts[1]=endpointUrl;
parts[2]=", action ";
parts[3]=action;
parts[4]=". Error message: ";
parts[5]=CodecHelper.Ae(ex);
throw new GpException(string.Concat(parts));
            }
return result;
        }
        private string PostMessage(IExecutionContext context, string message)
        {
            // Connection options come from the context. HTTP authentication is set to none, while
            // the message itself carries the signature and encryption.
            ConnectionOptions options = context.LI();
            CodecHelper.z(context.Lv(), options, false);
           options.FB("authscheme", "none");
            HttpSoapClient client = new HttpSoapClient(options);
            client.l(endpointUrl);
            client.i(message);
            client.R("application/soap+xml; charset=utf-8;");
            string response;
            XmlResponseReader reader;
            string faultMessage;
            try
            {
                try
                {
                    // If client.sZ throws, the text from client.xM is treated as a fault reply. It
                    // is decrypted, passed to GpOperationBase.R and its fault message is thrown as
                    // a GpException.
                    response = client.sZ();
                }
                catch (System.Exception)
                {
                    response = client.xM();
                    try
                    {
                        try
                        {
                            response = DecryptResponse(response);
                        }
                        catch (System.Exception ex)
                        {
                            throw new GpException("Parse error response failed: " + CodecHelper.Ae(ex));
                        }
                    }
                    finally
                    {
                        // Runs whether or not decryption worked, receiving the raw text when
                        // DecryptResponse threw and the decrypted text otherwise.
                        GpOperationBase.R(context, response, false);
                    }
                    reader = new XmlResponseReader((IExecutionContext) null, response);
                    reader.t("/Fault/Detail/ExceptionDetail/Message");
                    faultMessage = reader.D();
                    throw new GpException("Server Error: " + faultMessage);
                }
            }
            finally
            {
                // client.xK runs on both the success path and the fault path, before a successful
                // response is decrypted below.
                client.xK();
            }
            string decrypted = DecryptResponse(response);
            return decrypted;
        }
        /// <summary>
        /// Builds a token request body with Context tokenContext + "-1", ClientEntropy as the
        /// entropy and a key size of 256. It then signs and encrypts that body the way
        /// SendSecureRequest does, using the fixed ids of TokenRequestTemplate. It depends on
        /// signingKey and encryptionKey being already set, which only the first constructor does.
        /// </summary>
        protected internal string RequestSecurityToken(IExecutionContext context)
        {
            string tokenRequest;
            string[] references, elements;
            string signature;
            byte[] iv, signatureData;
            string headerCipher, bodyCipher, message, response;
            try
            {
                string[] parts = new string[5];
                parts[0]="<RequestSecurityToken Context=\"";
parts[1]=tokenContext;
parts[2]="-1\" xmlns=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"><TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</TokenType><RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</RequestType><Entropy><BinarySecret Type=\"http://schemas.xmlsoap.org/ws/2005/02/trust/Nonce\">";
parts[3]=ClientEntropy;
parts[4]="</BinarySecret></Entropy><KeySize>256</KeySize></RequestSecurityToken>";
tokenRequest=string.Concat(parts);
                tokenRequest = this.NormalizeBody(tokenRequest);
                parts = new string[6];
                // These URIs match the u:Id values in TokenRequestTemplate: _2 Body, _4 Action, _5
                // MessageID, _6 ReplyTo, _7 To, then the timestamp.
                parts[0]="#_2";
parts[1]="#_4";
parts[2]="#_5";
parts[3]="#_6";
parts[4]="#_7";
parts[5]=("#" + timestampId);
references=parts;
                elements = new string[6];
                elements[0]="<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\">" + Canonicalize(tokenRequest) + ("</s:Body>");
elements[1]="<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\" s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/SCT</a:Action>";
elements[2]=("<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\">" + messageId + ("</a:MessageID>"));
elements[3]="<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>";
elements[4]=("<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_7\" s:mustUnderstand=\"1\">" + endpointUrl + ("</a:To>"));
                string[] elementList = elements;
                int timestampIndex = 5;
                parts = new string[7];
                parts[0] = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"";
parts[1]=timestampId;
parts[2]="\"><u:Created>";
parts[3]=timestamps[0];
parts[4]="</u:Created><u:Expires>";
parts[5]=timestamps[1];
parts[6]="</u:Expires></u:Timestamp>";
elementList[timestampIndex] = string.Concat(parts);
                // "_0" is the signing DerivedKeyToken id written into TokenRequestTemplate.
                signature = BuildSignature(references, elements, "_0");
                iv=new byte[16];
                byte[] signatureIv=new byte[16];
                signatureData=CodecHelper.Ad(signature);
                using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                {
                    rng.GetBytes(signatureIv);
                    rng.GetBytes(iv);
                }
                headerCipher=CryptoHelper.D(CodecHelper.Ad(signature), signatureIv, encryptionKey);
                bodyCipher=CryptoHelper.D(CodecHelper.Ad(tokenRequest), iv, encryptionKey);
                string template=TokenRequestTemplate;
                // values[5] is both the SecurityContextToken's u:Id and the target of both
                // DerivedKeyToken references. values[9] and values[10] are the encrypted signature
                // and the encrypted body.
                object[] values = new object[11];
                values[0]=messageId;
values[1]=endpointUrl;
values[2]=timestampId;
values[3]=timestamps[0];
values[4]=timestamps[1];
values[5]=contextTokenId;
values[6]=contextIdentifier;
values[7]=Convert.ToBase64String(signatureNonce);
values[8]=Convert.ToBase64String(this.encryptionNonce);
values[9]=headerCipher;
values[10]=bodyCipher;
message=string.Format(template, values);
                response=PostMessage(context, message);
            }
            catch (System.Exception ex)
            {
                throw new GpException("Get Security Token failed: " + CodecHelper.Ae(ex));
            }
            return response;
        }
        private string BuildSignature(string[] references, string[] elements, string keyId)
        {
            // Reset here so that digest index i belongs to references[i] of this call only.
            digests = new DigestCollection();
            string signedInfo;
            int index;
            byte[] signedInfoData, signatureBytes;
            string signatureValue, referenceXml, signature;
            try
            {
                // The signature value is computed over this text, which uses explicit end tags,
                // and not over the SignatureTemplate form that is emitted.
                signedInfo = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
                // references.Length drives both loops, so elements must hold at least as many
                // entries.
                for (index = 0; index < references.Length; index++)
                {
                    signedInfo = signedInfo + BuildReference(elements[index], references[index]);
                }
                signedInfo = signedInfo + "</SignedInfo>";
                signedInfoData = CodecHelper.Ad(signedInfo);
                // CryptoHelper.U is applied to the SignedInfo bytes with signingKey, and
                // SignatureTemplate declares hmac-sha1 for the resulting value.
                signatureBytes = CryptoHelper.U(signedInfoData, signingKey);
                signatureValue = CodecHelper.pI(signatureBytes);
                referenceXml = "";
                for (index = 0; index < references.Length; index++)
                {
                    // Reads back the digests that BuildReference stored, in the same order, so the
                    // emitted references carry the values that were signed.
                    referenceXml = referenceXml + string.Format(ReferenceTemplate, references[index], digests.m(index).ToString());
                }
                signature=string.Format(SignatureTemplate, referenceXml, signatureValue, keyId);
            }
            catch (System.Exception ex)
            {
                throw new GpException("Build signature failed, error message: " + CodecHelper.Ae(ex));
            }
            return signature;
        }
        private static string[] CreateTimestamps()
        {
            string[] values = new string[2];
            UtcTimestamp created = UtcTimestamp.p();
            // The expiry is the value from created.w() plus 3000000000 in the same units. Both
            // values are formatted with TimestampFormat and given a trailing "Z".
            UtcTimestamp expires = new UtcTimestamp(created.w() + 3000000000L);
            values[0] = (created.Y(TimestampFormat)) + "Z";
            values[1] = (expires.Y(TimestampFormat)) + "Z";
            string[] result = values;
            return result;
        }
        private static string Canonicalize(string xml)
        {
            // The first X call sets the options and the second passes the XML and returns the
            // transformed text, so the two calls must stay in this order.
            XmlTransformBuilder builder = new XmlTransformBuilder();
            builder.X("TransformOptions=EXC_C14N");
            string canonical = builder.X("Transform=" + xml);
            return canonical;
        }
        private string NormalizeBody(string xml)
        {
            // These are plain text replacements that remove only these exact strings. An opening
            // soap:Envelope tag is left in place.
            xml = xml.Replace("</soap:Body>", "");
            xml = xml.Replace("<soap:Body>", "");
            xml = xml.Replace("</soap:Envelope>", "");
            string result;
            try
            {
                // The navigator is kept in a field because WriteStartElement reads attributes and
                // namespaces from it during parsing.
                navigator = new XmlNavigator(this);
                navigator.N(false);
                navigator.Pa(xml);
                // AppendBinaryText records failures in parseError instead of throwing, so
                // parseError is checked here after the parse.
                bool noError = CodecHelper.pe(parseError);
if(noError)
{
}
else
{
    throw new GpException(parseError);
}
                // The result is the whole content of canonicalOutput at this point.
                result = canonicalOutput.ToString();
            }
            catch (System.Exception ex)
            {
                // Any exception, including the GpException thrown above, is wrapped in a new
                // GpException.
                throw new GpException(ex);
            }
            return result;
        }
        private string BuildReference(string element, string uri)
        {
            byte[] hash;
            string digest;
            try
            {
                // The element text is digested with CryptoHelper.E and the digest is stored in
                // digests as a side effect. BuildSignature relies on that stored order.
                hash = CryptoHelper.E(CodecHelper.Ad(element));
                digest = CodecHelper.pI(hash);
                digests.Add(digest);
                string[] parts = new string[5];
parts[0]=("<Reference URI=\"");
parts[1]=uri;
parts[2]="\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>";
parts[3]=digest;
parts[4]=("</DigestValue></Reference>");
string reference=string.Concat(parts);
                return reference;
            }
            catch (System.Exception)
            {
                // The original exception is discarded; only this fixed message is raised.
                throw new GpException("Build HTTP Xml Digest failed");
            }
        }
        /// <summary>
        /// Decrypt the response message.
        /// </summary>
        /// <param name="response"> the response message
        /// </param>
        /// <returns> the decrypted response message.
        /// </returns>
        protected internal string DecryptResponse(string response)
        {
            try
            {
                XmlResponseReader reader = new XmlResponseReader((IExecutionContext) null, response);
                // The key comes from the nonce of the second DerivedKeyToken in the reply header,
                // with an empty label and 256 bits (32 bytes). keyGenerator must already be set.
                reader.t("/Envelope/Header/Security/DerivedKeyToken[2]/Nonce");
                string nonce = reader.D();
                reader.t("/Envelope/Body/EncryptedData/CipherData/CipherValue");
                byte[] cipher = CodecHelper.AS(reader.D());
                byte[] iv=new byte[16];
                // The first 16 bytes of the cipher value are taken as the IV, and the whole
                // cipher, IV included, is passed to CryptoHelper.G.
                ArrayCopier.k(cipher, 0, iv, 0, 16);
                byte[] key = keyGenerator.Derive(EmptyLabel, CodecHelper.AS(nonce), 256);
                return CryptoHelper.G(cipher, iv, key);
            }
            catch (System.Exception)
            {
                // Any failure, from a missing node to a short cipher, ends here with the same
                // message.
                throw new GpException("Decrypt response message failed.");
            }
        }
        protected internal string GetTokenId()
        {
            // This is tokenContext as stored, that is, after StripContextSuffix when the first
            // constructor ran.
            string tokenId = this.tokenContext;
            return tokenId;
        }
        protected internal string GetContextId()
        {
            // Passes 0 and the position of the last "-" in contextTokenId to TextUtil.Y.
            int separator = contextTokenId.LastIndexOf("-");
            string contextId = TextUtil.Y(contextTokenId, 0, separator);
            return contextId;
        }
        public void AppendBinaryText(byte[] data)
        {
            try
            {
                // A failure here is recorded in parseError rather than thrown, and NormalizeBody
                // checks it once the parse ends.
                canonicalOutput.sK(CodecHelper.At(data));
            }
            catch (System.Exception ex)
            {
                this.parseError = CodecHelper.Ae(ex);
            }
        }
        /// <summary>
        /// Character data reported here is not written to canonicalOutput; only text passed to
        /// AppendBinaryText is.
        /// </summary>
        public void OnCharacters(string text)
        {
        }
        public void WriteEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            // Empty elements were already closed with "/>" by WriteStartElement, so only non-empty
            // ones get an end tag here.
            bool hasEndTag = !isEmpty;
            if (!hasEndTag)
            {
            }
            else
            {
                canonicalOutput.sK("</").sK(qualifiedName).sK(">");
            }
        }
        public void OnComment(string text)
        {
        }
        /// <summary>
        /// Parser error callbacks are ignored. NormalizeBody only sees failures recorded by
        /// AppendBinaryText or thrown by the navigator.
        /// </summary>
        public void OnParseError(int code, string message)
        {
        }
        public void OnStartAttributes(string name, string[] attributes)
        {
        }
        public void OnStartDocument(string name)
        {
        }
        public void OnEndDocument(string name)
        {
        }
        public void OnProcessingInstruction(string text)
        {
        }
        public void OnEntityReference(string name, string value)
        {
        }
        public void WriteStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            // Writes the qualified name, then each attribute in the navigator's order with its
            // prefix, if any, and its value.
            canonicalOutput.sK("<").sK(qualifiedName);
            int attributeCount = navigator.U();
            int index;
            string prefix;
            bool noPrefix;
            for (index = 0; index < attributeCount; index++)
            {
                canonicalOutput.sK(" ");
                prefix = navigator.R(index);
                noPrefix = prefix.Equals("");
                if(!noPrefix)
                {
                    canonicalOutput.sK(prefix).sK(":");
                }
                canonicalOutput.sK(navigator.b(index));
                canonicalOutput.sK("=\"");
                canonicalOutput.sK(navigator.k(index));
                canonicalOutput.sK("\"");
            }
            // Only declarations added since the last call are written, and then namespaceCount
            // moves up, so each declaration is emitted once, on the first element after it
            // appears.
            int namespaceTotal = navigator.R();
            if (namespaceTotal > namespaceCount)
            {
                for (index = namespaceCount; index < namespaceTotal; index++)
                {
                    canonicalOutput.sK(" ").sK("");
                    prefix = navigator.l(index);
                    noPrefix = prefix.Equals("");
                    if(!noPrefix)
                    {
                        canonicalOutput.sK(":").sK(prefix);
                    }
                    canonicalOutput.sK("=\"").sK(navigator.o(index)).sK("\"");
                }
                namespaceCount = namespaceTotal;
            }
            // An empty element is closed here, which is why WriteEndElement writes nothing for it.
            if (isEmpty)
            {
                canonicalOutput.sK("/>");
            }
            else
            {
                canonicalOutput.sK(">");
            }
        }
        /// <summary>
        /// Namespace declarations are taken from the navigator's count in WriteStartElement, not
        /// from this callback.
        /// </summary>
        public void OnNamespaceDeclaration(string prefix, string uri)
        {
        }
    }
}
