/*
 * Signs and verifies XML signatures held in a SignedXmlProcessor. SignXml digests the references,
 * builds the SignedInfo with key info, and computes the signature value. VerifySignatures finds
 * every Signature element; for each one it parses the element, raises SignatureInfo, checks the
 * reference digests and then the signature value. Progress is reported through nested ranges, and
 * events are forwarded to an optional SignatureEventListener. ResetState creates and clears the
 * working collections and is run by the constructor.
 */
namespace QueryRewriting
{
	internal class SignatureProcessor : ParseContext
	{
		public SignatureProcessor(object obj, object syslogProv) : base(obj, syslogProv)
		{
			// The listener is kept only when the owner implements SignatureEventListener, so every
			// forwarding method checks it for null.
			if (obj is SignatureEventListener)
			{
				this.listener = (SignatureEventListener)obj;
			}
			// A PgpException from ResetState is swallowed so that construction still succeeds.
			try
			{
				this.ResetState();
			}
			catch (PgpException)
			{
			}
			this.processed = false;
		}

		public ObjectList2 GetReferences()
		{
			return this.signedXml.References;
		}

		public Certificate GetSignerCert()
		{
			return this.signerCert;
		}

		public void SetSignerCert(Certificate cert)
		{
			this.signerCert = cert;
		}

		public Certificate GetKeyInfoCert()
		{
			return this.keyInfoCert;
		}

		public void SetKeyInfoCert(Certificate cert)
		{
			this.keyInfoCert = cert;
		}

		public byte[] GetSignatureValue()
		{
			return this.signatureValue.c();
		}

		protected internal override string GetNamedProperty(ConfigReader vrp)
		{
			string result = "";
			if (vrp.U("SignatureID"))
			{
				if (vrp.k())
				{
					result = this.GetSignatureId();
				}
				else
				{
					this.SetSignatureId(vrp.J());
				}
			}
			else if (vrp.U("SignatureXML"))
			{
				if (vrp.k())
				{
					result = this.GetSignatureXml();
				}
				else
				{
					this.SetSignatureXml(vrp.J());
				}
			}
			else if (vrp.U("KeyInfoXML"))
			{
				if (vrp.k())
				{
					result = this.signedXml.SignatureVerifier.B.b();
				}
				else
				{
					this.signedXml.SignatureVerifier.B.V(vrp.J());
				}
			}
			else if (vrp.U("KeyName"))
			{
				if (vrp.k())
				{
					result = this.signedXml.SignatureVerifier.p.b();
				}
				else
				{
					this.signedXml.SignatureVerifier.p.V(vrp.J());
				}
			}
			else if (vrp.U("SignatureRelationship"))
			{
				if (vrp.k())
				{
					result = this.signatureRelationship.ToString();
				}
				else
				{
					this.signatureRelationship = vrp.l();
				}
			}
			else if (vrp.U("SignerCertCount") && vrp.k())
			{
				result = this.signedXml.SignatureVerifier.kef.X().ToString();
			}
			else if (vrp.U("SignerCertEncoded") && vrp.k())
			{
				int index = vrp.S();
				// An out-of-range index leaves the result as the empty string.
				if (index >= 0 && index < this.signedXml.SignatureVerifier.kef.X())
				{
					result = this.signedXml.SignatureVerifier.kef.c(index);
				}
			}
			else if (vrp.U("WSTrustXMLSig"))
			{
				if (vrp.k())
				{
					result = this.signedXml.IsEnvelopedSignature.ToString();
				}
				else
				{
					this.signedXml.IsEnvelopedSignature = vrp.X();
				}
			}
			else
			{
				result = base.GetNamedProperty(vrp);
			}
			return result;
		}

		public override void ReportProgress(int reserved, string data)
		{
			if (this.listener != null)
			{
				this.listener.fj(reserved, data);
			}
		}

		/// <summary>
		/// This method is virtual so that subclasses such as ReferenceIdAssigner can replace it.
		/// VerifySignature calls it after each Signature element is parsed.
		/// </summary>
		public virtual void RaiseSignatureInfo(string SignatureXMLStr, bool IsValidSignature)
		{
			if (this.listener != null)
			{
				this.listener.fd(SignatureXMLStr, IsValidSignature);
			}
		}

		public override void ReportMessage(string Element)
		{
			if (this.listener != null)
			{
				this.listener.dsB(Element);
			}
		}

		public override void ReportReferenceData(long operation, int progress, int total, bool[] cancel)
		{
			if (this.listener != null)
			{
				this.listener.uB(operation, progress, total, cancel);
			}
		}

		public int GetSignatureMethod()
		{
			return base.S(this.signedXml.CanonicalizationAlgorithm.b());
		}

		public string GetSignatureAlgorithm()
		{
			return this.signedXml.SignatureAlgorithm.b();
		}

		public string GetSignatureId()
		{
			return this.signedXml.SignatureId.b();
		}

		public string GetSignatureXml()
		{
			return this.signedXml.SignedXmlText.b();
		}

		public string GetBaseUri()
		{
			return this.baseUri.b();
		}

		public void ApplySignatureMethod(int value)
		{
			base.S(value, this.u);
			this.signedXml.CanonicalizationAlgorithm.V(this.u.b());
		}

		public void SetSignatureAlgorithm(string value)
		{
			this.signedXml.SignatureAlgorithm.V(value);
		}

		public void SetSignatureId(string value)
		{
			this.signedXml.SignatureId.V(value);
		}

		public void SetSignatureXml(string value)
		{
			this.signedXml.SignedXmlText.V(value);
		}

		public void SetBaseUri(string value)
		{
			this.baseUri.V(value);
		}

		public void SetSignatureValue(byte[] value)
		{
			this.signatureValue.b(value);
		}

		/// <summary>
		/// Collections are created only when null and then cleared, so repeated resets reuse the
		/// same objects. The base URI returns to "/" and the relationship to 0.
		/// </summary>
		public override void ResetState()
		{
			base.ResetState();
			this.state = 1;
			this.signatureRelationship = 0;
			if (this.signedXml == null)
			{
				this.signedXml = new SignedXmlProcessor();
			}
			if (this.signatures == null)
			{
				this.signatures = new StringList3();
			}
			if (this.signatureHashes == null)
			{
				this.signatureHashes = new StringList3();
			}
			if (this.signatureValue == null)
			{
				this.signatureValue = new ByteBuffer3();
			}
			if (this.baseUri == null)
			{
				this.baseUri = new TextBuilder2();
			}
			this.signatures.t();
			this.signatureHashes.t();
			this.signatureValue.Y();
			base.N(2);
			this.signedXml.Reset();
			this.signedXml.m(base.t());
			this.baseUri.V("/");
		}

		public void SignXml()
		{
			this.state = 2;
			this.X("Starting to sign XML.");
			bool flag = false;
			try
			{
				// When the caller gave no references, a default one is added for this run and
				// removed again in the finally block. The caller's list is therefore empty again
				// afterwards.
				flag = (this.signedXml.References.Count == 0);
				if (flag)
				{
					SignatureReference item = new SignatureReference();
					this.signedXml.References.Add(item);
				}
				if (this.imj != null || this.v)
				{
					TextBuilder2 builder = new TextBuilder2();
					this.G(builder);
					this.Z(builder.b());
				}
				this.R(0, 100, 0, 0);
				// The order matters: reference digests come first, the SignedInfo that carries
				// them second, and the signature computed over it last.
				this.DigestReferences();
				this.BuildSignedInfo();
				this.ComputeSignature();
				this.R(0, 100, 100, 0);
			}
			finally
			{
				this.X("Finished signing XML.");
				// The finally block puts state back to 0 even when a step throws.
				this.state = 0;
				if (flag)
				{
					this.signedXml.References.Clear();
				}
				this.O(base.b());
				this.Z("");
			}
		}

		public void VerifySignatures()
		{
			this.state = 1;
			this.X("Starting to verify signature(s).");
			base.V();
			try
			{
				if (this.imj != null || this.v)
				{
					TextBuilder2 builder = new TextBuilder2();
					this.G(builder);
					this.Z(builder.b());
				}
				this.R(0, 100, 0, 0);
				this.FindSignatures();
				this.R(50, 95, 0, 0);
				// Hashes are passed per signature only when they differ. For example, ["a","a"] is
				// all equal, so null is passed and KeyInfoText becomes empty.
				bool flag = !this.AllEqual(this.signatureHashes);
				int i = 0;
				while (i < this.signatures.X())
				{
					// The signatures share the 50–95 span using integer division. With 3
					// signatures, i=0 gets 50–65, i=1 gets 65–80 and i=2 gets 80–95.
					// FindSignatures throws when none are found, so the divisor is never zero.
					int num = 50 + 45 * i / this.signatures.X();
					int num2 = 50 + 45 * (i + 1) / this.signatures.X();
					this.X(base.Nm("Verifying signature {0}:", i));
					base.dgz(num);
					this.dQj(num2);
					this.VerifySignature(this.signatures.c(i), flag ? this.signatureHashes.c(i) : null);
					i++;
				}
				this.R(50, 95, 100, 0);
				this.R(0, 100, 100, 0);
			}
			finally
			{
				this.X("Finished verify signature(s).");
				this.state = 0;
				this.O(base.b());
				this.Z("");
			}
		}

		private void FindSignatures()
		{
			SignatureElementFinder finder = new SignatureElementFinder();
			base.U(5);
			base.D(45);
			finder.m(base.t());
			finder.iF(this);
			finder.FindSignatureElements(this.signatures, this.signatureHashes);
			// An empty result stops verification with code 606.
			if (this.signatures.X() == 0)
			{
				throw new PgpException(606, "Cannot find a valid signature in the XML document.");
			}
		}

		private void VerifySignature(string text, string hashStr)
		{
			int num = this.k();
			int num2 = base.c();
			// A blank signerCert is created when none is set. The freshly parsed stateCert
			// replaces it only when SignatureVerifier.keg is set; otherwise a caller-supplied
			// certificate stays.
			if (this.signerCert == null)
			{
				this.signerCert = new Certificate();
			}
			Certificate stateCert = new Certificate();
			this.signedXml.ResetSignatureState(true);
			this.U("");
			this.signedXml.SignedXmlText.V(text);
			// A null hash is stored as an empty string.
			this.signedXml.KeyInfoText.V((hashStr == null) ? "" : hashStr);
			this.Nt(10, 0);
			this.signedXml.LoadSignature(this, stateCert);
			base.l("After parsing Signature. progress");
			this.Nt(30, 0);
			base.l("After parsing Signature. progress end");
			if (this.signedXml.SignatureVerifier.keg)
			{
				this.signerCert = stateCert;
			}
			base.l("Firing SignatureInfo event.");
			// The event receives GetSignatureId(), not the signature XML text.
			this.RaiseSignatureInfo(this.GetSignatureId(), this.signedXml.SignatureVerifier.keg);
			base.l("SignatureInfo event has returned. The current references are:");
			this.signedXml.LogReferences();
			// Digest checking reports within 35%–65% of the current span. For example, num=50 and
			// num2=65 give 50+15*35/100=55 and 50+15*65/100=59.
			base.U(num + (num2 - num) * 35 / 100);
			base.D(num + (num2 - num) * 65 / 100);
			this.VerifyReferenceDigests();
			// The full span is restored before the signature value is checked.
			base.U(num);
			base.D(num2);
			this.VerifySignatureValue();
		}

		private void VerifyReferenceDigests()
		{
			this.X("Verifying digest value for all references.");
			ReferenceDigester digester = new ReferenceDigester();
			digester.m(base.t());
			digester.iF(this);
			digester.I(this.signedXml, this.p(), base.U());
			this.X("Finished verifying digest value for all references.");
		}

		/// <summary>
		/// Canonicalizes SignedInfo, then maps the algorithm name to a verifier family in num: 0
		/// RSA, 1 DSA, 2 HMAC, 3 ECDSA. An unknown name throws 602, so -1 never reaches the checks.
		/// </summary>
		private void VerifySignatureValue()
		{
			this.X("Starting to verify signature value.");
			SymmetricKeyDecryptor temporary_signing_wrapper = new SymmetricKeyDecryptor(null, new object());
			DsaSigner temporary_signing_wrapper2 = new DsaSigner(null, new object());
			CryptoContext temporary_signing_wrapper3 = new CryptoContext(null, new object());
			DigestEngine asn1Writer = new DigestEngine(null, new object());
			TextBuilder2 canon_SignedInfo = new TextBuilder2();
			CanonicalWriter canonicalWriter = new CanonicalWriter();
			int num = -1;
			this.Nt(70, 0);
			canonicalWriter.m(base.t());
			canonicalWriter.A(this.signedXml.CanonicalizationAlgorithm.b(), "SignedInfo", this.p(), base.U(), this.signedXml.InclusivePrefixList.b());
			canonicalWriter.N(this.signedXml.SignedXmlText.b(), true);
			canon_SignedInfo.V(canonicalWriter.m());
			string text = this.signedXml.SignatureAlgorithm.b();
			// The first matching name wins. Each RSA or ECDSA variant sets a different parameter
			// on its shared wrapper.
			if (CipherProcessorBase.l(text, "RSA-SHA256"))
			{
				temporary_signing_wrapper.R(2);
				num = 0;
			}
			else if (CipherProcessorBase.l(text, "RSA-SHA1"))
			{
				temporary_signing_wrapper.R(0);
				num = 0;
			}
			else if (CipherProcessorBase.l(text, "RSA-SHA224"))
			{
				temporary_signing_wrapper.R(1);
				num = 0;
			}
			else if (CipherProcessorBase.l(text, "RSA-SHA384"))
			{
				temporary_signing_wrapper.R(3);
				num = 0;
			}
			else if (CipherProcessorBase.l(text, "RSA-SHA512"))
			{
				temporary_signing_wrapper.R(4);
				num = 0;
			}
			else if (CipherProcessorBase.l(text, "RSA-MD5"))
			{
				temporary_signing_wrapper.R(7);
				num = 0;
			}
			else if (CipherProcessorBase.l(text, "DSA-SHA1"))
			{
				temporary_signing_wrapper2.W(0);
				num = 1;
			}
			else if (CipherProcessorBase.l(text, "HMAC-SHA1"))
			{
				num = 2;
			}
			else if (CipherProcessorBase.l(text, "ECDSA-SHA1"))
			{
				temporary_signing_wrapper3.E(0);
				num = 3;
			}
			else if (CipherProcessorBase.l(text, "ECDSA-SHA224"))
			{
				temporary_signing_wrapper3.E(1);
				num = 3;
			}
			else if (CipherProcessorBase.l(text, "ECDSA-SHA256"))
			{
				temporary_signing_wrapper3.E(2);
				num = 3;
			}
			else if (CipherProcessorBase.l(text, "ECDSA-SHA384"))
			{
				temporary_signing_wrapper3.E(3);
				num = 3;
			}
			else
			{
				if (!CipherProcessorBase.l(text, "ECDSA-SHA512"))
				{
					throw new PgpException(602, base.Ne("Signature algorithm '{0}' is not supported.", text));
				}
				temporary_signing_wrapper3.E(4);
				num = 3;
			}
			byte[] data = StringHelper2.aY(canon_SignedInfo.b());
			byte[] temporary_data = StringHelper2.p(this.signedXml.SignatureValueText.b());
			// For RSA and DSA, a false result from R on signerCert stops with 611 before any
			// verification. ECDSA and HMAC skip this check.
			if ((num == 0 || num == 1) && !this.R(this.signerCert))
			{
				throw new PgpException(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
			}
			if (num == 0)
			{
				temporary_signing_wrapper.N(this.signerCert);
				temporary_signing_wrapper.p(temporary_data);
				temporary_signing_wrapper.V(data);
				if (!temporary_signing_wrapper.LY())
				{
					throw new PgpException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else if (num == 1)
			{
				temporary_signing_wrapper2.E(this.signerCert);
				temporary_signing_wrapper2.c(temporary_data);
				temporary_signing_wrapper2.O(data);
				if (!temporary_signing_wrapper2.Z())
				{
					throw new PgpException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else if (num == 3)
			{
				temporary_signing_wrapper3.bZ(this.signerCert);
				temporary_signing_wrapper3.b(temporary_data);
				temporary_signing_wrapper3.m(data);
				if (!temporary_signing_wrapper3.tC())
				{
					throw new PgpException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else
			{
				// The HMAC path feeds SignedInfo and the stored signatureValue bytes into a
				// DigestEngine and compares the result with SignatureValueText. An empty
				// signatureValue fails with 604 before anything is computed.
				TextBuilder2 expected = new TextBuilder2();
				asn1Writer.J(false);
				asn1Writer.k(11);
				asn1Writer.S(data);
				if (this.signatureValue.J() <= 0)
				{
					throw new PgpException(604, "Failed to verify signature.");
				}
				asn1Writer.Y(this.signatureValue.c());
				asn1Writer.A();
				expected.V(StringHelper2.aU(StringHelper2.G(asn1Writer.W(), false)));
				if (!expected.yR(this.signedXml.SignatureValueText.b()))
				{
					throw new PgpException(604, "Failed to verify signature.");
				}
			}
			this.X("Finished verifying signature value.");
			this.Nt(90, 0);
		}

		private void DigestReferences()
		{
			ReferenceDigester digester = new ReferenceDigester();
			// Reference digesting reports within the 5–45 range.
			base.U(5);
			base.D(45);
			digester.m(base.t());
			digester.iF(this);
			digester.S(this.signedXml, this.p(), base.U());
		}

		private void BuildSignedInfo()
		{
			this.R(50, 70, 0, 0);
			this.ApplyKeyInfo();
			this.signedXml.BuildSignatureXml();
			this.R(50, 70, 100, 0);
		}

		/// <summary>
		/// Does nothing without a keyInfoCert. Line breaks are stripped, and text containing
		/// &lt;X509Data&gt; goes to SignatureVerifier.g, anything else to SignatureVerifier.R.
		/// </summary>
		private void ApplyKeyInfo()
		{
			if (this.keyInfoCert != null)
			{
				TextBuilder2 keyInfo = new TextBuilder2();
				keyInfo.S(this.keyInfoCert.J(false));
				keyInfo.A("\r\n", "");
				if (keyInfo.yt("<X509Data>"))
				{
					this.signedXml.SignatureVerifier.g.V(keyInfo.b());
					return;
				}
				this.signedXml.SignatureVerifier.R.V(keyInfo.b());
			}
		}

		private void ComputeSignature()
		{
			// The builder writes the computed value into signatureValue and reports within 75–95.
			SignatureBuilder builder = new SignatureBuilder();
			base.U(75);
			base.D(95);
			this.dQn(true);
			builder.m(base.t());
			builder.iF(this);
			builder.c(this, this.baseUri.b(), this.signatureRelationship, this.p(), base.U(), this.signedXml, this.keyInfoCert, this.signatureValue);
		}

		/// <summary>
		/// Zero or one entries count as equal. Otherwise each entry is compared with the first
		/// through D, and any nonzero result returns false.
		/// </summary>
		private bool AllEqual(StringList3 refList)
		{
			if (refList.X() <= 1)
			{
				return true;
			}
			string first = refList.c(0);
			for (int num = 1; num < refList.X(); num++)
			{
				if (this.D(first, refList.c(num)) != 0)
				{
					return false;
				}
			}
			return true;
		}

		private SignedXmlProcessor signedXml = new SignedXmlProcessor();

		private StringList3 signatures = new StringList3();

		private StringList3 signatureHashes = new StringList3();

		private TextBuilder2 baseUri = new TextBuilder2();

		private ByteBuffer3 signatureValue = new ByteBuffer3();

		/// <summary>
		/// state is 2 while SignXml runs, 1 during VerifySignatures and after ResetState, and 0
		/// once either finishes.
		/// </summary>
		private int state;

		private int signatureRelationship;

		private ObjectList2 certificates = new ObjectList2();

		private Certificate signerCert;

		private Certificate keyInfoCert;

		private SignatureEventListener listener = null;

		private bool processed;
	}
}
