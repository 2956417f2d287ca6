/*
 * Loads certificates from a PKCS #7 signed-data blob, given as binary, PEM text or a file, orders
 * them into an issuer chain, and finds them by alias or thumbprint. Load strips any PEM armour and
 * passes the bytes to ParseCertificates. ParseCertificates adds one entry per certificate to the
 * inherited list hvb, then has OrderCertificates chain issuers and subjects through FindAdjacent.
 * FindCertificate copies the chosen entry's fields into ConnectionOptions. The static helpers
 * build a signed-data structure and append certificates to it.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class Pkcs7CertificateLoader : CertificateStoreBase, ICertificateStore, System.IDisposable
	{
		protected internal Pkcs7CertificateLoader()
		{
		}

		public override void Load(int storeType, byte[] data, string password)
		{
			// Store type 11 means the data is a path. An invalid path gives error 303 and a read
			// failure gives error 305, both naming the file.
			if (storeType == 11)
			{
				string path = StringUtil.ny(data);
				FilePath file = new FilePath(path);
				if (!SystemUtil.IsValidPath(path))
				{
					throw new PgpException(303, "Could not open file (" + file.y() + ").");
				}
				try
				{
					data = CertificateChainValidator2.gy(path);
				}
				catch (System.Exception)
				{
					throw new PgpException(305, "Could not read file (" + file.y() + ").");
				}
			}
			byte[] beginMarker = StringUtil.nF("-----BEGIN PKCS7-----");
			byte[] endMarker = StringUtil.nF("-----END PKCS7-----");
			// The armour must start at byte 0. CR and LF bytes right after the begin marker and
			// right before the last end marker are skipped, and the body between them is decoded
			// with StringUtil.y. Example: marker (21 bytes), CRLF, "ABCD", CRLF, end marker: start
			// is 23, the end marker is at 29, end steps back to 26, so 4 bytes are taken.
			if (ByteBuffer.RangeEquals(beginMarker, 0, data, 0, beginMarker.Length))
			{
				int start;
				for (start = beginMarker.Length; start < data.Length && (data[start] == 13 || data[start] == 10); start++)
				{
				}
				int end = ByteBuffer.LastIndexOf(data, endMarker);
				if (end < 0)
				{
					throw new PgpException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
				}
				end--;
				while (end >= 0 && (data[end] == 13 || data[end] == 10))
				{
					end--;
				}
				data = StringUtil.y(StringUtil.w(data, start, end - start + 1));
			}
			else if (StringUtil.qU(data))
			{
				// Otherwise, when StringUtil.qU accepts the data, the SIGNED DATA markers may
				// appear anywhere in the text. The body between them has every CR, LF, tab and
				// space removed before decoding; if decoding throws, the original data is parsed
				// unchanged.
				string text = StringUtil.ny(data);
				int begin = text.IndexOf("-----BEGIN PKCS #7 SIGNED DATA-----", System.StringComparison.Ordinal);
				if (begin >= 0)
				{
					int finish = text.IndexOf("-----END PKCS #7 SIGNED DATA-----", begin, System.StringComparison.Ordinal);
					if (finish > begin)
					{
						begin += "-----BEGIN PKCS #7 SIGNED DATA-----".Length;
						text = StringUtil.wt(text, begin, finish);
						text = text.Replace("\r", "").Replace("\n", "").Replace("\t", "")
							.Replace(" ", "");
						try
						{
							byte[] decoded = StringUtil.x(text);
							data = decoded;
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
			ParseCertificates(data);
		}

		private void ParseCertificates(byte[] blob)
		{
			// Only a ContentInfo whose content is SignedDataStructure is accepted; anything else
			// gives error 271. Each certificate gets P of itself as LocalKeyId, which
			// FindCertificate later returns as the nonce.
			Pkcs7ContentInfo contentInfo = new Pkcs7ContentInfo();
			contentInfo.E(blob);
			if (!(contentInfo.W.X is SignedDataStructure))
			{
				throw new PgpException(271, "Blob is not a correct PKCS7 structure.");
			}
			SignedDataStructure signedData = (SignedDataStructure)(object)contentInfo.W.X;
			for (int i = 0; i < signedData.iea.U(); i++)
			{
				CertificateEntry entry = new CertificateEntry();
				entry.Certificate = (CertNode)(object)signedData.iea.g(i);
				entry.LocalKeyId = CertificateStoreBase.P(entry.Certificate);
				hvb.Add((object)entry);
			}
			OrderCertificates(hvb);
		}

		/// <summary>
		/// Builds a chain around the first entry: issuers found by FindAdjacent are inserted at the
		/// front, then entries issued by the original first entry are appended. Example: for [B,
		/// Root, Leaf], where Root issued B and B issued Leaf, the upward walk gives [Root, B] and
		/// the downward walk [Root, B, Leaf]. Entries not linked to this chain are left out when
		/// the list is refilled.
		/// </summary>
		private void OrderCertificates(ObjectList entries)
		{
			if (entries.Count <= 1)
			{
				return;
			}
			ObjectList ordered = new ObjectList();
			CertificateEntry current = (CertificateEntry)entries[0];
			entries.RemoveAt(0);
			ordered.Add((object)current);
			while (true)
			{
				CertificateEntry issuer = FindAdjacent(current, entries, true);
				if (issuer == null)
				{
					break;
				}
				current = issuer;
				ordered.hp(current, 0);
			}
			// Then walk down from the first entry, which is now at the tail.
			current = (CertificateEntry)ordered[ordered.Count - 1];
			while (true)
			{
				CertificateEntry subject = FindAdjacent(current, entries, false);
				if (subject == null)
				{
					break;
				}
				current = subject;
				ordered.Add((object)current);
			}
			entries.Clear();
			for (int i = 0; i < ordered.Count; i++)
			{
				entries.Add(ordered[i]);
			}
		}

		/// <summary>
		/// Names are compared by exact string equality. A found candidate is removed from
		/// remaining, so each certificate is used once and both walks end, even when a certificate
		/// names itself as issuer.
		/// </summary>
		private CertificateEntry FindAdjacent(CertificateEntry entry, ObjectList remaining, bool findIssuer)
		{
			string subjectName = CertificateStoreBase.P(entry.Certificate);
			string issuerName = L(entry.Certificate);
			if (findIssuer)
			{
				for (int i = 0; i < remaining.Count; i++)
				{
					CertificateEntry candidate = (CertificateEntry)remaining[i];
					string candidateSubject = CertificateStoreBase.P(candidate.Certificate);
					if (issuerName.Equals(candidateSubject))
					{
						remaining.RemoveAt(i);
						return candidate;
					}
				}
			}
			else
			{
				for (int j = 0; j < remaining.Count; j++)
				{
					CertificateEntry candidate2 = (CertificateEntry)remaining[j];
					string candidateIssuer = L(candidate2.Certificate);
					if (subjectName.Equals(candidateIssuer))
					{
						remaining.RemoveAt(j);
						return candidate2;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Each entry is tested and a later match overrides an earlier one. The exception is the
		/// case-insensitive substring test, on the raw or Oj form, which only applies while nothing
		/// has matched yet. A thumbprint that, after UnwrapPrivateKeyInfo, equals R of the
		/// certificate selects that entry. With no match it throws error 272.
		/// </summary>
		public override ConnectionOptions FindCertificate(string alias, byte[] thumbprint)
		{
			CertificateEntry match = null;
			for (int i = 0; i < hvb.Count; i++)
			{
				CertificateEntry candidate = (CertificateEntry)hvb[i];
				string subject = CertificateStoreBase.P(candidate.Certificate);
				if (alias.Equals("*"))
				{
					match = candidate;
				}
				else if (StringUtil.DP(subject, alias) || StringUtil.DP(CertificateChainValidator2.Oj(subject), CertificateChainValidator2.Oj(alias)))
				{
					match = candidate;
				}
				else if (match == null && (subject.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(alias.ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal) > -1 || CertificateChainValidator2.Oj(subject).ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(CertificateChainValidator2.Oj(alias.ToLower(System.Globalization.CultureInfo.InvariantCulture)), System.StringComparison.Ordinal) > -1))
				{
					match = candidate;
				}
				if (StringUtil.H(CertificateChainValidator2.UnwrapPrivateKeyInfo(thumbprint), R(candidate.Certificate)))
				{
					match = candidate;
				}
			}
			// The options are filled from the match, including MD5, SHA-1 and SHA-256 strings over
			// the encoded certificate as in CertificateEntry, the LocalKeyId as nonce and the
			// friendly name as token. The encoded certificate is also kept in hvf.
			ConnectionOptions options = new ConnectionOptions();
			if (match != null)
			{
				string subjectName = CertificateStoreBase.P(match.Certificate);
				byte[] encoded = R(match.Certificate);
				options.SetKeyData(encoded);
				options.SetServer(y(match.Certificate));
				options.SetUser(F(match.Certificate));
				options.SetStore(s(match.Certificate));
				options.SetRealm(L(match.Certificate));
				options.SetCookie(v(match.Certificate));
				options.SetNonce(match.LocalKeyId);
				options.SetAuthId(x(match.Certificate));
				options.SetLength(w(match.Certificate));
				options.SetResource(j(match.Certificate));
				options.SetHostName(M(match.Certificate));
				options.SetPassword(subjectName);
				options.SetSessionId(CertificateStoreBase.O(match.Certificate));
				options.SetAgent(CertificateChainValidator2.DecryptBytesToString("MD5", encoded));
				options.SetVersion(CertificateChainValidator2.DecryptBytesToString("SHA1", encoded));
				options.SetLocale(CertificateChainValidator2.DecryptBytesToString("SHA256", encoded));
				options.SetProxy(T(match.Certificate));
				options.SetToken(match.FriendlyName);
			}
			else
			{
				throw new PgpException(272, "Cannot find specified certificate.");
			}
			hvf = options.GetKeyData();
			return options;
		}

		/// <summary>
		/// Returns an empty ContentInfo of type 1.2.840.113549.1.7.2 (signed data) whose inner
		/// content type is 1.2.840.113549.1.7.1 (data), ready for AppendCertificate.
		/// </summary>
		public static Pkcs7ContentInfo CreateSignedData()
		{
			Pkcs7ContentInfo contentInfo = new Pkcs7ContentInfo();
			contentInfo.W = new ContentInfoWrapper();
			SignedDataStructure signedData = new SignedDataStructure();
			contentInfo.W.X = signedData;
			signedData.idz.S.o = "1.2.840.113549.1.7.1";
			signedData.idz.S.L(false);
			signedData.idz.W.L(false);
			contentInfo.S.o = "1.2.840.113549.1.7.2";
			return contentInfo;
		}

		/// <summary>
		/// Creates the wrapper and signed-data structure on demand with the same settings as
		/// CreateSignedData, so it also works on a bare ContentInfo. The certificate bytes are
		/// parsed by CmsSigner and appended to iea, the list ParseCertificates reads.
		/// </summary>
		public static void AppendCertificate(Pkcs7ContentInfo contentInfo, byte[] certificate)
		{
			if (contentInfo.W == null)
			{
				contentInfo.W = new ContentInfoWrapper();
			}
			SignedDataStructure signedData = (SignedDataStructure)(object)contentInfo.W.X;
			if (signedData == null)
			{
				signedData = new SignedDataStructure();
				contentInfo.W.X = signedData;
				signedData.idz.S.o = "1.2.840.113549.1.7.1";
				signedData.idz.S.L(false);
				signedData.idz.W.L(false);
				contentInfo.S.o = "1.2.840.113549.1.7.2";
			}
			CertNode node = new CertNode();
			CmsSigner content = new CmsSigner();
			content.E(certificate);
			node.h = content;
			signedData.iea.c(node);
		}
	}
}
