/*
 * Requests consolidated exchange rates using a filter supplied as raw XML in
 * "consolidatedexchangeratefilter", then parses the rate list from the returned string. Settings
 * are checked, the envelope gets the preferences header, and the account check runs before the
 * body is written. Status details are read from inside each rate element. Error collection is
 * configured only when "pusherrors" has a value.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetConsolidatedExchangeRateRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); // required
      // RequireIndexedValue is given index 0, so a first filter entry must exist.
      RequireIndexedValue("consolidatedexchangeratefilter", 0); // required

      // This call is synchronous.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getConsolidatedExchangeRate");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      String header = EnvelopeBuilder.J();
      header = header + BuildPreferences(config);
      EnvelopeBuilder.C(header);

      if (StringUtil.Ot(config.nn("accountid"))) {
        throw (ErrorMessages2.CreateException("GetConsolidatedExchangeRate", "An account must be specified in order to login to NetSuite.",  new object[] { }));
      }

      PathTracker body = new PathTracker();
      body.FX(String.Format("    <getConsolidatedExchangeRate xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", config.nn("nsversion")));
      // The filter text is appended as it stands, followed by a line break, so it must already be
      // well-formed XML for this operation.
      body.FX(config.nn("consolidatedexchangeratefilter") + "\r\n");
      body.FX("    </getConsolidatedExchangeRate>\r\n");
      EnvelopeBuilder.J(body.ToString());
      EnvelopeBuilder.p(this.GetPortUrl());
      String response = EnvelopeBuilder.u();

      SearchResultHandler handler = new SearchResultHandler(config);

      bool pushErrors = false;
      if (!StringUtil.Ot(config.nn("pusherrors"))) {
        pushErrors = StringUtil.yV(config.nn("pusherrors"), false);
        handler.SetCollectErrors(pushErrors);
      }

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getconsolidatedexchangerateresponse/getconsolidatedexchangerateresult/consolidatedexchangeratelist/consolidatedexchangerate");

      ItemList2<String> statusPaths = new ItemList2<String>();
      // Status details are looked up beneath each consolidatedExchangeRate element, one level
      // below the record path itself.
      statusPaths.Add("/envelope/body/getconsolidatedexchangerateresponse/getconsolidatedexchangerateresult/consolidatedexchangeratelist/consolidatedexchangerate/status/statusdetail");

      ItemList2<String> pagingPaths = new ItemList2<String>();
      pagingPaths.Add("/envelope/body/getconsolidatedexchangerateresponse/getconsolidatedexchangerateresult/consolidatedexchangeratelist/consolidatedexchangerate");

      // The paging path and the record path name the same element.
      handler.SetPagingPaths(pagingPaths);
      handler.SetStatusPaths(statusPaths);
      handler.Start(response, recordPaths);
    }
  }
}
