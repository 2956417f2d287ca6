#pragma warning disable 1591

using System;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CDS = CSHelper.CSUtils;
using fi7C0D = System.Reflection.Assembly;
namespace fi230D
{
	/// <summary> The P7B certificate store subclass.
	/// </summary>
	internal sealed class sXK : sXE, sXo, System.IDisposable
	{
		protected internal sXK() { }

		/// <override></override>
		public override void gP(int storeType, byte[] data, string storeValue)
		{
			// get P7B as bytes
			if (storeType == 11)
			{
				// For store type 11, the data holds a file name and not the P7B content.
				string fileName = HEB.wb(data); // contains P7B file name
				HKX file = new HKX(fileName);
				if (!file.T())
					throw new sEu(303, "Could not open file (" + file.C() + ").");
				try
				{
					data = FENNEVEL.Qo(fileName);
				}
				catch (Exception)
				{
					throw new sEu(305, "Could not read file (" + file.C() + ").");
				}
			}

			// strip off PEM label, strict
			byte[] beginLabel = HEB.ww("-----BEGIN PKCS7-----");
			byte[] endLabel = HEB.ww("-----END PKCS7-----");
			// Strict PEM form: the content must begin with the label. CR and LF characters around
			// the base64 body are removed before it is decoded.
			if (HED.G(beginLabel, 0, data, 0, beginLabel.Length))
			{
				int start = beginLabel.Length;
				while (start < data.Length && (data[start] == 0xD || data[start] == 0xA))
				{
					start++;
				}
				int end = HED.N(data, endLabel);
				if (end < 0) throw new sEu(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
				// end points at the END label, so the scan for line breaks begins at the byte just
				// before it.
				end--;
				while (end >= 0 && (data[end] == 0xD || data[end] == 0xA))
				{
					end--;
				}
				data = HEB.V(HEB.b(data, start, end - start + 1));
			}

			// strip off PEM label, lenient
			else if (HEB.wM(data))
			{
				string text = HEB.wb(data);
				int begin = text.IndexOf("-----BEGIN PKCS #7 SIGNED DATA-----", StringComparison.Ordinal);
				if (begin >= 0)
				{
					int endIndex = text.IndexOf("-----END PKCS #7 SIGNED DATA-----", begin, StringComparison.Ordinal);
					if (endIndex > begin)
					{
						begin += "-----BEGIN PKCS #7 SIGNED DATA-----".Length;
						text = HEB.U(text, begin, endIndex);
						// Lenient form: all whitespace is removed before decoding. If decoding
						// fails, the data is left unchanged and handed to the DER parser.
						text = text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");
						try
						{
							byte[] decoded = HEB.Y(text);
							data = decoded;
						}
						catch (Exception)
						{
							// do nothing
						}
					}
				}
			}

			// read a P7B file
			ReadP7B(data);
		}

		// reads a P7B file from a byte array
		private void ReadP7B(byte[] data)
		{
			// decode PKCS7 object
			sHK pkcs7 = new sHK();
			pkcs7.C(data);
			// Only SignedData content is accepted. Any other PKCS#7 content type is rejected with
			// code 271.
			if (!(pkcs7.U.x is soC))
				throw new sEu(271, "Blob is not a correct PKCS7 structure.");
			soC signedData = (soC)pkcs7.U.x;

			// build certificate roster
			for (int i = 0; i < signedData.t.k(); i++)
			{
				sXw entry = new sXw();
				entry.m = (sHf)signedData.t.H(i);
				entry.L = sXE.J(entry.m);

				// add to list
				gsw.Add(entry);
			}

			// order the certificates along their issuer chain
			OrderChain(gsw);
		}

		// orders the certs along their issuer chain
		private void OrderChain(CDH certs)
		{
			// Rebuilds the list starting from the first certificate. Issuers are placed at the
			// front and certificates it issued at the back, so the order runs root first, leaf
			// last. Certificates not on that path are dropped from the roster.
			if (certs.Count <= 1) return;
			CDH ordered = new CDH();
			sXw current = (sXw)certs[0];
			certs.RemoveAt(0);
			ordered.Add(current);
			while (true)
			{
				sXw issuerEntry = FindLinkedCert(current, certs, true);
				if (issuerEntry != null)
				{
					current = issuerEntry;
					ordered.mA(current, 0);
				}
				else
				{
					break;
				}
			}
			// The downward walk restarts from the tail of the list, which is the first certificate.
			// Certificates already placed have been removed from the candidates, so the walk cannot
			// loop.
			current = (sXw)ordered[ordered.Count - 1];
			while (true)
			{
				sXw issuedEntry = FindLinkedCert(current, certs, false);
				if (issuedEntry != null)
				{
					current = issuedEntry;
					ordered.Add(current);
				}
				else
				{
					break;
				}
			}
			certs.Clear();
			for (int i = 0; i < ordered.Count; i++)
			{
				certs.Add(ordered[i]);
			}
		}

		// attempts to locate the issuer cert or a cert issued by the given cert
		private sXw FindLinkedCert(sXw entry, CDH candidates, bool findIssuer)
		{
			string subject = J(entry.m), issuer = k(entry.m);
			if (findIssuer)
			{
				for (int i = 0; i < candidates.Count; i++)
				{
					sXw candidate = (sXw)candidates[i];
					string candidateSubject = J(candidate.m);
					if (issuer.Equals(candidateSubject))
					{
						// A matched candidate is removed so it cannot be linked a second time.
						candidates.RemoveAt(i);
						return candidate;
					}
				}
			}
			else
			{
				for (int i = 0; i < candidates.Count; i++)
				{
					sXw candidate = (sXw)candidates[i];
					string candidateIssuer = k(candidate.m);
					if (subject.Equals(candidateIssuer))
					{
						candidates.RemoveAt(i);
						return candidate;
					}
				}
			}
			return null;
		}

		/// <override></override>
		public override sVy mi(string subject, byte[] token)
		{
			// find cert by name
			sXw found = null;
			for (int i = 0; i < gsw.Count; i++)
			{
				sXw entry = (sXw)gsw[i];
				string certSubject = sXE.J(entry.m);
				// In this loop the last "*" or exact match wins. A token match takes precedence
				// over everything else.
				if (subject.Equals("*"))
					found = entry;
				else if (HEB.om(certSubject, subject) || HEB.om(FENNEVEL.LG(certSubject), FENNEVEL.LG(subject)))
					found = entry;
				else if (found == null && (certSubject.ToLower(CultureInfo.InvariantCulture).IndexOf(subject.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) > -1 || FENNEVEL.LG(certSubject).ToLower(CultureInfo.InvariantCulture).IndexOf(FENNEVEL.LG(subject.ToLower(CultureInfo.InvariantCulture)), StringComparison.Ordinal) > -1)) found = entry; // partial match
				if (HEB.oS(FENNEVEL.b(token), N(entry.m)))
					found = entry;
				// compare with token bytes
			}

			// get cert info
			sVy info = new sVy();
			if (found != null)
			{
				V = sXE.J(found.m);
				byte[] certBytes = N(found.m);
				info.O(certBytes);
				info.C(p(found.m));
				info.b(X(found.m));
				info.N(l(found.m));
				info.k(FENNEVEL.S(found.m.S.D.i.X));
				info.H(f(found.m));
				info.S(found.L);
				info.a(Q(found.m));
				info.M(H(found.m));
				info.f(Y(found.m));
				info.l(U(found.m));
				info.p(V);
				info.U(sXE.G(found.m));
				info.I(FENNEVEL.HH("MD5", certBytes));
				info.D(FENNEVEL.HH("SHA1", certBytes));
				info.T(FENNEVEL.HH("SHA256", certBytes));
				info.z(z(found.m));
				info.E(found.Y);
			}
			else
			{
				throw new sEu(272, "Cannot find specified certificate.");
			}

			// return cert
			h = info.p();
			return info;
		}

		// returns newly created certificate
		public static sHK C()
		{
			sHK pkcs7 = new sHK();
			pkcs7.U = new sHo();
			soC signedData = new soC();
			pkcs7.U.x = signedData;
			// This builds an empty SignedData wrapper with content type 1.2.840.113549.1.7.2 and
			// inner type 1.2.840.113549.1.7.1, ready to hold certificates.
			signedData.T.E.fjd = "1.2.840.113549.1.7.1";
			signedData.T.E.V(false);
			signedData.T.U.V(false);
			pkcs7.E.fjd = "1.2.840.113549.1.7.2";
			return pkcs7;
		}

		// adds a cert to the list
		public static void k(sHK pkcs7, byte[] certData)
		{
			// The SignedData wrapper is created the first time it is needed, so a new sHK can be
			// passed in directly.
			if (pkcs7.U == null) pkcs7.U = new sHo();
			soC signedData = (soC)pkcs7.U.x;
			if (signedData == null)
			{
				signedData = new soC();
				pkcs7.U.x = signedData;
				signedData.T.E.fjd = "1.2.840.113549.1.7.1";
				signedData.T.E.V(false);
				signedData.T.U.V(false);
				pkcs7.E.fjd = "1.2.840.113549.1.7.2";
			}
			sHf cert = new sHf();
			sHM parsed = new sHM();
			parsed.C(certData);
			cert.S = parsed;
			signedData.t.U(cert);
		}
	}
}
