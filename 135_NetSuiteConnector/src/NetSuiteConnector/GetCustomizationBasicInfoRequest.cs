/*
 * Sends a getCustomizationId call for one customization type and parses the returned customization
 * references. Unlike GetCustomizationsRequest, it stops there without fetching the full records,
 * and it adds no preferences header to the envelope.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetCustomizationBasicInfoRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); // required
      RequireField("customizationtype"); // required

      // This is a synchronous request.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getCustomizationId");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      if (StringUtil.Ot(config.nn("accountid"))) {
        throw (ErrorMessages2.CreateException("GetCustomizationBasicInformation", "An account must be specified in order to login to NetSuite.",  new object[] { }));
      }

      // The customization type fills the getCustomizationType attribute after Oi, and
      // includeInactives is written as literal True or False text.
      String body = "" +
                    "    <platformMsgs:getCustomizationId>\r\n" +
                    "      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n" +
                    "      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n" +
                    "    </platformMsgs:getCustomizationId>\r\n";

      // yV receives the "includeinactives" value with false as its second argument, and the
      // boolean it returns selects "True" or "False".
      EnvelopeBuilder.J(String.Format(body,
                StringUtil.Oi(config.nn("customizationtype")),
                (StringUtil.yV(config.nn("includeinactives"), false) ? "True" : "False")));

      EnvelopeBuilder.p(this.GetPortUrl());
      String response = EnvelopeBuilder.u();

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");

      SearchResultHandler handler = new SearchResultHandler(config);
      // Start receives the whole response string and the customizationRef path.
      handler.Start(response, recordPaths);
    }
  }
}
