/*
 * Represents one certificate in an EDIINT certificate exchange: its issuer and serial number, a
 * content id linking it to an attached P7B part, the requested usages, an accept or reject status,
 * and the store the certificate is loaded from. BuildTrustRequest always reloads issuer and serial
 * from the configured store. BuildTrustResponse fills them only when empty, so values parsed from
 * an incoming request are echoed back. ParseTrustRequest and ParseTrustResponse fill the same
 * fields from a single trust fragment. LoadFromP7b then picks the matching certificate out of
 * received P7B data by serial number and issuer, and failures surface as PgpException code 508.
 */
using System;

namespace ConnectionProperties
{
internal sealed class CemCertificate : AuthenticationBase2
{
	/// <summary>
	/// The parameterless form generates a content id; parsing uses the false form so that the id
	/// comes from the XML.
	/// </summary>
	public CemCertificate() : this(true)
	{
	}

	private ByteBuffer2 issuerName = new ByteBuffer2();

	private ByteBuffer2 serialNumber = new ByteBuffer2();

	private byte[] certificateBytes = new byte[0];

	private ByteBuffer2 contentId = new ByteBuffer2();

	private ByteBuffer2 respondByDate = new ByteBuffer2();

	private ByteBuffer2 responseUrl = new ByteBuffer2();

	/// <summary>
	/// Bit flags written by BuildCertUsageXml and read by ReadCertUsage: 1 tlsClient, 2 tlsServer,
	/// 4 keyEncipherment and 8 digitalSignature, so 15 requests all four.
	/// </summary>
	private int certUsage = 15;

	private int certStatus = 0; // 0=unset, 1=Accepted, 2=Rejected

	private ByteBuffer2 reasonForRejection = new ByteBuffer2();

	/// <summary>
	/// storeType, store, storePassword and subject are passed together to every Certificate this
	/// class opens; LoadFromP7b replaces these defaults.
	/// </summary>
	private int storeType = 0;

	private byte[] store = StringUtil.ToBytes("MY");

	private string storePassword = "";

	private string subject = "";

	public CemCertificate(bool createContentId)
	{
		bool flag = !createContentId;
		if (!flag) {
			// A new certificate gets a freshly generated id with a .p7b suffix.
			this.contentId.SetText(CemExchangeDocument.CreateDefaultId() + ".p7b");
		}
	}

	public string GetIssuerName()
	{
		string result = issuerName.GetText();
		return result;
	}

	public string GetSerialNumber()
	{
		string result = serialNumber.GetText();
		return result;
	}

	public byte[] GetCertificateBytes()
	{
		byte[] result = certificateBytes;
		return result;
	}

	public string GetContentId()
	{
		string result = this.contentId.GetText();
		return result;
	}

	public void LoadFromP7b(byte[] data, string storeFile)
	{
		// The received P7B bytes become the store itself, with subject * so that every certificate
		// inside can be listed.
		certificateBytes = data;
		subject = "*";
		store = certificateBytes;
		storeType = 12;
		storePassword = "";
		Certificate cert = new Certificate(storeType, store, storePassword, subject);
		Certificate[] certs = cert.GetAllCertificates();
		bool found = false;
		string available = ""; // for reporting the available identifying certificate info if no match is found
		for (int i = 0; i < certs.Length; ++i) {
			// The certificate's hex serial is turned into decimal to compare with the stored
			// serial, which this class keeps in decimal form.
			string serial = HexToDecimal(certs[i].GetSerialNumber()); // convert from hex string to decimal string
			string issuer = certs[i].GetIssuer();
			// Each certificate adds an entry such as  Cert 0 (Serial="255" Issuer="CN=A")., so the
			// error below can show everything the file held.
			available = available + " Cert " + i + " (Serial=\"" + serial + "\" Issuer=\"" + issuer + "\").";
			// If the P7B file has multiple certificates then compare the
			// serial number and issuer to find the right certificate:
			if (SerialNumbersMatch(serial, GetSerialNumber()) && IssuerNamesMatch(issuer, GetIssuerName())) {
				found = true;
				subject = certs[i].GetSubject();
				cert = new Certificate(storeType, store, storePassword, subject);
				// The chosen certificate's store bytes are saved to storeFile. On success, later
				// loads use that file with store type 8 and subject *. If the write fails, the
				// in-memory P7B with the matched subject stays in use.
				if (WriteFile(storeFile, cert.GetStoreBytes())) {
					storeType = 8;
					store = StringUtil.ToBytes(storeFile);
					subject = "*";
				}

				// The first certificate matching both serial and issuer wins.
				break;
			}
		}

		if (!found) {
			string[] parts = new string[6];
			parts[0] = "CEM Error: Cannot find the certificate (Serial=\"";
			parts[1] = GetSerialNumber();
			parts[2] = "\" Issuer=\"";
			parts[3] = GetIssuerName();
			parts[4] = "\") in P7B file. P7B contains certificates: ";
			parts[5] = available;
			string message = string.Concat(parts);
			// With no match, the store still points at the whole P7B, and the error reports the
			// wanted identity alongside every certificate found.
			throw new PgpException(508, message);
		}
	}

	// This function generates encoded data for outgoing TrustRequest messages.
	public string BuildTrustRequest(bool normalizeIssuer)
	{
		// Issuer, serial and encoded bytes are always re-read from the store here, overwriting any
		// earlier or parsed values.
		this.LoadCertificateInfo(normalizeIssuer);
		TextBuilder builder = new TextBuilder();
		builder.Append("  <TrustRequest>\r\n");
		// Only usage bits that are set produce elements, so certUsage 0 writes none.
		builder.Append(this.BuildCertUsageXml());
		builder.Append("    <RespondByDate>" + respondByDate.GetText() + "</RespondByDate>\r\n");
		builder.Append("    <ResponseURL>" + this.responseUrl.GetText() + "</ResponseURL>\r\n");
		builder.Append("    <EndEntity>\r\n");
		builder.Append("      <CertificateIdentifier>\r\n");
		builder.Append("        <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(issuerName.GetText()) + "</ds:X509IssuerName>\r\n");
		builder.Append("        <ds:X509SerialNumber>" + serialNumber.GetText() + "</ds:X509SerialNumber>\r\n");
		builder.Append("      </CertificateIdentifier>\r\n");
		builder.Append("      <CertificateContentID>\r\n");
		builder.Append("        " + this.contentId.GetText() + "\r\n");
		builder.Append("      </CertificateContentID>\r\n");
		builder.Append("    </EndEntity>\r\n");
		builder.Append("  </TrustRequest>\r\n");
		string result = builder.GetText();
		return result;
	}

	// This function generates encoded data for outgoing TrustResponse messages.
	public string BuildTrustResponse(bool normalizeIssuer)
	{
		TextBuilder builder = new TextBuilder();
		// Unlike requests, existing issuer and serial values are kept, so a response to a parsed
		// request echoes that request's identifiers and opens the store only for missing ones.
		this.EnsureCertificateInfo(normalizeIssuer);
		builder.Append("  <TrustResponse>\r\n");
		builder.Append(this.BuildCertStatusXml());
		builder.Append("    <CertificateReference>\r\n");
		builder.Append("      <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(issuerName.GetText()) + "</ds:X509IssuerName>\r\n");
		builder.Append("      <ds:X509SerialNumber>" + System.Security.SecurityElement.Escape(serialNumber.GetText()) + "</ds:X509SerialNumber>\r\n");
		builder.Append("    </CertificateReference>\r\n");
		builder.Append("  </TrustResponse>\r\n");
		string result = builder.GetText();
		return result;
	}

	// This function parses incoming TrustRequest messages.
	public void ParseTrustRequest(string xml)
	{
		// Paths start at /TrustRequest because the text is that single element, cut from the
		// enclosing document by CemExchangeDocument.
		SoapDocument document = new SoapDocument(null, new Object());
		document.SetLenient(true);
		document.LoadXml(xml);
		this.ReadCertUsage(document);
		document.ReadValue("/TrustRequest/RespondByDate", respondByDate);
		document.ReadValue("/TrustRequest/ResponseURL", this.responseUrl);
		document.ReadValue("/TrustRequest/EndEntity/CertificateIdentifier/X509IssuerName", issuerName);
		document.ReadValue("/TrustRequest/EndEntity/CertificateIdentifier/X509SerialNumber", serialNumber);
		document.ReadValue("/TrustRequest/EndEntity/CertificateContentID", this.contentId);
	}

	// This function parses incoming TrustResponse messages.
	public void ParseTrustResponse(string xml)
	{
		SoapDocument document = new SoapDocument(null, new Object());
		document.SetLenient(true);
		document.LoadXml(xml);
		// The status is decoded first; issuer, serial and reason are then read from the fragment
		// rooted at TrustResponse.
		ReadCertStatus(document);
		document.ReadValue("/TrustResponse/CertificateReference/X509IssuerName", issuerName);
		document.ReadValue("/TrustResponse/CertificateReference/X509SerialNumber", serialNumber);
		document.ReadValue("/TrustResponse/ReasonForRejection", reasonForRejection);
	}

	private string BuildCertUsageXml()
	{
		TextBuilder builder = new TextBuilder();
		string result;
		bool flag = !((certUsage & 1) == 1);
		if (!flag) {
			builder.Append("    <CertUsage>tlsClient</CertUsage>\r\n");
		}

		flag = !((certUsage & 2) == 2);
		if (!flag) {
			builder.Append("    <CertUsage>tlsServer</CertUsage>\r\n");
		}

		flag = !((certUsage & 4) == 4);
		if (!flag) {
			builder.Append("    <CertUsage>keyEncipherment</CertUsage>\r\n");
		}

		flag = !((certUsage & 8) == 8);
		if (!flag) {
			builder.Append("    <CertUsage>digitalSignature</CertUsage>\r\n");
		}

		result = builder.GetText();
		return result;
	}

	private string BuildCertStatusXml()
	{
		TextBuilder builder = new TextBuilder();
		string result;
		// Status 0 writes an empty CertStatus element, 1 writes Accepted and 2 writes Rejected;
		// any other value writes nothing.
		bool flag = !(certStatus == 0);
		if (!flag) {
			builder.Append("    <CertStatus></CertStatus>\r\n");
		}

		flag = !(certStatus == 1);
		if (!flag) {
			builder.Append("    <CertStatus>Accepted</CertStatus>\r\n");
		}

		flag = !(certStatus == 2);
		if (!flag) {
			builder.Append("    <CertStatus>Rejected</CertStatus>\r\n");
			// A rejection reason is written only when one is set.
			flag = reasonForRejection.GetLength() <= 0;
			if (!flag) {
				builder.Append("    <ReasonForRejection>" + reasonForRejection.GetText() + "</ReasonForRejection>\r\n");
			}
		}

		result = builder.GetText();
		return result;
	}

	private void ReadCertUsage(SoapDocument document)
	{
		string path = "/TrustRequest";
		// Usage starts from zero, so only CertUsage elements actually present count. Unknown
		// values are skipped, and a repeated value just sets the same bit again.
		certUsage = 0;
		bool flag = !document.HasPath(path);
		if (!flag) {
			document.SetCurrent(path);
			int count = document.ChildCount();
			for (int i = 0; i < count; ++i) {
				// Each direct child of TrustRequest is checked; for example, CertUsage elements
				// tlsServer and digitalSignature give 2 | 8 = 10.
				XmlElement element = (XmlElement) document.Children()[i];
				string name = element.GetName();
				bool skip = !StringUtil.AreEqual(name, "CertUsage");
				if (!skip) {
					string usage = element.GetText();
					skip = !StringUtil.AreEqual(usage, "tlsClient");
					if (!skip) {
						certUsage |= 1;
					}
					else {
						skip = !StringUtil.AreEqual(usage, "tlsServer");
						if (!skip) {
							certUsage |= 2;
						}
						else {
							skip = !StringUtil.AreEqual(usage, "keyEncipherment");
							if (!skip) {
								certUsage |= 4;
							}
							else {
								skip = !StringUtil.AreEqual(usage, "digitalSignature");
								if (!skip) {
									certUsage |= 8;
								}
							}
						}
					}
				}
			}
		}
	}

	private void ReadCertStatus(SoapDocument document)
	{
		ByteBuffer2 status = new ByteBuffer2();
		document.ReadValue("/TrustResponse/CertStatus", status);
		// Anything other than exactly Accepted or Rejected, including a missing element, leaves
		// the status at 0.
		certStatus = 0;
		bool flag = !status.TextEquals("Accepted");
		if (!flag) {
			certStatus = 1;
		}
		else {
			flag = !status.TextEquals("Rejected");
			if (!flag) {
				certStatus = 2;
			}
		}
	}

	private void LoadCertificateInfo(bool normalizeIssuer)
	{
		Certificate cert;
		try {
			cert = new Certificate(storeType, store, storePassword, subject);
			certificateBytes = cert.GetEncoded();
			// With normalizeIssuer, short attribute names are expanded before the issuer is
			// stored.
			issuerName.SetText(normalizeIssuer ? NormalizeIssuerName(cert.GetIssuer()) : cert.GetIssuer());
			// The store reports the serial in hex; it is kept in decimal for the XML and for
			// matching.
			serialNumber.SetText(HexToDecimal(cert.GetSerialNumber()));
		}
		catch (Exception ex) {
			throw new PgpException(508, "Failed to initialize certificate information: " + PgpException.GetMessage(ex));
		}

		// Unlike the constructor's id, a default filled in here has no .p7b suffix.
		bool flag = !(this.contentId.GetLength() == 0);
		if (!flag) {
			this.contentId.SetText(CemExchangeDocument.CreateDefaultId());
		}
	}

	private void EnsureCertificateInfo(bool normalizeIssuer)
	{
		Certificate cert;
		bool flag;
		try {
			cert = null;
			// The certificate is opened at most once, and only if the issuer or serial is still
			// empty.
			flag = !(issuerName.GetLength() == 0);
			if (!flag) {
				cert = new Certificate(storeType, store, storePassword, subject);
				issuerName.SetText(normalizeIssuer ? NormalizeIssuerName(cert.GetIssuer()) : cert.GetIssuer());
			}

			flag = !(serialNumber.GetLength() == 0);
			if (!flag) {
				flag = !(cert == null);
				if (!flag) {
					cert = new Certificate(storeType, store, storePassword, subject);
				}

				serialNumber.SetText(HexToDecimal(cert.GetSerialNumber()));
			}
		}
		catch (Exception ex) {
			throw new PgpException(508, "Failed to initialize certificate information: " + PgpException.GetMessage(ex));
		}

		flag = !(this.contentId.GetLength() == 0);
		if (!flag) {
			this.contentId.SetText(CemExchangeDocument.CreateDefaultId());
		}
	}

	private string NormalizeIssuerName(string issuer)
	{
		// Each comma-separated type=value component is rebuilt with E, S and T expanded, so E=x
		// becomes EMAIL=x and S=x becomes ST=x. Other types are kept as written, and components
		// that do not split into exactly two parts are left out.
		string[] names = StringUtil.Split(issuer, ",", true, false);
		TextBuilder builder = new TextBuilder();
		for (int i = 0; i < names.Length; ++i) {
			if (i > 0) {
				builder.Append(",");
			}

			string[] pair = StringUtil.Split(names[i], "=", true, false);
			if (pair.Length == 2) {
				string type = pair[0].Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				if (type.Equals("E")) {
					builder.Append("EMAIL");
				}
				else if (type.Equals("S")) {
					builder.Append("ST");
				}
				else if (type.Equals("T")) {
					builder.Append("TITLE");
				}
				else {
					builder.Append(pair[0]);
				}

				builder.Append("=");
				builder.Append(pair[1]);
			}
		}

		string result = builder.GetText();
		return result;
	}

	public static string HexToDecimal(string hex)
	{
		string result;
		try {
			// Fewer than 16 hex digits fit in a long and convert directly, so FF gives 255; longer
			// serials go through BigNumber.
			bool flag = hex.Length >= 16;
			if (!flag) {
				result = Convert.ToString(StringUtil.HexToLong(hex));
			}
			else {
				flag = hex.Length % 2 == 0;
				if (!flag) {
					// An odd length gets a leading 0 so the text splits into whole bytes.
					hex = "0" + hex;
				}

				ByteBuffer bytes = new ByteBuffer();
				byte[] buffer = new byte[1];
				// Bytes are taken two digits at a time from the right, so bytes ends up holding
				// them least significant first.
				while (hex.Length > 0) {
					string pair = StringUtil.SubstringFrom(hex, hex.Length - 2);
					hex = StringUtil.SubstringRange(hex, 0, hex.Length - 2);
					buffer[0] = (byte) StringUtil.HexToInt(pair);
					bytes.Append(buffer);
				}

				buffer = new byte[bytes.GetLength() + 1];
				buffer[0] = 0; // leading 0 means that the value is unsigned
				// BigNumber stores numbers with the most significant bytes first
				for (int i = 1; i < buffer.Length; ++i) {
					buffer[i] = bytes.GetByte(bytes.GetLength() - i);
				}

				result = new BigNumber(buffer).ToString();
			}
		}
		catch (Exception) {
			// Any conversion failure, such as a non-hex digit, is reported as code 508 together
			// with the hex text.
			throw new PgpException(508, "Failed to convert hex string to decimal string (hex=" + hex + ").");
		}

		return result;
	}

	private bool SerialNumbersMatch(string first, string second)
	{
		first = first.Trim();
		second = second.Trim();
		// The shorter serial is left-padded with zeros so leading zeros do not matter; for
		// example, 00123 matches 123.
		while (first.Length < second.Length) {
			first = "0" + first;
		}

		while (second.Length < first.Length) {
			second = "0" + second;
		}

		bool result = StringUtil.AreEqual(first, second);
		return result;
	}

	private bool IssuerNamesMatch(string first, string second)
	{
		string[] firstParts = StringUtil.Split(first, ",", true, false);
		string[] secondParts = StringUtil.Split(second, ",", true, false);
		// Issuers must have the same number of comma-separated components, but order does not
		// matter. Each component of the first needs one in the second with an equal value and an
		// equivalent attribute name.
		bool result = firstParts.Length == secondParts.Length;
		if (result) {
			string[] firstTypes = new string[firstParts.Length];
			string[] firstValues = new string[firstParts.Length];
			string[] secondTypes = new string[secondParts.Length];
			string[] secondValues = new string[secondParts.Length];
			for (int i = 0; i < firstParts.Length; ++i) {
				string[] pair = StringUtil.Split(firstParts[i], "=", true, false);
				firstTypes[i] = pair[0];
				firstValues[i] = pair[1];
			}

			for (int i = 0; i < secondParts.Length; ++i) {
				string[] pair = StringUtil.Split(secondParts[i], "=", true, false);
				secondTypes[i] = pair[0];
				secondValues[i] = pair[1];
			}

			for (int i = 0; i < firstParts.Length; ++i) {
				bool matched = false;
				for (int j = 0; j < secondParts.Length; ++j) {
					// Values compare case-sensitively, while attribute names go through
					// AttributeNamesMatch.
					if (firstValues[i].Equals(secondValues[j]) && AttributeNamesMatch(firstTypes[i], secondTypes[j])) {
						matched = true;
						break;
					}
				}

				if (!matched) {
					result = false;
					break;
				}
			}
		}

		return result;
	}

	private static bool AttributeNamesMatch(string first, string second)
	{
		// Names compare without regard to case, and E/EMAIL, S/ST and T/TITLE count as equal in
		// either order, so email matches E.
		first = first.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		second = second.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		bool result;
		bool flag = !first.Equals(second);
		if (!flag) {
			result = true;
		} else if (first.Equals("EMAIL") && second.Equals("E")) {
			result = true;
		} else {
			flag = !first.Equals("E") || !second.Equals("EMAIL");
			if (!flag) {
				result = true;
			} else {
				flag = !first.Equals("S") || !second.Equals("ST");
				if (!flag) {
					result = true;
				} else {
					flag = !first.Equals("ST") || !second.Equals("S");
					if (!flag) {
						result = true;
					} else {
						flag = !first.Equals("T") || !second.Equals("TITLE");
						if (!flag) {
							result = true;
						} else {
							flag = !first.Equals("TITLE") || !second.Equals("T");
							if (!flag) {
								result = true;
							} else {
								result = false;
							}
						}
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// A failure to create or write the file is reported by returning false instead of throwing,
	/// after closing the sink if it was opened. LoadFromP7b then keeps using the in-memory store.
	/// </summary>
	private bool WriteFile(string path, byte[] data)
	{
		FileOutputSink output = null;
		bool result;
		try {
			output = new FileOutputSink(path);
			output.Write(data);
			output.Flush();
			output.Close();
			output = null;
			result = true;
		} catch (Exception) {
			bool flag = output == null;
			if (!flag) {
				try {
					output.Close();
					output = null;
				}
				catch (Exception) {
				}
			}

			result = false;
		}

		return result;
	}

	public override Object Clone()
	{
		Object result;
		try {
			// The new instance's generated content id is replaced below by this instance's id.
			CemCertificate copy = new CemCertificate();
			copy.issuerName.SetText(issuerName.GetText());
			copy.serialNumber.SetText(serialNumber.GetText());
			copy.contentId.SetText(this.contentId.GetText());
			copy.respondByDate.SetText(respondByDate.GetText());
			copy.responseUrl.SetText(this.responseUrl.GetText());
			copy.reasonForRejection.SetText(reasonForRejection.GetText());
			copy.certUsage = certUsage;
			copy.certStatus = certStatus;
			copy.storeType = storeType;
			copy.store = StringUtil.CopyBytes(store);
			copy.storePassword = storePassword;
			copy.subject = subject;
			result = copy;
		}
		catch (Exception) {
			// If copying throws, the base class clone is returned instead.
			result = base.Clone();
		}

		return result;
	}

}
}
