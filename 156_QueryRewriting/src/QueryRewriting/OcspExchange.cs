using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	/// <summary>
	/// The OCSP request and response proceeding class.
	/// </summary>
	internal sealed class OcspExchange
	{
		private byte[] issuerCert = CryptoSettings.a;

		private ObjectList2 serialNumbers = new ObjectList2();

		private List<ExtensionItem> requestExtensions = new List<ExtensionItem>();

		/// <summary>
		/// CertIDs in requests use this hash name; responses are checked with the algorithm named
		/// in each answer.
		/// </summary>
		private string hashAlgorithm = "sha1";

		private string requestorName = "";

		private Certificate signingCert = null;

		private string responderId = "";

		private string producedAt = "";

		private List<SingleResponse> responses = new List<SingleResponse>();

		private List<ExtensionItem> responseExtensions = new List<ExtensionItem>();

		/// <summary>
		/// The set output digest algorith on write OCSP request.
		/// </summary>
		/// <param name="digestAlgo">The digest algorithm parameter.</param>
		public void SetHashAlgorithm(string digestAlgo)
		{
			this.hashAlgorithm = digestAlgo;
		}

		/// <summary>
		/// Gets the single responses.
		/// </summary>
		/// <returns>Array of responses.</returns>
		public List<SingleResponse> GetResponseItems()
		{
			List<SingleResponse> array = this.responses;
			return array;
		}

		/// <summary>
		/// Clears only the parsed response state; the issuer, serial numbers and request extensions
		/// stay in place for the next parse.
		/// </summary>
		private void Reset()
		{
			this.responderId = "";
			this.producedAt = "";
			this.responses = new List<SingleResponse>();
			this.responseExtensions = new List<ExtensionItem>();
		}

		/// <summary>
		/// Sets the issuer certificate.
		/// </summary>
		/// <param name="cert">The cert parameter.</param>
		public void SetIssuerCertificate(byte[] cert)
		{
			this.issuerCert = StringHelper2.l(cert);
		}

		/// <summary>
		/// Adds a certificate whose status is requested.
		/// </summary>
		/// <param name="serno">The serno parameter.</param>
		public void AddSerialNumber(byte[] serno)
		{
			this.serialNumbers.Add(serno);
		}

		/// <summary>
		/// Writes the OCSP request.
		/// </summary>
		/// <returns>The encoded OCSP request.</returns>
		public byte[] BuildRequest()
		{
			Asn1Validator asn1 = new Asn1Validator();
			asn1.qa();
			// The requestor name is written as the explicit [1] field only when one is set.
			if (!StringHelper2.Ha(this.requestorName))
			{
				asn1.jR(161);
				OcspExchange.WriteRequestorName(asn1, this.requestorName);
				asn1.qD();
			}

			asn1.qa();
			for (int i = 0; i < this.serialNumbers.Count; i++)
			{
				// Each serial number becomes one request entry holding its CertID, in the order
				// they were added; ParseResponse depends on this order.
				asn1.qa();
				CertIdentifier cid = OcspExchange.CreateCertId(this.hashAlgorithm, this.issuerCert, (byte[])this.serialNumbers[i]);
				Asn1Builder enc = new Asn1Builder();
				cid.Encode(enc);
				asn1.MR(enc.ToByteArray());
				asn1.qh();
			}

			asn1.qh();

			// Request extensions go under the explicit [2] tag only when there are any.
			if (this.requestExtensions.Count > 0)
			{
				asn1.jR(162);
				OcspExchange.WriteExtensions(asn1, this.requestExtensions);
				asn1.qD();
			}

			asn1.qh();

			Asn1Validator asn2 = new Asn1Validator();
			asn2.qa();
			// The bytes of the signed portion are kept so the same bytes can be signed and
			// embedded.
			byte[] tbsRequest = asn1.qO();
			asn2.MR(tbsRequest);

			// The optional signature goes under the [0] tag only when a signing certificate is
			// set.
			if (this.signingCert != null)
			{
				asn2.jR(160);
				OcspExchange.WriteSignature(asn2, tbsRequest, this.signingCert);
				asn2.qD();
			}

			asn2.qh();
			byte[] val = asn2.qO();
			return val;
		}

		private static void WriteRequestorName(Asn1Validator asnWriter, string name)
		{
			if (StringHelper2.Ha(name))
			{
				return;
			}

			// The name must look like "type:value", e.g. "email:a@b"; a missing colon throws.
			int index = name.IndexOf(':');

			if (index < 0)
			{
				throw new PgpException(202, "Bad format in RequestorName");
			}

			string type = StringHelper2.Cg(name, 0, index).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string val = StringHelper2.Gb(name, index + 1);

			int etype = 0;
			GeneralName gname = new GeneralName();
			gname.w = val;

			// The prefix chooses the context-specific GeneralName tag: email 1, dns 2, uri 6, ip
			// 7, rid 8.
			if (type.StartsWith("email", System.StringComparison.Ordinal))
			{
				etype = 1;
			}
			else if (type.StartsWith("uri", System.StringComparison.Ordinal))
			{
				etype = 6;
			}
			else if (type.StartsWith("dns", System.StringComparison.Ordinal))
			{
				etype = 2;
			}
			else if (type.StartsWith("rid", System.StringComparison.Ordinal))
			{
				etype = 8;
			}
			else if (type.StartsWith("ip", System.StringComparison.Ordinal))
			{
				etype = 7;
			}
			else
			{
				// dirname, othername and any unknown type all end up in the same "not supported"
				// error.
				if (type.StartsWith("dirname", System.StringComparison.Ordinal))
				{
					throw new PgpException(202, type + " not supported.");
				}
				else
				{
					if (type.StartsWith("othername", System.StringComparison.Ordinal))
					{
						throw new PgpException(202, type + " not supported.");
					}
				}

				throw new PgpException(202, type + " not supported.");
			}

			// 128 marks a context-specific tag; for example uri becomes 128|6 = 134.
			gname.D(128 | etype);
			asnWriter.MR(gname.A());
		}

		private static void WriteSignature(Asn1Validator asnWriter, byte[] tbsRequest, Certificate signingCert)
		{
			try
			{
				AlgorithmIdentifier3 obj = new AlgorithmIdentifier3();
				// The signature algorithm is given as SHA-1 to match the "SHA1" digest used in the
				// next call.
				obj.U.H = "1.3.14.3.2.26";
				byte[] val = CertificateSigner.SignWithPadding(signingCert, tbsRequest, "SHA1", false, true, 1);
				asnWriter.qa();
				asnWriter.MR(obj.A());
				// The signature value is written as a BIT STRING, followed by the signer
				// certificate under [0].
				asnWriter.CW(val, 3);
				asnWriter.jR(160);
				asnWriter.qa();
				asnWriter.MR(signingCert.LW());
				asnWriter.qh();
				asnWriter.qD();
				asnWriter.qh();
			}
			catch (PgpException e)
			{
				throw e;
			}
			catch (Exception e)
			{
				throw new PgpException(e);
			}
		}

		private static void WriteExtensions(Asn1Validator asnWriter, List<ExtensionItem> exts)
		{
			if (exts.Count == 0)
			{
				return;
			}

			ExtensionList list = new ExtensionList();

			for (int i = 0; i < exts.Count; i++)
			{
				ExtensionItem pair = exts[i];
				string oid = pair.D;
				CertificateExtension ext = new CertificateExtension();
				ext.d.H = oid;
				ext.T.gje = pair.d;
				// Request extensions are always written as non-critical.
				ext.W.f = false;
				list.R(ext);
			}

			asnWriter.MR(list.A());
		}

		private static CertIdentifier CreateCertId(string hashOID, byte[] issuerCert, byte[] serno)
		{
			CertificateEntry certA = new CertificateEntry(issuerCert);
			CertificateEntry certB = new CertificateEntry(serno);
			CertTemplate dnOfNameA = certA.Certificate.iey.T;
			CertTemplate certBNamedn = certB.Certificate.iey.T;
			byte[] dnMd;
			byte[] sk;

			try
			{
				// The issuer name hash is taken over the encoded subject name of the issuer
				// certificate.
				dnMd = CryptoEngine.ComputeHash(hashOID, dnOfNameA.M.X);
				Asn1Validator asnReader = new Asn1Validator(dnOfNameA.i.k.A());
				// The key hash covers only the content of the issuer's public key BIT STRING, not
				// its tag and length.
				sk = CryptoEngine.ComputeHash(hashOID, asnReader.qK());
			}
			catch (PgpException e)
			{
				throw e;
			}
			catch (Exception e)
			{
				throw new PgpException(e);
			}

			CertIdentifier value = new CertIdentifier();
			value.HashAlgorithm.D = OcspNameUtil.k(hashOID);
			value.IssuerKeyHash = sk;
			value.IssuerNameHash = dnMd;
			// The serial number is taken from the certificate parsed out of the serno bytes.
			value.SerialNumber = certBNamedn.H.gje;
			return value;
		}

		/// <summary>
		/// Throws unless the responder status is successful, the type is basic OCSP, the signature
		/// checks, and every answer matches the request in order and count.
		/// </summary>
		public void ParseResponse(byte[] response)
		{
			this.Reset();

			OcspResponse ctlAsnResponder = new OcspResponse();
			ctlAsnResponder.Decode(new Asn1Parser(response));

			if (ctlAsnResponder.Status != 0)
			{
				throw new PgpException(280, ctlAsnResponder.GetStatusMessage());
			}

			if (ctlAsnResponder.ResponseBytes == null)
			{
				throw new PgpException(280, "ResponseTypes field is missed");
			}

			if (!ctlAsnResponder.ResponseBytes.f.Equals("1.3.6.1.5.5.7.48.1.1"))
			{
				throw new PgpException(280, "Unknown ResponseType: " + ctlAsnResponder.ResponseBytes.f);
			}

			this.ProcessResponseData(ctlAsnResponder.ResponseBytes.x);

			// Answers are matched by position, so count and order must both equal the requested
			// serial numbers.
			if (this.responses.Count != this.serialNumbers.Count)
			{
				throw new PgpException(280, "Invalid response");
			}

			for (int i = 0; i < this.responses.Count; i++)
			{
				SingleResponse sResp = this.responses[i];
				// Each answer's CertID is rebuilt with the hash algorithm the responder used, so
				// responder and requester need not use the same hash.
				CertIdentifier cid = OcspExchange.CreateCertId(OcspNameUtil.J(sResp.CertId.HashAlgorithm.D), this.issuerCert, (byte[])this.serialNumbers[i]);

				if (!OcspExchange.CertIdsMatch(sResp.CertId, cid))
				{
					throw new PgpException(280, "Invalid response");
				}
			}
		}

		private void ProcessResponseData(OcspResponseData btsorData)
		{
			if (btsorData.ResponderId.Y != null)
			{
				this.responderId = btsorData.ResponderId.Y.ToString();
			}
			else
			{
				this.responderId = StringHelper2.Ux(btsorData.ResponderId.i);
			}

			this.producedAt = btsorData.ResponderId.n;
			this.responses = btsorData.ResponderId.I;
			this.responseExtensions = btsorData.ResponderId.k;

			// The nonce is checked only when the request carried one; then the response must echo
			// the same bytes.
			ExtensionItem nonceExt = this.FindExtension(this.requestExtensions, "1.3.6.1.5.5.7.48.1.2");

			if (nonceExt != null)
			{
				ExtensionItem rspNonceExt = this.FindExtension(this.responseExtensions, "1.3.6.1.5.5.7.48.1.2");

				if (rspNonceExt == null || !StringHelper2.GG(nonceExt.d, rspNonceExt.d))
				{
					throw new PgpException(280, "Invalid response Nonce");
				}
			}

			byte[] signerCert = null;

			for (int i = 0;
				btsorData.Certificates != null && i < btsorData.Certificates.Count;
				i++)
			{
				try
				{
					CertificateItem signerInfo = btsorData.Certificates[i];

					// A 40-character responder id is read as a hex SHA-1 of the signer's key; any
					// other id is matched by distinguished name.
					if (this.responderId.Length == 40)
					{
						byte[] h = CryptoEngine.ComputeHash("SHA1", signerInfo.D.e.d);

						if (!StringHelper2.Ux(h).Equals(this.responderId))
						{
							continue;
						}
					}
					else
					{
						string so2 = btsorData.Certificates[i].D.u.ToString();

						if (!KeyFormatter.DnContains(so2, this.responderId))
						{
							continue;
						}
					}

					Asn1Builder enc = new Asn1Builder();
					signerInfo.F(enc);
					signerCert = enc.ToByteArray();
					break;
				}
				catch (Exception)
				{
				}
			}

			if (signerCert != null)
			{
				OcspExchange.VerifySignerCertificate(signerCert, this.issuerCert);
			}
			else
			{
				// With no matching embedded certificate, the issuer certificate itself must have
				// signed the response.
				signerCert = this.issuerCert;
			}

			if (signerCert == null)
			{
				throw new PgpException(280, "No certificate founded to verify the signature of the response");
			}

			Certificate cert = new Certificate(signerCert);

			try
			{
				bool verified = KeyFormatter.VerifySignatureData(cert, btsorData.Signature, btsorData.RawTbs, btsorData.SignatureAlgorithm);

				if (!verified)
				{
					throw new PgpException(280, "Invalid signature");
				}
			}
			catch (PgpException e)
			{
				throw e;
			}
			catch (Exception)
			{
				// Exceptions that are not PgpException are reported as an invalid signature value.
				throw new PgpException(280, "Invalid signature value");
			}
		}

		private static void VerifySignerCertificate(byte[] signerCert, byte[] caCert)
		{
			try
			{
				Certificate cSigner = new Certificate(signerCert);
				Certificate cCa = new Certificate(caCert);

				// A signer that is the issuer's own certificate is accepted directly.
				if (KeyFormatter.AreKeyDataEqual(signerCert, caCert))
				{
					return;
				}

				var usage = cSigner.jk();

				// Otherwise the signer needs the OCSP signing extended key usage and must be
				// issued by the CA.
				if (!usage.Contains("1.3.6.1.5.5.7.3.9"))
				{
					throw new PgpException(280, "Untrusted certificate is used to sign the response");
				}

				if (!KeyFormatter.DnContains(cSigner.js(), cCa.jC()))
				{
					throw new PgpException(280, "Untrusted certificate is used to sign the response");
				}

				if (!KeyFormatter.VerifyCertificate(signerCert, caCert))
				{
					throw new PgpException(280, "Untrusted certificate is used to sign the response");
				}
			}
			catch (Exception)
			{
				// Every failure here, including the untrusted-signer errors above, is rethrown as
				// this one general message.
				throw new PgpException(280, "Failed to verify the signing certificate");
			}
		}

		private ExtensionItem FindExtension(List<ExtensionItem> oidVals, string oidName)
		{
			for (int i = 0; i < oidVals.Count; i++)
			{
				if (oidVals[i].D.Equals(oidName))
				{
					ExtensionItem val = oidVals[i];
					return val;
				}
			}

			return null;
		}

		private static bool CertIdsMatch(CertIdentifier resp, CertIdentifier req)
		{
			bool val = 
				resp.HashAlgorithm.D.Equals(req.HashAlgorithm.D) && 
				StringHelper2.GG(resp.IssuerNameHash, req.IssuerNameHash) && 
				StringHelper2.GG(resp.IssuerKeyHash, req.IssuerKeyHash) && 
				StringHelper2.GG(resp.SerialNumber, req.SerialNumber);

			return val;
		}
	}
}
