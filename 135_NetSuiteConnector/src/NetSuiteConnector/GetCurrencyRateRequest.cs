/*
 * Requests currency rates using filter XML from the "currencyratefilter" setting and parses the
 * rate list from the returned string. The flow matches the consolidated-rate request: check
 * settings, call Initialize, set the service URL, operation and namespace, add the preferences
 * header, check the account, and write the body. It then sets the port URL and calls u. A
 * SearchResultHandler reads records, per-record status details and paging from currencyRateList.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetCurrencyRateRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); // required
      // Index 0 must be present. The body uses the value nn returns for the same key.
      RequireIndexedValue("currencyratefilter", 0); // required

      // This call is synchronous.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getCurrencyRate");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      String header = EnvelopeBuilder.J();
      header = header + BuildPreferences(config);
      EnvelopeBuilder.C(header);

      if (StringUtil.Ot(config.nn("accountid"))) {
        throw (ErrorMessages2.CreateException("GetCurrencyRate", "An account must be specified in order to login to NetSuite.",  new object[] { }));
      }

      PathTracker body = new PathTracker();
      body.FX(String.Format("    <getCurrencyRate xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", config.nn("nsversion")));
      // The filter text does not pass through Oi, so it must already be XML suited to
      // getCurrencyRate.
      body.FX(config.nn("currencyratefilter") + "\r\n");
      body.FX("    </getCurrencyRate>\r\n");
      EnvelopeBuilder.J(body.ToString());
      EnvelopeBuilder.p(this.GetPortUrl());
      String response = EnvelopeBuilder.u();

      SearchResultHandler handler = new SearchResultHandler(config);

      // pushErrors is kept locally and is forwarded through SetCollectErrors only when the setting
      // has a value.
      bool pushErrors = false;
      if (!StringUtil.Ot(config.nn("pusherrors"))) {
        pushErrors = StringUtil.yV(config.nn("pusherrors"), false);
        handler.SetCollectErrors(pushErrors);
      }

      ItemList2<String> recordPaths = new ItemList2<String>();
      // The rate list sits under the result element, as in the consolidated-rate call.
      recordPaths.Add("/envelope/body/getcurrencyrateresponse/getcurrencyrateresult/currencyratelist/currencyrate");

      ItemList2<String> statusPaths = new ItemList2<String>();
      // Status paths end in status/statusDetail beneath each currencyRate record.
      statusPaths.Add("/envelope/body/getcurrencyrateresponse/getcurrencyrateresult/currencyratelist/currencyrate/status/statusdetail");

      ItemList2<String> pagingPaths = new ItemList2<String>();
      pagingPaths.Add("/envelope/body/getcurrencyrateresponse/getcurrencyrateresult/currencyratelist/currencyrate");

      // Paging and status paths are set before Start, which receives the response string.
      handler.SetPagingPaths(pagingPaths);
      handler.SetStatusPaths(statusPaths);
      handler.Start(response, recordPaths);
    }
  }
}
