/*
 * Supplies the shared pieces for building and handling Marketo SOAP calls. These are an envelope
 * carrying a signed authentication header, parsing of "name<op>value" filter text, column mapping
 * from context entries, and turning a SOAP fault response into an exception. The class extends
 * CertificateValidator, so the same object also makes the certificate decision. UserId and
 * EncryptionKey must be set before BuildEnvelope is called, because every call rebuilds the
 * header.
 */
using          MarketoConnector;
using          System;
namespace MarketoConnector
{
	internal class SoapRequestBuilder : CertificateValidator
	{
		protected internal ExecutionContext Context2;

		protected internal HttpRequestClient SoapClient;

		protected internal JsonResponse FaultData;

		protected internal bool FaultReported;

		protected internal string UserId;

		protected internal string EncryptionKey;

		public static string NamespaceDeclaration = "<ns name=http://www.melmetro.com/ns?MarketoOps/v1/>";

		protected internal ParameterMap<string, string> BuildColumnMap(ExecutionContext context)
		{
			ParameterMap<string, string> columnMap = new ParameterMap<string, string>();
			// Entries are paired by index, so colAPIName i maps to the lower-cased colName i, and
			// the map is keyed by API name.
			for (int i = 0; i < context.DW("colAPIName"); i++)
			{
				columnMap.j(context.BD("colAPIName", i), context.BD("colName", i).ToLower());
			}
			return columnMap;
		}

		public string BuildEnvelope(string body)
		{
			StringAccumulator envelope = new StringAccumulator();
			envelope.fD("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			envelope.fD("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ns1=\"http://www.marketo.com/mktows/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
			envelope.fD(BuildSecurityHeader());
			envelope.fD("<SOAP-ENV:Body>");
			envelope.fD(body);
			envelope.fD("</SOAP-ENV:Body>");
			envelope.fD("</SOAP-ENV:Envelope>");
			string result = envelope.ToString();
			return result;
		}

		public string BuildSecurityHeader()
		{
			// Both credentials are checked first, so a missing one fails before any header text is
			// produced.
			if (StringSplitter.uV(UserId))
			{
				throw new ConnectorException("MarketoOps", "UserID must be set.");
			}
			if (StringSplitter.uV(EncryptionKey))
			{
				throw new ConnectorException("MarketoOps", "EncryptionKey must be set.");
			}
			StringAccumulator header = new StringAccumulator();
			DateParser dateParser = DateParser.d();
			// The same timestamp string feeds both the signature input and the requestTimestamp
			// element, so the two always agree within one header.
			string timestamp = dateParser.Lf("");
			SignatureBuilder signature = new SignatureBuilder();
			signature.h(11);
			signature.w(true);
			signature.V(timestamp + UserId);
			signature.R(EncryptionKey);
			signature.I();
			header.fD("<SOAP-ENV:Header>");
			header.fD("<ns1:AuthenticationHeader>");
			header.fD("<mktowsUserId>").fD(UserId).fD("</mktowsUserId>");
			header.fD("<requestSignature>");
			header.fD(StringSplitter.LD(signature.j()));
			header.fD("</requestSignature>");
			header.fD("<requestTimestamp>").fD(timestamp).fD("</requestTimestamp>");
			header.fD("</ns1:AuthenticationHeader>");
			header.fD("</SOAP-ENV:Header>");
			string result = header.ToString();
			return result;
		}

		protected internal void ParseColumnSpec(string spec, ParameterMap<string, string> values, ParameterMap<string, string> operators)
		{
			// Repeated names are joined with "|": "Email<EQ>a;Email<NE>b" gives values Email="a|b"
			// and operators Email="EQ|NE". Every part needs "<" before ">" or Substring throws,
			// and a null operators map collects values only.
			string[] parts = StringSplitter.S(spec, true, ";");
			foreach (string part in parts)
			{
				int operatorStart = part.IndexOf('<');
				int operatorEnd = part.IndexOf('>');
				string name = part.Substring(0, operatorStart);
				if (values.Contains(name))
				{
					if (operators != null)
					{
						operators.j(name, operators.A(name) + "|" + part.Substring(operatorStart + 1, operatorEnd - (operatorStart + 1)));
					}
					values.j(name, values.A(name) + "|" + part.Substring(operatorEnd + 1));
				}
				else
				{
					if (operators != null)
					{
						operators.j(name, part.Substring(operatorStart + 1, operatorEnd - (operatorStart + 1)));
					}
					values.j(name, part.Substring(operatorEnd + 1));
				}
			}
		}

		protected internal void ThrowFault(ISoapHandler handler, ConnectorException error, string response, string operationName)
		{
			// This method always throws; FaultReported is set before the response is parsed and
			// stays set afterwards.
			FaultReported = true;
			ReportWriter writer = new ReportWriter(Context2);
			writer.n(handler);
			writer.d((JsonPathMap)null, "/Envelope/Body/Fault", true);
			writer.Q(response);
			writer.u();
			// The message prefers the service-exception detail, then the SOAP faultstring, and
			// otherwise falls back to the original error text plus the response.
			if (FaultData == null)
			{
				throw new ConnectorException(operationName, error.d() + ":" + StringSplitter.uX(response));
			}
			if (!StringSplitter.uV(FaultData.CG("detail_serviceException_message")))
			{
				throw new ConnectorException(operationName, FaultData.CG("detail_serviceException_code") + ":" + FaultData.CG("detail_serviceException_message"));
			}
			if (!StringSplitter.uV(FaultData.CG("faultstring")))
			{
				throw new ConnectorException(operationName, FaultData.CG("faultcode") + ":" + FaultData.CG("faultstring"));
			}
			throw new ConnectorException(operationName, error.d() + ":" + StringSplitter.uX(response));
		}

		protected internal string EncryptValue(string key, string value)
		{
			Encryptor encryptor = new Encryptor();
			encryptor.Y(true);
			encryptor.YY(key);
			// When encryptor.Ye(value) is false, an empty string is returned instead of throwing.
			if (encryptor.Ye(value))
			{
				encryptor.u(value);
				return StringSplitter.Y(encryptor.h(), "");
			}
			return "";
		}

		/// <summary>
		/// Joins the map's keys with commas, for example "a,b"; an empty map gives "".
		/// </summary>
		protected internal string JoinKeys(ParameterMap<string, string> map)
		{
			string text = "";
			KeyEnumerator keys = map.Q();
			while (keys.Cx())
			{
				string key = (string)keys.CU();
				if (text.Length > 0)
				{
					text += ",";
				}
				text += key;
			}
			return text;
		}

		/// <summary>
		/// Only ASCII letters count; accented letters and digits return false.
		/// </summary>
		public bool IsLetter(char value)
		{
			if (value >= 'a' && value <= 'z')
			{
				return true;
			}
			if (value >= 'A' && value <= 'Z')
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// An empty string returns true.
		/// </summary>
		public bool IsLetters(string value)
		{
			for (int i = 0; i < value.Length; i++)
			{
				if (!IsLetter(value[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
