/*
 * Builds an OCSP request for one or more certificates and checks the matching response.
 * SetCertificate supplies the issuer certificate and AddCertId the DER bytes of each certificate
 * to ask about. BuildRequest turns each of these into a CertId, records it in requestedIds and
 * returns the DER request. ParseResponse must run after BuildRequest: it decodes the basic
 * response, verifies its signature with an embedded responder certificate or the issuer
 * certificate, and requires one status per requested CertId in the same order. The parsed statuses
 * are then read through GetResponses.
 */
using System;
using System.Globalization;

namespace QueryEngine
{
	internal sealed class OcspClient
	{
		public OcspClient() {
		}
		public ExtensionList GetResponses() {
			return this.responses;
		}
		/// <summary>
		/// Every parse starts from empty results, so entries from an earlier response are never
		/// counted against requestedIds.
		/// </summary>
		private void Reset() {
			this.responderId = "";
			this.producedAt = "";
			this.responses = new ExtensionList();
			this.responseExtensions = new ExtensionList();
		}
		public void SetCertificate(byte[] responderCert) {
			this.issuerCertificate = ByteStringHelper.CloneBytes(responderCert);
		}
		public void AddCertId(byte[] name) {
			this.requestCertificates.Add(name);
		}
		public byte[] BuildRequest() {
			// requestedIds is rebuilt on every call, so ParseResponse checks against the most
			// recent request.
			this.requestedIds.Clear();
			Asn1Reader request = new Asn1Reader();
			request.BeginSequence();
			if (!ByteStringHelper.IsNullOrEmpty(this.requestorName))
			{
				// 161 (0xA1) is context tag [1], the optional requestorName; 162 below is [2],
				// requestExtensions.
				request.BeginContext(161);
				OcspClient.WriteRequestorName(request, this.requestorName);
				request.EndContext();
			}
			request.BeginSequence();
			// Each Request is a SEQUENCE wrapping one CertId; ParseResponse expects the responses
			// back in this order.
			for (int i = 0; i < this.requestCertificates.Count; i++)
			{
				request.BeginSequence();
				CertId certId = OcspClient.CreateCertId(this.hashAlgorithm, this.issuerCertificate, (byte[])this.requestCertificates[i]);
				request.WriteEncoded(certId.Encode());
				this.requestedIds.Add(certId);
				request.EndSequence();
			}
			request.EndSequence();
			if (this.requestExtensions.Count > 0)
			{
				request.BeginContext(162);
				OcspClient.WriteExtensions(request, this.requestExtensions);
				request.EndContext();
			}
			request.EndSequence();
			// The outer SEQUENCE is the OCSPRequest: the TBSRequest bytes, then an optional [0]
			// signature computed over exactly those bytes.
			Asn1Reader outer = new Asn1Reader();
			outer.BeginSequence();
			byte[] array = request.ToArray();
			outer.WriteEncoded(array);
			if (this.signingCertificate != null)
			{
				outer.BeginContext(160);
				OcspClient.WriteSignature(outer, array, this.signingCertificate);
				outer.EndContext();
			}
			outer.EndSequence();
			return outer.ToArray();
		}
		/// <summary>
		/// Expects "type:value". The type is lower-cased and matched by prefix to a GeneralName
		/// choice: email 1, dns 2, uri 6, ip 7, rid 8. For "DNS:host", tag 2 or-ed with 128 gives
		/// 0x82, a context-specific primitive tag. Because matching is by prefix, "ipaddress" also
		/// selects ip; dirname, othername and anything else throw.
		/// </summary>
		private static void WriteRequestorName(Asn1Reader writer, string name) {
			if (ByteStringHelper.IsNullOrEmpty(name))
			{
				return;
			}
			int separator = name.IndexOf(':');
			if (separator < 0)
			{
				throw new CertificateException(202, "Bad format in RequestorName");
			}
			string type = ByteStringHelper.Substring(name, 0, separator).ToLower(CultureInfo.InvariantCulture);
			string value = ByteStringHelper.SubstringFrom(name, separator + 1);
			int tag = 0;
			AccessInfo accessInfo = new AccessInfo();
			accessInfo.Value = value;
			if (type.StartsWith("email", StringComparison.Ordinal))
			{
				tag = 1;
			}
			else if (type.StartsWith("uri", StringComparison.Ordinal))
			{
				tag = 6;
			}
			else if (type.StartsWith("dns", StringComparison.Ordinal))
			{
				tag = 2;
			}
			else if (type.StartsWith("rid", StringComparison.Ordinal))
			{
				tag = 8;
			}
			else if (type.StartsWith("ip", StringComparison.Ordinal))
			{
				tag = 7;
			}
			else if (type.StartsWith("dirname", StringComparison.Ordinal))
			{
				throw new CertificateException(202, type + " not supported.");
			}
			else
			{
				if (type.StartsWith("othername", StringComparison.Ordinal))
				{
					throw new CertificateException(202, type + " not supported.");
				}
				throw new CertificateException(202, type + " not supported.");
			}
			accessInfo.SetType(tag | 128);
			writer.WriteEncoded(accessInfo.Encode());
		}
		/// <summary>
		/// Writes the Signature SEQUENCE: the algorithm object passed to ComputeSignature, the SHA1
		/// signature as a BIT STRING (tag 3), and the signer's encoded key info inside [0]. Any
		/// other exception is wrapped, so callers see only CertificateException.
		/// </summary>
		private static void WriteSignature(Asn1Reader writer, byte[] data, Certificate certificate) {
			try
			{
				AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
				KeyMaterial key = certificate.ExportCertificate().GetKeyMaterial();
				byte[] signature = ChainValidator.ComputeSignature(data, "SHA1", key, algorithm);
				writer.BeginSequence();
				writer.WriteEncoded(algorithm.Encode());
				writer.WriteBitString(signature, 3);
				writer.BeginContext(160);
				writer.BeginSequence();
				writer.WriteEncoded(certificate.GetEncodedKeyInfo());
				writer.EndSequence();
				writer.EndContext();
				writer.EndSequence();
			}
			catch (CertificateException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				throw new CertificateException(ex2);
			}
		}
		/// <summary>
		/// Each entry is written as a non-critical extension holding its OID and raw value.
		/// </summary>
		private static void WriteExtensions(Asn1Reader writer, ExtensionList extensions) {
			if (extensions.Count == 0)
			{
				return;
			}
			CertificateSet set = new CertificateSet();
			for (int i = 0; i < extensions.Count; i++)
			{
				ExtensionEntry entry = (ExtensionEntry)extensions[i];
				string oid = entry.GetOid();
				AttributeEntry attribute = new AttributeEntry();
				attribute.Id.Value = oid;
				attribute.Content.Data = entry.GetValue();
				attribute.Critical.Value = false;
				set.Add(attribute);
			}
			writer.WriteEncoded(set.Encode());
		}
		/// <summary>
		/// issuerNameHash hashes the issuer certificate's encoded subject and issuerKeyHash hashes
		/// the bit string content of its public key; the serial comes from the target certificate.
		/// One algorithm name selects both the hash function and the identifier's OID.
		/// </summary>
		private static CertId CreateCertId(string algorithm, byte[] issuer, byte[] certificate) {
			CertificateData issuerData = new CertificateData(issuer);
			CertificateData certificateData = new CertificateData(certificate);
			TbsInfo issuerInfo = issuerData.Structure.Tbs.Info;
			TbsInfo certificateInfo = certificateData.Structure.Tbs.Info;
			AlgorithmIdentifier hash = new AlgorithmIdentifier();
			hash.Oid.Value = OidNames.FromName(algorithm);
			byte[] nameHash;
			byte[] keyHash;
			try
			{
				nameHash = CryptoHelper.ComputeHashBytes(algorithm, issuerInfo.Subject.Encoded);
				Asn1Reader key = new Asn1Reader(issuerInfo.PublicKeyInfo.Key.Encode());
				keyHash = CryptoHelper.ComputeHashBytes(algorithm, key.BitStringData());
			}
			catch (CertificateException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				throw new CertificateException(ex2);
			}
			CertId certId = new CertId(hash, nameHash, keyHash, certificateInfo.Serial.Value);
			return certId;
		}
		public void ParseResponse(byte[] data) {
			this.Reset();
			Asn1Reader reader = new Asn1Reader(data);
			reader.ParseSequence();
			// A responseStatus of 0 means successful; any other value throws, and 4, which has no
			// case, keeps the generic "Unknown response status: 4" text.
			int status = reader.Child(0).ToInt32();
			if (status != 0)
			{
				string message = "Unknown response status: " + status;
				int code = status;
				if (code <= 3)
				{
					switch (code)
					{
					case 1:
						message = "Illegal confirmation request";
						break;
					case 2:
						message = "Internal error in issuer";
						break;
					case 3:
						message = "Try again later";
						break;
					}
				}
				else
				{
					switch (code)
					{
					case 5:
						message = "Must sign the request";
						break;
					case 6:
						message = "Request unauthorized";
						break;
					}
				}
				throw new CertificateException(280, message);
			}
			if (reader.ChildCount() != 2)
			{
				throw new CertificateException(280, "ResponseTypes field is missed");
			}
			// Steps inside the [0] wrapper to responseType and the OCTET STRING holding the
			// response; only the basic type id-pkix-ocsp-basic is accepted.
			reader = reader.Child(1).Child(0);
			string responseType = reader.Child(0).ToOid();
			reader = reader.Child(1).Inner();
			byte[] content = reader.Content;
			if (!responseType.Equals("1.3.6.1.5.5.7.48.1.1"))
			{
				throw new CertificateException(280, "Unknown ResponseType: " + responseType);
			}
			this.ParseBasicResponse(content);
			// Each status must carry the CertId at the same index of the request; a reordered,
			// missing or extra entry throws.
			if (this.responses.Count != this.requestedIds.Count)
			{
				throw new CertificateException(280, "Invalid response");
			}
			for (int i = 0; i < this.responses.Count; i++)
			{
				CertStatusInfo info = (CertStatusInfo)this.responses[i];
				if (!info.CertificateId.Equals(this.requestedIds[i]))
				{
					throw new CertificateException(280, "Invalid response");
				}
			}
		}
		private void ParseBasicResponse(byte[] data) {
			Asn1Reader reader = new Asn1Reader(data);
			reader.ParseChildren();
			byte[] tbsData = reader.Child(0).Content;
			byte[] algorithmData = reader.Child(1).Content;
			byte[] signature = reader.Child(2).Content;
			ExtensionList certificates = new ExtensionList();
			if (reader.ChildCount() == 4)
			{
				Asn1Reader certs = new Asn1Reader(reader.Child(3).Content);
				certs.ParseSequence();
				certs = certs.Child(0);
				for (int i = 0; i < certs.ChildCount(); i++)
				{
					certificates.Add(certs.Child(i).Content);
				}
			}
			reader = new Asn1Reader(tbsData);
			reader.ParseSequence();
			// version [0] is optional, so index starts at 1 when it is present; without it
			// responderID is child 0, producedAt 1, responses 2 and extensions 3.
			int index = 0;
			Asn1Reader version = reader.FindTag(160);
			if (version != null)
			{
				index = 1;
			}
			// [1] is responderID byName, stored as a formatted DN; [2] is byKey, stored as the hex
			// of the key hash.
			if (reader.Child(index).Tag() == 161)
			{
				DistinguishedName name = new DistinguishedName();
				name.Decode(reader.Child(index).Child(0).Content);
				this.responderId = ChainValidator.FormatName(name.Attributes);
			}
			else
			{
				if (reader.Child(index).Tag() != 162)
				{
					throw new CertificateException(280, "Unknown ResponseID");
				}
				this.responderId = ByteStringHelper.ToHex(reader.Child(index).Child(0).ValueBytes());
			}
			this.producedAt = OcspClient.ParseTime(reader.Child(++index).Content);
			index++;
			int count = reader.Child(index).ChildCount();
			for (int j = 0; j < count; j++)
			{
				Asn1Reader single = reader.Child(index).Child(j);
				CertStatusInfo info = OcspClient.ParseSingleResponse(single.Content);
				this.responses.Add(info);
			}
			index++;
			this.responseExtensions.Clear();
			if (reader.ChildCount() > index)
			{
				CertificateSet set = new CertificateSet();
				set.Decode(reader.Child(index).Child(0).Content);
				this.responseExtensions = ChainValidator.ToExtensionList(set);
			}
			// The nonce is checked only when the request carried one, and the response must then
			// echo a byte-equal value.
			ExtensionEntry nonce = this.FindExtension(this.requestExtensions, "1.3.6.1.5.5.7.48.1.2");
			if (nonce != null)
			{
				ExtensionEntry responseNonce = this.FindExtension(this.responseExtensions, "1.3.6.1.5.5.7.48.1.2");
				if (responseNonce == null || !ByteStringHelper.BytesEqual(nonce.GetValue(), responseNonce.GetValue()))
				{
					throw new CertificateException(280, "Invalid response Nonce");
				}
			}
			byte[] signer = null;
			// Picks the first embedded certificate that matches responderId. A 40-character id,
			// the hex of a 20-byte SHA-1 hash, is compared with the SHA-1 of the candidate's key
			// bits; otherwise the candidate's subject must contain the responder name. Candidates
			// that fail to parse are skipped.
			for (int k = 0; k < certificates.Count; k++)
			{
				try
				{
					CertificateData candidate = new CertificateData((byte[])certificates[k]);
					if (this.responderId.Length == 40)
					{
						byte[] keyHash = CryptoHelper.ComputeHashBytes("SHA1", candidate.Structure.Tbs.Info.PublicKeyInfo.KeyBits.Data);
						if (!ByteStringHelper.ToHex(keyHash).Equals(this.responderId))
						{
							continue;
						}
					}
					else
					{
						string subject = ChainValidator.FormatName(candidate.Structure.Tbs.Info.Subject.Attributes);
						if (!ChainValidator.IsDnContained(subject, this.responderId))
						{
							continue;
						}
					}
					signer = (byte[])certificates[k];
				}
				catch (Exception)
				{
					continue;
				}
				break;
			}
			// An embedded signer must be vouched for by the issuer; with no match, the issuer
			// certificate itself is taken as the signer.
			if (signer != null)
			{
				OcspClient.VerifyResponderCertificate(signer, this.issuerCertificate);
			}
			else
			{
				signer = this.issuerCertificate;
			}
			if (signer == null)
			{
				throw new CertificateException(280, "No certificate founded to verify the signature of the response");
			}
			AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
			algorithm.Decode(algorithmData);
			Certificate certificate = new Certificate(signer);
			// The signature is checked over tbsResponseData. Any failure other than
			// CertificateException is reported as an invalid signature.
			try
			{
				ChainValidator.VerifySignatureBytes(signature, tbsData, algorithm.Oid.Value, certificate);
			}
			catch (CertificateException ex)
			{
				throw ex;
			}
			catch (Exception)
			{
				throw new CertificateException(280, "Invalid signature value");
			}
		}
		/// <summary>
		/// A signer whose bytes equal the issuer's passes at once. Otherwise the text from
		/// GetCrlDistributionPoints must contain the OCSP signing purpose OID, the IsDnContained
		/// check against the issuer's subject must succeed, and the issuer must verify the signer's
		/// signature. The catch takes every exception, so each of these failures reaches the caller
		/// as "Failed to verify the signing certificate".
		/// </summary>
		private static void VerifyResponderCertificate(byte[] signer, byte[] issuer) {
			try
			{
				Certificate signerCertificate = new Certificate(signer);
				Certificate issuerCertificate = new Certificate(issuer);
				if (ByteStringHelper.BytesEqual(signer, issuer))
				{
					return;
				}
				string text = signerCertificate.GetCrlDistributionPoints();
				if (!text.Contains("1.3.6.1.5.5.7.3.9"))
				{
					throw new CertificateException(280, "Untrusted certificate is used to sign the response");
				}
				if (!ChainValidator.IsDnContained(signerCertificate.GetSerialNumber(), issuerCertificate.GetSubjectName()))
				{
					throw new CertificateException(280, "Untrusted certificate is used to sign the response");
				}
				if (!ChainValidator.VerifySignature(signer, issuer))
				{
					throw new CertificateException(280, "Untrusted certificate is used to sign the response");
				}
			}
			catch (Exception)
			{
				throw new CertificateException(280, "Failed to verify the signing certificate");
			}
		}
		/// <summary>
		/// Decodes one SingleResponse: the CertId, certStatus chosen by tag, thisUpdate, then an
		/// optional nextUpdate [0] and singleExtensions [1] from child 3 on.
		/// </summary>
		private static CertStatusInfo ParseSingleResponse(byte[] data) {
			CertStatusInfo info = new CertStatusInfo();
			Asn1Reader reader = new Asn1Reader(data);
			reader.ParseSequence();
			info.CertificateId = CertId.Decode(reader.Child(0).Content);
			// Tag 128 (0x80) means good, 161 (0xA1) revoked and 130 (0x82) unknown; any other tag
			// throws.
			int tag = reader.Child(1).Tag();
			if (tag != 128)
			{
				if (tag != 161)
				{
					if (tag != 130)
					{
						throw new CertificateException(280, "Unknown CertStatus");
					}
					info.Status = 2;
				}
				else
				{
					info.Status = 1;
					Asn1Reader revoked = reader.Child(1);
					revoked.ParseChildren();
					info.RevocationTime = OcspClient.ParseTime(revoked.Child(0).Content);
					// revocationReason is optional; when it is absent, RevocationReason stays 0.
					if (revoked.ChildCount() == 2)
					{
						info.RevocationReason = revoked.Child(1).ToInt32();
					}
				}
			}
			else
			{
				info.Status = 0;
			}
			info.ThisUpdate = OcspClient.ParseTime(reader.Child(2).Content);
			for (int i = 3; i < reader.ChildCount(); i++)
			{
				if (reader.Child(i).Tag() == 160)
				{
					info.NextUpdate = OcspClient.ParseTime(reader.Child(i).Child(0).Content);
				}
				else if (reader.Child(i).Tag() == 161)
				{
					info.Extensions = new CertificateSet();
					info.Extensions.Decode(reader.Child(i).Child(0).Content);
				}
			}
			return info;
		}
		private static string ParseTime(byte[] data) {
			ValidityPeriod period = new ValidityPeriod();
			period.Decode(data);
			return period.ToText();
		}
		private ExtensionEntry FindExtension(ExtensionList extensions, string oid) {
			for (int i = 0; i < extensions.Count; i++)
			{
				ExtensionEntry entry = (ExtensionEntry)extensions[i];
				if (entry.GetOid().Equals(oid))
				{
					return entry;
				}
			}
			return null;
		}
		/// <summary>
		/// Raw DER of the issuer certificate, used both to build CertIds and as the fallback
		/// signer.
		/// </summary>
		private byte[] issuerCertificate = SessionBase.EmptyBytes;
		private ExtensionList requestCertificates = new ExtensionList();
		private ExtensionList extraCertificates = new ExtensionList();
		private ExtensionList requestExtensions = new ExtensionList();
		private string hashAlgorithm = "sha1";
		private string requestorName = "";
		private Certificate signingCertificate = null;
		/// <summary>
		/// Holds either a formatted distinguished name or 40 hex characters of a key hash,
		/// depending on the responderID choice.
		/// </summary>
		private string responderId = "";
		private string producedAt = "";
		private ExtensionList responses = new ExtensionList();
		private ExtensionList responseExtensions = new ExtensionList();
		private ExtensionList requestedIds = new ExtensionList();
	}
}
