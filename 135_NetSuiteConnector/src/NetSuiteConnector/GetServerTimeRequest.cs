/*
 * Asks NetSuite for its server time and parses the getServerTimeResult element from the returned
 * string. The envelope follows the usual sequence without a preferences header. The body is a
 * single self-closing element carrying the versioned namespace.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetServerTimeRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl");

      //this is a synchronous request.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getServerTime");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      // When Ot reports true for the account value, the exception is thrown before the body is
      // written and before u is called.
      if (StringUtil.Ot(config.nn("accountid"))) {
        throw (ErrorMessages2.CreateException("GetServerTime", "An account must be specified in order to login to NetSuite.",  new object[] { }));
      }

      String body =
                    "    <getServerTime xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\"/>\r\n";
      EnvelopeBuilder.J(String.Format(body,
                config.nn("nsversion")));

      EnvelopeBuilder.p(this.GetPortUrl());
      String response = EnvelopeBuilder.u();

      SearchResultHandler handler = new SearchResultHandler(config);

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getservertimeresponse/getservertimeresult");

      handler.Start(response, recordPaths);
    }
  }
}
