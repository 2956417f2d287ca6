/*
 * Lists the customization ids of one type, then fetches the full records through getList calls of
 * at most 25 references each. The first exchange sends getCustomizationId and parses the reply
 * with StartParsing, leaving the matched elements on the handler. The loop takes those elements
 * from the front and writes a baseRef for each into refs. It passes each element's internalId and
 * scriptId to idMap and hands the map to config under "internalidmap" before every getList call.
 * Each batch reuses EnvelopeBuilder and gets a fresh SearchResultHandler for its reply.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetCustomizationsRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); //required
      RequireField("customizationtype"); //required

      // This is a synchronous request.
      Initialize();

      // The token check is made once, before any batching. When it is true, each getList batch
      // passes BuildTokenPassport output to C before the operation name changes.
      bool useToken = RequestBase.HasTokenCredentials(aek);

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getCustomizationId");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      if (StringUtil.Ot(config.nn("accountid"))) {
        throw (ErrorMessages2.CreateException("GetAllCustomizations", "An account must be specified in order to login to NetSuite.",  new object[] { }));
      }

      String body = "" +
                    "    <platformMsgs:getCustomizationId>\r\n" +
                    "      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n" +
                    "      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n" +
                    "    </platformMsgs:getCustomizationId>\r\n";

      EnvelopeBuilder.J(String.Format(body,
                StringUtil.Oi(config.nn("customizationtype")),
                (StringUtil.yV(config.nn("includeinactives"), false) ? "True" : "False")));

      EnvelopeBuilder.p(this.GetPortUrl());
      String response = EnvelopeBuilder.u();

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");

      SearchResultHandler handler = new SearchResultHandler(config);
      // StartParsing with false is used here instead of Start, and the matched elements are read
      // back through GetResultElements to drive the batching below.
      handler.StartParsing(response, recordPaths, null, false);

      PathTracker refs = new PathTracker();

      int i;
      ElementCollection elements = handler.GetResultElements();
      LookupTable<String,String> idMap = new LookupTable<String,String>();

      // Each outer pass builds and sends one batch. The inner loop runs at most 25 times, always
      // reading element 0 through T and then calling A(0). Setting i to 25 when M returns 0 ends a
      // pass early.
      while (elements.M() > 0) {
        for (i = 0; i < 25; i++) {
          PathNode node = (PathNode) elements.T(0);
          idMap.J(node.Attributes.w("internalId"), node.Attributes.w("scriptId"));
          // Each ref carries the element's internalId and scriptId, or empty text where Ot reports
          // true, plus the configured customization type as its type attribute.
          refs.FX(String.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:CustomizationRef\" internalId=\"{0}\" scriptId=\"{1}\" type=\"{2}\"/>\r\n",
              (StringUtil.Ot(node.Attributes.w("internalId")) ? "" : node.Attributes.w("internalId")),
              (StringUtil.Ot(node.Attributes.w("scriptId")) ? "" : node.Attributes.w("scriptId")),
              (StringUtil.Ot(config.nn("customizationtype")) ? "" : config.nn("customizationtype"))));
          elements.A(0);
          if (elements.M() == 0) {
            i = 25;
          }
        }
        // idMap is created once before the loop, so the same instance is handed to qD on every
        // pass.
        config.qD("internalidmap", idMap);
        if (useToken) {
          String passport = "";
          passport = BuildTokenPassport();
          EnvelopeBuilder.C(passport);
        }
        // The envelope from the first call is reused with the operation switched to getList, and
        // the port URL is set again before u.
        EnvelopeBuilder.s("getList");
        String listBody = "    <platformMsgs:getList>\r\n" + refs.ToString() + "    </platformMsgs:getList>";
        EnvelopeBuilder.J(listBody);
        EnvelopeBuilder.p(this.GetPortUrl());
        response = EnvelopeBuilder.u();
        // recordPaths.f(0) runs before the getList record path is added. A new SearchResultHandler
        // is made so each batch's reply gets a handler of its own.
        recordPaths.f(0);
        recordPaths.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");
        handler = new SearchResultHandler(config);
        handler.Start(response, recordPaths);
        // refs.f(0) runs after each batch is sent and before the next pass writes its references.
        refs.f(0);
      }
    }
  }
}
