/*
 * Wraps a SOAP request in WS-Security headers and unwraps encrypted replies. The constructor
 * rewrites the request body through a SoapXmlWriter whose start, end and byte callbacks on this
 * class append to output. It also fixes the message id, timestamp id, timestamps and first nonce
 * for the instance's lifetime. BuildSecureMessage either signs only the timestamp with the raw
 * secret, or signs six header and body parts with a key derived from that nonce and then encrypts
 * the signature and the body with a second derived key. DecryptResponse undoes the encryption for
 * replies, and both derived request keys and the reply key come from PSha1KeyDeriver and
 * PSha1Stream.
 */
using System;
namespace CrmConnector {
    using evdefen.lib;
    internal class WsSecurityMessageFormatter : SoapProtocolBase {
        /// <summary>
        /// Used directly as the signing key when not encrypting, and as the root of every key
        /// derivation when encrypting.
        /// </summary>
        private byte[] secret;
        private string contextTokenId;
        private string contextIdentifier;
        private string endpoint;
        private string action;
        /// <summary>
        /// Created once per instance. It is written as the Nonce of derived key token _0 and seeds
        /// the 192-bit signing key, so the two must use this same value.
        /// </summary>
        private string nonce;
        /// <summary>
        /// Holds the rewritten body produced by NormalizeBody; this text is what gets
        /// canonicalized, signed, embedded or encrypted.
        /// </summary>
        private string body;
        private bool encrypt = false;
        private string messageId;
        private string timestampId;
        /// <summary>
        /// Index 0 is written as Created and index 1 as Expires, both in the envelope and in the
        /// signed timestamp text, so the two copies match character for character.
        /// </summary>
        private string[] timestamps;
        /// <summary>
        /// A field initializer, so it already exists when NormalizeBody, called from the
        /// constructor, triggers the callbacks that append to it.
        /// </summary>
        private StringAccumulator output = new StringAccumulator();
        private SoapXmlWriter writer;
        /// <summary>
        /// Number of namespace declarations already written; HandleStartElement writes only the
        /// ones beyond this count.
        /// </summary>
        private int namespaceCount = 0;
        private PSha1KeyDeriver keyDeriver;
        /// <summary>
        /// True between the start and end tags of b:Query. It is a plain flag, so a nested element
        /// of the same name ends the state at its first closing tag.
        /// </summary>
        private bool inQuery = false;
        private bool inPagingCookie = false;
        /// <summary>
        /// BuildReference fills this in signing order, and BuildSecureMessage reads it back by
        /// position when writing the envelope's Reference elements. Nothing here empties it, so the
        /// positions match the current signature only on the first BuildSecureMessage call.
        /// </summary>
        private ResultList digests;
        public WsSecurityMessageFormatter(string secretBase64, string tokenId, string identifier, string to, string soapAction, string requestBody, bool encryptMessage) {
            secret = AttributeHelper.hm(secretBase64);
            this.contextTokenId = tokenId;
            contextIdentifier = identifier;
            endpoint = to;
            action = soapAction;
            encrypt = encryptMessage;
            body = NormalizeBody(requestBody);
            nonce = CreateNonce();
            this.messageId = ("urn:uuid:" + System.Guid.NewGuid().ToString());
            timestampId = ("uuid-" + System.Guid.NewGuid().ToString() + "-4");
            this.timestamps = SoapHelper.c();
            // Z is the xsd:dateTime UTC designator. It is appended before anything is signed, so
            // the signed and the sent timestamps carry identical text.
            this.timestamps[0] += "Z";
            this.timestamps[1] += "Z";
            // Built from the same secret bytes that sign the unencrypted message, so both modes
            // rest on one secret.
            keyDeriver = new PSha1KeyDeriver(secret);
            digests = new ResultList();
        }
        public string BuildSecureMessage() {
            try {
                String[] references;
                String signatureValue, referenceXml;
                int index;
                String signature, envelope;
                byte[] signingNonce, encryptionNonce, signingKey, encryptionKey, iv, signatureBytes;
                String encryptedSignature, encryptedSignatureXml, encryptedBody, template, encryptedBodyXml, message, result;
                String encryptionNonceText;
                // Without encryption only the timestamp, u:Id _0, is referenced and signed, using
                // the raw secret. KeyInfo then points at the security context token by its id.
                if (!encrypt) {
                    references = new String[] { "#_0" };
                    signatureValue = ComputeTimestampSignature(references, secret);
                    referenceXml = "";
                    for(index = 0; index < references.Length; index++) {
                        // The envelope carries the self-closing Reference form with the digests
                        // recorded while signing. The signed SignedInfo used the expanded form of
                        // the same references.
                        referenceXml += (String.Format(ReferenceTemplate, references[index], digests.n(index).ToString()));
                    }
                    signature = (String.Format(ContextTokenSignatureTemplate, referenceXml, signatureValue, this.contextTokenId));
                    // Arguments follow the template slots: {0} action, {1} message id, {2}
                    // endpoint, {3} Created, {4} Expires, {5} token id, {6} identifier, {7}
                    // signature, {8} body.
                    envelope = (String.Format(SignedEnvelopeTemplate, action, this.messageId, endpoint, this.timestamps[0], this.timestamps[1], this.contextTokenId, contextIdentifier, signature, body));
                    result = envelope;
                } else {
                    // The signing key is derived from the constructor nonce and the encryption key
                    // from a fresh nonce. Both nonces go into the header so the receiver can
                    // derive the same pair.
                    signingNonce = AttributeHelper.hm(nonce);
                    encryptionNonceText = CreateNonce();
                    encryptionNonce = AttributeHelper.hm(encryptionNonceText);
                    // 192 bits gives 24 bytes, the Length declared for derived key token _0. 256
                    // bits gives 32 bytes, the key size of the aes256-cbc method named in
                    // EncryptedData.
                    signingKey = keyDeriver.DeriveKey(EmptyLabel, signingNonce, 192);
                    encryptionKey = keyDeriver.DeriveKey(EmptyLabel, encryptionNonce, 256);
                    // This order must match the parts array in ComputeMessageSignature: body _2,
                    // Action _4, MessageID _5, ReplyTo _6, To _7, then the timestamp.
                    references = new String[] { "#_2", "#_4", "#_5", "#_6", "#_7", ("#" + timestampId) };
                    signatureValue = ComputeMessageSignature(references, signingKey);
                    referenceXml = "";
                    for(index = 0; index < references.Length; index++) {
                        referenceXml += (String.Format(ReferenceTemplate, references[index], digests.n(index).ToString()));
                    }
                    // This signature's KeyInfo refers to derived key token _0, the 24-byte signing
                    // key.
                    signature = (String.Format(DerivedKeySignatureTemplate, referenceXml, signatureValue));
                    // Each of the two encryptions gets its own random 16-byte IV, the AES block
                    // size.
                    iv = new byte[16];
                    FillRandom(iv);
                    encryptedSignature = AesCryptoHelper.r(AttributeHelper.hG(signature), iv, encryptionKey);
                    // _8 holds the whole encrypted Signature element (Type Element) and is listed
                    // in the header's ReferenceList.
                    encryptedSignatureXml = (String.Format(EncryptedDataTemplate, "_8", "Element", "", encryptedSignature));
                    iv = new byte[16];
                    FillRandom(iv);
                    encryptedBody = AesCryptoHelper.r(AttributeHelper.hG(body), iv, encryptionKey);
                    // _3 encrypts only the body content (Type Content). It sits in s:Body, outside
                    // the o:Security element that declares the o prefix, so its
                    // SecurityTokenReference gets its own xmlns:o. _8 sits inside o:Security and
                    // needs none.
                    encryptedBodyXml = (String.Format(EncryptedDataTemplate, "_3", "Content", " xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"", encryptedBody));
                    template = EncryptedEnvelopeTemplate;
                    // The two element placeholders are replaced before String.Format fills {0} to
                    // {9}. The inserted XML therefore also passes through Format, so it must
                    // contain no braces.
                    template = template.Replace("<EncryptedDataID8/>", encryptedSignatureXml);
                    template = template.Replace("<EncryptedDataID3/>", encryptedBodyXml);
                    // Slots are {0} message id, {1} endpoint, {2} timestamp id, {3} Created, {4}
                    // Expires, {5} token id, {6} identifier, {7} signing nonce, {8} encryption
                    // nonce, {9} action.
                    message = (String.Format(template, this.messageId, endpoint, timestampId, this.timestamps[0], this.timestamps[1], this.contextTokenId, contextIdentifier, nonce, encryptionNonceText, action));
                    result = message;
                }
                return result;
            } catch (Exception ex) {
                throw ErrorFactory.j("CRM2011ServiceHandlerException", AttributeHelper.hB(ex), new object[0]);
            }
        }
        /// <summary>
        /// Without encryption the reply is returned as is. With encryption, the reply is also
        /// passed through unchanged when the reader rejects it or the nonce fails the dG check,
        /// instead of raising an error.
        /// </summary>
        public string DecryptResponse(string response) {
            XPathSecurityReader reader;
            String responseNonce, cipherText;
            byte[] cipherBytes, iv;
            String plainText;
            byte[] key;
            String result;
            if (!encrypt) {
                result = response;
            } else {
                reader = new XPathSecurityReader();
                reader.F("/Envelope/Header/Security/DerivedKeyToken/Nonce");
                reader.F("/Envelope/Body/EncryptedData/CipherData/CipherValue");
                if (!reader.D(response)) {
                    result = response;
                } else {
                    responseNonce = reader.m("/Envelope/Header/Security/DerivedKeyToken/Nonce", 1);
                    if (AttributeHelper.dG(responseNonce)) {
                        result = response;
                    } else {
                        cipherText = reader.V("/Envelope/Body/EncryptedData/CipherData/CipherValue");
                        cipherBytes = AttributeHelper.hm(cipherText);
                        iv = new byte[16];
                        BufferHelper.M(cipherBytes, 0, iv, 0, 16);
                        plainText = "";
                        try {
                            // Uses the same secret, empty label and 256-bit length as the
                            // request's encryption key, but with the nonce sent in the reply.
                            key = keyDeriver.DeriveKey(EmptyLabel, AttributeHelper.hm(responseNonce), 256);
                            plainText = AesCryptoHelper.x(cipherBytes, iv, key);
                        }
                        catch(Exception ex) {
                            throw ErrorFactory.j("CRM2011ServiceHandlerException", AttributeHelper.hB(ex), new object[0]);
                        }
                        // The plaintext is placed in a bare envelope with an empty header, so
                        // later parsing sees an ordinary body.
                        result = String.Format(DecryptedEnvelopeTemplate, plainText);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// A cryptographic random generator is created and disposed on every call.
        /// </summary>
        private static void FillRandom(byte[] bytes) {
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) {
                rng.GetBytes(bytes);
            }
        }
        /// <summary>
        /// 16 random bytes encode to 24 Base64 characters, the last two being == padding.
        /// </summary>
        private static string CreateNonce() {
            byte[] bytes = new byte[16];
            FillRandom(bytes);
            return System.Convert.ToBase64String(bytes);
        }
        /// <summary>
        /// With an empty label the derivation seed is just the nonce.
        /// </summary>
        private static byte[] EmptyLabel = new byte[] { };
        /// <summary>
        /// The u:Id values _2, _4, _5, _6 and _7 are the ones ComputeMessageSignature signs, and _0
        /// and _1 are the derived key tokens the signature and encrypted data refer to. Renaming
        /// one means changing it in both places.
        /// </summary>
        private static string EncryptedEnvelopeTemplate = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_4\">{9}</a:Action><a:MessageID u:Id=\"_5\">{0}</a:MessageID><a:ReplyTo u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_7\">{1}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{2}\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"_0\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{7}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"_1\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\"/></o:SecurityTokenReference><c:Nonce>{8}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_3\"/><e:DataReference URI=\"#_8\"/></e:ReferenceList><EncryptedDataID8/></o:Security></s:Header><s:Body u:Id=\"_2\"><EncryptedDataID3/></s:Body></s:Envelope>";
        /// <summary>
        /// Here the timestamp id is fixed at _0, matching the single reference signed by
        /// ComputeTimestampSignature.
        /// </summary>
        private static string SignedEnvelopeTemplate = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\">{0}</a:Action><a:MessageID>{1}</a:MessageID><a:ReplyTo><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\">{2}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"_0\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken>{7}</o:Security></s:Header><s:Body>{8}</s:Body></s:Envelope>";
        private static string DerivedKeySignatureTemplate = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#_0\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo></Signature>";
        private static string ReferenceTemplate = "<Reference URI=\"{0}\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>{1}</DigestValue></Reference>";
        private static string ContextTokenSignatureTemplate = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference><o:Reference URI=\"#{2}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference></KeyInfo></Signature>";
        private static string EncryptedDataTemplate = "<e:EncryptedData Id=\"{0}\" Type=\"http://www.w3.org/2001/04/xmlenc#{1}\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference{2}><o:Reference URI=\"#_1\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{3}</e:CipherValue></e:CipherData></e:EncryptedData>";
        private static string DecryptedEnvelopeTemplate = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">  <s:Header>  </s:Header>  <s:Body>{0}  </s:Body></s:Envelope>";
        /// <summary>
        /// Each part is written as the element appears in the envelope, with the namespace
        /// declarations it inherits there placed on the element itself, and parts[i] is digested
        /// under references[i]. All six parts are always assigned, so fewer than six references
        /// causes an index error, reported as the signature error below.
        /// </summary>
        private string ComputeMessageSignature(String[] references, byte[] key) {
            String[] parts;
            String signedInfo;
            int index;
            byte[] signedInfoBytes, hash;
            String result;
            try {
                parts = new String[references.Length];
                parts[0] = ("<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\">" + Canonicalize(body) + "</s:Body>");
                parts[1] = ("<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\" s:mustUnderstand=\"1\">" + action + "</a:Action>");
                parts[2] = ("<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\">" + this.messageId + "</a:MessageID>");
                parts[3] = ("<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>");
                parts[4] = ("<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_7\" s:mustUnderstand=\"1\">" + endpoint + "</a:To>");
                parts[5] = ("<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"" + timestampId + "\"><u:Created>" + this.timestamps[0] + "</u:Created><u:Expires>" + this.timestamps[1] + "</u:Expires></u:Timestamp>");
                // SignedInfo is written directly in canonical form, with explicit end tags and its
                // own xmlns, because the signature value is computed over exactly these bytes.
                signedInfo = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
                for(index = 0; index < references.Length; index++) {
                    signedInfo += (BuildReference(parts[index], references[index]));
                }
                signedInfo += "</SignedInfo>";
                signedInfoBytes = AttributeHelper.hG(signedInfo);
                hash = AesCryptoHelper.e(signedInfoBytes, key);
                result = AttributeHelper.hL(hash);
            }
            catch(Exception) {
                throw ErrorFactory.j("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.", new object[0]);
            }
            return result;
        }
        /// <summary>
        /// Follows the same steps as ComputeMessageSignature with one part, the timestamp with Id
        /// _0. parts[0] is always assigned, so at least one reference is required.
        /// </summary>
        private string ComputeTimestampSignature(String[] references, byte[] key) {
            String[] parts;
            String signedInfo;
            int index;
            byte[] signedInfoBytes, hash;
            String result;
            try {
                parts = new String[references.Length];
                parts[0] = ("<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\"><u:Created>" + this.timestamps[0] + "</u:Created><u:Expires>" + this.timestamps[1] + "</u:Expires></u:Timestamp>");
                signedInfo = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
                for(index = 0; index < references.Length; index++) {
                    signedInfo += (BuildReference(parts[index], references[index]));
                }
                signedInfo += "</SignedInfo>";
                signedInfoBytes = AttributeHelper.hG(signedInfo);
                hash = AesCryptoHelper.e(signedInfoBytes, key);
                result = AttributeHelper.hL(hash);
            }
            catch(Exception) {
                throw ErrorFactory.j("CRM2011ServiceHandlerException", "The HTTPS XML Signature could not be built.", new object[0]);
            }
            return result;
        }
        /// <summary>
        /// The digest is both embedded in the returned Reference and appended to digests. That is
        /// how BuildSecureMessage later repeats the same values in the envelope.
        /// </summary>
        private string BuildReference(string content, string uri) {
            byte[] digestBytes;
            String digest, reference;
            try {
                digestBytes = AesCryptoHelper.r(AttributeHelper.hG(content));
                digest = AttributeHelper.hL(digestBytes);
                digests.Add(digest);
                reference = ("<Reference URI=\"" + uri + "\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>" + digest + "</DigestValue></Reference>");
            }
            catch(Exception) {
                throw ErrorFactory.j("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.", new object[0]);
            }
            return reference;
        }
        /// <summary>
        /// Strips the soap:Body tags and the closing soap:Envelope tag, the ones the delete body
        /// templates carry, leaving only the inner operation element. The remainder goes to a
        /// SoapXmlWriter built on this instance, and the text its callbacks append to output is
        /// returned. Any failure becomes a QueryConversionException.
        /// </summary>
        private string NormalizeBody(String xml) {
            xml = xml.Replace("</soap:Body>", "");
            xml = xml.Replace("<soap:Body>", "");
            xml = xml.Replace("</soap:Envelope>", "");
            try {
                writer = new SoapXmlWriter(this);
                writer.e(false);
                writer.F(false);
                writer.XX("CacheContent=false");
                writer.XX("CheckPendingException=false");
                writer.XH(xml);
                return this.output.ToString();
            }
            catch(Exception ex) {
                throw new QueryConversionException(ex);
            }
        }
        /// <summary>
        /// The option string names exclusive canonicalization, the algorithm each Reference's
        /// Transform declares.
        /// </summary>
        private static string Canonicalize(string xml) {
            SoapTransformOptions options = new SoapTransformOptions();
            options.S("TransformOptions=EXC_C14N");
            String result = options.S("Transform=" + xml);
            return result;
        }
        /// <summary>
        /// Inside b:Query or b:PagingCookie, &amp;quot; is turned back into a literal quote, for
        /// example &amp;quot;a&amp;quot; becomes "a". Elsewhere the text is appended as received.
        /// Any exception drops that chunk silently instead of stopping the rewrite.
        /// </summary>
        public void ReceiveBytes(byte[] data) {
            try {
                String text = AttributeHelper.hk(data);
                if (this.inQuery || this.inPagingCookie) {
                    text = text.Replace("&quot;", "\"");
                }
                this.output.OC(text);
            }
            catch(Exception) {
            }
        }
        /// <summary>
        /// This and the other empty callbacks leave output unchanged; character data is appended
        /// only in ReceiveBytes.
        /// </summary>
        public void OnTextContent(string text) {
        }
        /// <summary>
        /// The flags are cleared before the empty check, so an empty b:Query still ends query mode.
        /// An empty element gets no end tag because HandleStartElement already closed it with
        /// /&gt;.
        /// </summary>
        public void HandleEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            if (qualifiedName.Equals("b:Query")) {
                this.inQuery = false;
            }
            if (qualifiedName.Equals("b:PagingCookie")) {
                this.inPagingCookie = false;
            }
            if (isEmpty) {
                return ;
            }
            this.output.OC("</").OC(qualifiedName).OC(">");
        }
        public void OnText(string text) {
        }
        public void OnFault(int code, string message) {
        }
        public void OnAttributes(string element, string[] attributes) {
        }
        public void OnStartDocument(string text) {
        }
        public void OnEndDocument(string text) {
        }
        public void OnComment(string text) {
        }
        public void OnProcessingInstruction(string target, string data) {
        }
        /// <summary>
        /// The flags are set before the tag is written, so the element's own text is already
        /// handled in query mode.
        /// </summary>
        public void HandleStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            int attributeCount, index;
            String prefix;
            int declaredCount;
            if (qualifiedName.Equals("b:Query")) {
                this.inQuery = true;
            }
            if (qualifiedName.Equals("b:PagingCookie")) {
                this.inPagingCookie = true;
            }
            this.output.OC("<").OC(qualifiedName);
            // Each of the writer's q() entries is written as a space, an optional prefix with a
            // colon, a name, and a value in double quotes.
            for(attributeCount = writer.q(), index = 0; index < attributeCount; index++) {
                this.output.OC(" ");
                prefix = writer.j(index);
                if (!prefix.Equals("")) {
                    this.output.OC(prefix).OC(":");
                }
                this.output.OC(writer.L(index));
                this.output.OC("=\"");
                this.output.OC(writer.c(index));
                this.output.OC("\"");
            }
            // Only entries from namespaceCount up to writer.e() are written, and namespaceCount
            // then moves up, so each entry appears once. For example, with 2 already written and
            // e() returning 3, only entry 2 is emitted and namespaceCount becomes 3.
            declaredCount = writer.e();
            if (declaredCount > namespaceCount) {
                for(index = namespaceCount; index < declaredCount; index++) {
                    this.output.OC(" ").OC("");
                    prefix = writer.o(index);
                    if (!prefix.Equals("")) {
                        this.output.OC(":").OC(prefix);
                    }
                    this.output.OC("=\"").OC(writer.i(index)).OC("\"");
                }
                namespaceCount = declaredCount;
            }
            if (isEmpty) {
                this.output.OC("/>");
            }
            else {
                this.output.OC(">");
            }
        }
        public void OnEntityReference(string name, string value) {
        }
    }
    /// <summary>
    /// Holds its own array sized to the key. Each DeriveKey builds a fresh PSha1Stream, so every
    /// key starts at the stream's first byte and keys never share stream position.
    /// </summary>
    internal sealed class PSha1KeyDeriver {
        private byte[] secret;
        internal PSha1KeyDeriver(byte[] key) {
            secret = new byte[key.Length];
            BufferHelper.M(key, 0, secret, 0, key.Length);
        }
        public byte[] DeriveKey(byte[] label, byte[] nonce, int bits) {
            PSha1Stream stream = new PSha1Stream(secret, label, nonce);
            // Offset 0 matches the Offset 0 declared for derived key token _0 in the encrypted
            // envelope.
            byte[] key = stream.Generate(bits, 0);
            return key;
        }
    }
    /// <summary>
    /// Produces bytes from secret and seed, where seed is the label followed by the nonce and chain
    /// starts equal to seed. Each refill replaces chain with e(chain, secret) and makes the next
    /// block from e(chain followed by seed, secret), which is the iteration pattern of P_SHA1.
    /// Bytes are handed out one at a time until the block runs out.
    /// </summary>
    internal sealed class PSha1Stream {
        private byte[] chain;
        private byte[] buffer;
        private byte[] block;
        private int position;
        private int produced;
        private byte[] secret;
        private byte[] seed;
        public PSha1Stream(byte[] key, byte[] label, byte[] nonce) {
            secret = key;
            seed = new byte[label.Length + nonce.Length];
            BufferHelper.M(label, 0, seed, 0, label.Length);
            BufferHelper.M(nonce, 0, seed, label.Length, nonce.Length);
            chain = seed;
            // An empty block forces a refill on the first NextByte call.
            block = new byte[0];
            position = 0;
            produced = 0;
            // Sized for a 20-byte chain value followed by the seed.
            buffer = new byte[20 + seed.Length];
        }
        private byte NextByte() {
            byte result;
            if (position >= block.Length) {
                try {
                    chain = AesCryptoHelper.e(chain, secret);
                    BufferHelper.M(chain, 0, buffer, 0, chain.Length);
                    BufferHelper.M(seed, 0, buffer, chain.Length, seed.Length);
                    block = AesCryptoHelper.e(buffer, secret);
                    position = 0;
                }
                catch(Exception) {
                    throw ErrorFactory.j("CRM2011ServiceHandlerException", "The keyed hash could not be computed.", new object[0]);
                }
            }
            // Counts every byte taken, including bytes consumed to reach an offset.
            produced++;
            result = block[position++];
            return result;
        }
        /// <summary>
        /// Bits are truncated to whole bytes, so 192 gives 24 and 100 gives 12. Bytes before offset
        /// are read and discarded first. If each block holds 20 bytes, a 24-byte key takes all 20
        /// bytes of the first block and 4 of the second.
        /// </summary>
        public byte[] Generate(int bits, int offset) {
            while(produced < offset) {
                NextByte();
            }
            int length = bits / 8;
            byte[] bytes = new byte[length];
            for(int i = 0; i < length; i++) {
                bytes[i] = NextByte();
            }
            byte[] result = bytes;
            return result;
        }
    }
}
