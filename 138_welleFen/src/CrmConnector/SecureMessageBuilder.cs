/*
 * Wraps a SOAP request in a WS-Security envelope, either signed only or signed and encrypted, and
 * opens encrypted responses. The constructor fixes every per-message value (ids, timestamps,
 * nonces) and rebuilds the request body by running it through RowReader. RowReader calls back into
 * WriteStartElement, OnData and OnEndElement, which write into output. BuildMessage digests
 * elements via BuildReference, which appends to the shared digests list. It then puts the
 * CryptoHelper.P value of SignedInfo into SignatureValue and fills an envelope template.
 * DecryptBody uses the same keyDeriver to open a response body.
 */
using System;

namespace CrmConnector
{
	internal class SecureMessageBuilder : IResponseHandler
	{
		private static byte[] KeyLabel = new byte[]
		{
		};
		/// <summary>
		/// {0}-{9} are filled as follows: message id, To, timestamp id, created, expires, context
		/// token id, identifier, signing nonce, encryption nonce and action. The Ids _2 and _4 to
		/// _7 match the URIs that BuildMessage signs. The EncryptedDataID8 and EncryptedDataID3
		/// markers are swapped for EncryptedData elements before string.Format runs.
		/// </summary>
		private static string EncryptedEnvelopeTemplate = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_4\">{9}</a:Action><a:MessageID u:Id=\"_5\">{0}</a:MessageID><a:ReplyTo u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_7\">{1}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{2}\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"_0\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{7}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"_1\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\"/></o:SecurityTokenReference><c:Nonce>{8}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_3\"/><e:DataReference URI=\"#_8\"/></e:ReferenceList><EncryptedDataID8/></o:Security></s:Header><s:Body u:Id=\"_2\"><EncryptedDataID3/></s:Body></s:Envelope>";
		/// <summary>
		/// Signed-only envelope. {7} receives the whole Signature element and {8} the normalized
		/// body. The timestamp with fixed Id _0 is the only signed element.
		/// </summary>
		private static string SignedEnvelopeTemplate = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\">{0}</a:Action><a:MessageID>{1}</a:MessageID><a:ReplyTo><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\">{2}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"_0\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken>{7}</o:Security></s:Header><s:Body>{8}</s:Body></s:Envelope>";
		private static string DerivedKeySignatureTemplate = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#_0\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo></Signature>";
		private static string ReferenceTemplate = "<Reference URI=\"{0}\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>{1}</DigestValue></Reference>";
		private static string ContextTokenSignatureTemplate = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference><o:Reference URI=\"#{2}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference></KeyInfo></Signature>";
		/// <summary>
		/// {0} is the element Id and {1} the xmlenc Type suffix (Element or Content). {2} is extra
		/// attribute text for SecurityTokenReference and {3} the cipher value. The key reference
		/// always points to DerivedKeyToken _1.
		/// </summary>
		private static string EncryptedDataTemplate = "<e:EncryptedData Id=\"{0}\" Type=\"http://www.w3.org/2001/04/xmlenc#{1}\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference{2}><o:Reference URI=\"#_1\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{3}</e:CipherValue></e:CipherData></e:EncryptedData>";
		/// <summary>
		/// Rebuilt envelope around a decrypted body, with an empty header.
		/// </summary>
		private static string DecryptedEnvelopeTemplate = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">  <s:Header>  </s:Header>  <s:Body>{0}  </s:Body></s:Envelope>";
		private byte[] sessionKey;
		private string contextTokenId;
		private string contextIdentifier;
		private string toAddress;
		private string action;
		private string nonce;
		private string encryptionNonce;
		private string body;
		private string messageId;
		private bool encrypt = false;
		private string timestampId;
		/// <summary>
		/// Created and expires strings, each given a trailing Z in the constructor.
		/// </summary>
		private string[] timestamps;
		private RowReader reader;
		private KeyDeriver keyDeriver;
		/// <summary>
		/// Encoded digests in the order BuildReference produced them. BuildMessage reads them back
		/// from index 0, so the signature must be built before the reference loop runs.
		/// </summary>
		private ObjectList digests;
		private DescriptionBuilder output = new DescriptionBuilder();
		/// <summary>
		/// How many namespace declarations have already been written. WriteStartElement writes only
		/// declarations at indexes beyond this, so each one appears once, on the first element
		/// where the reader reports it.
		/// </summary>
		private int namespaceCount = 0;
		/// <summary>
		/// inQuery and inPagingCookie are true inside b:Query or b:PagingCookie, where OnData turns
		/// &amp;quot; back into quotes.
		/// </summary>
		private bool inQuery = false;
		private bool inPagingCookie = false;
		/// <summary>
		/// Ids, timestamps and both nonces are fixed here, so one instance builds one message.
		/// NormalizeBody runs before the later assignments. It depends only on output,
		/// namespaceCount, the two flags and the reader it creates, and all of these are set by
		/// field initializers or inside NormalizeBody.
		/// </summary>
		public SecureMessageBuilder(string key, string tokenId, string identifier, string to, string actionUri, string request, bool encryptMessage)
		{
			this.sessionKey = StringUtil.bF(key);
			this.contextTokenId = tokenId;
			this.contextIdentifier = identifier;
			this.toAddress = to;
			this.action = actionUri;
			this.encrypt = encryptMessage;
			this.body = this.NormalizeBody(request);
			this.messageId = "urn:uuid:" + System.Guid.NewGuid().ToString();
			this.timestampId = "uuid-" + System.Guid.NewGuid().ToString() + "-4";
			// ConnectorBase.y() returns an array whose first two entries are used as created and
			// expires.
			this.timestamps = ConnectorBase.y();
			this.timestamps[0] = this.timestamps[0] + "Z";
			this.timestamps[1] = this.timestamps[1] + "Z";
			this.keyDeriver = new KeyDeriver(this.sessionKey);
			this.digests = new ObjectList();
			// The signing nonce and the encryption nonce are each 16 random bytes, base64-encoded,
			// and later become the Nonce values of DerivedKeyTokens _0 and _1.
			this.nonce = System.Convert.ToBase64String(SecureMessageBuilder.RandomBytes(16));
			this.encryptionNonce = System.Convert.ToBase64String(SecureMessageBuilder.RandomBytes(16));
		}

		/// <summary>
		/// Fills the array from the platform cryptographic random generator.
		/// </summary>
		private static byte[] RandomBytes(int length)
		{
			byte[] bytes = new byte[length];
			using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				rng.GetBytes(bytes);
			}
			return bytes;
		}

		public string BuildMessage()
		{
			string[] array;
			string text;
			string result;
			try
			{
			// Signed-only path: a single reference, the timestamp _0, with the raw session key
			// passed to CryptoHelper.P.
			if (!this.encrypt)
			{
				array = new string[]
				{
					"#_0"
				};
				// Must run before the loop below, which reads back by index the digests this call
				// appended. The Reference text sent uses ReferenceTemplate's self-closing form,
				// while the SignedInfo passed to P writes explicit end tags, as exclusive
				// canonicalization produces.
				text = this.BuildContextTokenSignature(array, this.sessionKey);
				string text2 = "";
				for (int i = 0; i < array.Length; i++)
				{
					text2 += string.Format(SecureMessageBuilder.ReferenceTemplate, array[i], this.digests.O(i).ToString());
				}
				string text3 = string.Format(SecureMessageBuilder.ContextTokenSignatureTemplate, text2, text, this.contextTokenId);
				string format = SecureMessageBuilder.SignedEnvelopeTemplate;
					object[] values = new object[]
				{
					this.action,
					this.messageId,
					this.toAddress,
					this.timestamps[0],
					this.timestamps[1],
					this.contextTokenId,
					this.contextIdentifier,
					text3,
					this.body
				};
					result = string.Format(format, values);
					return result;
			}
			else
			{
				// Encrypted path: both keys come from the session key. The first is 192 bits (24
				// bytes, matching Length 24 on DerivedKeyToken _0) from nonce. The second is 256
				// bits (32 bytes) from encryptionNonce.
				byte[] key = StringUtil.bF(this.nonce);
				byte[] key2 = StringUtil.bF(this.encryptionNonce);
				byte[] key3 = this.keyDeriver.DeriveKey(SecureMessageBuilder.KeyLabel, key, 192);
				byte[] encryptionKey = this.keyDeriver.DeriveKey(SecureMessageBuilder.KeyLabel, key2, 256);
				// Same order as the element strings in BuildDerivedKeySignature: body, action,
				// message id, reply-to, to, timestamp.
				array = new string[]
				{
					"#_2",
					"#_4",
					"#_5",
					"#_6",
					"#_7",
					"#" + this.timestampId
				};
				text = this.BuildDerivedKeySignature(array, key3);
				string text4 = "";
				for (int j = 0; j < array.Length; j++)
				{
					text4 += string.Format(SecureMessageBuilder.ReferenceTemplate, array[j], this.digests.O(j).ToString());
				}
				string text5 = string.Format(SecureMessageBuilder.DerivedKeySignatureTemplate, text4, text);
				// The Signature element is itself encrypted, with 16 fresh random bytes passed to
				// CryptoHelper.V, and becomes EncryptedData _8 of Type Element in the Security
				// header. The body gets its own 16 random bytes and becomes _3 of Type Content
				// inside Body.
				byte[] array2 = SecureMessageBuilder.RandomBytes(16);
				string iv = CryptoHelper.V(StringUtil.ba(text5), array2, encryptionKey);
					string signatureTemplate = SecureMessageBuilder.EncryptedDataTemplate;
				object[] signatureValues = new object[4];
				signatureValues[0] = "_8";
				signatureValues[1] = "Element";
				signatureValues[2] = "";
				signatureValues[3] = iv;
				string str = string.Format(signatureTemplate, signatureValues);
				byte[] bodyIv = SecureMessageBuilder.RandomBytes(16);
				string encryptedBody = CryptoHelper.V(StringUtil.ba(this.body), bodyIv, encryptionKey);
					string bodyTemplate = SecureMessageBuilder.EncryptedDataTemplate;
				object[] bodyValues = new object[4];
				bodyValues[0] = "_3";
				bodyValues[1] = "Content";
				bodyValues[2] = " xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"";
				bodyValues[3] = encryptedBody;
				string str2 = string.Format(bodyTemplate, bodyValues);
				string template = SecureMessageBuilder.EncryptedEnvelopeTemplate;
				template = template.Replace("<EncryptedDataID8/>", str);
				template = template.Replace("<EncryptedDataID3/>", str2);
					object[] envelopeValues = new object[]
				{
					this.messageId,
					this.toAddress,
					this.timestampId,
					this.timestamps[0],
					this.timestamps[1],
					this.contextTokenId,
					this.contextIdentifier,
					this.nonce,
					this.encryptionNonce,
					this.action
				};
				string text6 = string.Format(template, envelopeValues);
					result = text6;
					return result;
			}
			}
			catch (System.Exception ex)
			{
				// Any failure in either path is rethrown as a CRM2011ServiceHandlerException
				// carrying the text from StringUtil.bU.
				throw ExceptionFactory.u("CRM2011ServiceHandlerException", StringUtil.bU(ex));
			}
		}

		/// <summary>
		/// Returns the response unchanged when encryption is off, when XmlResultSet.f returns
		/// false, or when the DerivedKeyToken nonce read with index 1 is empty. Otherwise a 256-bit
		/// key is derived from that nonce with the same label, and the result of CryptoHelper.y is
		/// wrapped in DecryptedEnvelopeTemplate.
		/// </summary>
		public string DecryptBody(string response)
		{
			if (!this.encrypt)
			{
				string result = response;
				return result;
			}
			XmlResultSet resultSet = new XmlResultSet();
			resultSet.V("/Envelope/Header/Security/DerivedKeyToken/Nonce");
			resultSet.V("/Envelope/Body/EncryptedData/CipherData/CipherValue");
			if (!resultSet.f(response))
			{
				string result = response;
				return result;
			}
			string nonceValue = resultSet.L("/Envelope/Header/Security/DerivedKeyToken/Nonce", 1);
			if (StringUtil.Na(nonceValue))
			{
				string result = response;
				return result;
			}
			string cipherValue = resultSet.c("/Envelope/Body/EncryptedData/CipherData/CipherValue");
			byte[] array = StringUtil.bF(cipherValue);
			byte[] array2 = new byte[16];
			// The first 16 decoded CipherValue bytes are copied out as a separate argument. The
			// whole array, those bytes included, is also passed to CryptoHelper.y.
			System.Array.Copy(array, 0, array2, 0, 16);
			string iv = "";
			try
			{
				byte[] key = this.keyDeriver.DeriveKey(SecureMessageBuilder.KeyLabel, StringUtil.bF(nonceValue), 256);
				iv = CryptoHelper.y(array, array2, key);
			}
			catch (System.Exception ex)
			{
				throw ExceptionFactory.u("CRM2011ServiceHandlerException", StringUtil.bU(ex));
			}
			return string.Format(SecureMessageBuilder.DecryptedEnvelopeTemplate, iv);
		}

		/// <summary>
		/// Each element string is a fixed form with its namespace declarations written out,
		/// matching the element with the same Id in EncryptedEnvelopeTemplate. Entries pair with
		/// uris by index, so the caller must pass six URIs in the order body, action, message id,
		/// reply-to, to, timestamp.
		/// </summary>
		private string BuildDerivedKeySignature(string[] uris, byte[] key)
		{
			string[] array;
			string text;
			string result;
			try
			{
				array = new string[uris.Length];
				// Only the body text goes through Canonicalize. The other elements are written
				// directly in the form that gets digested.
				array[0] = "<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\">" + SecureMessageBuilder.Canonicalize(this.body) + "</s:Body>";
				array[1] = "<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\" s:mustUnderstand=\"1\">" + this.action + "</a:Action>";
				array[2] = "<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\">" + this.messageId + "</a:MessageID>";
				array[3] = "<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>";
				array[4] = "<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_7\" s:mustUnderstand=\"1\">" + this.toAddress + "</a:To>";
				array[5] = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"" + this.timestampId + "\"><u:Created>" + this.timestamps[0] + "</u:Created><u:Expires>" + this.timestamps[1] + "</u:Expires></u:Timestamp>";
				string text2 = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
				for (int i = 0; i < uris.Length; i++)
				{
					text2 += this.BuildReference(array[i], uris[i]);
				}
				text2 += "</SignedInfo>";
				byte[] array2 = StringUtil.ba(text2);
				byte[] array3 = CryptoHelper.P(array2, key);
			text = StringUtil.be(array3);
			}
			catch (System.Exception)
			{
				throw ExceptionFactory.u("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.");
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Same scheme with a single element, the timestamp with Id _0. Only array[0] is filled, so
		/// uris must hold exactly one entry.
		/// </summary>
		private string BuildContextTokenSignature(string[] uris, byte[] key)
		{
			string[] array;
			string text;
			string result;
			try
			{
				array = new string[uris.Length];
				array[0] = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\"><u:Created>" + this.timestamps[0] + "</u:Created><u:Expires>" + this.timestamps[1] + "</u:Expires></u:Timestamp>";
				string text2 = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
				for (int i = 0; i < uris.Length; i++)
				{
					text2 += this.BuildReference(array[i], uris[i]);
				}
				text2 += "</SignedInfo>";
				byte[] array2 = StringUtil.ba(text2);
				byte[] array3 = CryptoHelper.P(array2, key);
			text = StringUtil.be(array3);
			}
			catch (System.Exception)
			{
				throw ExceptionFactory.u("CRM2011ServiceHandlerException", "The HTTPS XML Signature could not be built.");
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Digests the element string with CryptoHelper.qv and records the encoded digest in
		/// digests for BuildMessage. The returned Reference is written with explicit end tags.
		/// </summary>
		private string BuildReference(string element, string uri)
		{
			string result;
			try
			{
				byte[] array = CryptoHelper.qv(StringUtil.ba(element));
				string text = StringUtil.be(array);
				this.digests.Add(text);
				result = string.Concat(new string[]
				{
					"<Reference URI=\"",
					uri,
					"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>",
					text,
					"</DigestValue></Reference>"
				});
			}
			catch (System.Exception)
			{
				throw ExceptionFactory.u("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.");
			}
			return result;
		}

		/// <summary>
		/// Strips the soap:Body and closing Envelope tags, then re-serializes the remainder through
		/// RowReader, whose callbacks write into output. Any reader failure is rethrown as
		/// CanonicalizationException.
		/// </summary>
		private string NormalizeBody(string request)
		{
			request = request.Replace("</soap:Body>", "");
			request = request.Replace("<soap:Body>", "");
			request = request.Replace("</soap:Envelope>", "");
			try
			{
				this.reader = new RowReader(this);
				this.reader.B(false);
				this.reader.k(false);
				this.reader.c("CacheContent=false");
				this.reader.c("CheckPendingException=false");
				this.reader.mT(request);
				return this.output.ToString();
			}
			catch (System.Exception ex)
			{
				throw new CanonicalizationException(ex);
			}
		}

		/// <summary>
		/// TransformBuilder is set to EXC_C14N first, and the second Q call returns the transformed
		/// text.
		/// </summary>
		private static string Canonicalize(string xml)
		{
			TransformBuilder value = new TransformBuilder();
			value.Q("TransformOptions=EXC_C14N");
			return value.Q("Transform=" + xml);
		}

		/// <summary>
		/// Appends character data as given, except inside Query or PagingCookie, where &amp;quot;
		/// becomes a literal quote (a=&amp;quot;1&amp;quot; becomes a="1"). Exceptions are ignored,
		/// so a failing chunk is simply left out.
		/// </summary>
		public void OnData(byte[] data)
		{
			try
			{
				string text = StringUtil.bh(data);
				if (this.inQuery || this.inPagingCookie)
				{
					text = text.Replace("&quot;", "\"");
				}
				this.output.qD(text);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// This and the other empty callbacks drop comments, whitespace, instructions, declarations
		/// and entity references from the rebuilt body.
		/// </summary>
		public void OnComment(string text)
		{
		}

		/// <summary>
		/// The flags are cleared on the closing tag. An end tag is written only for non-empty
		/// elements, because empty ones were already closed with /&gt; by WriteStartElement.
		/// </summary>
		public void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (qualifiedName.Equals("b:Query"))
			{
				this.inQuery = false;
			}
			if (qualifiedName.Equals("b:PagingCookie"))
			{
				this.inPagingCookie = false;
			}
			if (isEmpty)
			{
				return;
			}
			this.output.qD("</").qD(qualifiedName).qD(">");
		}

		public void OnTextBlock(string text)
		{
		}

		public void OnInstruction(int type, string text)
		{
		}

		public void OnDeclaration(string name, string[] values)
		{
		}

		public void OnWhitespace(string text)
		{
		}

		public void OnEntityReference(string name)
		{
		}

		public void OnEvdefen(string text)
		{
		}

		public void OnPrefixMapping(string prefix, string uri)
		{
		}

		/// <summary>
		/// Rebuilds a start tag from the reader's attributes, copying prefix, name and value in
		/// reader order. The flags are set before anything is written so that the element's
		/// character data is unescaped.
		/// </summary>
		public void WriteStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (qualifiedName.Equals("b:Query"))
			{
				this.inQuery = true;
			}
			if (qualifiedName.Equals("b:PagingCookie"))
			{
				this.inPagingCookie = true;
			}
			this.output.qD("<").qD(qualifiedName);
			int num = this.reader.Q();
			for (int i = 0; i < num; i++)
			{
				this.output.qD(" ");
				string text = this.reader.E(i);
				if (!text.Equals(""))
				{
					this.output.qD(text).qD(":");
				}
				this.output.qD(this.reader.x(i));
				this.output.qD("=\"");
				this.output.qD(this.reader.r(i));
				this.output.qD("\"");
			}
			int num2 = this.reader.J();
			// Only declarations the reader reports beyond namespaceCount are written, and
			// namespaceCount is then raised. For example, with 2 already written and J returning
			// 3, only index 2 is output.
			if (num2 > this.namespaceCount)
			{
				for (int i = this.namespaceCount; i < num2; i++)
				{
					this.output.qD(" ").qD("");
					string text = this.reader.w(i);
					if (!text.Equals(""))
					{
						this.output.qD(":").qD(text);
					}
					this.output.qD("=\"").qD(this.reader.G(i)).qD("\"");
				}
				this.namespaceCount = num2;
			}
			if (isEmpty)
			{
				this.output.qD("/>");
				return;
			}
			this.output.qD(">");
		}

		public void OnNotation(string name, string value)
		{
		}
	}
}
