/*
 * Requests a page of a posting transaction summary, using required field XML, optional filter XML
 * and an optional operation id, then parses the summary list from the returned string. Fields,
 * filters and operation id are inserted as given, so they must already be XML for this operation.
 * There is no account check.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetPostingTransactionSummaryRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl");
      RequireField("fields");
      // A page index is required here, and unlike GetAsyncResultRequest no default page is
      // supplied.
      RequireField("pageindex");

      // filters are optional.
      String filters = "";
      if (!StringUtil.Ot(config.nn("filters"))) {
        // The element name written here is spelled "filters", and any change to it alters what the
        // service receives.
        filters = "      <platformCore:filters>\r\n" + config.nn("filters") + "      </platformCore:filters>\r\n";
      }

      // This call is synchronous.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getPostingTransactionSummary");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      String header = EnvelopeBuilder.J();
      header = header + BuildPreferences(config);
      EnvelopeBuilder.C(header);

      // The operationId element is written only when Ot reports false for this value.
      String operationId = config.nn("operationid");
      // Body element order is fields, then filters, pageIndex and operationId.
      String body = "" +
                    "    <platformMsgs:getPostingTransactionSummary>\r\n" +
                    "      <platformCore:fields>\r\n" + config.nn("fields") + "      </platformCore:fields>\r\n" +
                    filters +
                    "      <platformMsgs:pageIndex>" + config.nn("pageIndex") + "</platformMsgs:pageIndex>\r\n" +
                    ((StringUtil.Ot(operationId)) ? "" : "      <platformMsgs:operationId>" + operationId + "</platformMsgs:operationId>\r\n") +
                    "    </platformMsgs:getPostingTransactionSummary>";
      EnvelopeBuilder.J(body);
      EnvelopeBuilder.p(this.GetPortUrl());
      String response = EnvelopeBuilder.u();

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getpostingtransactionsummaryresponse/getpostingtransactionsummaryresult/postingtransactionsummarylist/postingtransactionsummary");

      SearchResultHandler handler = new SearchResultHandler(config);

      // The same result prefix and disabled search id are used as in the budget exchange rate
      // call.
      handler.SetResultPathPrefix("/envelope/body/getpostingtransactionsummaryresponse/getpostingtransactionsummaryresult/");
      handler.SetIncludeSearchId(false);
      handler.Start(response, recordPaths);
    }
  }
}
