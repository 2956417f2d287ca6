/*
 * Asks QuickBooks which qbXML versions it supports. It sends a fixed HostQuery request at version
 * 6.0 through HostQueryMessage and reads the first collected response. GetSupportedVersion swaps
 * maxresults, rawxml and objecttype in the caller's data for the query, then puts the earlier
 * values back.
 */
using rsb;

namespace QbXmlRequests {
	//The procedure class for getqbxmlversion.
	internal class VersionDetector : IResponseSink {
		ResultList responses = new ResultList();

	    public VersionDetector() {
        }
		
		public string GetSupportedVersion(RequestContext context, ResponseData data) {
			string maxResults = data.TK("maxresults");
			data.EB("maxresults", "");

			string request = "<?xml version=\"1.0\" ?><?qbxml version=\"6.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><HostQueryRq/></QBXMLMsgsRq></QBXML>";
			string rawXml = data.TK("rawxml");
			string objectType = data.TK("objecttype");
			data.EB("rawxml", request);
			data.EB("objecttype", "List");
			((RequestProcessor)(object) context).Iu((IRequestProcessor)(object)new HostQueryMessage(), data, this);
			data.EB("rawxml", rawXml);
			data.EB("objecttype", objectType);
			data.EB("maxresults", maxResults);
			if (responses.L() > 0) {
				ResponseData response = (ResponseData)(responses.A(0));
				int index = response.Tz("");
				if (index > -1) {
					return response.EW("supportedqbxmlversion", index - 1);
				}
			}
			// '8.0' is returned when no response arrived or the version index is negative.
			return "8.0";
		}
		public void CollectResult(ResponseData data) {
			responses.Add(data);
		}
	}
}
