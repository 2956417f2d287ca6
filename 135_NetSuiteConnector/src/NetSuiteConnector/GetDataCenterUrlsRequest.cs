/*
 * Asks NetSuite for the data center URLs of the account in "accountid" and parses the
 * dataCenterUrls element from the returned string. It uses SetupEnvelope(false) instead of the
 * RequireField and Initialize sequence. It posts to a fixed web services host rather than the port
 * URL, so no "webservicesurl" setting is required.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetDataCenterUrlsRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      this.SetupEnvelope(false); //getDataCenterUrl will run syncrhonously

      EnvelopeBuilder.s("getDataCenterUrls");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      // The account value is both checked here and written into the body, so this check guards the
      // call's only request input.
      if (StringUtil.Ot(config.nn("accountid"))) {
        throw (ErrorMessages2.CreateException("GetDataCenterUrls", "An account must be specified in order to login to NetSuite.",  new object[] { }));
      }

      String body =
                    "    <getDataCenterUrls xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
                    "      <account>{1}</account>\r\n" +
                    "    </getDataCenterUrls>\r\n";

      // The version fills the namespace, and the account id goes through Oi before it is placed in
      // the account element.
      EnvelopeBuilder.J(String.Format(body,
                config.nn("nsversion"),
                StringUtil.Oi(config.nn("accountid"))));

      EnvelopeBuilder.p("https://webservices.netsuite.com");
      String response = EnvelopeBuilder.u();

      SearchResultHandler handler = new SearchResultHandler(config);

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getdatacenterurlsresponse/getdatacenterurlsresult/datacenterurls");

      handler.Start(response, recordPaths);
    }
  }
}
