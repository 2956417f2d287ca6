/*
 * Produces a signature value over a SignedInfo fragment. The fragment is canonicalized with the
 * requested method and options, the signature method name selects one of four signer families, and
 * the signed bytes are written into signatureValue. signerKind records the chosen family (0 RSA, 1
 * DSA, 2 HMAC, 3 ECDSA), so the signing step can run after the selection chain has finished. All
 * four signer objects are built on every call, but only the selected one is used.
 */
namespace QueryRewriting
{
	internal sealed class SignatureValueCalculator : CipherProcessorBase
	{
		public void CalculateSignatureValue(string signedInfo, string canonicalizationMethod, bool canonicalOption1, bool canonicalOption2, string signatureMethod, Certificate certificate, ByteBuffer3 hmacKey, TextBuilder2 signatureValue) {
			TextBuilder2 canonicalText = new TextBuilder2 ();
			SymmetricKeyDecryptor rsaSigner = new SymmetricKeyDecryptor (null, new object ());
			DsaSigner dsaSigner = new DsaSigner (null, new object ());
			CryptoContext ecdsaSigner = new CryptoContext (null, new object ());
			DigestEngine hmac = new DigestEngine (null, new object ());
			CanonicalWriter canonicalizer = new CanonicalWriter ();
			int signerKind = -1;
			this.l("Starting to calculate signature value.");
			this.l(Ne ("Signature method: {0}", signatureMethod));
			canonicalizer.m (this.t ());
			// The fragment is canonicalized as a SignedInfo element, and the resulting text is
			// what gets signed below.
			canonicalizer.A (canonicalizationMethod, "SignedInfo", canonicalOption1, canonicalOption2, "");
			canonicalizer.N (signedInfo, true);
			canonicalText.V (canonicalizer.m ());
			// Each RSA or ECDSA name passes its own selector number to one shared object; for
			// example, RSA-SHA1 passes 0 and RSA-SHA256 passes 2. HMAC-SHA1 sets only signerKind.
			if (CipherProcessorBase.l (signatureMethod, "RSA-SHA256")) {
				rsaSigner.R (2);
				signerKind = 0;
			} else if (CipherProcessorBase.l (signatureMethod, "RSA-SHA1")) {
				rsaSigner.R (0);
				signerKind = 0;
			} else if (CipherProcessorBase.l (signatureMethod, "RSA-SHA224")) {
				rsaSigner.R (1);
				signerKind = 0;
			} else if (CipherProcessorBase.l (signatureMethod, "RSA-SHA384")) {
				rsaSigner.R (3);
				signerKind = 0;
			} else if (CipherProcessorBase.l (signatureMethod, "RSA-SHA512")) {
				rsaSigner.R (4);
				signerKind = 0;
			} else if (CipherProcessorBase.l (signatureMethod, "RSA-MD5")) {
				rsaSigner.R (7);
				signerKind = 0;
			} else if (CipherProcessorBase.l (signatureMethod, "DSA-SHA1")) {
				dsaSigner.W (0);
				signerKind = 1;
			} else if (CipherProcessorBase.l (signatureMethod, "ECDSA-SHA1")) {
				ecdsaSigner.E (0);
				signerKind = 3;
			} else if (CipherProcessorBase.l (signatureMethod, "ECDSA-SHA224")) {
				ecdsaSigner.E (1);
				signerKind = 3;
			} else if (CipherProcessorBase.l (signatureMethod, "ECDSA-SHA256")) {
				ecdsaSigner.E (2);
				signerKind = 3;
			} else if (CipherProcessorBase.l (signatureMethod, "ECDSA-SHA384")) {
				ecdsaSigner.E (3);
				signerKind = 3;
			} else if (CipherProcessorBase.l (signatureMethod, "ECDSA-SHA512")) {
				ecdsaSigner.E (4);
				signerKind = 3;
			} else if (CipherProcessorBase.l (signatureMethod, "HMAC-SHA1")) {
				signerKind = 2;
			} else {
				// Any other name fails with code 602 before anything is signed, leaving
				// signatureValue as it was.
				throw new PgpException (602, Ne ("Signature algorithm '{0}' is not supported.", signatureMethod));
			}
			byte[] data = StringHelper2.aY (canonicalText.b ());
			if (signerKind == 0) {
				rsaSigner.O (certificate);
				rsaSigner.V (data);
				rsaSigner.LR ();
				signatureValue.V (StringHelper2.aU (StringHelper2.G (rsaSigner.k (), false)));
			} else if (signerKind == 1) {
				dsaSigner.q (certificate);
				dsaSigner.O (data);
				dsaSigner.I ();
				signatureValue.V (StringHelper2.aU (StringHelper2.G (dsaSigner.b (), false)));
			} else if (signerKind == 2) {
				// The HMAC branch ignores certificate, and the key is applied only when
				// hmacKey.J() is positive. The other branches ignore hmacKey.
				hmac.J (false);
				hmac.k (11);
				hmac.S (data);
				if (hmacKey.J () > 0) {
					hmac.Y (hmacKey.c ());
				}
				hmac.A ();
				signatureValue.V (StringHelper2.aU (StringHelper2.G (hmac.W (), false)));
			} else if (signerKind == 3) {
				ecdsaSigner.bL (certificate);
				ecdsaSigner.m (data);
				ecdsaSigner.tX ();
				signatureValue.V (StringHelper2.aU (StringHelper2.G (ecdsaSigner.t (), false)));
			}
			this.l(Ne ("Signature value: {0}", signatureValue.b ()));
		}
	}
}
