/*
 * Computes an XML-DSig SignatureValue. T canonicalizes the SignedInfo text with hUX using the
 * given method and options, and converts it to bytes with XYn.nHC. It then maps the signature
 * method name to an RSA, DSA, ECDSA or HMAC signer. The signer's output, passed through XYn.G and
 * XYn.nHt, is stored in signatureValue. Any name that is not listed throws htc 602.
 */
namespace rys250J
{
	/// <summary>
	/// Provides signing algorithms
	/// </summary>
	internal sealed class hUn : hjW
	{
		/// <summary>
		/// Calculates the signature value of the canonicalized SignedInfo element using the specified algorithm and key
		/// </summary>
		public void T(string canonicalizationMethod, string signedInfoXml, bool canonOption1, bool canonOption2, string signatureMethod, eLA signingCertificate, XYZ hmacKey, hXc signatureValue)
		{
			hXc canonicalText = new hXc();
			hSA rsaSigner = new hSA(null, new object());
			hSQ dsaSigner = new hSQ(null, new object());
			hSi ecdsaSigner = new hSi(null, new object());
			hSX hmacCalculator = new hSX(null, new object());
			hUX canonicalizer = new hUX();
			// Chooses the signing branch below: 0 is RSA, 1 DSA, 2 HMAC and 3 ECDSA. It stays -1
			// only on the unsupported path, which throws before it is used.
			int signerKind = -1;
			this.e("Starting to calculate signature value.");
			this.e(this.WD("Signature method: {0}", signatureMethod));
			canonicalizer.q(this.W());
			// SignedInfo is canonicalized as a standalone element named "SignedInfo", with both
			// options passed through unchanged.
			canonicalizer.V(signedInfoXml, "SignedInfo", canonOption1, canonOption2, "");
			canonicalizer.V(canonicalizationMethod, true);
			canonicalText.c(canonicalizer.N());
			// The hash is chosen by number. RSA uses l with 0 for SHA1, 1 for SHA224, 2 for
			// SHA256, 3 for SHA384, 4 for SHA512 and 7 for MD5. ECDSA uses nvx with 0 to 4 in the
			// same order.
			if (hjW.b(signatureMethod, "RSA-SHA256"))
			{
				rsaSigner.l(2);
				signerKind = 0;
			}
			else if (hjW.b(signatureMethod, "RSA-SHA1"))
			{
				rsaSigner.l(0);
				signerKind = 0;
			}
			else if (hjW.b(signatureMethod, "RSA-SHA224"))
			{
				rsaSigner.l(1);
				signerKind = 0;
			}
			else if (hjW.b(signatureMethod, "RSA-SHA384"))
			{
				rsaSigner.l(3);
				signerKind = 0;
			}
			else if (hjW.b(signatureMethod, "RSA-SHA512"))
			{
				rsaSigner.l(4);
				signerKind = 0;
			}
			else if (hjW.b(signatureMethod, "RSA-MD5"))
			{
				rsaSigner.l(7);
				signerKind = 0;
			}
			else if (hjW.b(signatureMethod, "DSA-SHA1"))
			{
				dsaSigner.k(0);
				signerKind = 1;
			}
			else if (hjW.b(signatureMethod, "ECDSA-SHA1"))
			{
				ecdsaSigner.nvx(0);
				signerKind = 3;
			}
			else if (hjW.b(signatureMethod, "ECDSA-SHA224"))
			{
				ecdsaSigner.nvx(1);
				signerKind = 3;
			}
			else if (hjW.b(signatureMethod, "ECDSA-SHA256"))
			{
				ecdsaSigner.nvx(2);
				signerKind = 3;
			}
			else if (hjW.b(signatureMethod, "ECDSA-SHA384"))
			{
				ecdsaSigner.nvx(3);
				signerKind = 3;
			}
			else if (hjW.b(signatureMethod, "ECDSA-SHA512"))
			{
				ecdsaSigner.nvx(4);
				signerKind = 3;
			}
			else if (hjW.b(signatureMethod, "HMAC-SHA1"))
			{
				signerKind = 2;
			}
			else
			{
				throw new htc(602, this.WD("Signature algorithm '{0}' is not supported.", signatureMethod));
			}
			byte[] dataBytes = XYn.nHC(canonicalText.V());
			if (signerKind == 0)
			{
				// The RSA, DSA and ECDSA branches take signingCertificate and never read hmacKey.
				rsaSigner.X(signingCertificate);
				rsaSigner.G(dataBytes);
				rsaSigner.ex();
				signatureValue.c(XYn.nHt(XYn.G(rsaSigner.V(), false)));
			}
			else if (signerKind == 1)
			{
				dsaSigner.y(signingCertificate);
				dsaSigner.j(dataBytes);
				dsaSigner.eV();
				signatureValue.c(XYn.nHt(XYn.G(dsaSigner.V(), false)));
			}
			else if (signerKind == 2)
			{
				hmacCalculator.c(false);
				hmacCalculator.s(11);
				hmacCalculator.l(dataBytes);
				// The HMAC key is passed only when hmacKey.A() is positive; an empty key is never
				// handed to the calculator.
				if (hmacKey.A() > 0)
				{
					hmacCalculator.e(hmacKey.j());
				}
				hmacCalculator.W();
				signatureValue.c(XYn.nHt(XYn.G(hmacCalculator.l(), false)));
			}
			else if (signerKind == 3)
			{
				ecdsaSigner.nag(signingCertificate);
				ecdsaSigner.nvB(dataBytes);
				ecdsaSigner.VU();
				signatureValue.c(XYn.nHt(XYn.G(ecdsaSigner.r(), false)));
			}
			this.e(this.WD("Signature value: {0}", signatureValue.V()));
		}
	} // End of Class hUn
} // End of Namespace
