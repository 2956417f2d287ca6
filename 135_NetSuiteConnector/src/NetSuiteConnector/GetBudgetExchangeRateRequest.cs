/*
 * Sends a getBudgetExchangeRate call with optional filter XML and parses the budget exchange rates
 * in the returned string. Only "webservicesurl" is required, and unlike most sibling calls there
 * is no account check before the body is built.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetBudgetExchangeRateRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); // required

      // filters are optional.
      string filters = "";
      // The filter value is placed between the operation tags as given, with no wrapper element
      // and no Oi call, so it must already be XML that this operation accepts.
      if (!StringUtil.Ot(config.nn("filters"))) {
        filters = config.nn("filters");
      }

      // This call is synchronous.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getBudgetExchangeRate");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      String header = EnvelopeBuilder.J();
      header = header + BuildPreferences(config);
      EnvelopeBuilder.C(header);

      String body = "" +
                    "    <platformMsgs:getBudgetExchangeRate>\r\n" + filters +
                    "    </platformMsgs:getBudgetExchangeRate>\r\n";
      EnvelopeBuilder.J(body);
      EnvelopeBuilder.p(this.GetPortUrl());
      String response = EnvelopeBuilder.u();

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getbudgetexchangerateresponse/getbudgetexchangerateresult/budgetexchangeratelist/budgetexchangerate");

      SearchResultHandler handler = new SearchResultHandler(config);
      // The result prefix and SetIncludeSearchId(false) are applied before Start, so they govern
      // every record parsed from this reply.
      handler.SetResultPathPrefix("/envelope/body/getbudgetexchangerateresponse/getbudgetexchangerateresult/");
      handler.SetIncludeSearchId(false);
      handler.Start(response, recordPaths);

    }
  }
}
