using System;
using System.Collections.Generic;

namespace Archiving
{
    using System.Security.Cryptography.X509Certificates;

    /// <summary> Represents the JWS header.</summary>
	abstract class JoseHeaderBase:ClaimBase
	{
		/// <summary> Adds the header entries of the derived header.</summary>
		/// <param name="p0">Parameters.</param>
		protected internal abstract void AddHeaderEntries(ObjectList p0);
		
		/// <summary> Constructs a header and initializes the member variables.</summary>
		public JoseHeaderBase()
		{
			// Initialize is private and not virtual, so this only resets fields of this base
			// class; state in derived classes stays untouched.
			this.Initialize();
		}
		
		/// <summary> Sets the content type.</summary>
		/// <param name="a">Content type.</param>
		public void  SetContentType(System.String a)
		{
			this.contentType.dRo(a);
		}
		
		
		/// <summary> Sets the critical header parameter.</summary>
		/// <param name="a">Critical header parameter.</param>
		public void  SetCritical(System.String a)
		{
			this.critical.dRo(a);
		}
		
		
		/// <summary> Sets the JSON Web Key (JWK).</summary>
		/// <param name="a">JWK.</param>
		public void  SetJwk(System.String a)
		{
			this.jwk.dRo(a);
		}
		
		
		/// <summary> Sets the JSON Web Key (JWK) Set URL.</summary>
		/// <param name="a">JWK Set URL.</param>
		public void  SetJwkSetUrl(System.String a)
		{
			this.jwkSetUrl.dRo(a);
		}
		
		
		/// <summary> Sets the key ID. </summary>
		/// <param name="a">Key ID.</param>
		public void  SetKeyId(System.String a)
		{
			this.keyId.dRo(a);
		}
		
		/// <summary> Gets the key ID.</summary>
		/// <returns> The key ID.</returns>
		public System.String GetKeyId()
		{
			System.String a = this.keyId.y();
			return a;
		}
		
		/// <summary> Sets the type.</summary>
		/// <param name="a">Type.</param>
		public void  SetTokenType(System.String a)
		{
			this.tokenType.dRo(a);
		}
		
		
		/// <summary> Sets the X.509 certificate chain.</summary>
		/// <param name="a">X.509 certificate chain.</param>
		public void  SetX5Chain(System.String a)
		{
			this.x5Chain.dRo(a);
		}
		
		/// <summary> Sets the X.509 certificate thumbprint.</summary>
		/// <param name="a">X.509 certificate thumbprint.</param>
		public void  SetX5Thumbprint(System.String a)
		{
			this.x5Thumbprint.dRo(a);
		}
		
		/// <summary> Sets the X.509 certificate thumbprint from a hex string.</summary>
		/// <param name="a">X.509 certificate thumbprint as hex string.</param>
		public void  SetX5ThumbprintEncoded(System.String a)
		{
			this.SetHexEncoded(a, this.x5Thumbprint);
		}
		
		
		/// <summary> Sets the X.509 certificate thumbprint (SHA-256).</summary>
		/// <param name="a">X.509 certificate thumbprint (SHA-256).</param>
		public void  SetX5ThumbprintSha256(System.String a)
		{
			this.x5ThumbprintSha256.dRo(a);
		}
		
		/// <summary> Sets the X.509 certificate thumbprint (SHA-256) from a hex string.</summary>
		/// <param name="a">X.509 certificate thumbprint (SHA-256) as hex string.</param>
		public void  SetX5ThumbprintSha256Encoded(System.String a)
		{
			this.SetHexEncoded(a, this.x5ThumbprintSha256);
		}
		
		/// <summary> Sets the URL of the X.509 certificate chain.</summary>
		/// <param name="a">URL of the X.509 certificate chain.</param>
		public void  SetX5Url(System.String a)
		{
			this.x5Url.dRo(a);
		}
		
		/// <summary> Sets the Initialization Vector (IV).</summary>
		/// <param name="a">Initialization Vector (IV).</param>
		public void  SetInitVector(byte[] a)
		{
			this.initVector.dRp(a);
		}
		
		/// <summary> Gets the Initialization Vector (IV).</summary>
		/// <returns> The Initialization Vector (IV).</returns>
		public byte[] GetInitVector()
		{
			byte[] a = this.initVector.P();
			return a;
		}
		
		/// <summary> Sets the Authentication Tag.</summary>
		/// <param name="a">Authentication Tag.</param>
		public void  SetAuthTag(byte[] a)
		{
			this.authTag.dRp(a);
		}
		
		
		/// <summary> Gets the Authentication Tag.</summary>
		/// <returns> The Authentication Tag.</returns>
		public byte[] GetAuthTag()
		{
			byte[] a = this.authTag.P();
			return a;
		}
		
		/// <summary> Sets the raw header. If set, it is used instead of the generated header.</summary>
		/// <param name="a">Raw header.</param>
		public void  SetRawHeader(System.String a)
		{
			this.rawHeader.dRo(a);
		}
		
		/// <summary> Gets the X.509 certificate chain as array.</summary>
		/// <returns> The X.509 certificate chain as array.</returns>
		public StringList GetPemLines()
		{
			StringList a = this.pemLines;
			return a;
		}
		
		/// <summary> Adds a certificate to the X.509 certificate chain.</summary>
		/// <param name="a">X.509 certificate.</param>
		public void  AddPemLine(System.String a)
		{
			this.pemLines.dCR(a);
		}
		
		
		/// <summary> Removes the X.509 certificate chain as array.</summary>
		public void  ClearPemLines()
		{
			this.pemLines.y();
		}
		
		/// <summary> Adds the certificate revocation list.</summary>
		/// <param name="a">Certificate revocation list.</param>
		public void  AddCriteria(System.String a)
		{
			KeyMaterial f = new KeyMaterial(9, a, "", "*");
			this.revocationLists.Add(f);
		}
		
		
		
		/// <summary> Sets the certificate to process.</summary>
		/// <param name="a">Certificate to process.</param>
		public void  SetValidationTarget(KeyMaterial a)
		{
			this.ValidationTarget = a;
		}
		/// <summary>
		/// Reset goes through the same Initialize as the constructor, so a reset header is equal to
		/// a new one, except that revocationLists is never cleared.
		/// </summary>
		public virtual void  Reset()
		{
			this.Initialize();
		}
		
		/// <summary> Sets a string parameter.</summary>
		/// <param name="a">Name.</param>
		/// <param name="f">Value.</param>
		/// <param name="j">Type. <c>0: JSON</c>. <c>1: boolean</c>. <c>2: string</c>.
		/// <c>3: decimal</c>. <c>4: integer</c>. <c>5: base64 URL</c>.</param>
		public void  AddParameter(System.String a, System.String f, int j)
		{
			// The entry is appended and never replaced, so adding the same name twice writes it
			// twice in the header.
			JoseHeaderBase.AddHeaderParameter(this.parameters, a, f, j);
		}
		
		
		/// <summary> Sets the extra header parameters. This will be appended to the protected header.</summary>
		/// <param name="a">Extra header parameters.</param>
		public void  SetParameters(ObjectList a)
		{
			// The existing extra parameters are dropped first, so this replaces rather than
			// merges; the entries are copied by reference.
			parameters.Clear();
			for (int f = 0; f < a.Count; f++)
			{
				parameters.Add(a[f]);
			}
		}
		
		/// <summary> Returns whether every expected entry is among the known entries.</summary>
		/// <returns> Whether every expected entry is among the known entries.</returns>
		public bool MatchesExpectedHashes()
		{
			// With no expected entries the result is true, so an empty expectation always matches.
			if (this.expectedHashes.r() > 0)
			{
				for (int a = 0; a < this.expectedHashes.r(); a++)
				{
					// A negative index from the lookup means the expected entry is absent, and the
					// first such miss returns false.
					if (this.knownHashes.dCB(this.expectedHashes.dCh(a)) < 0)
					{
						return false;
					}
				}
			}
			return true;
		}
		
		/// <summary> Returns a JSON header as a string.</summary>
		/// <returns> JSON header as a string.</returns>
		public override System.String ToString()
		{
			TextBuffer a = new TextBuffer();
			// A raw header overrides every field and extra parameter set here; none of them is
			// emitted while it is non-empty.
			if (this.rawHeader.j() > 0)
			{
				JoseEncodingHelper.AppendBase64UrlEncoded(this.rawHeader.y(), a);
				return a.y();
			}
			
			ObjectList f = new ObjectList();
			// Entries from the derived header come first, then the standard fields in a fixed
			// order, then the extra parameters.
			this.AddHeaderEntries(f);
			if (this.tokenType.j() > 0)
			{
				JoseHeaderBase.AddHeaderParameter(f, "typ", this.tokenType.y(), 2);
			}
			if (this.contentType.j() > 0)
			{
				JoseHeaderBase.AddHeaderParameter(f, "cty", this.contentType.y(), 2);
			}
			if (this.critical.j() > 0)
			{
				// crit is added with type 1, like x5c below, and not with type 2 like the other
				// text fields.
				JoseHeaderBase.AddHeaderParameter(f, "crit", this.critical.y(), 1);
			}
			if (this.keyId.j() > 0)
			{
				JoseHeaderBase.AddHeaderParameter(f, "kid", this.keyId.y(), 2);
			}
			if (this.jwkSetUrl.j() > 0)
			{
				JoseHeaderBase.AddHeaderParameter(f, "jku", this.jwkSetUrl.y(), 2);
			}
			if (this.jwk.j() > 0)
			{
				JoseHeaderBase.AddHeaderParameter(f, "jwk", this.jwk.y(), 2);
			}
			if (this.x5Url.j() > 0)
			{
				JoseHeaderBase.AddHeaderParameter(f, "x5u", this.x5Url.y(), 2);
			}
			if (this.x5Thumbprint.j() > 0)
			{
				JoseHeaderBase.AddHeaderParameter(f, "x5t", this.x5Thumbprint.y(), 2);
			}
			if (this.x5ThumbprintSha256.j() > 0)
			{
				JoseHeaderBase.AddHeaderParameter(f, "x5t#S256", this.x5ThumbprintSha256.y(), 2);
			}
			if (this.x5Chain.j() > 0)
			{
				JoseHeaderBase.AddHeaderParameter(f, "x5c", this.x5Chain.y(), 1);
			}
			if (this.initVector.j() > 0)
			{
				TextBuffer h = new TextBuffer();
				// The IV bytes are turned into text here before being added as a string parameter
				// with type 2.
				JoseEncodingHelper.DecodeBase64UrlBytes(initVector.P(), 0, initVector.j(), h);
				JoseHeaderBase.AddHeaderParameter(f, "iv", h.y(), 2);
			}
			if (this.authTag.j() > 0)
			{
				TextBuffer h = new TextBuffer();
				JoseEncodingHelper.DecodeBase64UrlBytes(authTag.P(), 0, authTag.j(), h);
				JoseHeaderBase.AddHeaderParameter(f, "tag", h.y(), 2);
			}
			for (int h_0 = 0; h_0 < this.parameters.Count; h_0++)
			{
				ClaimEntry l = (ClaimEntry) this.parameters[h_0];
				JoseHeaderBase.AddHeaderParameter(f, l.n(), l.c(), l.b());
			}

			// Every collected entry is written into one JSON object, in list order, between xD and
			// Bc.
			JsonWebKey jSONObject = new JsonWebKey(this, this);
			jSONObject.xD();
			for (int h = 0; h < f.Count; h++)
			{
				ClaimEntry m = (ClaimEntry) f[h];
				jSONObject.y(m.n(), m.c(), m.b());
			}

			jSONObject.Bc();
			a.dRo(jSONObject.n());

			return a.y();
		}
		
		/// <summary> Writes the header to a buffer.</summary>
		/// <param name="a">Buffer to write the header to.</param>
		public void  WriteHeaderTo(TextBuffer a)
		{
			// A raw header is copied as it stands, while a generated header goes through the
			// base64url step below.
			if (this.rawHeader.j() > 0)
			{
				a.c(this.rawHeader.y(), this.rawHeader.j());
			}
			else
			{
				System.String str_0 = this.ToString();
				JoseEncodingHelper.AppendBase64UrlDecoded(str_0, a);
			}
		}
		
		/// <summary> Adds a X.509 certificate chain.</summary>
		/// <param name="a">X.509 certificate chain.</param>
		/// <param name="f">If <c>true</c>, verifies the certificate chain.</param>
		/// <param name="j">Actions to take when <c>f</c> is <c>true</c>.
		/// <c>1: Ignore expiration dates.</c>
		/// <c>2: Ignore CRL.</c>
		/// </param>
		public void  ValidateChain(JsonWebKey a, bool f, int j)
		{
			// vTs_0 saves the current JSON path so it can be restored at the end; the caller's
			// cursor on a is left where it started.
			TextBuffer vTs_0 = new TextBuffer();
			TextBuffer vTs_1 = new TextBuffer();
			TextBuffer vTs_2 = new TextBuffer();
			System.String str_0 = "-----BEGIN CERTIFICATE-----";
			System.String str_1 = "-----END CERTIFICATE-----";
			// The index starts at 1, and ++num asks for element 2 on the first pass, so elements
			// are walked 1, 2, 3 and so on until dku finds none.
			int num = 1;
			vTs_0.dRo(a.xn());
			a.dkg("/json/x5c");
			bool flag = a.dku("/json/x5c/[1]");
			// The earlier chain is dropped even if the token holds no x5c element, which leaves
			// pemLines empty.
			this.pemLines.y();
			while (flag)
			{
				// Each element is wrapped in BEGIN/END CERTIFICATE lines with '\n' breaks to form
				// one PEM text per certificate.
				vTs_2.dRo(str_0);
				vTs_2.dRz('\n');
				vTs_2.dRu(a.xf());
				vTs_2.dRz('\n');
				vTs_2.dRu(str_1);
				this.pemLines.dCR(vTs_2.y());
				// The path is relative ("../[n]") because dku has moved the cursor into the
				// current element.
				vTs_1.dRo("../[");
				vTs_1.dRJ(++num);
				vTs_1.dRz(']');
				flag = a.dku(vTs_1.y());
			}
			// Only the first certificate in the chain is checked as the target, against the whole
			// chain and the revocation lists added through AddCriteria.
			if (f && this.pemLines.r() > 0)
			{
				KeyMaterial f_0 = new KeyMaterial(7, this.pemLines.dCh(0), "", "*");
				JoseHeaderBase.VerifyChain(f_0, this.pemLines, this.revocationLists, j);
			}

			a.dkg(vTs_0.y());
		}
		/// <summary> Sets a string parameter.</summary>
		/// <param name="a">Parameters.</param>
		/// <param name="f">Name.</param>
		/// <param name="j">Value.</param>
		/// <param name="o">Type. <c>0: JSON.</c> <c>1: boolean</c>. <c>2: string</c>.
		/// <c>3: decimal</c>. <c>4: integer</c>. <c>5: base64 URL</c>.</param>
		public static void  AddHeaderParameter(ObjectList a, System.String f, System.String j, int o)
		{
			ClaimEntry nVP = new ClaimEntry();
			nVP.j(f);
			nVP.e(j);
			nVP.V(o);
			a.Add(nVP);
		}
		
		
		/// <summary> Adds a list of X.509 certificate to a string.</summary>
		/// <param name="a">List of X.509 certificate.</param>
		/// <param name="f">String to append the list of certificates.</param>
		public static void  WriteCertificatesJson(StringList a, TextBuffer f)
		{
			// An empty list writes nothing at all, not even "[]".
			if (a.r() == 0)
			{
				return ;
			}
			TextBuffer vTs_0 = new TextBuffer();
			f.dRz('[');
			for (int i_1 = 0; i_1 < a.r(); i_1++)
			{
				if (i_1 > 0)
				{
					f.dRz(',');
				}
				f.dRz('"');
				System.String str_0 = a.dCh(i_1);
				vTs_0.dRo(str_0);
				// The PEM armour and CRLF breaks are removed so only the base64 body is placed
				// inside the JSON string.
				vTs_0.JA("-----BEGIN CERTIFICATE-----", "");
				vTs_0.JA("-----END CERTIFICATE-----", "");
				vTs_0.JA("\r\n", "");
				vTs_0.e();
				f.dRu(vTs_0.y());
				f.dRz('\"');
			}
			
			f.dRz(']');
		}
		
		
		/// <summary> Verifies a X.509 certificate chain.</summary>
		/// <param name="a">Certificate to verify.</param>
		/// <param name="f">List of certificates.</param>
		/// <param name="j">CRL. Empty list for no CRL.</param>
		/// <param name="o">Actions to take when the certificate is invalid. <c>1: Ignore expiration dates.</c> <c>2: Ignore CRL.</c>.</param>
		public static void  VerifyChain(KeyMaterial a, StringList f, ObjectList j, int o)
		{
			int flags = o;

			// When revocation lists are given, bit 16 is cleared from the flags, so it is never
			// passed through together with a CRL.
			if (j.Count > 0)
				flags &= ~16;
			KeyMaterial cxy_0 = a;
			// With more than one certificate, all PEM texts are joined with CRLF into one bundle
			// for the validator; a single certificate is checked on its own.
			if (f.r() > 1)
			{
				System.String	str_0 = "";
				for (int i_1 = 0; i_1 < f.r(); i_1++)
				{
					str_0=str_0+f.dCh(i_1)+"\r\n";
				}

				cxy_0 = new KeyMaterial(9, str_0, "", a.dWh(), "UseInternalSecurityAPI=True");
			}

			// An empty revocation list is passed as null rather than as an empty list.
			ObjectList cxt_0 = null;
			if (j.Count > 0)
				cxt_0 = j;
			CertificateChainValidator signatureEngine = new CertificateChainValidator();
			signatureEngine.dhm(cxt_0);
			int num = signatureEngine.kx(cxy_0, "", flags);

			// Any nonzero result is an error; the message gets ": reason" only when the text from
			// KeyDecoder is not empty.
			if (0 != num)
			{
				System.String str = KeyDecoder.bo(num);
				throw new EdiException(401, "Failed to verify the certificate chain" + (ByteConverter.wM(str) ? "." : ": " + str));
			}

			// The validity date is checked only after the chain has passed; a positive value means
			// expired and a negative value means not yet valid.
			int validity = (o & 1) != 0 ? 0 : a.dWg();
			if (validity > 0)
			{
				throw new EdiException(401, "The certificate has expired.");
			}
			else if (validity < 0)
			{
				throw new EdiException(401, "The certificate is not yet valid.");
			}
		}

		/// <summary> Initializes the member variables.</summary>
		private void  Initialize()
		{
			contentType.D();
			critical.D();
			jwk.D();
			jwkSetUrl.D();
			keyId.D();
			tokenType.D();
			x5Chain.D();
			x5Thumbprint.D();
			x5ThumbprintSha256.D();
			x5Url.D();
			initVector.D();
			authTag.D();
			rawHeader.D();
			parameters.Clear();
			pemLines.y();
			expectedHashes.y();
			knownHashes.y();
			ValidationTarget = null;
		}

		/// <summary> Converts a hex string and stores the result in a member variable.</summary>
		/// <param name="a">Hex string.</param>
		/// <param name="f">Member variable the received data is added to.</param>
		
		private void  SetHexEncoded(System.String a, TextBuffer f)
		{
			// The old value is cleared before decoding, so a failed decode leaves the field empty
			// rather than stale.
			TextBuffer vTs_0 = new TextBuffer();
			f.D();
			JoseEncodingHelper.AppendHexBytes(a, vTs_0);
			JoseEncodingHelper.DecodeBase64UrlBytes(vTs_0.P(), 0, vTs_0.j(), f);
		}
		
		
		/// <summary> Represents content type.</summary>
		private TextBuffer contentType = new TextBuffer();
		
		
		/// <summary> Represents the critical header parameter.</summary>
		private TextBuffer critical = new TextBuffer();
		
		/// <summary> Represents JSON Web Key (JWK).</summary>
		private TextBuffer jwk = new TextBuffer();
		
		/// <summary> Represents JSON Web Key (JWK) Set URL.</summary>
		private TextBuffer jwkSetUrl = new TextBuffer();
		
		/// <summary> Represents key ID.</summary>
		private TextBuffer keyId = new TextBuffer();
		
		/// <summary> Represents type.</summary>
		private TextBuffer tokenType = new TextBuffer();
		
		
		/// <summary> Represents X.509 certificate chain.</summary>
		private TextBuffer x5Chain = new TextBuffer();
		
		
		/// <summary> Represents certificate thumbprint.</summary>
		private TextBuffer x5Thumbprint = new TextBuffer();
		
		/// <summary> Represents certificate thumbprint (SHA-256).</summary>
		private TextBuffer x5ThumbprintSha256 = new TextBuffer();
		
		/// <summary> Represents URL of the X.509 certificate chain.</summary>
		private TextBuffer x5Url = new TextBuffer();
		
		/// <summary> Represents Initialization Vector (IV).</summary>
		private TextBuffer initVector = new TextBuffer();
		
		/// <summary> Represents Authentication Tag.</summary>
		private TextBuffer authTag = new TextBuffer();
		
		/// <summary> Represents the raw header.</summary>
		private TextBuffer rawHeader = new TextBuffer();
		
		/// <summary> Represents parameters that are added to the protected header.</summary>
		private ObjectList parameters = new ObjectList();
		
		/// <summary> Entries that must be found among the known entries.</summary>
		private StringList expectedHashes = new StringList();
		
		/// <summary> Known entries.</summary>
		private StringList knownHashes = new StringList();
		
		/// <summary> X.509 certificate chain.</summary>
		private StringList pemLines = new StringList();
		
		/// <summary> Certificate revocation list.</summary>
		private ObjectList revocationLists = new ObjectList();
		
		/// <summary> If set, we get the signing certificate from this certificate.</summary>
		protected internal KeyMaterial ValidationTarget = null;
	}
}
