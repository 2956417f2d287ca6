/*
 * Builds SOAP request envelopes with a WS-Security header around a request body, and unwraps
 * encrypted responses; a second part handles delete requests and their responses. The AFp
 * constructor rebuilds the body by running the parser, whose callbacks h, A and fV append to
 * rebuilt, and it fixes the ids and timestamps. H then signs only the timestamp with the token
 * secret, or signs the body, addressing headers and timestamp and encrypts the signature and body.
 * Keys come from AFh and AFU, and BuildReference fills digests, which H reads back by index. AFk
 * and AFc build a delete body from a record and mark it successful or not from the response paths.
 */
using System;
using System.Security.Cryptography;
using System.Web;
using System.Xml;

namespace valritec {
/// <summary>
/// Builds the signed or encrypted WS-Security SOAP envelope for a request and decrypts
/// encrypted responses. The request body is rebuilt from the XML reader events.
/// </summary>
internal class AFp : VU {

  // store the secret used to derive the signing and encryption keys
  private byte[] secret;

  // store the security context token id
  private string tokenId;

  // store the security context token identifier
  private string identifier;

  // store the url
  private string toUrl;

  // store the action
  private string action;

  // store the rebuilt request body
  private string body;

  // store the unique identifiers
  private string messageId;
  /// <summary>
  /// Id given to the Timestamp in the encrypted envelope only; the signed-only envelope uses the
  /// fixed id _0, so the timestamp reference differs between the two paths.
  /// </summary>
  private string timestampId;

  // store the created and expires timestamps
  private string[] timestamps;

  // used to build the result.
  private AUm rebuilt = new AUm();

  // used to store the expected element depth
  private int namespaceDepth = 0;

  // used to determine whether or not the data is inside a query or a paging cookie
  private bool inQuery = false;
  private bool inPagingCookie = false;

  // constants that represent wso elements
  private static byte[] EmptyLabel = new byte[] { };
  /// <summary>
  /// Filled in two stages: the EncryptedDataID8 and EncryptedDataID3 placeholder elements are
  /// replaced by encrypted blocks, then String.Format fills {0} to {9}. The ids _2 and _4 to _7
  /// must match the sequence and head strings in BuildSignature, _0 and _1 are the derived key
  /// tokens for signing and encryption, and _3 and _8 name the encrypted body and signature.
  /// </summary>
  private static String EncryptedEnvelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" " +
                            "xmlns:a=\"http://www.w3.org/2005/08/addressing\" " +
                            "xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" + 
                            "<s:Header>" + 
                              "<a:Action s:mustUnderstand=\"1\" u:Id=\"_4\">{9}</a:Action>" + 
                              "<a:MessageID u:Id=\"_5\">{0}</a:MessageID>" + 
                              "<a:ReplyTo u:Id=\"_6\">" + 
                                "<a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + 
                              "</a:ReplyTo>" + 
                              "<a:To s:mustUnderstand=\"1\" u:Id=\"_7\">{1}</a:To>" + 
                              "<o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">" + 
                                "<u:Timestamp u:Id=\"{2}\">" + 
                                  "<u:Created>{3}</u:Created>" + 
                                  "<u:Expires>{4}</u:Expires>" + 
                                "</u:Timestamp>" + 
                                "<c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\">" + 
                                  "<c:Identifier>{6}</c:Identifier>" + 
                                "</c:SecurityContextToken>" + 
                                "<c:DerivedKeyToken u:Id=\"_0\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\">" + 
                                  "<o:SecurityTokenReference>" + 
                                    "<o:Reference URI=\"#{5}\"/>" + 
                                  "</o:SecurityTokenReference>" + 
                                  "<c:Offset>0</c:Offset>" + 
                                  "<c:Length>24</c:Length>" + 
                                  "<c:Nonce>{7}</c:Nonce>" + 
                                "</c:DerivedKeyToken>" + 
                                "<c:DerivedKeyToken u:Id=\"_1\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\">" + 
                                  "<o:SecurityTokenReference>" + 
                                    "<o:Reference URI=\"#{5}\"/>" + 
                                  "</o:SecurityTokenReference>" + 
                                  "<c:Nonce>{8}</c:Nonce>" + 
                                "</c:DerivedKeyToken>" + 
                                "<e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\">" + 
                                  "<e:DataReference URI=\"#_3\"/>" + 
                                  "<e:DataReference URI=\"#_8\"/>" + 
                                "</e:ReferenceList>" + 
                                "<EncryptedDataID8/>" + 
                              "</o:Security>" + 
                            "</s:Header>" +
                            "<s:Body u:Id=\"_2\">" + 
                              "<EncryptedDataID3/>" + 
                            "</s:Body>" + 
                          "</s:Envelope>";

  /// <summary>
  /// Placeholders: {0} action, {1} message id, {2} target url, {3} and {4} created and expires, {5}
  /// token id, {6} identifier, {7} signature element, {8} rebuilt body. Only the Timestamp carries
  /// an id here, so it is the only part that can be signed.
  /// </summary>
  private static String SignedEnvelope = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" " +
                            "xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" " +
                            "xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" + 
                            "<s:Header>" + 
                              "<a:Action s:mustUnderstand=\"1\">{0}</a:Action>" + 
                              "<a:MessageID>{1}</a:MessageID>" + 
                              "<a:ReplyTo>" + 
                                "<a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + 
                              "</a:ReplyTo>" + 
                              "<a:To s:mustUnderstand=\"1\">{2}</a:To>" +
                              "<o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">" + 
                                "<u:Timestamp u:Id=\"_0\">" + 
                                  "<u:Created>{3}</u:Created>" + 
                                  "<u:Expires>{4}</u:Expires>" + 
                                "</u:Timestamp>" + 
                                "<c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\">" + 
                                  "<c:Identifier>{6}</c:Identifier>" +
                                "</c:SecurityContextToken>" + 
                                "{7}" + 
                              "</o:Security>" + 
                            "</s:Header>" +
                            "<s:Body>" + 
                            "{8}" + 
                            "</s:Body>" + 
                          "</s:Envelope>";

  /// <summary>
  /// Holds decrypted response content inside an envelope with an empty header, so a returns a full
  /// envelope rather than bare body content.
  /// </summary>
  private static String PlainEnvelope = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" " +
                            "xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" " +
                            "xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" + 
                              "  <s:Header>" + 
                              "  </s:Header>" +
                              "  <s:Body>" + 
                              "{0}" + 
                              "  </s:Body>" + 
                          "</s:Envelope>";

  /// <summary>
  /// Used on the encrypted path; KeyInfo references derived key token _0, the token whose nonce
  /// produced the signing key.
  /// </summary>
  private static String DerivedKeySignature = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">" + 
                              "<SignedInfo>" + 
                                "<CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/>" + 
                                "<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>" + 
                                "{0}" + 
                              "</SignedInfo>" + 
                              "<SignatureValue>{1}</SignatureValue>" +
                              "<KeyInfo>" + 
                                "<o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">" + 
                                  "<o:Reference URI=\"#_0\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/>" + 
                                "</o:SecurityTokenReference>" + 
                              "</KeyInfo>" + 
                            "</Signature>";

  /// <summary>
  /// Fixed for the life of the instance and written into token _0, so every H call on one instance
  /// signs with a key from the same nonce, while the encryption nonce is drawn anew on each call.
  /// </summary>
  private string nonce = Any.QN(RandomBytes(16));

  // Determines whether or not to sign and encrypt
  private bool encrypt = false;

  /// <summary>
  /// Form of each Reference in the SignedInfo that is sent; its self-closing elements are
  /// equivalent, after exclusive canonicalization, to the start and end tag pairs that
  /// BuildReference hashes.
  /// </summary>
  private static String ReferenceTemplate = "<Reference URI=\"{0}\">" + 
                              "<Transforms>" + 
                                "<Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/>" + 
                              "</Transforms>" + 
                              "<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/>" + 
                              "<DigestValue>{1}</DigestValue>" + 
                            "</Reference>";

  /// <summary>
  /// Signed-only path: {2} is the token id, so KeyInfo points straight at the SecurityContextToken
  /// whose secret keyed the signature.
  /// </summary>
  private static String TokenSignature = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">" + 
                              "<SignedInfo>" + 
                                "<CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/>" + 
                                "<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>" + 
                                "{0}" + 
                              "</SignedInfo>" + 
                              "<SignatureValue>{1}</SignatureValue>" + 
                              "<KeyInfo>" + 
                                "<o:SecurityTokenReference>" + 
                                  "<o:Reference URI=\"#{2}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/>" + 
                                "</o:SecurityTokenReference>" + 
                              "</KeyInfo>" + 
                            "</Signature>";

  /// <summary>
  /// {0} id, {1} Element or Content, {2} an optional extra namespace declaration, {3} cipher text;
  /// the reference #_1 points at the second derived key token, whose nonce produced the encryption
  /// key.
  /// </summary>
  private static String EncryptedDataTemplate = "<e:EncryptedData Id=\"{0}\" Type=\"http://www.w3.org/2001/04/xmlenc#{1}\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\">" + 
                          "<e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/>" + 
                          "<KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\">" + 
                            "<o:SecurityTokenReference{2}>" + 
                              "<o:Reference URI=\"#_1\"/>" + 
                            "</o:SecurityTokenReference>" + 
                          "</KeyInfo>" + 
                          "<e:CipherData>" + 
                            "<e:CipherValue>" +
                            "{3}" + 
                            "</e:CipherValue>" + 
                          "</e:CipherData>" + 
                        "</e:EncryptedData>";

  /// <summary>
  /// Built once from secret; each Y call starts a new derivation, so the same nonce always yields
  /// the same key.
  /// </summary>
  private AFh keyDerivation;

  /// <summary>
  /// Filled by BuildReference while a signature is built and read back by index in H, so entry
  /// order follows the sequence order.
  /// </summary>
  private AhD digests;

  /// <summary>
  /// Kept in a field because h reads the current element's attributes and namespace declarations
  /// back from it during parsing.
  /// </summary>
  private Vk parser;

  /// <summary>
  /// The body is rebuilt first and fills rebuilt through the parser callbacks; ids and timestamps
  /// are then fixed, so every envelope H builds on this instance reuses the same message id and
  /// time window.
  /// </summary>
  public AFp(string tsecret, string ttokenid, string tidentifier, string turl, string taction, string txml, bool tencrypt)
  { 

    secret     = Any.Qv(tsecret);
    tokenId    = ttokenid;
    identifier = tidentifier;
    toUrl      = turl;
    action     = taction;
    encrypt    = tencrypt;

    // Build a buffered string to be encrypted.
    body = Rebuild(txml);

    // Generate unique identifiers and build URIs
    messageId   = "urn:uuid:" + System.Guid.NewGuid().ToString();
    timestampId = "uuid-" + System.Guid.NewGuid().ToString() + "-4";

    // Generate Timestamps
    timestamps    = AeV.U();
    // The Z suffix marks both times as UTC in xsd:dateTime form; the same strings go into the
    // envelopes and into the signed head strings, so they must stay identical between the two.
    timestamps[0] = timestamps[0] + "Z";
    timestamps[1] = timestamps[1] + "Z";

    keyDerivation = new AFh(secret);
    digests = new AhD();

  }
  /// <summary>
  /// Returns the full request envelope. Without encryption, only the Timestamp is signed, keyed by
  /// the context token secret. With encryption, the body, addressing headers and timestamp are
  /// signed with a key derived from nonce, and the signature and body are then encrypted with a key
  /// derived from a new nonce.
  /// </summary>
  public string H() {

    try {

      String[] sequence;
      string result;
      int    i;
      string el;
      string el2;

      if (!encrypt) {

        // build the sequence.
        sequence = new String[]{"#_0"};
        // Must run before the loop below, because BuildReference, called inside it, adds the
        // digest that digests.c(i) reads back.
        result = BuildTimestampSignature(sequence, secret);
        el = "";
        for (i = 0 ; i < sequence.Length ; i++) {
          el += String.Format(ReferenceTemplate, sequence[i], digests.c(i).ToString());
        }

        // The SignedInfo that is sent is rebuilt from the templates with the same digests; it
        // matches the hashed text only after canonicalization.
        el  = String.Format(TokenSignature, el, result, tokenId);
        el2 = String.Format(SignedEnvelope, action, messageId, toUrl, timestamps[0], timestamps[1], tokenId, identifier, el, body);

        return el2;
      }

      // Derive the keys from the nonces.
      string encNonce = Any.QN(RandomBytes(16));
      // Two nonces give two independent keys from the one secret: nonce for signing (token _0) and
      // encNonce for encryption (token _1).
      byte[] wss_key = Any.Qv(nonce);
      byte[] sc_key  = Any.Qv(encNonce);

      byte[] wss_encr;
      byte[] sc_encr;

      // Lengths are in bits and AFU.a returns len/8 bytes: 192 gives 24 bytes, matching Length 24
      // in token _0, and 256 gives 32 bytes for aes256-cbc.
      wss_encr = keyDerivation.Y(EmptyLabel, wss_key, 192);
      sc_encr  = keyDerivation.Y(EmptyLabel, sc_key, 256);

      // Order must match the head array in BuildSignature: _2 Body, _4 Action, _5 MessageID, _6
      // ReplyTo, _7 To, then the Timestamp. With fewer than six ids, filling head throws and the
      // signature fails.
      sequence = new String[]{"#_2", "#_4", "#_5", "#_6", "#_7", "#"+timestampId};
      result   = BuildSignature(sequence, wss_encr);
      el       = "";
      for (i = 0 ; i < sequence.Length ; i++) {
        el += String.Format(ReferenceTemplate, sequence[i], digests.c(i).ToString());
      }

      el  = String.Format(DerivedKeySignature, el, result);

      // Each of the two encrypted blocks gets its own random IV.
      byte[] iv  = RandomBytes(16);
      byte[] iv2 = RandomBytes(16);

      // The signature goes in as a whole Element (_8) inside Security, where the o prefix is
      // already declared. The body goes in as Content (_3) inside s:Body, outside Security, so its
      // SecurityTokenReference carries its own xmlns:o.
      el  = String.Format(EncryptedDataTemplate, "_8", "Element", "", Ti.d(Any.Qx(el), iv, sc_encr));
      el2 = String.Format(EncryptedDataTemplate, "_3", "Content", " xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"", Ti.d(Any.Qx(body), iv2, sc_encr));

      String output= EncryptedEnvelope;
      // The placeholder elements are replaced first; String.Format then runs over the whole
      // envelope to fill the remaining {0} to {9}.
      output       = output.Replace("<EncryptedDataID8/>", el);
      output       = output.Replace("<EncryptedDataID3/>", el2);

      // {7} and {8} place nonce and encNonce in tokens _0 and _1, the tokens the signature and
      // both encrypted blocks reference.
      el = String.Format(output, messageId, toUrl, timestampId, timestamps[0], timestamps[1], tokenId, identifier, nonce, encNonce, action);

      return el;

    } catch (Exception ex) {
      // A failure on either path is rethrown as the exception AWp.a returns, built from ex.
      throw AWp.a("CRM2011ServiceHandlerException", Any.Qa(ex));
    }

  }
  /// <summary>
  /// Returns the payload unchanged when encryption is off, when sax.U returns false, or when the
  /// nonce fails the Any.Rx test. Otherwise it decrypts the body cipher value with a key derived
  /// from that nonce and wraps the result in PlainEnvelope.
  /// </summary>
  public string a(string payload) {

    if (!encrypt) {

      return payload;

    }

    AFD sax;
    string responseNonce;
    string ciphervalue;

    byte[] encrypted;
    byte[] iv;
    string decrypted;

    byte[] sc_key;

    // First, parse the input buffer and extract the Derived Key Token referred to by the XML
    // Encryption Method and extract the Nonce value used to generate the encryption key.
    sax  = new AFD();
    // Both paths must be registered before sax.U runs over the payload; they are read back below
    // with the same strings.
    sax.a("/Envelope/Header/Security/DerivedKeyToken/Nonce");
    sax.a("/Envelope/Body/EncryptedData/CipherData/CipherValue");

    if (!sax.U(payload)) {
      return payload;
    }

    responseNonce = sax.n("/Envelope/Header/Security/DerivedKeyToken/Nonce", 1);

    if (Any.Rx(responseNonce)) {
      return payload;
    }

    ciphervalue = sax.t("/Envelope/Body/EncryptedData/CipherData/CipherValue");

    // Get the value of the cipher.  

    encrypted = Any.Qv(ciphervalue);

    // Get the Initial Vector out.

    iv = new byte[16];
    // The first 16 bytes of the decoded cipher value are taken as the IV; the whole array, IV
    // included, is passed on to Ti.k.
    Ahj.O(encrypted, 0, iv, 0, 16);

    decrypted = "";

    // Derive the key from the nonce and decrypt.
    try {

      // Same secret as the request and 256 bits, so 32 key bytes, the same size as the request
      // encryption key.
      sc_key = keyDerivation.Y(EmptyLabel, Any.Qv(responseNonce), 256);
      decrypted = Ti.k(encrypted, iv, sc_key);

    } catch (Exception ex) {
      throw AWp.a("CRM2011ServiceHandlerException", Any.Qa(ex));
    }

    return String.Format(PlainEnvelope, decrypted);
  }

  // Internal Functions
  private string BuildSignature(string[] sequence, byte[] key) {

    string[] head;
    string buffer;
    int i;
    byte[] buf, hash;

    string result;

    // This is from the WS-Security Document,
    // Appendix B: Expanded WSS Example
    // http://specs.xmlsoap.org/ws-security/

    try {

        head = new String[sequence.Length];

        // build the head array.  This needs to be done manually in .NET.
        head[0] = "<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\">" + Canonicalize(body) + "</s:Body>";
        head[1] = "<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\" s:mustUnderstand=\"1\">"+action+"</a:Action>";
        head[2] = "<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\">"+messageId+"</a:MessageID>";
        head[3] = "<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>";
        head[4] = "<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_7\" s:mustUnderstand=\"1\">"+toUrl+"</a:To>";
        head[5] = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\""+timestampId+"\"><u:Created>"+timestamps[0]+"</u:Created><u:Expires>"+timestamps[1]+"</u:Expires></u:Timestamp>";

        // End tags are written out in full because canonical form has no self-closing elements;
        // the default xmlns is added because SignedInfo inherits it from Signature in the
        // envelope.
        buffer = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\">" + 
                   "<CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod>" + 
                   "<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";

        for (i = 0 ; i < sequence.Length ; i++) {
          buffer += BuildReference(head[i], sequence[i]);
        }

        buffer += "</SignedInfo>";

        buf  = Any.Qx(buffer);
        // On the encrypted path the key is wss_encr; the encoded result becomes SignatureValue in
        // DerivedKeySignature.
        hash = Ti.U(buf, key);

        result = Any.QN(hash);

      } catch (Exception) {
        throw AWp.a("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.");
      }

      return result;

  }
  /// <summary>
  /// Same steps as BuildSignature with one head entry, the Timestamp with the fixed id _0 used in
  /// SignedEnvelope; the key passed in is the context token secret itself. Only head[0] is filled,
  /// so it matches the one-entry sequence H passes.
  /// </summary>
  private string BuildTimestampSignature(string[] sequence, byte[] key) {

    string[] head;
    string buffer;
    int i;

    byte[] buf, hash;

    string result;

    // This is from the WS-Security Document,
    // Appendix B: Expanded WSS Example
    // http://specs.xmlsoap.org/ws-security/

    try {

        head = new String[sequence.Length];

        // build the head array.  This needs to be done manually in .NET.
        head[0] = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\"><u:Created>"+timestamps[0]+"</u:Created><u:Expires>"+timestamps[1]+"</u:Expires></u:Timestamp>";

        buffer = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\">" + 
                   "<CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod>" + 
                   "<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";

        for (i = 0 ; i < sequence.Length ; i++) {
          buffer += BuildReference(head[i], sequence[i]);
        }

        buffer += "</SignedInfo>";

        buf  = Any.Qx(buffer);
        hash = Ti.U(buf, key);

        result = Any.QN(hash);

      } 
      catch (Exception) {
        throw AWp.a("CRM2011ServiceHandlerException", "The HTTPS XML Signature could not be built.");
      }

      return result;

    }
  /// <summary>
  /// Hashes head with Ti.G, records the encoded digest in digests for H to reuse, and returns the
  /// Reference in canonical form for the SignedInfo being hashed; id is only inserted into the
  /// result, never checked against head.
  /// </summary>
  private string BuildReference(string head, string id) {

    byte[] buffer_dig;
    string buffer, result;

    try {
      buffer_dig = Ti.G(Any.Qx(head));
      buffer = Any.QN(buffer_dig);
      digests.Add(buffer);
      result = "<Reference URI=\"" + id + "\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>"+buffer+"</DigestValue></Reference>";

    } catch (Exception) {
      throw AWp.a("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.");
    }

    return result;

   }
  /// <summary>
  /// Produces the body text by feeding the XML to a parser whose callbacks h, A and fV append to
  /// rebuilt; the result is whatever rebuilt holds once kb returns, and within this class only the
  /// constructor calls Rebuild.
  /// </summary>
  private string Rebuild(string xml) {

    // take the s:envelope, s:body, and /s:body out.
    xml = xml.Replace("</soap:Body>", "");
    xml = xml.Replace("<soap:Body>", "");
    xml = xml.Replace("</soap:Envelope>", "");

    try {

      // parser is assigned before kb starts, because h reads attributes from it during the parse.
      parser = new Vk(this);
      parser.G(false);
      parser.Q(false);
      parser.kG("CacheContent=false");
      parser.kG("CheckPendingException=false");
      parser.kb(xml);

      return rebuilt.ToString();

    } catch (Exception ex) {
      // Parser failures come out as Anj wrapping the original exception, not through AWp.a like
      // the signature methods.
      throw new Anj(ex);
    }


  }

  /// <summary>
  /// Fills count bytes from the platform cryptographic random generator; used for both nonces and
  /// both IVs.
  /// </summary>
  private static byte[] RandomBytes(int count) {
    byte[] b = new byte[count];
    using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
      rng.GetBytes(b);
    }
    return b;
  }

  /// <summary>
  /// Its output becomes the Body content hashed for reference _2 in BuildSignature, so that digest
  /// depends on it.
  /// </summary>
  private static string Canonicalize(string xml) {

    VA hl = new VA();
    hl.U("TransformOptions=EXC_C14N");

    string s = hl.U("Transform=" + xml);

    return s;

  }

  // implement the SAX parser events.
  public void fV(byte[] chars) {

    try {

      string s = Any.QO(chars);

      // Inside b:Query or b:PagingCookie, &quot; is turned back into a plain quote, so a chunk
      // a&quot;b becomes a"b; text elsewhere is appended as given.
      if (inQuery || inPagingCookie) {
        s = s.Replace("&quot;", "\"");
      }

      rebuilt.gE(s);

    } catch (Exception) {
    }
  }
  /// <summary>
  /// Events handled by empty methods here and below add nothing to the rebuilt body.
  /// </summary>
  public void fg(string uri) {
  }
  /// <summary>
  /// The Query and PagingCookie flags are cleared before the early return, so an empty element also
  /// clears them. When last is true, h has already written the element as self-closing, so no end
  /// tag is added.
  /// </summary>
  public void A(string uri, string name, string element, bool last) {

    // This value will be in the Xml datagram when a pagecookie is returned.
    // When this occurs, the value will be a base64 encoded binary value,
    // and therefore must not be escaped itself.
    if (element.Equals("b:Query")) {
      inQuery = false;
    }
    if (element.Equals("b:PagingCookie")) {
      inPagingCookie = false;
    }

    if (last)
      return;

    rebuilt.gE("</").gE(element).gE(">");

  }
  public void fD(string name) {
  }
  public void Xy(int error, string msg) {
  }
  public void XL(string name, string[] errors) {
  }
  public void fr(string version) {
  }
  public void fu(string name) {
  }
  public void fP(string uri) {
  }
  public void XC(string xml, string el) {
  }
  /// <summary>
  /// Writes a start tag with each attribute as prefix:name="value", leaving out the prefix when
  /// parser.v gives an empty string. It then adds the namespace entries past namespaceDepth and
  /// closes the tag, self-closing when last is true.
  /// </summary>
  public void h(string uri, string name, string element, bool last) {

    int i, imax;
    string tmps;
    int len;

    // This value will be in the Xml datagram when a pagecookie is returned.
    // When this occurs, the value will be a base64 encoded binary value,
    // and therefore must not be escaped itself.
    if (element.Equals("b:Query")) {
      inQuery = true;
    }
    if (element.Equals("b:PagingCookie")) {
      inPagingCookie = true;
    }

    rebuilt.gE("<").gE(element);

    imax = parser.c();
    for (i = 0 ; i < imax ; i++) {
      rebuilt.gE(" ");
      tmps = parser.v(i);
      if (!tmps.Equals("")) {
        rebuilt.gE(tmps).gE(":");
      }
      rebuilt.gE(parser.d(i));
      rebuilt.gE("=\"");
      rebuilt.gE(parser.Y(i));
      rebuilt.gE("\"");
    }

    // namespaceDepth only grows, so each entry is written once, on the first element where the
    // parser's count passes it: with 2 entries at the root and 3 at a child, the root writes
    // entries 0 and 1 and the child writes entry 2.
    len = parser.F();
    if (len > namespaceDepth) {
      for (i = namespaceDepth ; i < len ; i++) {
        rebuilt.gE(" ").gE("");
        tmps = parser.F(i);
        if (!tmps.Equals("")) {
          rebuilt.gE(":").gE(tmps);
        }
        rebuilt.gE("=\"").gE(parser.e(i)).gE("\"");
      }
      namespaceDepth = len;
    }

    if (last)
      rebuilt.gE("/>");
    else 
      rebuilt.gE(">");
  }
  public void Xz(string name, string msg) {
  }}

/// <summary>
/// Derives keys from a shared secret using the P_SHA1 algorithm.
/// </summary>
internal sealed class AFh {

  private byte[] secret;

  /// <summary>
  /// Keeps the key in its own array; every Y call builds a new AFU from it.
  /// </summary>
  internal AFh(byte[] key) {
    secret = new byte[key.Length];
    Ahj.O(key, 0, secret, 0, key.Length);
  }
  /// <summary>
  /// Starts a new AFU on each call with no bytes skipped, so the output depends only on secret,
  /// label and data; len is in bits, and 192 returns 24 bytes.
  /// </summary>
  public byte[] Y(byte[] label, byte[] data, int len) {
    AFU psl;
    byte[] r;
    psl = new AFU(secret, label, data);
    r = psl.a(len, 0);
    return r;
  }

  }

/// <summary>  
/// Implements the P_SHA1 algorithm defined in the TLS 1.1 RFC 4346.
/// Refer to section 5 for more information. 
/// http://www.faqs.org/rfcs/rfc4346.html 
/// </summary>  
internal sealed class AFU {

  /// <summary>
  /// seed holds the latest A(i), block the current output chunk, position the next unread byte of
  /// block, and count the bytes handed out so far.
  /// </summary>
  private byte[] seed;
  private byte[] input;
  private byte[] block;
  private int position;
  private int count;

  private byte[] secret;
  private byte[] labelSeed;

  /// <summary>
  /// labelSeed is label followed by data; with the empty label AFh passes, it equals the nonce
  /// bytes.
  /// </summary>
  public AFU(byte[] tsecret, byte[] label, byte[] data) { 

    secret = tsecret;
    labelSeed = new byte[label.Length + data.Length];

    // store the concatenated buffer.  This needs to be done manually in .NET.
    Ahj.O(label, 0, labelSeed, 0, label.Length);
    Ahj.O(data, 0, labelSeed, label.Length, data.Length);

    // Initialize A(0)
    seed = labelSeed;
    block = new byte[0];
    this.position = 0;
    count = 0;

    // holds A(i) followed by the label and seed.
    input = new byte[20 + labelSeed.Length];

  }
  /// <summary>
  /// Hands out bytes in order and computes a new block only when the current one is used up; the
  /// first call always computes one, because block starts empty. Each refill sets A(i) to
  /// Ti.U(seed, secret), then sets block to Ti.U over A(i) followed by labelSeed, keyed by secret.
  /// </summary>
  private byte NextByte() {

    if (this.position >= block.Length) {
      try {

        seed = Ti.U(seed, secret);

        Ahj.O(seed, 0, input, 0, seed.Length);
        Ahj.O(labelSeed, 0, input, seed.Length, labelSeed.Length);

        block = Ti.U(input, secret);

        this.position = 0;

      } catch (Exception) {
        throw AWp.a("CRM2011ServiceHandlerException", "The keyed hash could not be computed.");
      }
    }
    count++;
    return block[this.position++];
  }
  /// <summary>
  /// First discards bytes until count reaches out_len, then returns len/8 new bytes, dropping any
  /// remainder below 8: 256 gives 32 bytes and 20 gives 2. AFh passes out_len 0, so nothing is
  /// skipped.
  /// </summary>
  public byte[] a(int len, int out_len) {

    while (count < out_len) {
      NextByte();
    }

    int i;
    byte[] key;
    int index;

    i = len / 8;
    key = new byte[i];

    for (index = 0 ; index < i ; index++) {
      key[index] = NextByte();
    }

    return key;

  }}


/// <summary>
/// 
/// Connector DeleteOperation Implementation for DynamicsCRM SOAP 2011
/// 
///
/// </summary>
class AFk : AeT, VV {

  /// <summary>
  /// Set in fT; H writes the delete result into it while the response is parsed.
  /// </summary>
  private Amj record;

  /// <summary>
  /// Returns the operation description as XML: required id and entityset inputs, timeout, proxy,
  /// firewall and log file inputs, and success and id outputs.
  /// </summary>
  public string wD() {
    AUm info = new AUm();
    info.gE("<rsb:info             desc='Deletes a given entity.'>");
    info.gE(AeV.f);
    info.gE("<input name='id'      desc='Id of the item that is being deleted.' required='true' />");
    info.gE("<input name='entityset'      desc='Id of the item that is being deleted.' required='true' />");
    info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
    info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
    info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
    info.gE("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
    info.gE("");
    info.gE("<output name='success'  desc='Whether or not the entity was deleted.' />");
    info.gE("<output name='id'       desc='Id of the deleted entity.' />");
    info.gE("</rsb:info>");
    string result = info.ToString();
    return result;
  }

  /// <summary>
  /// The record is stored first because the response handling in H writes into it; F runs before d
  /// builds the request.
  /// </summary>
  public void fT(Amj rec) {

    record = rec;

    F(rec);

    d(rec);
  }

  /// <summary>
  /// Rejects a missing id before building anything. DeleteBody ends with the closing soap:Body and
  /// soap:Envelope tags, so the header text placed before it must open both; T selects which of the
  /// two request forms is passed to t.
  /// </summary>
  protected internal void d(Amj rec) {

    string header;
    string body;

    string id = rec.Vf(AFi.qb);

    if (Any.Rx(id)) {
      throw AWp.a("CoreException", "The Id attribute is null or empty");
    }

    header = AeT.k(p);

    body = String.Format(DeleteBody, AeV.v(rec.Vf(AFi.v)), id);

    if (T) {
      t(AeT.G(cgq, header, AeT.m("Delete", false), body));
    }
    else {
      t(AeV.k(cgq, null, header, v(rec.Vf(AFi.N), "Delete", header, false) + body));
    }

  }

  /// <summary>
  /// Checks the current path through H before the base handler runs; a parse error is caught, and
  /// cgm keeps only the first message.
  /// </summary>
  public override void A(string uri, string name, string element, bool last) {
    try {

      H(cgn.ToString(), cgp, cgo.ToString());
      base.A(uri, name, element, last);

    }
    catch (Exception ex) {
      if (Any.Rx(cgm)) {
        cgm = Any.ky("The XML could not be parsed: {0}", new string[] { Any.Qa(ex) });
      }
    }
  }

  protected internal void H(string s1, string s2, string s3) {

    // The match is made on lowercased s1, so AFi.YN must be lowercase to ever match. A
    // DeleteResponse marks success and writes the id as output; reaching AFi.YN without one writes
    // success false.
    if (s1.ToLower().Equals("/envelope/body/deleteresponse")) {
      deleted = true;
      record.Mu(AFi.qb, record.Vf(AFi.qb));
      record.Mu("success", "true");
      record.Nb();
    }
    else if (s1.ToLower().Equals(AFi.YN) && !deleted) {
      record.Mu("success", "false");
      record.Nb();
    }

  }

  /// <summary>
  /// Set on DeleteResponse; once set, reaching AFi.YN no longer writes success false.
  /// </summary>
  private  bool deleted = false;

  /// <summary>
  /// The entity name is passed through AeV.v before insertion, while the id is inserted as given.
  /// </summary>
  private static string DeleteBody = "\n  <soap:Body>\n      <Delete xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n        <entityName>{0}</entityName>\n        <id>{1}</id>\n      </Delete>\n   </soap:Body>\n</soap:Envelope>";

}


/// <summary>
/// 
/// Connector DeleteOperation Implementation for DynamicsCRM SOAP 2007
/// 
///
/// </summary>
class AFc : AeF, VV {

  /// <summary>
  /// Set in fT; s writes the delete result into it.
  /// </summary>
  private Amj record;

  public string wD() {
    AUm info = new AUm();
    info.gE("<rsb:info             desc='Deletes a given entity.'>");
    info.gE(AeV.f);
    info.gE("<input name='id'      desc='Id of the item that is being deleted.' required='true' />");
    info.gE("<input name='entityset'      desc='Id of the item that is being deleted.' required='true' />");
    info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
    info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
    info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
    info.gE("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
    info.gE("");
    info.gE("<output name='success'  desc='Whether or not the entity was deleted.' />");
    info.gE("<output name='id'       desc='Id of the deleted entity.' />");
    info.gE("</rsb:info>");
    string result = info.ToString();
    return result;
  }

  /// <summary>
  /// The record is stored before F and a run, because s writes into it during response parsing.
  /// </summary>
  public void fT(Amj rec) {

    record = rec;

    F(rec);

    a(rec);
  }

  /// <summary>
  /// Same id check as the 2011 handler, but the header comes from j with the Delete action and k
  /// prefixes the body. DeleteBody uses the web prefix, so the text before it must declare that
  /// prefix and open soap:Body.
  /// </summary>
  protected internal void a(Amj rec) {

    string header;
    string body;

    string id = rec.Vf(AFi.qb);

    if (Any.Rx(id)) {
      throw AWp.a("CoreException", "The Id attribute is null or empty");
    }

    header = j(p, "Delete");

    body = String.Format(DeleteBody, AeV.v(rec.Vf(AFi.v)), id);

    t(AeV.k(cgq, null, header, k(rec.Vf(AFi.N)) + body));

  }

  /// <summary>
  /// Same error handling as the 2011 handler: only the first parse error message is kept in cgm.
  /// </summary>
  public override void A(string uri, string name, string element, bool last) {
    try {

      s(cgn.ToString(), cgp, cgo.ToString());
      base.A(uri, name, element, last);

    }
    catch (Exception ex) {
      if (Any.Rx(cgm)) {
        cgm = Any.ky("The XML could not be parsed: {0}", new string[] { Any.Qa(ex) });
      }
    }
  }

  /// <summary>
  /// Same matching as the 2011 handler: lowercased path, success on DeleteResponse, failure on
  /// AFi.YN only while deleted is false.
  /// </summary>
  protected internal void s(string s1, string s2, string s3) {

    if (s1.ToLower().Equals("/envelope/body/deleteresponse")) {
      deleted = true;
      record.Mu(AFi.qb, record.Vf(AFi.qb));
      record.Mu("success", "true");
      record.Nb();
    }
    else if (s1.ToLower().Equals(AFi.YN) && !deleted) {
      record.Mu("success", "false");
      record.Nb();
    }

  }

  private  bool deleted = false;

  /// <summary>
  /// Closes Body and Envelope itself and puts Delete and its children under the web prefix.
  /// </summary>
  private static string DeleteBody = "\n   <soap:Body>\n      <web:Delete>\n         <web:entityName>{0}</web:entityName>\n         <web:id>{1}</web:id>\n      </web:Delete>\n   </soap:Body>\n</soap:Envelope>";

}
}
