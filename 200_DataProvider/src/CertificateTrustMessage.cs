/*
 * Represents one certificate entry of a certificate exchange message, holding its issuer name,
 * serial number, content id, respond-by date, response URL, usage bits, status and rejection
 * reason. It writes these as a TrustRequest or TrustResponse fragment and reads them back from
 * one. It reaches the certificate itself through CertStoreSettings objects built from
 * userCertAlgorithm, certKey, startText and userId. MatchCertificate takes P7B bytes, finds the
 * certificate whose serial and issuer equal this entry's, and writes it to a file. The matching
 * helpers compare serials ignoring leading zeros and issuer names ignoring piece order and the E,
 * S and T type aliases.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
	/// <summary>
	/// Certificate information within a CEM request or response.
	/// </summary>
	internal sealed class CertificateTrustMessage : BaseComponent
	{
		private const string charCRLF = "\r\n";

		private TextBuilder issuerDN = new TextBuilder();
		private TextBuilder serialNumber = new TextBuilder();
		private byte[] certificateContent = new byte[0];
		private TextBuilder contentId = new TextBuilder();
		private TextBuilder respByDate = new TextBuilder();
		private TextBuilder responseURL = new TextBuilder();
		/// <summary>
		/// Bit set written by BuildCertUsageXml, where 1 is tlsClient, 2 tlsServer, 4
		/// keyEncipherment and 8 digitalSignature; the default 15 is 1+2+4+8, so a new entry
		/// requests all four usages until ParseCertUsages replaces the value.
		/// </summary>
		private int certUsage = 15;
		/// <summary>
		/// A value of 0 writes an empty CertStatus, 1 writes Accepted and 2 writes Rejected;
		/// ParseCertStatus sets it from a response.
		/// </summary>
		private int certStatus = 0;
		private TextBuilder reasonForRejection = new TextBuilder();
		/// <summary>
		/// These four fields are passed together, in this order, to every CertStoreSettings built
		/// in this class; MatchCertificate switches them between its two settings.
		/// </summary>
		private int userCertAlgorithm = 0;
		private byte[] certKey = StringHelper.rZ("MY");
		private string startText = "";
		private string userId = "";

		//=========================================================
		// Constructors
		//=========================================================

		//************************************************
		public CertificateTrustMessage() : this(true)
		{
		}

		public CertificateTrustMessage(bool bInit)
		{
			// A content id of GenerateId plus ".p7b" is generated only when bInit is true; the
			// parsing code passes false so the id comes from the parsed XML.
			if (bInit)
				contentId.C(CertificateExchangeDocument.GenerateId() + ".p7b");
		} //Constructor


		//=========================================================
		// Certificate Identifier
		//=========================================================

		//************************************************
		public string IsEnabled()
		{
			string s = issuerDN.E();
			return s;
		}


		//************************************************
		public string ReadSerialNumber()
		{
			string s = serialNumber.E();
			return s;
		}


		//=========================================================
		// Certificate Information
		//=========================================================

		//************************************************
		public byte[] GetCertificateData()
		{
			byte[] b = certificateContent;
			return b;
		}


		//************************************************
		public string ReadContentId()
		{
			string s = contentId.E();
			return s;
		}


		//=========================================================
		// Methods
		//=========================================================

		public void MatchCertificate(byte[] b, string p)
		{
			// The P7B bytes become both certificateContent and certKey, and userId "*" with
			// algorithm 12 is used to get the candidate list from kp.n().
			certificateContent = b;
			userId = "*";

			//********
			certKey = certificateContent;
			userCertAlgorithm = 12;
			startText = "";
			CertStoreSettings kp = new CertStoreSettings(userCertAlgorithm, certKey, startText, userId);
			CertStoreSettings[] srmkps = kp.n();
			bool flag = false;
			string s = "";

			for (int i = 0; i < srmkps.Length; i++)
			{
				// Each candidate's serial is converted to decimal, like serialNumber itself, and a
				// description of the candidate is added to s for the error message.
				string sNum = HexToDecimal(srmkps[i].Xn());
				string iss = srmkps[i].XW();
				s += " Cert " + i + " (Serial=\"" +
					sNum + "\" Issuer=\"" + iss + "\").";

				// The first candidate whose serial and issuer both match is taken; its Rz value
				// becomes userId for a new kp, whose RW bytes are written to p.
				if (SerialNumbersMatch(sNum, ReadSerialNumber()) && DistinguishedNamesMatch(iss, IsEnabled()))
				{
					flag = true;
					userId = srmkps[i].Rz();
					kp = new CertStoreSettings(userCertAlgorithm, certKey, startText, userId);

					// Only a successful write switches the store fields to algorithm 8, with
					// certKey from the path p and userId "*"; if writing fails, the entry keeps
					// the P7B bytes and the matched userId.
					if (WriteCertificateFile(p, kp.RW()))
					{
						userCertAlgorithm = 8;
						certKey = StringHelper.rZ(p);
						userId = "*";
					}

					break;
				}
			}

			// No match ends in ArchiveException 508 listing this entry's serial and issuer and
			// every candidate seen.
			if (!flag)
			{
				string s2 = "CEM Error: Cannot find the certificate (Serial=\"" +
					ReadSerialNumber() + "\" Issuer=\"" +
					IsEnabled() + "\") in P7B file. P7B contains certificates" +
					": " + s;
				throw new ArchiveException(508, s2);
			}
		}



		//=========================================================
		// CEM Functions
		//=========================================================

		public string BuildTrustRequest(bool b)
		{
			// This runs on every call and hands fresh store values to issuerDN and serialNumber,
			// also reassigning certificateContent, whatever was parsed before; b chooses whether
			// the issuer is normalised.
			InitCertificateInfo(b);
			TextBuilder2 sb = new TextBuilder2();

			sb.byu("  <TrustRequest>" + charCRLF);
			sb.byu(BuildCertUsageXml());
			sb.byu("    <RespondByDate>" + respByDate.E() + "</RespondByDate>" + charCRLF);
			sb.byu("    <ResponseURL>" + responseURL.E() + "</ResponseURL>" + charCRLF);
			sb.byu("    <EndEntity>" + charCRLF);
			sb.byu("      <CertificateIdentifier>" + charCRLF);
			// Only the issuer is escaped in the request fragment; serial, date, URL and content id
			// are written as stored.
			sb.byu("        <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(issuerDN.E()) + "</ds:X509IssuerName>" + charCRLF);
			sb.byu("        <ds:X509SerialNumber>" + serialNumber.E() + "</ds:X509SerialNumber>" + charCRLF);
			sb.byu("      </CertificateIdentifier>" + charCRLF);
			sb.byu("      <CertificateContentID>" + charCRLF);
			sb.byu("        " + contentId.E() + charCRLF);
			sb.byu("      </CertificateContentID>" + charCRLF);
			sb.byu("    </EndEntity>" + charCRLF);
			sb.byu("  </TrustRequest>" + charCRLF);

			string st = sb.d();
			return st;
		}


		//************************************************

		public string BuildTrustResponse(bool b)
		{
			TextBuilder2 sb = new TextBuilder2();

			// Unlike the request path, only an issuer or serial whose x() reports 0 is loaded from
			// the store, so values parsed from a request are written back unchanged.
			this.InitMissingCertificateInfo(b);
			sb.byu("  <TrustResponse>" + charCRLF);
			sb.byu(BuildCertStatusXml());
			sb.byu("    <CertificateReference>" + charCRLF);
			sb.byu("      <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(issuerDN.E()) + "</ds:X509IssuerName>" + charCRLF);
			sb.byu("      <ds:X509SerialNumber>" + System.Security.SecurityElement.Escape(serialNumber.E()) + "</ds:X509SerialNumber>" + charCRLF);
			sb.byu("    </CertificateReference>" + charCRLF);
			sb.byu("  </TrustResponse>" + charCRLF);

			string st = sb.d();
			return st;
		}


		//************************************************

		public void ParseTrustRequest(string s)
		{
			MarkupParser x = new MarkupParser(null, new object());

			x.SetBuildDom(true);
			x.WriteRawText(s);

			// Usages are read first, which resets certUsage; the remaining paths read the date,
			// URL, issuer, serial and content id into their builders.
			ParseCertUsages(x);

			x.ReadNodeValue("/TrustRequest/RespondByDate", respByDate);
			x.ReadNodeValue("/TrustRequest/ResponseURL", responseURL);
			x.ReadNodeValue("/TrustRequest/EndEntity/CertificateIdentifier/X509IssuerName", issuerDN);
			x.ReadNodeValue("/TrustRequest/EndEntity/CertificateIdentifier/X509SerialNumber", serialNumber);
			x.ReadNodeValue("/TrustRequest/EndEntity/CertificateContentID", contentId);
		}


		//************************************************

		public void ParseTrustResponse(string s)
		{
			MarkupParser x = new MarkupParser(null, new object());

			x.SetBuildDom(true);
			x.WriteRawText(s);

			ParseCertStatus(x);

			x.ReadNodeValue("/TrustResponse/CertificateReference/X509IssuerName", issuerDN);
			x.ReadNodeValue("/TrustResponse/CertificateReference/X509SerialNumber", serialNumber);
			x.ReadNodeValue("/TrustResponse/ReasonForRejection", reasonForRejection);
		}


		//================================
		// additional methods
		//================================

		private string BuildCertUsageXml()
		{
			TextBuilder2 sb = new TextBuilder2();

			// Each set bit adds one CertUsage line in bit order; with certUsage 10 (2+8) the
			// output is tlsServer then digitalSignature, and 0 writes nothing.
			if ((certUsage & 1) == 1)
				sb.byu("    <CertUsage>tlsClient</CertUsage>" + charCRLF);

			if ((certUsage & 2) == 2)
				sb.byu("    <CertUsage>tlsServer</CertUsage>" + charCRLF);

			if ((certUsage & 4) == 4)
				sb.byu("    <CertUsage>keyEncipherment</CertUsage>" + charCRLF);

			if ((certUsage & 8) == 8)
				sb.byu("    <CertUsage>digitalSignature</CertUsage>" + charCRLF);

			string st = sb.d();
			return st;
		}

		private string BuildCertStatusXml()
		{
			TextBuilder2 sb = new TextBuilder2();

			// A certStatus other than 0, 1 or 2 writes no status element at all.
			if (certStatus == 0) // not specified
				sb.byu("    <CertStatus></CertStatus>" + charCRLF);

			if (certStatus == 1)
				sb.byu("    <CertStatus>Accepted</CertStatus>" + charCRLF);

			if (certStatus == 2)
			{
				sb.byu("    <CertStatus>Rejected</CertStatus>" + charCRLF);

				// A rejection reason is written only with status 2 and only when its x() is above
				// 0.
				if (reasonForRejection.x() > 0)
					sb.byu("    <ReasonForRejection>" +
						reasonForRejection.E() + "</ReasonForRejection>" + charCRLF);
			}

			string st = sb.d();
			return st;
		}


		//************************************************
		private void ParseCertUsages(MarkupParser x)
		{

			string tag = "/TrustRequest";
			// Starting from 0 drops the default 15, so only usages named in the request remain;
			// unrecognised CertUsage values add nothing and repeated ones set the same bit again.
			certUsage = 0;
			if (x.IsNodeAvailable(tag))
			{
				x.ValidateXPath(tag);
				int cnt = x.GetNodeDepth();
				for (int i = 0; i < cnt; i++)
				{
					ElementDefinition o2 = (ElementDefinition)x.GetChildNodes()[i];
					string tagName = o2.bDG();
					if (StringHelper.sj(tagName, "CertUsage"))
					{
						string tagValue = o2.bDZ();
						if (StringHelper.sj(tagValue, "tlsClient"))
						{
							certUsage |= 1;
						}
						else if (StringHelper.sj(tagValue, "tlsServer"))
						{
							certUsage |= 2;
						}
						else if (StringHelper.sj(tagValue, "keyEncipherment"))
						{
							certUsage |= 4;
						}
						else if (StringHelper.sj(tagValue, "digitalSignature"))
						{
							certUsage |= 8;
						}
					}
				}
			}
		}


		//************************************************
		private void ParseCertStatus(MarkupParser x)
		{
			TextBuilder tempCertStatus = new TextBuilder();

			x.ReadNodeValue("/TrustResponse/CertStatus", tempCertStatus);
			// Unless NK holds for Accepted or for Rejected, the status stays 0.
			certStatus = 0;  // not-specified

			if (tempCertStatus.NK("Accepted"))
			{
				certStatus = 1;
			}
			else if (tempCertStatus.NK("Rejected"))
			{
				certStatus = 2;
			}
		}


		//************************************************

		private void InitCertificateInfo(bool b)
		{
			try
			{
				CertStoreSettings kp = new CertStoreSettings(userCertAlgorithm, certKey, startText, userId);
				certificateContent = kp.z();

				// The serial is converted to decimal in both branches, so both build methods write
				// it in decimal form.
				issuerDN.C(b ? NormalizeIssuerName(kp.XW()) : kp.XW());
				serialNumber.C(HexToDecimal(kp.Xn()));
			}
			catch (Exception e)
			{
				// Any failure while loading, including one from HexToDecimal, is rethrown as
				// ArchiveException 508 with the text from ArchiveException.A appended.
				throw new ArchiveException(508, "Failed to initialize certificate information: " + ArchiveException.A(e));
			}

			// The content id is filled only when x() reports 0, and here it gets no ".p7b" suffix,
			// unlike the one the constructor adds.
			if (contentId.x() == 0)
				contentId.C(CertificateExchangeDocument.GenerateId());
		}


		//************************************************

		private void InitMissingCertificateInfo(bool b)
		{
			try
			{
				CertStoreSettings kp = null;

				// kp is built lazily and shared, so at most one CertStoreSettings is created even
				// when both issuer and serial must be loaded.
				if (issuerDN.x() == 0)
				{
					kp = new CertStoreSettings(userCertAlgorithm, certKey, startText, userId);
					issuerDN.C(b ? NormalizeIssuerName(kp.XW()) : kp.XW());
				}

				if (serialNumber.x() == 0)
				{
					if (kp == null)
						kp = new CertStoreSettings(userCertAlgorithm, certKey, startText, userId);

					serialNumber.C(HexToDecimal(kp.Xn()));
				}
			}
			catch (Exception e)
			{
				throw new ArchiveException(508, "Failed to initialize certificate information: " + ArchiveException.A(e));
			}

			if (contentId.x() == 0)
				contentId.C(CertificateExchangeDocument.GenerateId());
		}


		//************************************************

		private string NormalizeIssuerName(string iss)
		{
			// Each comma piece is split on '='. A piece with exactly two parts keeps its text,
			// except that an E, S or T type, in any case and with surrounding spaces, becomes
			// EMAIL, ST or TITLE. A piece without two parts is dropped, but the comma before it is
			// still written.
			string[] rdns = StringHelper.U(iss, ",", true, false);
			TextBuilder2 sb = new TextBuilder2();

			for (int i = 0; i < rdns.Length; i++)
			{
				if (i > 0)
					sb.byu(",");

				String[] rdn = StringHelper.U(rdns[i], "=", true, false);

				if (rdn.Length == 2)
				{
					String type = rdn[0].Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
					if (type.Equals("E"))
					{
						sb.byu("EMAIL");
					}
					else if (type.Equals("S"))
					{
						sb.byu("ST");
					}
					else if (type.Equals("T"))
					{
						sb.byu("TITLE");
					}
					else
					{
						sb.byu(rdn[0]);
					}

					sb.byu("=");
					sb.byu(rdn[1]);
				}
			}

			string st = sb.d();
			return st;
		}

		public static string HexToDecimal(string sn)
		{
			try
			{
				// Inputs shorter than 16 characters go to wB directly; longer ones are padded to
				// an even length when odd, so 17 hex digits become 18 and give 9 bytes.
				if (sn.Length < 16)
					return "" + StringHelper.wB(sn);

				if (sn.Length % 2 != 0)
				{
					sn = "0" + sn;
				}

				ByteBuffer ba = new ByteBuffer();
				byte[] bytes = new byte[1];

				while (sn.Length > 0)
				{
					string hs;
					hs = StringHelper.ss(sn, sn.Length - 2);
					sn = StringHelper.yN(sn, 0, sn.Length - 2);

					bytes[0] = (byte) StringHelper.wq(hs);
					ba.Append(bytes);
				}

				// The collected bytes are copied in reverse into a buffer one byte longer, after a
				// leading zero byte, and BigNumber2's text for that buffer is returned.
				bytes = new byte[ba.Length() + 1];
				bytes[0] = (byte) 0; // for sign

				for (int i = 1; i < bytes.Length; i++)
				{
					bytes[i] = ba.ByteAt(ba.Length() - i);
				}

				return new BigNumber2(bytes).ToString();
			}
			catch (Exception)
			{
				// Any exception becomes ArchiveException 508; the message shows sn as it stood at
				// that moment, after any padding or shortening.
				throw new ArchiveException(508, "Failed to convert hex string to decimal string (hex=" + sn + ").");
			}
		}


		//************************************************

		private bool SerialNumbersMatch(string sn, string t)
		{
			sn = sn.Trim();
			t = t.Trim();

			// The shorter serial is padded with leading zeros to the other's length, so "0123" and
			// "123" reach sj as the same text.
			while (sn.Length < t.Length)
			{
				sn = "0" + sn;
			}

			while (t.Length < sn.Length)
			{
				t = "0" + t;
			}

			return StringHelper.sj(sn, t);
		}


		//************************************************

		private bool DistinguishedNamesMatch(string iss, string sub)
		{
			string[] issrd = StringHelper.U(iss, ",", true, false);
			string[] subrd = StringHelper.U(sub, ",", true, false);
			string[] issrt = new string[issrd.Length];
			string[] issrd2 = new string[issrd.Length];
			string[] subrt = new string[subrd.Length];
			string[] subrd2 = new string[subrd.Length];

			// Different piece counts fail at once. Each piece is split on '=' into a type and a
			// value, and every issuer piece then needs a subject piece in any position with the
			// same case-sensitive value and a type that AttributeTypesMatch accepts. One subject
			// piece may satisfy more than one issuer piece.
			if (issrd.Length != subrd.Length)
				return false;

			for (int i = 0; i < issrd.Length; i++)
			{
				string[] issrda = StringHelper.U(issrd[i], "=", true, false);
				issrt[i] = issrda[0];
				issrd2[i] = issrda[1];
			}

			for (int i = 0; i < subrd.Length; i++)
			{
				string[] subrda = StringHelper.U(subrd[i], "=", true, false);
				subrt[i] = subrda[0];
				subrd2[i] = subrda[1];
			}

			for (int i = 0; i < issrd.Length; i++)
			{
				bool found = false;

				// find match
				for (int j = 0; j < subrd.Length; j++)
				{
					if (issrd2[i].Equals(subrd2[j]))
					{
						if (AttributeTypesMatch(issrt[i], subrt[j]))
						{
							found = true;
							break;
						}
					}
				}

				if (!found)
					return false;
			}

			return true;
		}


		//************************************************

		private static bool AttributeTypesMatch(string iss, string sub)
		{
			// Types are compared upper-cased with the invariant culture, so "e" and "Email" match
			// through the EMAIL/E alias; the S/ST and T/TITLE aliases work in both directions too.
			iss = iss.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			sub = sub.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

			// generic case
			if (iss.Equals(sub))
				return true;

			// for alternatives
			if (iss.Equals("EMAIL") && sub.Equals("E")) return true;
			if (iss.Equals("E") && sub.Equals("EMAIL")) return true;
			if (iss.Equals("S") && sub.Equals("ST")) return true;
			if (iss.Equals("ST") && sub.Equals("S")) return true;
			if (iss.Equals("T") && sub.Equals("TITLE")) return true;
			if (iss.Equals("TITLE") && sub.Equals("T")) return true;

			return false;
		}


		//************************************************

		private bool WriteCertificateFile(string cf, byte[] co)
		{
			// Returns true only when writing, flushing and closing all succeed; otherwise the
			// exception is swallowed, the stream is closed if still open and false is returned.
			// Clearing fw after a close keeps the catch block from closing it a second time.
			bool ok = false;
			FileWriteStream fw = null;

			try
			{
				fw = new FileWriteStream(cf);
				fw.Write(co);
				fw.FlushStream();
				fw.CloseStream();
				fw = null;
				ok = true;
			}
			catch (Exception)
			{
				if (fw != null)
				{
					try
					{
						fw.CloseStream();
						fw = null;
					}
					catch (Exception)
					{
					}
				}
			}

			return ok;
		}



		//=========================================================
		// Implementation of Cloneable
		//=========================================================

		public override object Clone()
		{
			object r;

			try
			{
				// The parameterless constructor generates a content id, and the clone is then
				// given this entry's. certificateContent is not copied, so the clone keeps the
				// empty array it starts with, and certKey goes through StringHelper.q.
				CertificateTrustMessage o = new CertificateTrustMessage();

				o.issuerDN.C(issuerDN.E());
				o.serialNumber.C(serialNumber.E());
				o.contentId.C(this.contentId.E());
				o.respByDate.C(respByDate.E());
				o.responseURL.C(responseURL.E());
				o.reasonForRejection.C(reasonForRejection.E());
				o.certUsage = this.certUsage;
				o.certStatus = this.certStatus;
				o.userCertAlgorithm = userCertAlgorithm;
				o.certKey = StringHelper.q(certKey);
				o.startText = startText;
				o.userId = userId;
				r = o;
			}
			catch (Exception)
			{
				// If copying throws, the base Clone result is returned instead.
				r = base.Clone();
			}

			return r;
		}
	}
}
