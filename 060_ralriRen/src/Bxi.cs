/*
 * Builds secured SOAP request envelopes around a provider request body and turns the matching
 * responses back into plain envelopes. The constructor rebuilds the request into requestXml
 * through ParseRequest, whose text is written by D, p and Qb; it also fixes the message id,
 * timestamp id and timestamps, and sets up key derivation from the given key. q() either signs
 * only the timestamp with that key and returns a plain envelope, or derives a signing key and an
 * encryption key from two nonces, signs body, addressing headers and timestamp, and wraps the
 * signature and the body in EncryptedData elements. q(string) reverses the encrypted case.
 * BuildReference records digests in call order, and q() reads them back by position.
 */
using rms1500S;
using ralriRen;
using System;
using System.Security.Cryptography;

namespace ralriRen
{
	/// <summary>
	/// Secure connection to the Dynamics CRM 2011 SOAP service.
	/// </summary>
	internal class Bxi : HP
	{
		/// 
		/// <param name="derivedKey1"> the base64 key that the signing and encryption keys are derived from.
		/// </param>
		/// <param name="serverTokenCert"> the id of the security context token.
		/// </param>
		/// <param name="cookie"> the identifier of the security context token.
		/// </param>
		/// <param name="uri"> the URI to be used for requests.
		/// </param>
		/// <param name="action"> the action being performed.
		/// </param>
		/// <param name="requestBody"> the original request from the provider
		/// 
		/// </param>
		/// <param name="redirect"> when true, the message is only signed and the response is read as it is.
		/// </param>
		public Bxi(string derivedKey1, string serverTokenCert, string cookie, string uri, string action, string requestBody, bool redirect)
		{
			// The same key is used directly as the signing key in sign-only mode and as the base
			// of both derived keys in encrypted mode.
			this.derivedKey = BYn.OR(derivedKey1);
			this.serverTokenCert = serverTokenCert;
			this.uri = uri;
			this.cookie = cookie;
			this.action = action;
			this.signOnly = redirect;
			// Field initializers have already run, so requestXml exists before ParseRequest fills
			// it. requestBody holds the rebuilt XML that is both digested and sent.
			this.requestBody = ParseRequest(requestBody);
			// Fresh ids for each instance. messageId fills a:MessageID and is covered by the _5
			// reference. timestampId names the timestamp only in the encrypted envelope, because
			// _0 is taken there by the signing DerivedKeyToken.
			this.messageId = "urn:uuid:" + Guid.NewGuid().ToString();
			this.timestampId = "uuid-" + Guid.NewGuid().ToString() + "-4";
			// Index 0 fills u:Created and index 1 fills u:Expires in every template. The Z suffix
			// is added once here, so the digested strings and the sent strings are the same.
			this.timestamps = BPd.o();
			this.timestamps[0] = this.timestamps[0] + "Z";
			this.timestamps[1] = this.timestamps[1] + "Z";
			// Created once; each c call builds a fresh BxQ, so separate derivations share no
			// stream state.
			this.keyDerivation = new Bxu(this.derivedKey);
			// Starts empty; BuildReference appends one digest per reference, in call order.
			this.digests = new BVw();
		}

		/// <summary>
		/// Call once per instance. The loops below read digests from position 0, while each call
		/// appends new digests, so only a first call pairs each sent reference with its own digest.
		/// </summary>
		public string q()
		{
			try
			{
				string[] array;
				string signedInfoString;
				string performDigestRefList = "";
				// In sign-only mode only the timestamp is referenced. Its u:Id is fixed to _0 in
				// signedEnvelope, and the constructor key signs it without derivation.
				if (this.signOnly)
				{
					array = new string[]
					{
						"#_0"
					};
					signedInfoString = this.BuildTimestampSignature(array, this.derivedKey);
					// The sent reference list is rebuilt from referenceTemplate with self-closing
					// empty elements. The digested SignedInfo used explicit end tags, which is the
					// form exclusive canonicalization produces from either form.
					for (int i = 0; i < array.Length; i++)
					{
						performDigestRefList += string.Format(Bxi.referenceTemplate, array[i], this.digests.n(i).ToString());
					}
					// {2} puts serverTokenCert in the KeyInfo reference. It points at the
					// SecurityContextToken, whose u:Id is that same value in signedEnvelope.
					string signature = string.Format(Bxi.signedSignature, performDigestRefList, signedInfoString, this.serverTokenCert);
					return string.Format(Bxi.signedEnvelope, new object[]
					{
						this.action,
						this.messageId,
						this.uri,
						this.timestamps[0],
						this.timestamps[1],
						this.serverTokenCert,
						this.cookie,
						signature,
						this.requestBody
					});
				}
				// Two nonces give two keys. this.nonce, set when the instance is created, yields
				// the signing key, and a new encryptionNonce yields the encryption key. Both
				// nonces are sent, as the Nonce of DerivedKeyToken _0 and _1.
				byte[] bytes = BYn.OR(this.nonce);
				string encryptionNonce = Bxi.NewNonce();
				byte[] bytes2 = BYn.OR(encryptionNonce);
				// BxQ.q turns bits into bytes: 192 / 8 gives 24 bytes, matching the c:Length 24
				// declared for token _0. 256 gives 32 bytes, the key size aes256-cbc needs.
				byte[] data = this.keyDerivation.c(Bxi.keyLabel, bytes, 192);
				byte[] key = this.keyDerivation.c(Bxi.keyLabel, bytes2, 256);
				// The order must match BuildSignature, which fills its node array in this fixed
				// order: body, Action, MessageID, ReplyTo, To, timestamp. It needs exactly six
				// ids, and they must equal the u:Id values in encryptedEnvelope.
				array = new string[]
				{
					"#_2",
					"#_4",
					"#_5",
					"#_6",
					"#_7",
					"#" + this.timestampId
				};
				// The 24-byte derived key signs here, not the constructor key.
				signedInfoString = this.BuildSignature(array, data);
				for (int i = 0; i < array.Length; i++)
				{
					performDigestRefList += string.Format(Bxi.referenceTemplate, array[i], this.digests.n(i).ToString());
				}
				// KeyInfo points at #_0 with the dk value type, so the receiver checks the
				// signature with the key of DerivedKeyToken _0.
				string data2 = string.Format("<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#_0\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo></Signature>", performDigestRefList, signedInfoString);
				// Each wH.H call below gets its own 16 random bytes, so the signature and the body
				// do not share one value.
				byte[] bytes3 = new byte[16];
				byte[] bytes4 = new byte[16];
				byte[] array2 = BYn.Oj(data2);
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				{
					rng.GetBytes(bytes3);
					rng.GetBytes(bytes4);
				}
				string text = wH.H(array2, bytes3, key);
				// The processed signature becomes EncryptedData _8 of type Element. It is placed
				// inside o:Security, where the o prefix is already declared, so {2} stays empty.
				text = string.Format("<e:EncryptedData Id=\"{0}\" Type=\"http://www.w3.org/2001/04/xmlenc#{1}\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference{2}><o:Reference URI=\"#_1\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{3}</e:CipherValue></e:CipherData></e:EncryptedData>", new object[]
				{
					"_8",
					"Element",
					"",
					text
				});
				string data3 = wH.H(BYn.Oj(this.requestBody), bytes4, key);
				// The body becomes EncryptedData _3 of type Content inside s:Body, which is
				// outside o:Security, so it declares the o prefix itself. Both EncryptedData
				// elements refer to key token _1.
				data3 = string.Format("<e:EncryptedData Id=\"{0}\" Type=\"http://www.w3.org/2001/04/xmlenc#{1}\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference{2}><o:Reference URI=\"#_1\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{3}</e:CipherValue></e:CipherData></e:EncryptedData>", new object[]
				{
					"_3",
					"Content",
					" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"",
					data3
				});
				// Both pieces are spliced in with Replace, and the whole text then goes through
				// string.Format, so neither piece may contain a brace character.
				string envelope = Bxi.encryptedEnvelope;
				envelope = envelope.Replace("<EncryptedDataID8/>", text);
				envelope = envelope.Replace("<EncryptedDataID3/>", data3);
				// Positions follow encryptedEnvelope: {0} message id, {1} To, {2} timestamp id,
				// {3} and {4} Created and Expires, {5} token id, {6} cookie as the identifier, {7}
				// and {8} the two nonces, {9} action.
				return string.Format(envelope, new object[]
				{
					this.messageId,
					this.uri,
					this.timestampId,
					this.timestamps[0],
					this.timestamps[1],
					this.serverTokenCert,
					this.cookie,
					this.nonce,
					encryptionNonce,
					this.action
				});
			}
			catch (Exception t)
			{
				// Any failure in either mode is rethrown through Bni.i under the
				// CRM2011ServiceHandlerException key, with BYn.On of the cause.
				throw Bni.i("CRM2011ServiceHandlerException", BYn.On(t), new object[0]);
			}
		}

		/// <summary>
		/// Undoes the encrypted mode for a response. The value at the DerivedKeyToken Nonce path
		/// feeds a 256-bit derivation from the same base key, and wH.k over the cipher value gives
		/// the body for responseEnvelope. Sign-only responses, and responses that fail the checks
		/// below, come back unchanged.
		/// </summary>
		public string q(string soapResponse)
		{
			if (this.signOnly)
			{
				return soapResponse;
			}
			BxB bxB = new BxB();
			// Both paths are registered before bxB.d runs; bxB.L and bxB.M read them afterwards.
			bxB.g("/Envelope/Header/Security/DerivedKeyToken/Nonce");
			bxB.g("/Envelope/Body/EncryptedData/CipherData/CipherValue");
			if (!bxB.d(soapResponse))
			{
				return soapResponse;
			}
			string xPathNode = bxB.L("/Envelope/Header/Security/DerivedKeyToken/Nonce", 1);
			if (!BYn.kj(xPathNode))
			{
				return soapResponse;
			}
			string xPathNode2 = bxB.M("/Envelope/Body/EncryptedData/CipherData/CipherValue");
			byte[] array = BYn.OR(xPathNode2);
			byte[] array2 = new byte[16];
			BVM.h(array, 0, array2, 0, 16);
			string requestHeaders = "";
			try
			{
				// The response key uses 256 bits (32 bytes), the same size as the request
				// encryption key.
				byte[] key = this.keyDerivation.c(Bxi.keyLabel, BYn.OR(xPathNode), 256);
				requestHeaders = wH.k(array, array2, key);
			}
			catch (Exception t)
			{
				throw Bni.i("CRM2011ServiceHandlerException", BYn.On(t), new object[0]);
			}
			// A fresh envelope with an empty header is built, so no header content from the reply
			// reaches the caller.
			return string.Format(Bxi.responseEnvelope, requestHeaders);
		}

		/// <summary>
		/// Builds the signed info over the body, addressing headers and timestamp
		/// and returns its HMAC-SHA1 signature value.
		/// </summary>
		/// <param name="ids"> the reference URIs of the signed nodes.
		/// </param>
		/// <param name="signingKey"> the key used for the signature.
		/// </param>
		/// <returns> String the base64 signature value.
		/// </returns>
		private string BuildSignature(string[] ids, byte[] signingKey)
		{
			string result;
			try
			{
				// The array is sized from ids.Length but indexed 0 to 5 directly, so ids must hold
				// exactly six entries in the order q() passes. Each element is rewritten
				// standalone with the namespaces it uses, because exclusive canonicalization
				// digests a subtree with its own used namespaces, not the envelope's.
				string[] array = new string[ids.Length];
				// The digest covers the Canonicalize output of requestBody, while q() sends
				// requestBody itself, so the receiver's canonical form of the sent body must equal
				// this text.
				array[0] = "<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\">" + Bxi.Canonicalize(this.requestBody) + "</s:Body>";
				array[1] = "<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\" s:mustUnderstand=\"1\">" + this.action + "</a:Action>";
				array[2] = "<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\">" + this.messageId + "</a:MessageID>";
				array[3] = "<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>";
				array[4] = "<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_7\" s:mustUnderstand=\"1\">" + this.uri + "</a:To>";
				array[5] = string.Concat(new string[]
				{
					"<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"",
					this.timestampId,
					"\"><u:Created>",
					this.timestamps[0],
					"</u:Created><u:Expires>",
					this.timestamps[1],
					"</u:Expires></u:Timestamp>"
				});
				string text = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
				// Each BuildReference call also appends to digests, so digests end up in the same
				// order as ids.
				for (int i = 0; i < ids.Length; i++)
				{
					text += this.BuildReference(array[i], ids[i]);
				}
				text += "</SignedInfo>";
				byte[] array5 = BYn.Oj(text);
				byte[] data = wH.J(array5, signingKey);
				result = BYn.Og(data);
			}
			catch (Exception)
			{
				// Every inner failure, including one already raised by BuildReference, surfaces
				// with this fixed message.
				throw Bni.i("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.", new object[0]);
			}
			return result;
		}

		/// <summary>
		/// Builds the signed info over the timestamp only and returns its HMAC-SHA1 signature value.
		/// </summary>
		private string BuildTimestampSignature(string[] ids, byte[] signingKey)
		{
			string result;
			try
			{
				// Only nodes[0] is set, so ids must hold exactly one entry. Its u:Id _0 must match
				// the #_0 that q() passes and the Timestamp in signedEnvelope.
				string[] nodes = new string[ids.Length];
				nodes[0] = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\"><u:Created>" + this.timestamps[0] + "</u:Created><u:Expires>" + this.timestamps[1] + "</u:Expires></u:Timestamp>";
				string text = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
				for (int i = 0; i < ids.Length; i++)
				{
					text += this.BuildReference(nodes[i], ids[i]);
				}
				text += "</SignedInfo>";
				// The SignedInfo layout is the same as in BuildSignature, but the caller's key
				// signs it without derivation.
				byte[] data = wH.J(BYn.Oj(text), signingKey);
				result = BYn.Og(data);
			}
			catch (Exception)
			{
				throw Bni.i("CRM2011ServiceHandlerException", "The HTTPS XML Signature could not be built.", new object[0]);
			}
			return result;
		}

		/// <summary>
		/// Calculates the SHA1 hash of a signed node of the SOAP message to provide an element
		/// to be inserted into the signed info.
		/// 
		/// </summary>
		/// <param name="node"> the node to calculate the hash.
		/// </param>
		/// <param name="id"> the reference URI of the node.
		/// </param>
		/// <returns> String element to be inserted into the XML signed info.
		/// </returns>
		private string BuildReference(string node, string id)
		{
			string result;
			try
			{
				// The node text is hashed as given, so callers must pass it already in the form
				// the receiver canonicalizes it to.
				byte[] data = wH.c(BYn.Oj(node));
				string text = BYn.Og(data);
				// q() later reads this entry by position to rebuild the sent reference list.
				this.digests.Add(text);
				result = string.Concat(new string[]
				{
					"<Reference URI=\"",
					id,
					"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>",
					text,
					"</DigestValue></Reference>"
				});
			}
			catch (Exception)
			{
				throw Bni.i("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.", new object[0]);
			}
			return result;
		}

		/// <summary>
		/// Strips the soap:Body tags from the XML so they can be handled properly.
		/// 
		/// </summary>
		/// <param name="xmlString"> the serialized XML of the Provider.
		/// </param>
		/// <returns> String the serialized request XML without the soap tags.
		/// </returns>
		private string ParseRequest(string xmlString)
		{
			// The closing soap tags and a bare opening soap:Body are removed before parsing. An
			// opening tag carrying attributes would not match these strings.
			xmlString = xmlString.Replace("</soap:Body>", "");
			xmlString = xmlString.Replace("<soap:Body>", "");
			xmlString = xmlString.Replace("</soap:Envelope>", "");
			string result;
			try
			{
				// A new parser is made on each call and given this instance. D, p and Qb are the
				// members here that append to requestXml, and its text after f returns becomes the
				// result.
				this.parser = new Hx(this);
				this.parser.B(false);
				this.parser.P(false);
				this.parser.o("CacheContent=false");
				this.parser.o("CheckPendingException=false");
				this.parser.f(xmlString);
				result = this.requestXml.ToString();
			}
			catch (Exception e)
			{
				// Parse failures surface as a BYA wrapping the cause.
				throw new BYA(e);
			}
			return result;
		}

		/// <summary>
		/// Hands the body to HY with the EXC_C14N option. The returned text is what the _2
		/// reference digests, matching the exc-c14n Transform declared in each Reference.
		/// </summary>
		private static string Canonicalize(string rsbProxyBody)
		{
			HY hy = new HY();
			hy.g("TransformOptions=EXC_C14N");
			return hy.g("Transform=" + rsbProxyBody);
		}

		/// <summary>
		/// Appends each text chunk to requestXml. Inside b:Query or b:PagingCookie, &amp;quot; is
		/// turned back into a literal quote; elsewhere the text is kept as it arrives.
		/// </summary>
		public void Qb(byte[] cbuf)
		{
			try
			{
				string text = BYn.OC(cbuf);
				if (this.inQuery || this.inPagingCookie)
				{
					text = text.Replace("&quot;", "\"");
				}
				this.requestXml.tD(text);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Clears the b:Query or b:PagingCookie flag and closes the tag. For empty tags D already
		/// wrote /&gt;, so nothing more is written.
		/// </summary>
		public void p(string name, string nameSpace, string tagName, bool isEmptyEntity)
		{
			if (tagName.Equals("b:Query"))
			{
				this.inQuery = false;
			}
			if (tagName.Equals("b:PagingCookie"))
			{
				this.inPagingCookie = false;
			}
			if (isEmptyEntity)
			{
				return;
			}
			this.requestXml.tD("</").tD(tagName).tD(">");
		}

		/// <summary>
		/// The handlers from here to WS, and WZ below, do nothing, so those events leave requestXml
		/// unchanged.
		/// </summary>
		public void Qt(string section)
		{
		}

		public void QV(string xmlTag)
		{
		}

		public void WK(int level, string key)
		{
		}

		public void WX(string value, string[] asColumnNames)
		{
		}

		public void Qr(string providerEndpoint)
		{
		}

		public void Qu(string messageId)
		{
		}

		public void QO(string action)
		{
		}

		public void WS(string domainName, string user)
		{
		}

		/// 
		/// <param name="tagName"> the full tagname with a prefix (always included)
		/// </param>
		/// <param name="isEmptyEntity"> when true, render as an empty tag.
		/// </param>
		public void D(string name, string nameSpace, string tagName, bool isEmptyEntity)
		{
			// These flags make Qb unescape &quot; until p sees the matching end tag.
			if (tagName.Equals("b:Query"))
			{
				this.inQuery = true;
			}
			if (tagName.Equals("b:PagingCookie"))
			{
				this.inPagingCookie = true;
			}
			this.requestXml.tD("<").tD(tagName);
			// For each of the parser.L() attributes, a space is written, then the parser.i text
			// with a colon when it is non-empty, then parser.g, then the parser.H value in quotes.
			int num = this.parser.L();
			for (int i = 0; i < num; i++)
			{
				this.requestXml.tD(" ");
				string text = this.parser.i(i);
				if (!text.Equals(""))
				{
					this.requestXml.tD(text).tD(":");
				}
				this.requestXml.tD(this.parser.g(i));
				this.requestXml.tD("=\"");
				this.requestXml.tD(this.parser.H(i));
				this.requestXml.tD("\"");
			}
			// namespaceCount holds how many namespace entries were already written. Only entries
			// from that count up to parser.U() are emitted, on the first element where the count
			// grows. For example, 0 then 2 writes entries 0 and 1, a later 2 writes none, and a 3
			// writes entry 2.
			int num2 = this.parser.U();
			if (num2 > this.namespaceCount)
			{
				for (int j = this.namespaceCount; j < num2; j++)
				{
					this.requestXml.tD(" ").tD("");
					string text2 = this.parser.v(j);
					if (!text2.Equals(""))
					{
						this.requestXml.tD(":").tD(text2);
					}
					this.requestXml.tD("=\"").tD(this.parser.L(j)).tD("\"");
				}
				this.namespaceCount = num2;
			}
			// Empty elements are closed here, which is why p writes no end tag for them.
			if (isEmptyEntity)
			{
				this.requestXml.tD("/>");
				return;
			}
			this.requestXml.tD(">");
		}

		public void WZ(string prefix, string value)
		{
		}

		/// <summary>
		/// Set when the instance is created. q() uses it for the signing key and sends it as the
		/// Nonce of DerivedKeyToken _0.
		/// </summary>
		private string nonce = NewNonce();

		/// <summary>
		/// 16 random bytes from RandomNumberGenerator, base64-encoded to 24 characters ending in
		/// ==.
		/// </summary>
		private static string NewNonce()
		{
			byte[] bytes = new byte[16];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(bytes);
			}
			return Convert.ToBase64String(bytes);
		}

		private byte[] derivedKey;

		private string serverTokenCert;

		private string uri;

		private string cookie;

		private string action;

		private string messageId;

		private string timestampId;

		private string[] timestamps;

		/// <summary>
		/// Set from the redirect argument. It chooses between the sign-only and encrypted paths in
		/// both q overloads.
		/// </summary>
		private bool signOnly = false;

		private string requestBody;

		/// <summary>
		/// Assigned in ParseRequest and read by D for attribute and namespace data.
		/// </summary>
		private Hx parser;

		private Bxu keyDerivation;

		private BVw digests;

		/// <summary>
		/// Filled by D, p and Qb while the request is parsed; its text becomes requestBody.
		/// </summary>
		private BEA requestXml = new BEA();

		/// <summary>
		/// Never decreases, so each namespace entry is written at most once per request.
		/// </summary>
		private int namespaceCount = 0;

		private bool inQuery = false;

		private bool inPagingCookie = false;

		/// <summary>
		/// Passed as the first part of the seed in every derivation, for requests and responses
		/// alike.
		/// </summary>
		private static byte[] keyLabel = new byte[]{ };

		/// <summary>
		/// DerivedKeyToken _0 is the target of the signature KeyInfo, and _1 is the target of both
		/// EncryptedData KeyInfo elements. Both tokens reference the SecurityContextToken through
		/// #{5}. The two tag placeholders are swapped in by Replace before formatting.
		/// </summary>
		private static string encryptedEnvelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_4\">{9}</a:Action><a:MessageID u:Id=\"_5\">{0}</a:MessageID><a:ReplyTo u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_7\">{1}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{2}\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"_0\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{7}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"_1\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\"/></o:SecurityTokenReference><c:Nonce>{8}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_3\"/><e:DataReference URI=\"#_8\"/></e:ReferenceList><EncryptedDataID8/></o:Security></s:Header><s:Body u:Id=\"_2\"><EncryptedDataID3/></s:Body></s:Envelope>";

		/// <summary>
		/// {7} takes the Signature built from signedSignature, and {8} takes requestBody
		/// unencrypted.
		/// </summary>
		private static string signedEnvelope = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\">{0}</a:Action><a:MessageID>{1}</a:MessageID><a:ReplyTo><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\">{2}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"_0\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken>{7}</o:Security></s:Header><s:Body>{8}</s:Body></s:Envelope>";

		private static string referenceTemplate = "<Reference URI=\"{0}\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>{1}</DigestValue></Reference>";

		/// <summary>
		/// {2} is the token id. It is referenced with the sct value type because sign-only mode
		/// signs with the context key itself.
		/// </summary>
		private static string signedSignature = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference><o:Reference URI=\"#{2}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference></KeyInfo></Signature>";

		/// <summary>
		/// {0} is the only argument and receives the text from wH.k; braces inside an argument are
		/// not interpreted by string.Format.
		/// </summary>
		private static string responseEnvelope = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" + "  <s:Header>" +
		"  </s:Header>" +
		"  <s:Body>{0}" +
		"  </s:Body></s:Envelope>";
	}
}
