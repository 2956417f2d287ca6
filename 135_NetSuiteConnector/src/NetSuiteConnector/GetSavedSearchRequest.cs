/*
 * Lists the saved searches of one search type and parses the recordRef entries from the returned
 * string. The search type has its leading slice lowercased before it is written into the body.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetSavedSearchRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); // required
      RequireField("searchtype"); // required

      String searchType = config.nn("searchtype");
      // ToLower is applied only to the first slice from TextSlicer.l. The second slice, from
      // position 1 to the length, is appended unchanged.
      searchType = TextSlicer.l(searchType, 0, 1).ToLower() + TextSlicer.l(searchType, 1, searchType.Length);

      // This is a synchronous request.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getSavedSearch");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      if (StringUtil.Ot(config.nn("accountid"))) {
        throw (ErrorMessages2.CreateException("GetSavedSearch", "An account must be specified in order to login to NetSuite.",  new object[] { }));
      }

      String body = "" +
                    "    <getSavedSearch xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
                    "      <record searchType=\"{1}\"/>\r\n" +
                    "    </getSavedSearch>\r\n";

      // The version fills the namespace, and searchType goes through Oi before it fills the
      // searchType attribute.
      EnvelopeBuilder.J(String.Format(body,
                config.nn("nsversion"),
                StringUtil.Oi(searchType)));

      EnvelopeBuilder.p(this.GetPortUrl());
      String response = EnvelopeBuilder.u();

      SearchResultHandler handler = new SearchResultHandler(config);

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getsavedsearchresponse/getsavedsearchresult/recordreflist/recordref");

      handler.Start(response, recordPaths);
    }
  }
}
