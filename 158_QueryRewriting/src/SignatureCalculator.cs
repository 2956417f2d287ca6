/*
 * Produces an XML signature value over a SignedInfo fragment. The fragment is first canonicalized
 * with the requested method and options, then the signature method name picks one of four signer
 * kinds. That signer receives the certificate (or, for HMAC, the key bytes) together with the
 * canonical bytes. Its output is encoded, written into the caller's signatureValue buffer and
 * logged.
 */
namespace QueryRewriting {
	internal sealed class SignatureCalculator : ProcessorBase {
		public void CalculateSignatureValue(string signedInfo, string canonicalizationMethod, bool exclusive, bool withComments, string signatureMethod, CertificateFingerprint certificate, ByteBuffer hmacKey, TextBuffer signatureValue) {
			TextBuffer canonical = new TextBuffer();
			W("Starting to calculate signature value.");
			W(ON("Signature method: {0}", signatureMethod));
			// All four signer objects are built up front, but only the one matching signerKind is
			// ever configured and used.
			RsaKeyDecryptor rsaSigner = new RsaKeyDecryptor(null, new object());
			Ref dsaSigner = new Ref(null, new object());
			EcdsaVerifier ecdsaSigner = new EcdsaVerifier(null, new object());
			EncodingWriter hmac = new EncodingWriter(null, new object());
			CanonicalWriter writer = new CanonicalWriter();
			// signerKind is 0 for RSA, 1 for DSA, 2 for HMAC and 3 for ECDSA. It stays -1 only on
			// the path that throws, so the signing dispatch below never sees -1.
			int signerKind = -1;
			writer.L(W());
			// The canonicalizer is told the root element is SignedInfo; the exclusive and
			// withComments flags are passed through unchanged.
			writer.L(canonicalizationMethod, "SignedInfo", exclusive, withComments, "");
			writer.W(signedInfo, true);
			canonical.k(writer.B());
			byte[] data;
			// Each branch of this chain accepts one exact algorithm name and gives its signer a
			// per-algorithm code, e.g. "ECDSA-SHA384" calls ecdsaSigner.t(3) and sets signerKind
			// to 3.
			bool flag = !ProcessorBase.z(signatureMethod, "RSA-SHA256");
			if (!flag) {
				rsaSigner.t(2);
				signerKind = 0;
			} else {
				flag = !ProcessorBase.z(signatureMethod, "RSA-SHA1");
				if (!flag) {
					rsaSigner.t(0);
					signerKind = 0;
				} else {
					flag = !ProcessorBase.z(signatureMethod, "RSA-SHA224");
					if (!flag) {
						rsaSigner.t(1);
						signerKind = 0;
					} else {
						flag = !ProcessorBase.z(signatureMethod, "RSA-SHA384");
						if (!flag) {
							rsaSigner.t(3);
							signerKind = 0;
						} else {
							flag = !ProcessorBase.z(signatureMethod, "RSA-SHA512");
							if (!flag) {
								rsaSigner.t(4);
								signerKind = 0;
							} else {
								flag = !ProcessorBase.z(signatureMethod, "RSA-MD5");
								if (!flag) {
									rsaSigner.t(7);
									signerKind = 0;
								} else {
									flag = !ProcessorBase.z(signatureMethod, "DSA-SHA1");
									if (!flag) {
										dsaSigner.q(0);
										signerKind = 1;
									} else {
										flag = !ProcessorBase.z(signatureMethod, "ECDSA-SHA1");
										if (!flag) {
											ecdsaSigner.t(0);
											signerKind = 3;
										} else {
											flag = !ProcessorBase.z(signatureMethod, "ECDSA-SHA224");
											if (!flag) {
												ecdsaSigner.t(1);
												signerKind = 3;
											} else {
												flag = !ProcessorBase.z(signatureMethod, "ECDSA-SHA256");
												if (!flag) {
													ecdsaSigner.t(2);
													signerKind = 3;
												} else {
													flag = !ProcessorBase.z(signatureMethod, "ECDSA-SHA384");
													if (!flag) {
														ecdsaSigner.t(3);
														signerKind = 3;
													} else {
														flag = !ProcessorBase.z(signatureMethod, "ECDSA-SHA512");
														if (!flag) {
															ecdsaSigner.t(4);
															signerKind = 3;
														} else {
															flag = !ProcessorBase.z(signatureMethod, "HMAC-SHA1");
															if (!flag) {
																// HMAC-SHA1 is the only HMAC name accepted; its HMAC
																// settings are applied further down, once the
																// canonical bytes exist.
																signerKind = 2;
															} else {
																// An unrecognised name fails with code 602 before
																// any certificate or key is used.
																throw new As4Exception(602, ON("Signature algorithm '{0}' is not supported.", signatureMethod));
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The canonical text is converted once, and the same bytes feed whichever signer was
			// chosen.
			data = StringHelper.qI(canonical.L());
			flag = !(signerKind == 0);
			if (!flag) {
				rsaSigner.iN(certificate);
				rsaSigner.j(data);
				rsaSigner.TC();
				signatureValue.k(StringHelper.qp(StringHelper.N(rsaSigner.h(), false)));
			} else {
				flag = !(signerKind == 1);
				if (!flag) {
					dsaSigner.x(certificate);
					dsaSigner.t(data);
					dsaSigner.i();
					signatureValue.k(StringHelper.qp(StringHelper.N(dsaSigner.B(), false)));
				} else {
					flag = !(signerKind == 2);
					if (!flag) {
						hmac.o(false);
						hmac.u(11);
						hmac.N(data);
						// The key is handed to the HMAC only when hmacKey.D() is positive;
						// otherwise the HMAC is finished without calling r.
						flag = hmacKey.D() <= 0;
						if (!flag) {
							hmac.r(hmacKey.u());
						}
						hmac.VnV();
						signatureValue.k(StringHelper.qp(StringHelper.N(hmac.Vpc(), false)));
					} else {
						flag = !(signerKind == 3);
						if (!flag) {
							ecdsaSigner.Ni(certificate);
							ecdsaSigner.x(data);
							ecdsaSigner.Mx();
							signatureValue.k(StringHelper.qp(StringHelper.N(ecdsaSigner.M(), false)));
						}
					}
				}
			}
			// Logs the value as stored in signatureValue, so the log matches what the caller reads
			// from that buffer.
			W(ON("Signature value: {0}", signatureValue.L()));
		}
	}
}
