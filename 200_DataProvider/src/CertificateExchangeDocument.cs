/*
 * Builds and parses the XML of an EDIINT certificate exchange message, either a request or a
 * response, keeping its request id, AS2 partner name, message-originated text and a list of
 * CertificateTrustMessage entries. The two build methods write the shared header and then each
 * entry's trust fragment, passing doEncode to every entry. ParseDocument detects the root, reads
 * the header fields and appends one entry per trust element; ImportCertificate then hands P7B
 * bytes to the entry whose content id matches. The request id and the originated text are
 * generated on first use when nothing was set or parsed.
 */
using System;

namespace DataProvider
{
	/// <summary>
	///
	/// Certificate Exchange Message.
	///
	/// </summary>
	internal sealed class CertificateExchangeDocument
	{
		//=========================================================
		// Class fields
		//=========================================================

		private const int msgTypeUndefined = 0;
		/// <summary>
		/// Return values of ParseDocument: 1 when the request root is found, 2 for the response
		/// root and 0 when neither is.
		/// </summary>
		private const int msgTypeCEMRqst = 1;
		private const int msgTypeCEMRspns = 2;

		private TextBuilder requestId = new TextBuilder();
		private TextBuilder AS2Identifier = new TextBuilder();
		private TextBuilder AS2Identifier2 = new TextBuilder();
		private ItemList CEMList = new ItemList();
		/// <summary>
		/// Returned by IsRequest and passed to every entry's build method; when true, an entry
		/// rewrites its issuer name with NormalizeIssuerName before writing it.
		/// </summary>
		private bool doEncode = true;


		//=========================================================
		// Properties
		//=========================================================

		//************************************************
		public string GetRequestId()
		{
			// GenerateId is consulted only when x() reports 0, so a parsed or earlier id is not
			// replaced here.
			if (requestId.x() == 0)
			{
				requestId.C(GenerateId());
			}

			string s = requestId.E();
			return s;
		}


		//************************************************
		public ItemList GetEntries()
		{
			// The field itself is returned, so entries a caller adds to this list are the ones
			// both build methods write and ImportCertificate searches.
			ItemList a = CEMList;
			return a;
		}


		//************************************************
		public bool IsRequest()
		{
			bool b = doEncode;
			return b;
		}


		//************************************************
		public void SetTradingPartnerName(string v)
		{
			AS2Identifier.C(v);
		}


		//************************************************
		public void SetIsRequest(bool b)
		{
			doEncode = b;
		}


		//=========================================================
		// Create CEM requests
		//=========================================================

		//************************************************
		public string BuildRequestXml()
		{
			TextBuilder2 sb = new TextBuilder2();

			sb.byu("<?xml version=\"1.0\" standalone=\"yes\"?>\r\n");
			sb.byu("<EDIINTCertificateExchangeRequest\r\n");
			sb.byu("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
			sb.byu("");
			sb.byu("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
			// The request id and partner name go through SecurityElement.Escape, which replaces
			// XML special characters; the originated text and entry fragments are written as they
			// are.
			sb.byu("   requestId=\"" + System.Security.SecurityElement.Escape(GetRequestId()) + "\">\r\n");
			sb.byu("  <TradingPartnerInfo>\r\n");
			sb.byu("    <Name qualifier=\"AS2\">" + System.Security.SecurityElement.Escape(AS2Identifier.E()) + "</Name>\r\n");
			sb.byu("    <MessageOriginated>\r\n");
			sb.byu("      " + GetMessageOriginated() + "\r\n");
			sb.byu("    </MessageOriginated>\r\n");
			sb.byu("  </TradingPartnerInfo>\r\n");


			for (int i = 0; i < CEMList.Count; i++)
			{
				// Every item must be a CertificateTrustMessage or the cast throws; each
				// BuildTrustRequest also reloads certificate details and can throw
				// ArchiveException 508.
				sb.byu(((CertificateTrustMessage)CEMList[i]).BuildTrustRequest(doEncode));
			}


			sb.byu("</EDIINTCertificateExchangeRequest>");

			string s = sb.d();
			return s;
		}


		//************************************************
		public string BuildResponseXml()
		{
			TextBuilder2 sb = new TextBuilder2();

			sb.byu("<?xml version=\"1.0\"?>\r\n");
			sb.byu("<EDIINTCertificateExchangeResponse\r\n");
			sb.byu("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
			sb.byu("");
			sb.byu("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
			sb.byu("   requestId=\"" + System.Security.SecurityElement.Escape(GetRequestId()) + "\">\r\n");
			sb.byu("  <TradingPartnerInfo>\r\n");
			sb.byu("    <Name qualifier=\"AS2\">" + System.Security.SecurityElement.Escape(AS2Identifier.E()) + "</Name>\r\n");
			sb.byu("    <MessageOriginated>\r\n");
			sb.byu("      " + GetMessageOriginated() + "\r\n");
			sb.byu("    </MessageOriginated>\r\n");
			sb.byu("  </TradingPartnerInfo>\r\n");

			for (int i = 0; i < CEMList.Count; i++)
			{
				sb.byu(((CertificateTrustMessage)CEMList[i]).BuildTrustResponse(doEncode));
			}

			sb.byu("</EDIINTCertificateExchangeResponse>\r\n");

			string s = sb.d();
			return s;
		}


		//************************************************
		public int ParseDocument(string s)
		{
			MarkupParser x;

			x = new MarkupParser(null, new object());
			x.SetBuildDom(true);
			x.WriteRawText(s);

			// The request root is tested first; a document with neither root returns 0 and reads
			// nothing. Entries are appended without clearing CEMList, so a second parse adds to
			// the first.
			if (x.IsNodeAvailable("/EDIINTCertificateExchangeRequest"))
			{
				ParseRequest(x);
				return msgTypeCEMRqst;
			}

			if (x.IsNodeAvailable("/EDIINTCertificateExchangeResponse"))
			{
				ParseResponse(x);
				return msgTypeCEMRspns;
			}

			return msgTypeUndefined;
		}


		//=========================================================
		// P7B file methods
		//=========================================================

		//************************************************
		public void ImportCertificate(string s, byte[] b, string cp)
		{
			// The id is changed through ss when it begins with '<' and through yN when it ends
			// with '>' before being compared.
			if (s.StartsWith("<", System.StringComparison.Ordinal))
				s = StringHelper.ss(s, 1);

			if (s.EndsWith(">", System.StringComparison.Ordinal))
				s = StringHelper.yN(s, 0, s.Length - 1);

			for (int i = 0; i < CEMList.Count; i++)
			{
				CertificateTrustMessage o = (CertificateTrustMessage)CEMList[i];

				// The first entry whose content id sj accepts receives the bytes and cp, and later
				// entries are not tried; no match ends in ArchiveException 508 naming the id.
				if (StringHelper.sj(s, o.ReadContentId()))
				{
					o.MatchCertificate(b, cp);
					return;
				}
			}

			throw new ArchiveException(508, "CEM Error: The certificate's ContentId" +
				" cannot be found in the CEM XML. ContentId=" + s);
		}


		//=========================================================
		// Private Methods
		//=========================================================

		//************************************************
		private void ParseRequest(MarkupParser x)
		{
			x.ReadAttribute("/EDIINTCertificateExchangeRequest", "requestId", requestId);

			x.ReadNodeValue("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/Name",
				AS2Identifier);
			x.ReadNodeValue("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/MessageOriginated",
				AS2Identifier2);

			// Repeatable
			string tag = "/EDIINTCertificateExchangeRequest";
			int cnt;

			if (x.IsNodeAvailable(tag))
			{
				x.ValidateXPath(tag);
				cnt = x.GetNodeDepth();
				for (int i = 0; i < cnt; i++)
				{
					// Only children named TrustRequest are used; each one's source text from
					// GetRange goes to a new entry created with false, so no content id is
					// generated and the parsed CertificateContentID is used instead.
					ElementDefinition o2 = (ElementDefinition)x.GetChildNodes()[i];
					string tagName = o2.bDG();
					if (StringHelper.sj(tagName, "TrustRequest"))
					{
						string tagValue = x.GetRange(o2.u, o2.b);
						CEMList.Add(new CertificateTrustMessage(false));
						CertificateTrustMessage o = (CertificateTrustMessage)CEMList[CEMList.Count - 1];
						o.ParseTrustRequest(tagValue);
					}
				}
			}
		}


		//************************************************
		private void ParseResponse(MarkupParser x)
		{
			x.ReadAttribute("/EDIINTCertificateExchangeResponse", "requestId", requestId);

			x.ReadNodeValue("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/Name",
				AS2Identifier);
			x.ReadNodeValue("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/MessageOriginated",
				AS2Identifier2);

			string tag = "/EDIINTCertificateExchangeResponse";
			int cnt;

			if (x.IsNodeAvailable(tag))
			{
				x.ValidateXPath(tag);
				cnt = x.GetNodeDepth();
				for (int i = 0; i < cnt; i++)
				{
					ElementDefinition o2 = (ElementDefinition)x.GetChildNodes()[i];
					string tagName = o2.bDG();
					if (StringHelper.sj(tagName, "TrustResponse"))
					{
						string tagValue = x.GetRange(o2.u, o2.b);
						// As in ParseRequest, but for TrustResponse children, which carry no
						// content id; InitMissingCertificateInfo generates one when a response is
						// built later.
						CEMList.Add(new CertificateTrustMessage(false));
						CertificateTrustMessage o = (CertificateTrustMessage)CEMList[CEMList.Count - 1];
						o.ParseTrustResponse(tagValue);
					}
				}
			}
		}


		//=========================================================
		// Additional Methods
		//=========================================================

		//************************************************
		private string GetMessageOriginated()
		{
			// Without a parsed or earlier value, the current FlexibleDate's Format("") output
			// followed by its UtcOffsetText is stored.
			if (AS2Identifier2.x() == 0)
			{
				FlexibleDate date = new FlexibleDate();
				string s = date.Format("") + date.UtcOffsetText();
				AS2Identifier2.C(s);
			}

			return AS2Identifier2.E();
		}


		//************************************************
		public static string GenerateId()
		{
			// Used for the request id and for entry content ids; the CertificateTrustMessage
			// constructor appends ".p7b" to the latter.
			string s = StringHelper.E();
			return s;
		}

	}  // CEM class
} // Namespace
