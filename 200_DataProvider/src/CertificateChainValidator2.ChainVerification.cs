/*
 * Validates a server certificate and its chain and returns a status code, with the text written
 * into statusMessage[0] and fatal errors into errors[0]. ValidateCertificateChain runs the steps
 * in order: the validity period, then building the chain text, then chain verification, then OCSP
 * and CRL checks, then the server name, then the signature-algorithm policy. CheckOcspRevocation
 * and CheckRevocationList report hard failures by throwing CryptoException, which the caller turns
 * into its code and message. OrderChainByIssuer and BuildChainOrder reorder a certificate list in
 * place by linking the names given by m.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
namespace DataProvider
{
internal sealed partial class CertificateChainValidator2
{
	public static uint ValidateCertificateChain (Certificate certificate, ItemList chain, string trustedCerts, string rootThumbprints, string storeName, int flags, string serverName, string allowedAlgorithms, string[] errors, string[] statusMessage, int revocationFlags, bool chainOption, string validationDate)
	{
		// TlsConstants.gwx is the passing value; every later stage tests for it before it runs, so
		// once a stage fails the later chain, revocation and name checks are skipped.
		uint result = TlsConstants.gwx;
		statusMessage[0] = "OK";
		// Setting bit 1 in flags skips the validity check; otherwise any nonzero result from n
		// marks the certificate as out of its validity period.
		if ((flags & 1) == 0) {
			int validity = certificate.n(validationDate);
			if (validity != 0) {
				statusMessage[0] = "A required certificate is not within its validity period.";
				result = TlsConstants.gwy;
			}
		}
		string chainText = "";
		bool skipLast = false;
		// If the last chain entry's Wd() exactly equals one of the comma-separated
		// rootThumbprints, that entry is left out of chainText.
		if (chain.Count > 0 && !StringUtil.yC(rootThumbprints)) {
			string[] thumbprints = StringUtil.OF(rootThumbprints, ",");
			Certificate lastCert = new Certificate(9, (string)chain[chain.Count - 1], "", "*");
			int thumbIndex;
			for (thumbIndex = 0; thumbIndex < thumbprints.Length; ++thumbIndex) {
				if (lastCert.Wd().Equals(thumbprints[thumbIndex])) {
					skipLast = true;
					break;
				}
			}
		}
		int chainIndex;
		for (chainIndex = 0; chainIndex < chain.Count; ++chainIndex) {
			if (chainIndex == chain.Count - 1 && skipLast) {
				break;
			}
			// Entries are joined with CRLF, so a chain of [A, B, C] becomes "A\r\nB\r\nC", or
			// "A\r\nB" when C matched a thumbprint.
			if (chainText.Length > 0) {
				chainText += "\r\n";
			}
			chainText += (string)chain[chainIndex];
		}
		try {
			CertChainValidator validator = new CertChainValidator();
			validator.U (chainOption);
			Certificate chainCert = certificate;
			// A chain of zero or one entries leaves chainCert as the original certificate; only
			// longer chains are parsed from the joined text.
			if (chain.Count > 1 && chainText.Length > 0) {
				chainCert = new Certificate (9, chainText, "", certificate.Rz ());
			}
			if (result == TlsConstants.gwx) {
				if (!StringUtil.yC (trustedCerts)) {
					string[] trusted = Tk (trustedCerts);
					ItemList trustedList = new ItemList ();
					int trustedIndex;
					for (trustedIndex = 0; trustedIndex < trusted.Length; ++trustedIndex) {
						Certificate trustedCert = new Certificate (7, trusted[trustedIndex], "", "*");
						trustedList.Add (trustedCert);
					}
					validator.m (trustedList);
				}
				// Any nonzero result from r is reported as an untrusted root, but the revocation
				// checks below still run and may overwrite the code and message.
				if (validator.r (chainCert, storeName, flags, validationDate) != 0) {
					result = TlsConstants.G;
					statusMessage[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
				}
				try {
					// Bits 4 and 8 request OCSP and bits 1 and 2 request CRL; bit 8 or bit 2 also
					// makes the check required, so a missing endpoint or response throws instead
					// of returning false.
					if ((revocationFlags & 4) != 0 || (revocationFlags & 8) != 0) {
						bool ocspRequired = (revocationFlags & 8) != 0;
						CheckOcspRevocation (certificate, chainCert, chain, trustedCerts, ocspRequired, validationDate);
					}
					if ((revocationFlags & 1) != 0 || (revocationFlags & 2) != 0) {
						bool crlRequired = (revocationFlags & 2) != 0;
						// The leaf is checked from chain position 0, and each intermediate from
						// its own position, so the issuer search in CheckRevocationList starts at
						// that index of chainCert.n().
						CheckRevocationList (certificate, 0, chainCert, chain, trustedCerts, crlRequired, validationDate);
						int position;
						for (position = 1; position < chain.Count; ++position) {
							Certificate intermediate = new Certificate (9, (string)chain[position], "", "*");
							CheckRevocationList (intermediate, position, chainCert, chain, trustedCerts, false, validationDate);
						}
						if (!StringUtil.yC (trustedCerts)) {
							string[] trustedEntries = Tk (trustedCerts);
							// This loop starts at index 1, so the first entry returned by Tk is
							// not CRL-checked here.
							for (position = 1; position < trustedEntries.Length; ++position) {
								Certificate trustedEntry = new Certificate (9, trustedEntries[position], "", "*");
								CheckRevocationList (trustedEntry, position, chainCert, chain, trustedCerts, false, validationDate);
							}
						}
					}
				}
				catch (CryptoException cryptoError) {
					// A thrown CryptoException supplies both the result code and the status text,
					// replacing any untrusted-root status set above.
					result = (uint)cryptoError.U ();
					statusMessage[0] = cryptoError.A ();
				}
			}
		}
		catch (System.Exception error) {
			// Any other exception from the stages above ends with code 275 and a message in
			// errors[0], not in statusMessage.
			errors[0] = "Error verifying certificate chain: " + CryptoException.A (error);
			result = 275u;
		}
		// The name check runs only while the result still passes; it fails only when serverName
		// matches neither Rz() through E nor RY() through o.
		if (result == TlsConstants.gwx && (!StringUtil.yC (serverName) && (!TlsConstants.E (certificate.Rz (), serverName) && !TlsConstants.o (certificate.RY (), serverName)))) {
			result = 275u;
			statusMessage[0] = "Server name does not match server certificate";
		}
		// The algorithm check runs whatever the earlier result was, and a failure returns 280 at
		// once, replacing an earlier failure code.
		if (!StringUtil.yC (allowedAlgorithms) && (certificate != null && certificate.Xv () != null)) {
			string signatureAlgorithm = certificate.Xv ().Trim ();
			bool supported = true;
			// Each known algorithm string is mapped to a hash and signature pair for
			// MatchesAlgorithmPolicy; an unknown string fails with 280 even when allowedAlgorithms
			// would accept "all-all".
			if (StringUtil.sj (signatureAlgorithm, "sha1RSA")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha1", "rsa");
			} else if (StringUtil.sj (signatureAlgorithm, "DATA_STRUCTURE")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha1", "dsa");
			} else if (StringUtil.sj (signatureAlgorithm, "dsa-with-sha256")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha256", "dsa");
			} else if (StringUtil.sj (signatureAlgorithm, "RSA_MD5")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "md5", "rsa");
			} else if (StringUtil.sj (signatureAlgorithm, "RSA_MD5RSA")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "md5", "rsa");
			} else if (StringUtil.sj (signatureAlgorithm, "RSA_SHA1RSA")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha1", "rsa");
			} else if (StringUtil.sj (signatureAlgorithm, "RSA_SHA256RSA")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha256", "rsa");
			} else if (StringUtil.sj (signatureAlgorithm, "RSA_SHA384RSA")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha384", "rsa");
			} else if (StringUtil.sj (signatureAlgorithm, "RSA_SHA512RSA")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha512", "rsa");
			} else if (StringUtil.sj (signatureAlgorithm, "RSA_SHA224RSA")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha224", "rsa");
			} else if (StringUtil.sj (signatureAlgorithm, "ECDSA_SHA1")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha1", "ecdsa");
			} else if (StringUtil.sj (signatureAlgorithm, "ECDSA_SHA224")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha224", "ecdsa");
			} else if (StringUtil.sj (signatureAlgorithm, "ECDSA_SHA256")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha256", "ecdsa");
			} else if (StringUtil.sj (signatureAlgorithm, "ECDSA_SHA384")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha384", "ecdsa");
			} else if (StringUtil.sj (signatureAlgorithm, "ECDSA_SHA512")) {
				supported = MatchesAlgorithmPolicy (allowedAlgorithms, "sha512", "ecdsa");
			} else {
				statusMessage[0] = "Unrecognized server certificate signature algorithm (" + signatureAlgorithm + ").";
				return 280u;
			}
			if (!supported) {
				statusMessage[0] = "Unsupported certificate signature algorithm (" + signatureAlgorithm + "). Supported signature algorithms: " + allowedAlgorithms;
				return 280u;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns true once every distribution point has been processed without a revocation, and
	/// false when a non-required check cannot be completed; revocation, a signature mismatch, and
	/// required failures all throw.
	/// </summary>
	public static bool CheckRevocationList (Certificate certificate, int startIndex, Certificate chainCert, ItemList chain, string trustedCerts, bool required, string validationDate)
	{
		ItemList distributionPoints = certificate.RF ();
		// No distribution points means CRL checking cannot be done, which throws only when
		// required.
		if (distributionPoints.Count == 0) {
			if (required) {
				throw new CryptoException (280, "CRL check failed: CRL is not supported by the certificate.");
			}
			return false;
		}
		int pointIndex;
		for (pointIndex = 0; pointIndex < distributionPoints.Count; ++pointIndex) {
			string url = ((string)distributionPoints[pointIndex]).Trim ();
			// Only http and https points are fetched; other schemes are skipped silently, so a
			// certificate with only such points returns true.
			if (!url.StartsWith ("http://", System.StringComparison.Ordinal) && !url.StartsWith ("https://", System.StringComparison.Ordinal)) {
				continue;
			}
			CrlInfo crl = new CrlInfo ();
			byte[] response = ca (url, null, null);
			// An empty or null response ends the whole check at once, so later distribution points
			// are not tried.
			if (response == null || response.Length == 0) {
				if (required) {
					throw new CryptoException (280, "Failed to get a valid response from the CRL server: " + url);
				}
				return false;
			}
			crl.U (response);
			Certificate issuer = null;
			// The CRL issuer is looked up by comparing crl.t with the normalized Rz() of each
			// certificate in chainCert, starting at startIndex, and then among the trusted
			// certificates.
			if (chain.Count > 1) {
				Certificate[] chainCerts = chainCert.n ();
				int chainIndex;
				for (chainIndex = startIndex; chainIndex < chainCerts.Length; ++chainIndex) {
					Certificate candidate = chainCerts[chainIndex];
					string candidateName = NormalizeDn (candidate.Rz ());
					if (crl.t.Equals (candidateName)) {
						issuer = new Certificate (7, candidate.C (), "", "*");
						break;
					}
				}
			}
			if (issuer == null && !StringUtil.yC (trustedCerts)) {
				string[] trusted = Tk (trustedCerts);
				int trustedIndex;
				for (trustedIndex = 0; trustedIndex < trusted.Length; ++trustedIndex) {
					Certificate trustedCert = new Certificate (7, trusted[trustedIndex], "", "*");
					string trustedName = NormalizeDn (trustedCert.Rz ());
					if (crl.t.Equals (trustedName)) {
						issuer = trustedCert;
						break;
					}
				}
			}
			if (issuer == null) {
				if (required) {
					throw new CryptoException (280, "CRL check failed: unable to find the issuer of the CRL from: " + url);
				}
				return false;
			}
			// The signature check throws whether or not the check is required.
			if (!VerifyRawSignature (crl.fub, crl.D, crl.ftz, issuer)) {
				throw new CryptoException (280, "Server CRL cert signature mismatched.");
			}
			// A CRL that lists no revoked serials counts as a pass for this point, and the loop
			// moves on to the next point.
			if (crl.u.Count == 0) {
				continue;
			}
			byte[] serial = StringUtil.rS (certificate.Xn ());
			int revokedIndex;
			for (revokedIndex = 0; revokedIndex < crl.u.Count; ++revokedIndex) {
				byte[] revokedSerial = (byte[])crl.u[revokedIndex];
				// crl.b holds the revocation date at the same index as the serial in crl.u.
				if (wq (revokedSerial, serial)) {
					if (!StringUtil.yC (validationDate)) {
						System.DateTime checkDate = FlexibleDate.ParseDate (validationDate);
						System.DateTime revocationDate = FlexibleDate.ParseWithFormats ((string)crl.b[revokedIndex], new string[] {
							"yyyyMMddHHmmss"
						}, true);
						// A revocation dated after validationDate counts as not yet revoked; with
						// validationDate 20200101000000 and a revocation at 20210101000000 this
						// returns true instead of throwing.
						if (revocationDate.CompareTo (checkDate) > 0) {
							return true;
						}
					}
					throw new CryptoException (280, "The certificate was revoked. The revocation date is: " + crl.b[revokedIndex]);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Each comma-separated entry must split into exactly two hyphen-separated parts, hash then
	/// signature; other entries are ignored.
	/// </summary>
	private static bool MatchesAlgorithmPolicy (string allowed, string hashName, string signatureName)
	{
		string[] entries = StringUtil.U (allowed, ",", true, true);
		bool hashMatched = false;
		bool signatureMatched = false;
		int entryIndex;
		for (entryIndex = 0; entryIndex < entries.Length; ++entryIndex) {
			string[] parts = StringUtil.U (entries[entryIndex], "-", true, true);
			if (parts.Length == 2) {
				string hashPart = parts[0].Trim ().ToLower (CultureInfo.InvariantCulture);
				string signaturePart = parts[1].Trim ().ToLower (CultureInfo.InvariantCulture);
				// The hash and signature matches may come from different entries:
				// "sha1-dsa,sha256-rsa" accepts sha1 with rsa, because sha1 matches the first
				// entry and rsa matches the second. "all" in either part matches any value.
				if (!hashMatched && ((hashPart.Equals ("none") && hashPart.Equals (hashName)) || (hashPart.Equals ("md5") && hashPart.Equals (hashName)) || (hashPart.Equals ("sha1") && hashPart.Equals (hashName)) || (hashPart.Equals ("sha224") && hashPart.Equals (hashName)) || (hashPart.Equals ("sha256") && hashPart.Equals (hashName)) || (hashPart.Equals ("sha384") && hashPart.Equals (hashName)) || (hashPart.Equals ("sha512") && hashPart.Equals (hashName)) || hashPart.Equals ("all"))) {
					hashMatched = true;
				}
				if (!signatureMatched && ((signaturePart.Equals ("anonymous") && signaturePart.Equals (signatureName)) || (signaturePart.Equals ("rsa") && signaturePart.Equals (signatureName)) || (signaturePart.Equals ("dsa") && signaturePart.Equals (signatureName)) || (signaturePart.Equals ("ecdsa") && signaturePart.Equals (signatureName)) || signaturePart.Equals ("all"))) {
					signatureMatched = true;
				}
				if (hashMatched && signatureMatched) {
					break;
				}
			}
		}
		return hashMatched && signatureMatched;
	}

	/// <summary>
	/// Returns true for a good status, or for a revocation dated after validationDate, and false
	/// when a non-required check cannot reach its endpoints; other failures throw.
	/// </summary>
	public static bool CheckOcspRevocation (Certificate certificate, Certificate chainCert, ItemList chain, string trustedCerts, bool required, string validationDate)
	{
		ItemList accessInfo = certificate.RB ();
		if (accessInfo.Count == 0) {
			if (required) {
				throw new CryptoException (280, "OCSP check failed: OCSP is not supported by the certificate.");
			}
			return false;
		}
		string ocspUrl = "";
		string issuerUrl = "";
		int index;
		// accessInfo holds pairs of an access-method OID and a GeneralName location. Only http and
		// https locations are kept, and the loop stops once both URLs are found.
		for (index = 0; index < accessInfo.Count; index += 2) {
			string method = (string)accessInfo[index];
			GeneralName location = (GeneralName)accessInfo[index + 1];
			if (method.Equals ("1.3.6.1.5.5.7.48.1") && (location.Value.StartsWith ("http://", System.StringComparison.Ordinal) || location.Value.StartsWith ("https://", System.StringComparison.Ordinal))) {
				ocspUrl = location.Value;
			} else if (method.Equals ("1.3.6.1.5.5.7.48.2") && (location.Value.StartsWith ("http://", System.StringComparison.Ordinal) || location.Value.StartsWith ("https://", System.StringComparison.Ordinal))) {
				issuerUrl = location.Value;
			}
			if (ocspUrl.Length > 0 && issuerUrl.Length > 0) {
				break;
			}
		}
		if (ocspUrl.Length == 0) {
			if (required) {
				throw new CryptoException (280, "OCSP check failed: OCSP is not supported by the certificate.");
			}
			return false;
		}
		// The issuer is matched by comparing the normalized XW() of the certificate with the
		// normalized Rz() of candidates: first the certificates in chainCert, then the trusted
		// entries, and last a download from the issuer URL.
		string issuerName = NormalizeDn (certificate.XW ());
		Certificate issuer = null;
		if (chain.Count > 1) {
			Certificate[] chainCerts = chainCert.n ();
			int chainIndex;
			for (chainIndex = 0; chainIndex < chainCerts.Length; ++chainIndex) {
				Certificate candidate = chainCerts[chainIndex];
				string candidateName = NormalizeDn (candidate.Rz ());
				if (issuerName.Equals (candidateName)) {
					issuer = candidate;
					break;
				}
			}
		}
		if (issuer == null && !StringUtil.yC (trustedCerts)) {
			string[] trusted = Tk (trustedCerts);
			for (index = 0; index < trusted.Length; ++index) {
				Certificate trustedCert = new Certificate (7, trusted[index], "", "*");
				string trustedName = NormalizeDn (trustedCert.Rz ());
				if (issuerName.Equals (trustedName)) {
					issuer = trustedCert;
					break;
				}
			}
		}
		if (issuer == null && issuerUrl.Length > 0) {
			byte[] issuerData = ca (issuerUrl, null, null);
			if (issuerData == null || issuerData.Length == 0) {
				if (required) {
					throw new CryptoException (280, "Failed to get the Issuer from the url: " + issuerUrl);
				}
				return false;
			}
			// The downloaded bytes are used directly as the issuer certificate.
			issuer = new Certificate (7, issuerData, "", "*");
		}
		if (issuer == null) {
			// Unlike the other lookup failures, a missing issuer throws even when OCSP is not
			// required.
			throw new CryptoException (280, "Failed to find the Issuer of the certificate: " + certificate.Rz ());
		}
		OcspRequest request = new OcspRequest ();
		request.U (issuer.RW ());
		request.r (certificate.RW ());
		byte[] requestData = request.C ();
		ItemList headers = new ItemList ();
		// headers holds alternating names and values, here a single Content-Type header that goes
		// with the request body passed to ca.
		headers.Add ("Content-Type");
		headers.Add ("application/ocsp-request");
		byte[] responseData = ca (ocspUrl, headers, requestData);
		if (responseData == null || responseData.Length == 0) {
			if (required) {
				throw new CryptoException (280, "Failed to get a valid response from the OCSP server: " + ocspUrl);
			}
			return false;
		}
		// The response is parsed back into the same request object, and the result must contain
		// exactly one response for the single certificate asked about.
		request.C (responseData);
		ItemList responses = request.U ();
		if (responses.Count != 1) {
			throw new CryptoException (280, "OCSP response doesn't match request");
		}
		OcspResponse status = (OcspResponse)responses[0];
		// A G of 0 is a pass, 1 is revoked (u holds the date, P the reason), and 2 is unknown; any
		// other value falls through to true.
		if (status.G != 0) {
			if (status.G == 1) {
				if (!StringUtil.yC (validationDate)) {
					System.DateTime checkDate = FlexibleDate.ParseDate (validationDate);
					System.DateTime revocationDate = FlexibleDate.ParseWithFormats (status.u, new string[] {
						"yyyyMMddHHmmss"
					}, true);
					if (revocationDate.CompareTo (checkDate) > 0) {
						return true;
					}
				}
				throw new CryptoException (280, "The certificate was revoked. The revocation date is: " + status.u + ". Reason: " + status.P);
			}
			if (status.G == 2) {
				throw new CryptoException (280, "Unknown certificate");
			}
		}
		return true;
	}

	/// <summary>
	/// Reorders entries in place to match the order BuildChainOrder gives their D values. Each D
	/// must appear only once, since IndexOf returns the first match and two entries with the same D
	/// would land on one position.
	/// </summary>
	public static void OrderChainByIssuer (ItemList entries)
	{
		ItemList keys = new ItemList ();
		ItemList originals = new ItemList ();
		int index;
		for (index = 0; index < entries.Count; ++index) {
			keys.Add (((CertificateEntry)entries[index]).D);
			originals.Add (entries[index]);
		}
		BuildChainOrder (keys);
		for (index = 0; index < entries.Count; ++index) {
			int position = keys.IndexOf (((CertificateEntry)originals[index]).D);
			entries.SetAt (originals[index], position);
		}
	}

	/// <summary>
	/// Starting from the first element, the method prepends candidates whose q name equals the
	/// current c name, then appends from the end those whose c name equals the current q name.
	/// Unlinked leftovers follow in their original order. For [X, Y, Z], where Y.q equals X.c and
	/// Z.c equals X.q, the result is [Y, X, Z].
	/// </summary>
	public static void BuildChainOrder (ItemList certificates)
	{
		// An empty or single-element list is already in order.
		if (certificates.Count <= 1) {
			return;
		}
		ItemList ordered = new ItemList ();
		ExtendedCertificateOrCertificate current = (ExtendedCertificateOrCertificate)certificates[0];
		certificates.RemoveAt (0);
		ordered.Add (current);
		while (true) {
			ExtendedCertificateOrCertificate previous = FindChainLink (current, certificates, true);
			if (previous != null) {
				current = previous;
				ordered.InsertItem (current, 0);
				certificates.Remove (previous);
			} else {
				break;
			}
		}
		current = (ExtendedCertificateOrCertificate)ordered[ordered.Count - 1];
		while (true) {
			ExtendedCertificateOrCertificate next = FindChainLink (current, certificates, false);
			if (next != null) {
				current = next;
				ordered.Add (current);
				certificates.Remove (next);
			} else {
				break;
			}
		}
		int index;
		for (index = 0; index < certificates.Count; ++index) {
			ordered.Add (certificates[index]);
		}
		// The result is copied back into the same list object, so callers holding the list see the
		// new order.
		certificates.Clear ();
		for (index = 0; index < ordered.Count; ++index) {
			certificates.Add (ordered[index]);
		}
	}

	/// <summary>
	/// Returns the first candidate that links to current, or null. The match is removed from
	/// candidates before it is returned, so no certificate can be linked twice.
	/// </summary>
	private static ExtendedCertificateOrCertificate FindChainLink (ExtendedCertificateOrCertificate current, ItemList candidates, bool prepend)
	{
		string firstName = m (current.Certificate.P.q.Q);
		string secondName = m (current.Certificate.P.c.Q);
		if (prepend) {
			int index;
			for (index = 0; index < candidates.Count; ++index) {
				ExtendedCertificateOrCertificate candidate = (ExtendedCertificateOrCertificate)candidates[index];
				string candidateFirst = m (candidate.Certificate.P.q.Q);
				if (secondName.Equals (candidateFirst)) {
					candidates.RemoveAt (index);
					return candidate;
				}
			}
		} else {
			int index;
			for (index = 0; index < candidates.Count; ++index) {
				ExtendedCertificateOrCertificate candidate = (ExtendedCertificateOrCertificate)candidates[index];
				string candidateSecond = m (candidate.Certificate.P.c.Q);
				if (firstName.Equals (candidateSecond)) {
					candidates.RemoveAt (index);
					return candidate;
				}
			}
		}
		return null;
	}
}
}
