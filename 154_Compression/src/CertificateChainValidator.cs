/*
 * Validates a server certificate against an optional chain and CA store, then checks revocation,
 * host name and signature algorithm, folding the outcome into one uint result plus message slots.
 * ValidateChain drives the steps in order: validity period, trust building through ChainBuilder,
 * then CheckOcsp and CheckCrl. Those two report hard failures by throwing PgpException, which
 * ValidateChain turns into its result code and message. IsSignatureAlgorithmAllowed matches the
 * certificate's digest and key type against a configured list. SortChainByIssuer and LinkChain
 * reorder a collection so that certificates linked by issuer and subject names sit next to each
 * other, with FindAdjacentCert picking each neighbour. No state is kept between calls; all data
 * flows through parameters.
 */
using System;

namespace Compression {
	internal sealed partial class CertificateChainValidator {
		/// <summary>
		/// Returns the accumulated result code; statusMessage[0] and errorDetails[0] serve as
		/// output slots, so both arrays need at least one element. Trust, revocation and name steps
		/// run only while the code still equals ResultCodes.hbh. The signature algorithm step runs
		/// regardless and can replace any earlier code with 280.
		/// </summary>
		public static uint ValidateChain(Certificate serverCert, HeaderCollection chain, string caStore, string trustedRoots, string purpose, int verifyFlags, string serverName, string allowedAlgorithms, string[] errorDetails, string[] statusMessage, int revocationFlags, bool chainOption, string validationDate) {
			uint storeReadOnlyCert_a3 = ResultCodes.hbh;
			statusMessage[0] = "OK";

			// Check if the CA cert(s) and server cert is in valid time before the trust chain is build
			if ((verifyFlags & 1) == 0) {
				int j = serverCert.k(validationDate);
				if (j != 0) {
					statusMessage[0] = "A required certificate is not within its validity period.";
					storeReadOnlyCert_a3 = ResultCodes.hbi;
				}
			}

			// The chain terminated by trusted root CA. But, it's located the middle of the chain in the bag
			// At this moment, there is nothing we can do but treat it as the trusted root CA to build the trusted chain.
			string rootCAInTheMiddleOfTrustChain = "";
			bool trustChainTerminatedByTrustedRootCAInTheMiddleOfTrustChain = false;
			// Only the last chain entry is compared, by Dn(), against each entry obtained from
			// trustedRoots. A match sets the flag that drops that entry from the joined chain text
			// built next.
			if ((chain.Count > 0) && !ArrayUtilities.iV(trustedRoots)) {
				string[] sTrusteedCAs = ArrayUtilities.VX(trustedRoots, ",");
				Certificate currentCA = new Certificate(9, (string)chain[chain.Count - 1], "", "*");
				for (int k = 0; k < sTrusteedCAs.Length; k++) {
					if (currentCA.Dn().Equals(sTrusteedCAs[k])) {
						trustChainTerminatedByTrustedRootCAInTheMiddleOfTrustChain = true;
						break;
					}
				}
			}
			// trustChainTerminatedByTrustedRootCAInTheMiddleOfTrustChain is used to remove the trusted root CA at the end of the chain
			for (int j = 0; j < chain.Count && (j != (chain.Count - 1) || !trustChainTerminatedByTrustedRootCAInTheMiddleOfTrustChain); j++) {
				if (rootCAInTheMiddleOfTrustChain.Length > 0) {
					rootCAInTheMiddleOfTrustChain += "\r\n";
				}
				rootCAInTheMiddleOfTrustChain += (string)chain[j];
			}

			try {
				ChainBuilder trustMgr = new ChainBuilder();
				trustMgr.X(chainOption);
				Certificate caCertToUse = serverCert;
				// With a single-entry chain or empty joined text, serverCert itself is the
				// certificate passed to the chain builder and to both revocation checks.
				if (chain.Count > 1 && rootCAInTheMiddleOfTrustChain.Length > 0) {
					caCertToUse = new Certificate(9, rootCAInTheMiddleOfTrustChain, "", serverCert.wJ());
				}
				if (storeReadOnlyCert_a3 == ResultCodes.hbh) {
					if (!ArrayUtilities.iV(caStore)) {
						// Each CA store entry becomes a type-7 Certificate, and the whole set is
						// handed to the chain builder before trustMgr.a runs.
						string[] sTrustedCAs = Jr(caStore);

						HeaderCollection alStoreCerts = new HeaderCollection();
						for (int i = 0; i < sTrustedCAs.Length; i++) {
							Certificate cert = new Certificate(7, sTrustedCAs[i], "", "*");
							alStoreCerts.Add(cert);
						}

						trustMgr.j(alStoreCerts);
					}

					// A nonzero result sets ResultCodes.o, but revocation checks below still run,
					// and an exception there overwrites both the code and the message.
					int retVal2 = trustMgr.a(caCertToUse, purpose, verifyFlags, validationDate);
					if (retVal2 != 0) {
						storeReadOnlyCert_a3 = ResultCodes.o;
						statusMessage[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
					}

					try {
						// Bits 4 and 8 enable OCSP and bits 1 and 2 enable CRL; bit 8 or bit 2
						// makes the server certificate check required. Example: revocationFlags 10
						// (8|2) runs both checks as required.
						if ((revocationFlags & 4) != 0 || (revocationFlags & 8) != 0) {
							bool isOCSPRequired = ((revocationFlags & 8) != 0);
							CheckOcsp(serverCert, caCertToUse, chain, caStore, isOCSPRequired, validationDate);
						}

						if ((revocationFlags & 1) != 0 || (revocationFlags & 2) != 0) {
							bool isCRLRequired = ((revocationFlags & 2) != 0);
							CheckCrl(serverCert, 0, caCertToUse, chain, caStore, isCRLRequired, validationDate);

							// Chain entries from index 1 and every CA store entry are checked with
							// isRequired false. They still throw on a revoked serial or a CRL
							// signature mismatch. Each index j is passed as the start position for
							// the issuer search.
							for (int j = 1; j < chain.Count; j++) {
								Certificate Cert = new Certificate(9, (string)chain[j], "", "*");
								CheckCrl(Cert, j, caCertToUse, chain, caStore, false, validationDate);
							}

							if (!ArrayUtilities.iV(caStore)) {
								string[] sTrustedCAs = Jr(caStore);

								for (int j = 0; j < sTrustedCAs.Length; j++) {
									Certificate cert = new Certificate(9, sTrustedCAs[j], "", "*");
									CheckCrl(cert, j, caCertToUse, chain, caStore, false, validationDate);
								}
							}
						}
					} catch (PgpException ex) {
						storeReadOnlyCert_a3 = (uint)ex.y();
						statusMessage[0] = ex.o();
					}
				}
			} catch (Exception ex) {
				errorDetails[0] = "Error verifying certificate chain: " + PgpException.o(ex);
				storeReadOnlyCert_a3 = 275u;
			}

			// Check the cert name
			if (storeReadOnlyCert_a3 == ResultCodes.hbh) {
				if (!ArrayUtilities.iV(serverName)) {
					// The name passes if either ResultCodes.G with wJ() or ResultCodes.h with wa()
					// accepts serverName.
					if (!ResultCodes.G(serverCert.wJ(), serverName) && !ResultCodes.h(serverCert.wa(), serverName)) {
						storeReadOnlyCert_a3 = 275u;
						statusMessage[0] = "Server name does not match server certificate";
					}
				}
			}

			// Check the cert signature algorithm
			if (!ArrayUtilities.iV(allowedAlgorithms) && serverCert != null && serverCert.De() != null) {
				string algName = serverCert.De().Trim();
				bool algCheckFlag= true;
				if (ArrayUtilities.VQ(algName, "sha1RSA")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha1", "rsa");
				} else if (ArrayUtilities.VQ(algName, "DATA_STRUCTURE")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha1", "dsa");
				} else if (ArrayUtilities.VQ(algName, "dsa-with-sha256")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha256", "dsa");
				} else if (ArrayUtilities.VQ(algName, "RSA_MD5")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "md5", "rsa");
				} else if (ArrayUtilities.VQ(algName, "RSA_MD5RSA")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "md5", "rsa");
				} else if (ArrayUtilities.VQ(algName, "RSA_SHA1RSA")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha1", "rsa");
				} else if (ArrayUtilities.VQ(algName, "RSA_SHA256RSA")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha256", "rsa");
				} else if (ArrayUtilities.VQ(algName, "RSA_SHA384RSA")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha384", "rsa");
				} else if (ArrayUtilities.VQ(algName, "RSA_SHA512RSA")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha512", "rsa");
				} else if (ArrayUtilities.VQ(algName, "RSA_SHA224RSA")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha224", "rsa");
				} else if (ArrayUtilities.VQ(algName, "ECDSA_SHA1")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha1", "ecdsa");
				} else if (ArrayUtilities.VQ(algName, "ECDSA_SHA224")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha224", "ecdsa");
				} else if (ArrayUtilities.VQ(algName, "ECDSA_SHA256")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha256", "ecdsa");
				} else if (ArrayUtilities.VQ(algName, "ECDSA_SHA384")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha384", "ecdsa");
				} else if (ArrayUtilities.VQ(algName, "ECDSA_SHA512")) {
					algCheckFlag = IsSignatureAlgorithmAllowed(allowedAlgorithms, "sha512", "ecdsa");
				} else {
					// An unlisted algorithm name returns 280 at once, ahead of any earlier result
					// code.
					statusMessage[0] = "Unrecognized server certificate signature algorithm (" + algName + ").";
					return 280u;
				}

				if (!algCheckFlag) {
					statusMessage[0] = "Unsupported certificate signature algorithm (" + algName + "). Supported signature algorithms: " + allowedAlgorithms;
					return 280u;
				}
			}

			return storeReadOnlyCert_a3;
		}

		/// <summary>
		/// Returns false without throwing when the check cannot be done and isRequired is false.
		/// Returns true when no http(s) distribution point lists the serial; since non-http URLs
		/// are skipped, a certificate with only such URLs also yields true. A revoked serial or a
		/// CRL signature that does not verify against the found issuer throws PgpException(280)
		/// whatever isRequired says.
		/// </summary>
		public static bool CheckCrl(Certificate Cert, int nIndex, Certificate issuerCert, HeaderCollection chain, string CAStore, bool isRequired, string Date) {
			HeaderCollection URLs = Cert.wx();
			if (URLs.Count == 0) {
				if (isRequired) {
					throw new PgpException(280, "CRL check failed: CRL is not supported by the certificate.");
				}
				return false;
			}

			for (int i = 0; i < URLs.Count; i++) {
				string url = ((string) URLs[i]).Trim();
				if (!url.StartsWith("http://", StringComparison.Ordinal) && !url.StartsWith("https://", StringComparison.Ordinal)) {
					continue;
				}

				CrlResponse crlChecker = new CrlResponse();
				byte[] ret = tt(url, null, null);
				// A failed download ends the whole check rather than moving on to the next URL.
				if (ret == null || ret.Length == 0) {
					if (isRequired) {
						throw new PgpException(280, "Failed to get a valid response from the CRL server: " + url);
					}
					return false;
				}
				crlChecker.G(ret);

				Certificate issuer = null;
				// The issuer is searched first among issuerCert.k() from nIndex onward, comparing
				// crlChecker.V with tc of each wJ(), then among CA store entries. The chain search
				// happens only when the chain has more than one entry.
				if (chain.Count > 1) {
					Certificate[] certList = issuerCert.k();
					for (int j = nIndex; j < certList.Length; j++) {
						Certificate cert = certList[j];
						string certIssuer = tc(cert.wJ());
						if (crlChecker.V.Equals(certIssuer)) {
							issuer = new Certificate(7, cert.r(), "", "*");
							break;
						}
					}
				}

				if (issuer == null && !ArrayUtilities.iV(CAStore)) {
					string[] sTrustedCAs = Jr(CAStore);
					for (int j = 0; j < sTrustedCAs.Length; j++) {
						Certificate cert = new Certificate(7, sTrustedCAs[j], "", "*");
						string certIssuer = tc(cert.wJ());
						if (crlChecker.V.Equals(certIssuer)) {
							issuer = cert;
							break;
						}
					}
				}

				if (issuer == null) {
					if (isRequired) {
						throw new PgpException(280, "CRL check failed: the issuer of the CRL could not be found: " + url);
					}
					return false;
				}

				if (!G(crlChecker.fwz, crlChecker.fwy, crlChecker.fwx, issuer)) {
					throw new PgpException(280, "Server CRL cert signature mismatched.");
				}

				// A CRL with an empty J list moves on to the next URL.
				if (crlChecker.J.Count == 0)
					continue;

				byte[] certSN = ArrayUtilities.iC(Cert.wZ());
				for (int j = 0; j < crlChecker.J.Count; j++) {
					if (tA((byte[]) crlChecker.J[j], certSN)) {
						// When Date is given and the revocation time (S[j], parsed as
						// yyyyMMddHHmmss) is later than Date, the certificate counts as valid at
						// that date and true returns at once, without checking remaining URLs.
						// Otherwise a matching serial throws.
						if (!ArrayUtilities.iV(Date)) {
							DateTime verifyingTime = DateUtil.k(Date);
							DateTime revocationTime = DateUtil.w((string) crlChecker.S[j], new string[] {"yyyyMMddHHmmss"}, true);
							if (revocationTime.CompareTo(verifyingTime) > 0) {
								return true;
							}
						}

						throw new PgpException(280, "The certificate was revoked. The revocation date is: " + crlChecker.S[j]);
					}
				}
			}

			return true;
		}


		// Check the signature algorithm name for example "sha1-rsa"
		private static bool IsSignatureAlgorithmAllowed(string allowedAlgs, string algToCheck, string algNameToMatch) {
			// Digest and key-type matches are tracked separately and may come from different
			// entries. With "sha256-rsa,sha1-ecdsa", a sha1/rsa check passes: rsa matches in the
			// first entry and sha1 in the second. Entries that do not yield exactly two parts for
			// the "-" separator are ignored.
			string[] sAlgs = ArrayUtilities.l(allowedAlgs, ",", true, true);
			bool digestFound = false;
			bool algNameFound = false;
			for (int i = 0; i < sAlgs.Length; i++) {
				string[] sAlg = ArrayUtilities.l(sAlgs[i], "-", true, true);
				if (sAlg.Length == 2) {
					string algDigest = sAlg[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					string algName = sAlg[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (!digestFound) {
						// Only the list side is lowered before the exact comparison, so callers
						// must pass lowercase names, as ValidateChain does. "all" matches any
						// value, while "none" and "anonymous" match only when a caller passes
						// those exact strings.
						if (algDigest.Equals("none") && algDigest.Equals(algToCheck)) {
							digestFound = true;
						} else if (algDigest.Equals("md5") && algDigest.Equals(algToCheck)) {
							digestFound = true;
						} else if (algDigest.Equals("sha1") && algDigest.Equals(algToCheck)) {
							digestFound = true;
						} else if (algDigest.Equals("sha224") && algDigest.Equals(algToCheck)) {
							digestFound = true;
						} else if (algDigest.Equals("sha256") && algDigest.Equals(algToCheck)) {
							digestFound = true;
						} else if (algDigest.Equals("sha384") && algDigest.Equals(algToCheck)) {
							digestFound = true;
						} else if (algDigest.Equals("sha512") && algDigest.Equals(algToCheck)) {
							digestFound = true;
						} else if (algDigest.Equals("all")) {
							digestFound = true;
						}
					}

					if (!algNameFound) {
						if (algName.Equals("anonymous") && algName.Equals(algNameToMatch)) {
							algNameFound = true;
						} else if (algName.Equals("rsa") && algName.Equals(algNameToMatch)) {
							algNameFound = true;
						} else if (algName.Equals("dsa") && algName.Equals(algNameToMatch)) {
							algNameFound = true;
						} else if (algName.Equals("ecdsa") && algName.Equals(algNameToMatch)) {
							algNameFound = true;
						} else if (algName.Equals("all")) {
							algNameFound = true;
						}
					}

					if (digestFound && algNameFound) {
						break;
					}
				}
			}

			bool algCheckResult = (digestFound && algNameFound);
			return algCheckResult;
		}

		/// <summary>
		/// Follows the same return and throw contract as CheckCrl. An OCSP status of 0, or any
		/// status other than 1 or 2, gives true.
		/// </summary>
		public static bool CheckOcsp(Certificate Cert, Certificate issuerCert, HeaderCollection chain, string CAStore, bool isRequired, string Date) {
			HeaderCollection URLs = Cert.wh();
			if (URLs.Count == 0) {
				if (isRequired) {
					throw new PgpException(280, "OCSP check failed: OCSP is not supported by the certificate.");
				}

				return false;
			}

			string url = "";
			string issuerURL = "";
			// The wh() result is read as pairs: an access method OID string followed by an
			// AccessDescription. 1.3.6.1.5.5.7.48.1 is id-ad-ocsp, the responder URL;
			// 1.3.6.1.5.5.7.48.2 is id-ad-caIssuers, the issuer certificate URL. Only http/https
			// values count, and later pairs replace earlier ones until both are found.
			for (int i = 0; i < URLs.Count; i += 2) {
				string desc = (string) URLs[i];
				AccessDescription uri = (AccessDescription) URLs[i + 1];
				if (desc.Equals("1.3.6.1.5.5.7.48.1") && (uri.W.StartsWith("http://", StringComparison.Ordinal) || uri.W.StartsWith("https://", StringComparison.Ordinal))) {
					url = uri.W;
				} else if (desc.Equals("1.3.6.1.5.5.7.48.2") && (uri.W.StartsWith("http://", StringComparison.Ordinal) || uri.W.StartsWith("https://", StringComparison.Ordinal))) {
					issuerURL = uri.W;
				}

				if (url.Length > 0 && issuerURL.Length > 0) {
					break;
				}
			}

			if (url.Length == 0) {
				if (isRequired) {
					throw new PgpException(280, "OCSP check failed: OCSP is not supported by the certificate.");
				}

				return false;
			}

			// The issuer is looked up in three places: issuerCert.k() from index 0, matching
			// tc(Cert.wU()) against tc(cert.wJ()); then the CA store; then a download from the
			// caIssuers URL. If none yields an issuer, the check throws even when not required.
			string certIssuer = tc(Cert.wU());
			Certificate issuer = null;
			if (chain.Count > 1) {
				Certificate[] certList = issuerCert.k();
				for (int j = 0; j < certList.Length; j++) {
					Certificate cert = certList[j];
					string sIssuer = tc(cert.wJ());
					if (certIssuer.Equals(sIssuer)) {
						issuer = cert;
						break;
					}
				}
			}

			if (issuer == null && !ArrayUtilities.iV(CAStore)) {
				string[] sTrustedCAs = Jr(CAStore);
				for (int j = 0; j < sTrustedCAs.Length; j++) {
					Certificate cert = new Certificate(7, sTrustedCAs[j], "", "*");
					string sIssuer = tc(cert.wJ());
					if (certIssuer.Equals(sIssuer)) {
						issuer = cert;
						break;
					}
				}
			}

			if (issuer == null && issuerURL.Length > 0) {
				byte[] cert1 = tt(issuerURL, null, null);
				if (cert1 == null || cert1.Length == 0) {
					if (isRequired) {
						throw new PgpException(280, "Failed to get the Issuer from the url: " + issuerURL);
					}
					return false;
				}

				issuer = new Certificate(7, cert1, "", "*");
			}

			if (issuer == null) {
				throw new PgpException(280, "Failed to find the Issuer of the certificate: " + Cert.wJ());
			}

			// The request is built from issuer.wD() and then Cert.wD(). Headers are a flat
			// name/value list, and application/ocsp-request is the OCSP media type.
			OcspRequest ocspCheck = new OcspRequest();
			ocspCheck.X(issuer.wD());
			ocspCheck.P(Cert.wD());

			byte[] request = ocspCheck.k();
			HeaderCollection headers = new HeaderCollection();
			headers.Add("Content-Type");
			headers.Add("application/ocsp-request");
			byte[] ret = tt(url, headers, request);
			if (ret == null || ret.Length == 0) {
				if (isRequired) {
					throw new PgpException(280, "Failed to get a valid response from the OCSP server: " + url);
				}

				return false;
			}

			ocspCheck.k(ret);
			HeaderCollection responses = ocspCheck.a();
			// Exactly one single response is accepted, since one certificate was asked about.
			if (responses.Count != 1)
				throw new PgpException(280, "OCSP response doesn't match request");

			OcspSingleResponse cro = (OcspSingleResponse) responses[0];
			// Status 1 means revoked and uses the same date rule as the CRL check, adding reason
			// cro.y to the message. Status 2 means unknown and always throws.
			if (cro.L != 0) {
				if (cro.L == 1) {
					if (!ArrayUtilities.iV(Date)) {
						DateTime verifyingTime = DateUtil.k(Date);
						DateTime revocationTime = DateUtil.w(cro.i, new string[] {"yyyyMMddHHmmss"}, true);
						if (revocationTime.CompareTo(verifyingTime) > 0) {
							return true;
						}
					}

					throw new PgpException(280, "The certificate was revoked. The revocation date is: " + cro.i + ". Reason: " + cro.y);
				}
				
				if (cro.L == 2) {
					throw new PgpException(280, "Unknown certificate");
				}
			}

			return true;
		}

		/// <summary>
		/// Reorders a collection of ChainEntry items by the ChainNode each holds in X. LinkChain
		/// reorders the X values, then each entry is passed to certList.u with the position its X
		/// reached. sortedList keeps the original order, so the loop reads entries in a fixed
		/// sequence while certList changes.
		/// </summary>
		public static void SortChainByIssuer(HeaderCollection certList) {
			HeaderCollection sortedList = new HeaderCollection();
			HeaderCollection pubCertData = new HeaderCollection();

			for (int i = 0; i < certList.Count; i++) {
				pubCertData.Add(((ChainEntry) certList[i]).X);
				sortedList.Add(certList[i]);
			}

			LinkChain(pubCertData);
			for (int i = 0; i < certList.Count; i++) {
				int j = pubCertData.IndexOf(((ChainEntry) sortedList[i]).X);
				certList.u(sortedList[i], j);
			}

		}

		/// <summary>
		/// Reorders Certs in place, so the caller's collection sees the result. The first element
		/// seeds the chain, and fewer than two elements leave the collection unchanged.
		/// </summary>
		public static void LinkChain(HeaderCollection Certs) {
			if (Certs.Count <= 1) {
				return;
			}

			HeaderCollection list = new HeaderCollection();

			ChainNode subject = (ChainNode) Certs[0];
			Certs.RemoveAt(0);
			list.Add(subject);

			// First phase: a candidate whose E.W.hnz.e name matches the current node's E.W.a.e
			// name is passed to list.WU with position 0 and becomes the current node. This repeats
			// until nothing matches.
			while (true) {
				ChainNode cert = FindAdjacentCert(subject, Certs, true);
				if (cert != null) {
					subject = cert;
					list.WU(subject, 0);
					Certs.Remove(cert);
				} else {
					break;
				}
			}

			// Second phase resumes from the element at the end of list. It appends candidates
			// whose E.W.a.e name matches the current node's E.W.hnz.e name.
			subject = (ChainNode) list[list.Count - 1];
			while (true) {
				ChainNode cert = FindAdjacentCert(subject, Certs, false);
				if (cert != null) {
					subject = cert;
					list.Add(subject);
					Certs.Remove(cert);
				} else {
					break;
				}
			}

			// Unlinked leftovers are appended in their remaining order, so every input element
			// stays in the output.
			for (int i = 0; i < Certs.Count; i++) {
				list.Add(Certs[i]);
			}

			Certs.Clear();
			for (int i = 0; i < list.Count; i++) {
				Certs.Add(list[i]);
			}
		}

		/// <summary>
		/// Both names pass through h before comparison, and the first match wins. The match is
		/// removed from certChain here before it is returned; null means nothing matched.
		/// </summary>
		private static ChainNode FindAdjacentCert(ChainNode subject, HeaderCollection certChain, bool left) {
			string issuerSelfCommon = h(subject.E.W.hnz.e); // For cert itself
			string subjectIssuerCommon = h(subject.E.W.a.e); // To find subject's parent cert
			if (left) {
				for (int i = 0; i < certChain.Count; i++) {
					ChainNode cert = (ChainNode) certChain[i];
					string common = h(cert.E.W.hnz.e);
					if (subjectIssuerCommon.Equals(common)) {
						certChain.RemoveAt(i);
						return cert;
					}
				}
			} else {
				for (int i = 0; i < certChain.Count; i++) {
					ChainNode cert = (ChainNode) certChain[i];
					string common = h(cert.E.W.a.e);
					if (issuerSelfCommon.Equals(common)) {
						certChain.RemoveAt(i);
						return cert;
					}
				}
			}
			return null;
		}

		public CertificateChainValidator() {
		}
	}
}
