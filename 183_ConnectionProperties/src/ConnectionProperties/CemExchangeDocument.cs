/*
 * Models a whole EDIINT certificate exchange request or response: request id, trading partner
 * name, origination timestamp and a list of CemCertificate entries. BuildRequestXml and
 * BuildResponseXml write the envelope and append each certificate's TrustRequest or TrustResponse
 * fragment, passing includeDetails as the issuer-normalising switch. ParseDocument detects the
 * document kind and creates one certificate per trust element. AttachCertificate must come after
 * it, since it finds its target by the content id parsed from the XML. The request id and
 * timestamp are created on first use and then kept, so repeated builds from one instance share
 * them.
 */
using System;

namespace ConnectionProperties
{
internal sealed class CemExchangeDocument
{
	public string GetRequestId()
	{
		string result;
		// An empty id is replaced by a new one once, so later builds and reads return the same
		// value.
		bool flag = !(requestId.GetLength() == 0);
		if (!flag) {
			requestId.SetText(CreateDefaultId());
		}

		result = requestId.GetText();
		return result;
	}

	public ObjectList GetCertificates()
	{
		// The list itself is returned, so entries a caller adds are included in later builds.
		ObjectList result = certificates;
		return result;
	}

	public bool GetIncludeDetails()
	{
		bool result = includeDetails;
		return result;
	}

	public void SetPartnerName(string name)
	{
		partnerName.SetText(name);
	}

	public void SetIncludeDetails(bool value)
	{
		includeDetails = value;
	}

	private ByteBuffer2 requestId = new ByteBuffer2();

	private ByteBuffer2 partnerName = new ByteBuffer2();

	private ByteBuffer2 messageOriginated = new ByteBuffer2();

	private ObjectList certificates = new ObjectList();

	/// <summary>
	/// Passed to each certificate as its normalizeIssuer argument; true expands E, S and T in
	/// issuer names.
	/// </summary>
	private bool includeDetails = true;

	public string BuildRequestXml()
	{
		TextBuilder builder = new TextBuilder();
		builder.Append("<?xml version=\"1.0\" standalone=\"yes\"?>\r\n");
		builder.Append("<EDIINTCertificateExchangeRequest\r\n");
		builder.Append("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
		builder.Append("   xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"\r\n");
		builder.Append("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
		builder.Append("   requestId=\"" + System.Security.SecurityElement.Escape(GetRequestId()) + "\">\r\n");
		builder.Append("  <TradingPartnerInfo>\r\n");
		builder.Append("    <Name qualifier=\"AS2\">" + System.Security.SecurityElement.Escape(partnerName.GetText()) + "</Name>\r\n");
		builder.Append("    <MessageOriginated>\r\n");
		// The timestamp is generated on the first build unless parsing has already supplied one.
		builder.Append("      " + GetMessageOriginated() + "\r\n");
		builder.Append("    </MessageOriginated>\r\n");
		builder.Append("  </TradingPartnerInfo>\r\n");
		// Each certificate reloads its identity from its store, so a store that cannot be opened
		// stops the whole build with code 508.
		for (int i = 0; i < certificates.Count; ++i) {
			builder.Append(((CemCertificate) certificates[i]).BuildTrustRequest(includeDetails));
		}

		builder.Append("</EDIINTCertificateExchangeRequest>");
		string result = builder.GetText();
		return result;
	}

	public string BuildResponseXml()
	{
		TextBuilder builder = new TextBuilder();
		builder.Append("<?xml version=\"1.0\"?>\r\n");
		builder.Append("<EDIINTCertificateExchangeResponse\r\n");
		builder.Append("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
		builder.Append("   xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"\r\n");
		builder.Append("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
		builder.Append("   requestId=\"" + System.Security.SecurityElement.Escape(GetRequestId()) + "\">\r\n");
		builder.Append("  <TradingPartnerInfo>\r\n");
		builder.Append("    <Name qualifier=\"AS2\">" + System.Security.SecurityElement.Escape(partnerName.GetText()) + "</Name>\r\n");
		builder.Append("    <MessageOriginated>\r\n");
		builder.Append("      " + GetMessageOriginated() + "\r\n");
		builder.Append("    </MessageOriginated>\r\n");
		builder.Append("  </TradingPartnerInfo>\r\n");
		for (int i = 0; i < certificates.Count; ++i) {
			// Responses keep identifiers already parsed and fill only empty ones from each
			// certificate's store.
			builder.Append(((CemCertificate) certificates[i]).BuildTrustResponse(includeDetails));
		}

		builder.Append("</EDIINTCertificateExchangeResponse>\r\n");
		string result = builder.GetText();
		return result;
	}

	public int ParseDocument(string xml)
	{
		SoapDocument document = new SoapDocument(null, new Object());
		document.SetLenient(true);
		document.LoadXml(xml);
		int result;
		// Returns 1 for a request, 2 for a response and 0 when neither root element is present.
		// Parsed certificates are appended to any already in the list.
		bool flag = !document.HasPath("/EDIINTCertificateExchangeRequest");
		if (!flag) {
			this.ReadRequest(document);
			result = 1;
		}
		else {
			flag = !document.HasPath("/EDIINTCertificateExchangeResponse");
			if (!flag) {
				ReadResponse(document);
				result = 2;
			}
			else {
				result = 0;
			}
		}

		return result;
	}

	public void AttachCertificate(string contentId, byte[] data, string storeFile)
	{
		// Content ids may arrive in angle brackets: <abc.p7b> loses one bracket from each end and
		// is compared as abc.p7b.
		bool flag = !contentId.StartsWith("<", StringComparison.Ordinal); // strip leading '<'
		if (!flag) {
			contentId = StringUtil.SubstringFrom(contentId, 1);
		}

		flag = !contentId.EndsWith(">", StringComparison.Ordinal); // strip trailing '>'
		if (!flag) {
			contentId = StringUtil.SubstringRange(contentId, 0, contentId.Length - 1);
		}

		// The first certificate with the same content id receives the data; if none matches, code
		// 508 is raised.
		for (int i = 0; i < certificates.Count; ++i) {
			CemCertificate certificate = (CemCertificate) certificates[i];
			flag = !StringUtil.AreEqual(contentId, certificate.GetContentId());
			if (!flag) {
				certificate.LoadFromP7b(data, storeFile);
				return;
			}
		}

		throw new PgpException(508, "CEM Error: The certificate's ContentId cannot be found in the CEM XML. ContentId=" + contentId);
	}

	private void ReadRequest(SoapDocument document)
	{
		document.ReadAttribute("/EDIINTCertificateExchangeRequest", "requestId", requestId);
		document.ReadValue("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/Name", partnerName);
		document.ReadValue("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/MessageOriginated", messageOriginated);
		string path = "/EDIINTCertificateExchangeRequest";
		bool flag = !document.HasPath(path);
		if (!flag) {
			document.SetCurrent(path);
			int count = document.ChildCount();
			// Only direct TrustRequest children are used. Each one's source text is cut out and
			// parsed by a new certificate created without a generated id, so its content id comes
			// from the XML.
			for (int i = 0; i < count; ++i) {
				XmlElement element = (XmlElement) document.Children()[i];
				string name = element.GetName();
				bool skip = !StringUtil.AreEqual(name, "TrustRequest");
				if (!skip) {
					string xml = document.GetSourceText(element.Start, element.End);
					certificates.Add(new CemCertificate(false));
					CemCertificate certificate = (CemCertificate) certificates[certificates.Count - 1];
					certificate.ParseTrustRequest(xml);
				}
			}
		}
	}

	private void ReadResponse(SoapDocument document)
	{
		document.ReadAttribute("/EDIINTCertificateExchangeResponse", "requestId", requestId);
		document.ReadValue("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/Name", partnerName);
		document.ReadValue("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/MessageOriginated", messageOriginated);
		string path = "/EDIINTCertificateExchangeResponse";
		bool flag = !document.HasPath(path);
		if (!flag) {
			document.SetCurrent(path);
			int count = document.ChildCount();
			// Works like ReadRequest, but collects TrustResponse children and parses them as
			// responses.
			for (int i = 0; i < count; ++i) {
				XmlElement element = (XmlElement) document.Children()[i];
				string name = element.GetName();
				bool skip = !StringUtil.AreEqual(name, "TrustResponse");
				if (!skip) {
					string xml = document.GetSourceText(element.Start, element.End);
					certificates.Add(new CemCertificate(false));
					CemCertificate certificate = (CemCertificate) certificates[certificates.Count - 1];
					certificate.ParseTrustResponse(xml);
				}
			}
		}
	}

	private string GetMessageOriginated()
	{
		DateFormatter formatter;
		string timestamp, result;
		bool flag = !(messageOriginated.GetLength() == 0);
		if (!flag) {
			formatter = new DateFormatter();
			// The value is generated once and stored in messageOriginated, so every later build
			// reuses the same timestamp.
			timestamp = formatter.Format("") + formatter.GetTimeZone();
			messageOriginated.SetText(timestamp);
			result = messageOriginated.GetText();
		} else {
			result = messageOriginated.GetText();
		}

		return result;
	}

	public static string CreateDefaultId()
	{
		// Used for request ids and, with a .p7b suffix, for new certificate content ids.
		string result = StringUtil.NewId();
		return result;
	}

}
}
