/*
 * Verifies a certificate for a connection and reports one uint status, with messages returned
 * through single-element arrays. VerifyChain runs the validity, chain-trust, OCSP and CRL steps,
 * then the server-name and signature-algorithm checks. CheckOcspStatus and CheckRevocationList
 * signal most failures by throwing CertificateException, which VerifyChain turns into its status
 * and message. IsAlgorithmAllowed parses the comma-separated constraint list. OrderChainBySubject
 * rewrites a list in chain order using FindIssuerCertificate, and ReorderByKey applies that order
 * to a list of wrappers.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// Provides helper routines for SSL certificate and CRL/OCSP validation checking.
	/// </summary>
	internal sealed partial class ChainValidator
	{
		/// <summary>
		/// Verifies a server certificate, its chain, its revocation state, the server name and its signature algorithm.
		/// </summary>
		/// <param name="cert">The certificate to be verified.</param>
		/// <param name="caCerts">The certificate(s) of the chain to be verified.</param>
		/// <param name="trustedRoots">Additional trusted root certificates.</param>
		/// <param name="excludedCerts">Certificates excluded from consideration in the validation testing.</param>
		/// <param name="options">Bitflag options used during chain validation.</param>
		/// <param name="serverName">The name of the server the certificate must match.</param>
		/// <param name="signAlgorithmConstraints">The list of supported cert signature algorithms.</param>
		/// <param name="certErrors">Receives the error message if the chain could not be verified.</param>
		/// <param name="message">Receives the validation message.</param>
		/// <param name="checkOptions">Bitflags selecting the OCSP and CRL checks.</param>
		/// <param name="isSsl">Whether the chain is verified for an SSL connection.</param>
		public static uint VerifyChain(Certificate cert, ExtensionList caCerts, string trustedRoots, string excludedCerts, int options, string serverName, string signAlgorithmConstraints, string[] certErrors, string[] message, int checkOptions, bool isSsl)
		{
			// f holds the result status. It starts at HashKinds.bqm, which later steps treat as
			// the passing state, and each failing step overwrites it together with message[0].
			uint f = HashKinds.bqm;
			message[0] = "OK";
			// Bit 1 of options skips the validity-period check. Any nonzero status from
			// GetValidityStatus marks the certificate as out of period.
			if ((options & 1) == 0)
			{
				int num = cert.GetValidityStatus();
				if (num != 0)
				{
					message[0] = "A required certificate is not within its validity period.";
					f = HashKinds.o;
				}
			}
			// Joins the chain certificates with CRLF so they can be loaded as one text; for
			// example, two entries a and b give "a\r\nb".
			string text = "";
			int i = 0;
			while (i < caCerts.Count)
			{
				if (text.Length > 0)
				{
					text += "\r\n";
				}
				text += (string)caCerts[i];
				i++;
			}
			try
			{
				ChainPolicy policy = new ChainPolicy();
				policy.B(isSsl);
				Certificate val = cert;
				// With more than one chain certificate, the joined text is loaded as a separate
				// Certificate and passed as rootCert to the revocation checks. With zero or one,
				// the leaf itself is used.
				if (caCerts.Count > 1 && text.Length > 0)
				{
					val = new Certificate(9, text, "", cert.GetSubjectName());
				}
				// Trust and revocation checks run only if the validity check passed.
				if (f == HashKinds.bqm)
				{
					// Each trusted-root entry from SplitCertificates is loaded and handed to the
					// policy before the policy evaluates the chain.
					if (!ByteStringHelper.AN(trustedRoots))
					{
						string[] array = SplitCertificates(trustedRoots);
						ExtensionList val2 = new ExtensionList();
						for (int j = 0; j < array.Length; j++)
						{
							Certificate val3 = new Certificate(7, array[j], "", "*");
							val2.Add(val3);
						}
						policy.H(val2);
					}
					// A nonzero policy result marks the chain as untrusted. The revocation checks
					// below still run, however, and can overwrite this status and message.
					if (policy.U(val, excludedCerts, options) != 0)
					{
						f = HashKinds.c;
						message[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
					}
					try
					{
						// checkOptions bits 4 and 8 enable OCSP, with 8 making missing OCSP data
						// an error; bits 1 and 2 do the same for CRLs. For example, checkOptions 6
						// runs OCSP in non-critical mode and CRLs in critical mode.
						if ((checkOptions & 4) != 0 || (checkOptions & 8) != 0)
						{
							bool flag = (checkOptions & 8) != 0;
							// The boolean result is ignored and only a thrown CertificateException
							// changes the status, so a non-critical OCSP check that cannot run
							// leaves the chain passing.
							CheckOcspStatus(cert, val, caCerts, trustedRoots, flag);
						}
						if ((checkOptions & 1) != 0 || (checkOptions & 2) != 0)
						{
							bool b = (checkOptions & 2) != 0;
							// The leaf is checked with the caller's critical flag. The chain
							// entries from index 1 and the trusted roots below are always checked
							// non-critically, each passing its own index as the start of the
							// issuer search.
							CheckRevocationList(cert, 0, val, caCerts, trustedRoots, b);
							int k;
							for (k = 1; k < caCerts.Count; k++)
							{
								Certificate cert2 = new Certificate(9, (string)caCerts[k], "", "*");
								CheckRevocationList(cert2, k, val, caCerts, trustedRoots, false);
							}
							if (!ByteStringHelper.AN(trustedRoots))
							{
								string[] array2 = SplitCertificates(trustedRoots);
								for (k = 0; k < array2.Length; k++)
								{
									Certificate cert3 = new Certificate(9, array2[k], "", "*");
									CheckRevocationList(cert3, k, val, caCerts, trustedRoots, false);
								}
							}
						}
					}
					catch (CertificateException ex)
					{
						// The exception's code and text become the result, so the first revocation
						// failure also stops the remaining revocation checks.
						f = (uint)ex.e();
						message[0] = ex.U();
					}
				}
			}
			catch (Exception ex2)
			{
				// Any other failure, such as one while loading certificates or evaluating the
				// policy, is reported through certErrors with status 275 rather than through
				// message[0].
				certErrors[0] = "Error verifying certificate chain: " + CertificateException.T(ex2);
				f = 275u;
			}
			// The server name is compared only if every earlier step passed. It may match either
			// the subject name or the value from GetSubjectKeyIdentifier, and an empty serverName
			// skips the check.
			if (f == HashKinds.bqm && !ByteStringHelper.AN(serverName) && !HashKinds.R(cert.GetSubjectName(), serverName) && !HashKinds.V(cert.GetSubjectKeyIdentifier(), serverName))
			{
				f = 275u;
				message[0] = "Server name does not match server certificate";
			}
			// The signature-algorithm check runs even after earlier failures and can replace their
			// status with 280. An empty constraint list or a certificate without a key format
			// skips it.
			if (!ByteStringHelper.AN(signAlgorithmConstraints) && cert != null && cert.GetKeyFormat() != null)
			{
				string text2 = cert.GetKeyFormat().Trim();
				bool flag2 = true;
				// Each recognised key-format name maps to a hash and signature pair; for example,
				// RSA_SHA256RSA is checked as sha256 with rsa.
				if (ByteStringHelper.CD(text2, "sha1RSA"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha1", "rsa");
				}
				else if (ByteStringHelper.CD(text2, "DATA_STRUCTURE"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha1", "dsa");
				}
				else if (ByteStringHelper.CD(text2, "dsa-with-sha256"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha256", "dsa");
				}
				else if (ByteStringHelper.CD(text2, "RSA_MD5"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "md5", "rsa");
				}
				else if (ByteStringHelper.CD(text2, "RSA_MD5RSA"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "md5", "rsa");
				}
				else if (ByteStringHelper.CD(text2, "RSA_SHA1RSA"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha1", "rsa");
				}
				else if (ByteStringHelper.CD(text2, "RSA_SHA256RSA"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha256", "rsa");
				}
				else if (ByteStringHelper.CD(text2, "RSA_SHA384RSA"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha384", "rsa");
				}
				else if (ByteStringHelper.CD(text2, "RSA_SHA512RSA"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha512", "rsa");
				}
				else if (ByteStringHelper.CD(text2, "RSA_SHA224RSA"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha224", "rsa");
				}
				else if (ByteStringHelper.CD(text2, "ECDSA_SHA1"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha1", "ecdsa");
				}
				else if (ByteStringHelper.CD(text2, "ECDSA_SHA224"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha224", "ecdsa");
				}
				else if (ByteStringHelper.CD(text2, "ECDSA_SHA256"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha256", "ecdsa");
				}
				else if (ByteStringHelper.CD(text2, "ECDSA_SHA384"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha384", "ecdsa");
				}
				else if (ByteStringHelper.CD(text2, "ECDSA_SHA512"))
				{
					flag2 = IsAlgorithmAllowed(signAlgorithmConstraints, "sha512", "ecdsa");
				}
				else
				{
					// An unrecognised name fails with 280 while flag2 stays true, so this message
					// is not replaced below.
					message[0] = "Unrecognized server certificate signature algorithm (" + text2 + ").";
					f = 280u;
				}
				if (!flag2)
				{
					message[0] = "Unsupported certificate signature algorithm (" + text2 + "). Supported signature algorithms: " + signAlgorithmConstraints;
					f = 280u;
				}
			}
			return f;
		}

		public static bool CheckRevocationList(Certificate cert, int i, Certificate rootCert, ExtensionList CAs, string rootCerts, bool isCriticalCRLMode)
		{
			// The URLs to fetch CRLs from come from GetAuthorityInfoAccess. With none, critical
			// mode throws and otherwise the check returns false.
			ExtensionList cDPoints = cert.GetAuthorityInfoAccess();
			if (cDPoints.Count == 0)
			{
				if (isCriticalCRLMode)
				{
					throw new CertificateException(280, "CRL check failed: CRL is not supported by the certificate.");
				}
				return false;
			}
			for (int j = 0; j < cDPoints.Count; j++)
			{
				string text = ((string)cDPoints[j]).Trim();
				// Only http and https entries are fetched. If every entry is skipped, the loop
				// ends and true is returned without any CRL being checked.
				if (!text.StartsWith("http://", StringComparison.Ordinal) && !text.StartsWith("https://", StringComparison.Ordinal))
				{
					continue;
				}
				CrlInfo val = new CrlInfo();
				// The CRL is fetched with no headers or body. An empty response ends the whole
				// check rather than moving on to the next entry.
				byte[] array = PostRequest(text, null, null);
				if (array == null || array.Length == 0)
				{
					if (isCriticalCRLMode)
					{
						throw new CertificateException(280, "Failed to get a valid response from the CRL server: " + text);
					}
					return false;
				}
				val.n(array);
				Certificate val2 = null;
				// The CRL issuer is searched first in rootCert's store chain, skipping entries
				// before index i, and then among the trusted roots. A match needs the normalized
				// subject name to equal the CRL's x value.
				if (CAs.Count > 1)
				{
					Certificate[] array2 = rootCert.GetStoreChain();
					for (int k = i; k < array2.Length; k++)
					{
						Certificate val3 = array2[k];
						string text2 = NormalizeDistinguishedName(val3.GetSubjectName());
						if (val.x.Equals(text2))
						{
							val2 = new Certificate(7, val3.GetRawData(), "", "*");
							break;
						}
					}
				}
				if (val2 == null && !ByteStringHelper.AN(rootCerts))
				{
					string[] array3 = SplitCertificates(rootCerts);
					for (int k = 0; k < array3.Length; k++)
					{
						Certificate val3 = new Certificate(7, array3[k], "", "*");
						string text2 = NormalizeDistinguishedName(val3.GetSubjectName());
						if (val.x.Equals(text2))
						{
							val2 = val3;
							break;
						}
					}
				}
				// Without an issuer, critical mode throws and otherwise the check returns false.
				if (val2 == null)
				{
					if (isCriticalCRLMode)
					{
						throw new CertificateException(280, "Failed to find the Issuer of the CRL: " + text);
					}
					return false;
				}
				// A signature mismatch throws in both modes, unlike the lookup failures above.
				if (!VerifySignatureBytes(val.ayl, val.V, val.b, val2))
				{
					throw new CertificateException(280, "Server CRL cert signature mismatched.");
				}
				// Each listed entry is compared byte for byte with the bytes of the certificate's
				// friendly name. A match throws, reporting the entry of X at the same index as the
				// revocation date.
				if (val.o.Count != 0)
				{
					byte[] b = ByteStringHelper.AB(cert.GetFriendlyName());
					for (int l = 0; l < val.o.Count; l++)
					{
						if (BytesEqual((byte[])val.o[l], b))
						{
							throw new CertificateException(280, "The certificate was revoked. The revocation date is: " + val.X[l]);
						}
					}
				}
			}
			return true;
		}

		private static bool IsAlgorithmAllowed(string constraints, string hash, string signature)
		{
			// Constraints are comma-separated hash-signature pairs such as "sha256-rsa,sha1-all".
			// Entries that do not split into exactly two parts are ignored.
			string[] array = ByteStringHelper.O(constraints, ",", true, true);
			bool flag = false;
			bool flag2 = false;
			for (int i = 0; i < array.Length; i++)
			{
				string[] array2 = ByteStringHelper.O(array[i], "-", true, true);
				if (array2.Length != 2)
				{
					continue;
				}
				string text = array2[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				string text2 = array2[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				// The hash flag latches once any entry names the requested hash or "all", and hash
				// names outside the listed set never match. The signature flag below works the
				// same way, separately from the hash flag. For example, with hash sha1 and
				// signature ecdsa, "sha256-rsa, sha1-all" sets neither flag on the first entry and
				// both on the second.
				if (!flag)
				{
					if (text.Equals("none") && text.Equals(hash))
					{
						flag = true;
					}
					else if (text.Equals("md5") && text.Equals(hash))
					{
						flag = true;
					}
					else if (text.Equals("sha1") && text.Equals(hash))
					{
						flag = true;
					}
					else if (text.Equals("sha224") && text.Equals(hash))
					{
						flag = true;
					}
					else if (text.Equals("sha256") && text.Equals(hash))
					{
						flag = true;
					}
					else if (text.Equals("sha384") && text.Equals(hash))
					{
						flag = true;
					}
					else if (text.Equals("sha512") && text.Equals(hash))
					{
						flag = true;
					}
					else if (text.Equals("all"))
					{
						flag = true;
					}
				}
				if (!flag2)
				{
					if (text2.Equals("anonymous") && text2.Equals(signature))
					{
						flag2 = true;
					}
					else if (text2.Equals("rsa") && text2.Equals(signature))
					{
						flag2 = true;
					}
					else if (text2.Equals("dsa") && text2.Equals(signature))
					{
						flag2 = true;
					}
					else if (text2.Equals("ecdsa") && text2.Equals(signature))
					{
						flag2 = true;
					}
					else if (text2.Equals("all"))
					{
						flag2 = true;
					}
				}
				// The loop stops early once both flags are set.
				if (flag && flag2)
				{
					break;
				}
			}
			return flag && flag2;
		}

		public static bool CheckOcspStatus(Certificate cert, Certificate rootCert, ExtensionList CAs, string rootCerts, bool isCriticalOCSPMode)
		{
			// GetAlternativeNames is read as alternating pairs of an access-method string and an
			// AccessInfo, which is why the index advances by two.
			ExtensionList cAIssuers = cert.GetAlternativeNames();
			if (cAIssuers.Count == 0)
			{
				if (isCriticalOCSPMode)
				{
					throw new CertificateException(280, "OCSP check failed: OCSP is not supported by the certificate.");
				}
				return false;
			}
			string text = "";
			string text2 = "";
			for (int i = 0; i < cAIssuers.Count; i += 2)
			{
				string a = (string)cAIssuers[i];
				AccessInfo val = (AccessInfo)cAIssuers[i + 1];
				// The OCSP access method supplies the responder URL, and the CA-issuers method
				// supplies the URL the issuer is downloaded from. Non-http entries are ignored,
				// and the scan stops once both URLs are known.
				if (a.Equals("1.3.6.1.5.5.7.48.1") && (val.M.StartsWith("http://", StringComparison.Ordinal) || val.M.StartsWith("https://", StringComparison.Ordinal)))
				{
					text = val.M;
				}
				else if (a.Equals("1.3.6.1.5.5.7.48.2") && (val.M.StartsWith("http://", StringComparison.Ordinal) || val.M.StartsWith("https://", StringComparison.Ordinal)))
				{
					text2 = val.M;
				}
				if (text.Length > 0 && text2.Length > 0)
				{
					break;
				}
			}
			// Without a responder URL, critical mode throws and otherwise the check returns false.
			if (text.Length == 0)
			{
				if (isCriticalOCSPMode)
				{
					throw new CertificateException(280, "OCSP check failed: OCSP is not supported by the certificate.");
				}
				return false;
			}
			string text3 = NormalizeDistinguishedName(cert.GetSerialNumber());
			Certificate val2 = null;
			// The issuer is searched in rootCert's store chain, then in the trusted roots, and
			// last downloaded from the issuer URL.
			if (CAs.Count > 1)
			{
				Certificate[] array = rootCert.GetStoreChain();
				for (int j = 0; j < array.Length; j++)
				{
					Certificate val3 = array[j];
					string text4 = NormalizeDistinguishedName(val3.GetSubjectName());
					if (text3.Equals(text4))
					{
						val2 = val3;
						break;
					}
				}
			}
			if (val2 == null && !ByteStringHelper.AN(rootCerts))
			{
				string[] array2 = SplitCertificates(rootCerts);
				for (int j = 0; j < array2.Length; j++)
				{
					Certificate val3 = new Certificate(7, array2[j], "", "*");
					string text4 = NormalizeDistinguishedName(val3.GetSubjectName());
					if (text3.Equals(text4))
					{
						val2 = val3;
						break;
					}
				}
			}
			if (val2 == null && text2.Length > 0)
			{
				byte[] array3 = PostRequest(text2, null, null);
				if (array3 == null || array3.Length == 0)
				{
					if (isCriticalOCSPMode)
					{
						throw new CertificateException(280, "Failed to get the Issuer from the url: " + text2);
					}
					return false;
				}
				val2 = new Certificate(7, array3, "", "*");
			}
			// Unlike the other lookups, a missing issuer throws even in non-critical mode.
			if (val2 == null)
			{
				throw new CertificateException(280, "Failed to find the Issuer of the certificate: " + cert.GetSubjectName());
			}
			// The request is built from the issuer's encoded key info and the certificate's. The
			// header list holds a header name followed by its value.
			OcspClient val4 = new OcspClient();
			val4.SetCertificate(val2.GetEncodedKeyInfo());
			val4.AddCertId(cert.GetEncodedKeyInfo());
			byte[] array4 = val4.BuildRequest();
			ExtensionList headers = new ExtensionList();
			headers.Add("Content-Type");
			headers.Add("application/ocsp-request");
			byte[] array5 = PostRequest(text, headers, array4);
			if (array5 == null || array5.Length == 0)
			{
				if (isCriticalOCSPMode)
				{
					throw new CertificateException(280, "Failed to get a valid response from the OCSP server: " + text);
				}
				return false;
			}
			val4.ParseResponse(array5);
			ExtensionList cerStatus = val4.GetResponses();
			// Exactly one status is expected back for the one certificate id sent.
			if (cerStatus.Count != 1)
			{
				throw new CertificateException(280, "OCSP response doesn't match request");
			}
			CertStatusInfo val5 = (CertStatusInfo)cerStatus[0];
			// Status 1 throws with the revocation time and reason, and status 2 throws as unknown.
			// Status 0 and any other value return true.
			if (val5.Status != 0)
			{
				if (val5.Status == 1)
				{
					throw new CertificateException(280, "The certificate was revoked. The revocation date is: " + val5.RevocationTime + ". Reason: " + val5.RevocationReason);
				}
				if (val5.Status == 2)
				{
					throw new CertificateException(280, "Unknown certificate");
				}
			}
			return true;
		}

		/// <summary>
		/// Collects each wrapper's certificate in a parallel list and orders that list with
		/// OrderChainBySubject. It then calls A with each wrapper and the index its certificate now
		/// has; IndexOf returns the first equal entry.
		/// </summary>
		public static void ReorderByKey(ExtensionList certificates)
		{
			ExtensionList val = new ExtensionList();
			ExtensionList val2 = new ExtensionList();
			for (int i = 0; i < certificates.Count; i++)
			{
				val2.Add(((CertificateInfo2)certificates[i]).Certificate);
				val.Add(certificates[i]);
			}
			OrderChainBySubject(val2);
			for (int i = 0; i < certificates.Count; i++)
			{
				int num = val2.IndexOf(((CertificateInfo2)val[i]).Certificate);
				certificates.A(val[i], num);
			}
		}

		public static void OrderChainBySubject(ExtensionList certificates)
		{
			// Lists of zero or one entry are returned unchanged.
			if (certificates.Count <= 1)
			{
				return;
			}
			ExtensionList val = new ExtensionList();
			// The first entry seeds the chain. The first loop calls FindIssuerCertificate with
			// doSwitch true from the latest node found and passes each result to H with index 0.
			// The second loop starts from the last element and appends nodes found with doSwitch
			// false.
			ChainNode val2 = (ChainNode)certificates[0];
			certificates.RemoveAt(0);
			val.Add(val2);
			while (true)
			{
				ChainNode val3 = FindIssuerCertificate(val2, certificates, doSwitch: true);
				if (val3 != null)
				{
					val2 = val3;
					val.H(val2, 0);
					certificates.Remove(val3);
					continue;
				}
				break;
			}
			val2 = (ChainNode)val[val.Count - 1];
			while (true)
			{
				ChainNode val3 = FindIssuerCertificate(val2, certificates, doSwitch: false);
				if (val3 != null)
				{
					val2 = val3;
					val.Add(val2);
					certificates.Remove(val3);
					continue;
				}
				break;
			}
			// Entries that link to neither end are appended after the chain. The caller's list is
			// then cleared and refilled, so its contents change in place.
			for (int i = 0; i < certificates.Count; i++)
			{
				val.Add(certificates[i]);
			}
			certificates.Clear();
			for (int i = 0; i < val.Count; i++)
			{
				certificates.Add(val[i]);
			}
		}

		/// <summary>
		/// Compares strings produced by e. With doSwitch true it returns the first candidate whose
		/// bxa value equals the node's J value; with doSwitch false, the first whose J value equals
		/// the node's bxa value. The match is removed from certificates before it is returned, and
		/// null means no link was found.
		/// </summary>
		private static ChainNode FindIssuerCertificate(ChainNode node, ExtensionList certificates, bool doSwitch)
		{
			string text = e(node.y.F.bxa.bwp);
			string text2 = e(node.y.F.J.bwp);
			if (doSwitch)
			{
				for (int i = 0; i < certificates.Count; i++)
				{
					ChainNode val = (ChainNode)certificates[i];
					string text3 = e(val.y.F.bxa.bwp);
					if (text2.Equals(text3))
					{
						certificates.RemoveAt(i);
						return val;
					}
				}
			}
			else
			{
				for (int i = 0; i < certificates.Count; i++)
				{
					ChainNode val = (ChainNode)certificates[i];
					string text3 = e(val.y.F.J.bwp);
					if (text.Equals(text3))
					{
						certificates.RemoveAt(i);
						return val;
					}
				}
			}
			return null;
		}
	}
}
