/*
 * Fetches one page of results for the asynchronous job named by "jobid" and parses the write
 * responses it returns. After the required settings are checked, the envelope is built as in the
 * sibling calls, and u returns the whole reply as a string, which a SearchResultHandler then
 * walks. Record, status and paging paths all point into getAsyncResultResponse. Status details sit
 * beside asyncResult rather than inside it.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetAsyncResultRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); // required
      RequireField("jobid"); // required

      // The page index falls back to "1" when Ot reports true for the supplied value, so a caller
      // that leaves it out gets the first page.
      String pageIndex = config.nn("pageindex");
      if (StringUtil.Ot(pageIndex)) {
        pageIndex = "1";
      }

      // This call is synchronous.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getAsyncResult");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      String header = EnvelopeBuilder.J();
      header = header + BuildPreferences(config);
      EnvelopeBuilder.C(header);

      if (StringUtil.Ot(config.nn("accountid"))) {
        throw (ErrorMessages2.CreateException("GetAsyncResults", "An account must be specified in order to login to NetSuite.",  new object[] { }));
      }

      PathTracker body = new PathTracker();
      body.FX(String.Format("    <getAsyncResult xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", config.nn("nsversion")));
      body.FX(String.Format("      <jobId>{0}</jobId>\r\n", config.nn("jobid")));
      body.FX(String.Format("      <pageIndex>{0}</pageIndex>\r\n", pageIndex));
      body.FX("    </getAsyncResult>\r\n");
      EnvelopeBuilder.J(body.ToString());
      EnvelopeBuilder.p(this.GetPortUrl());
      String response = EnvelopeBuilder.u();

      SearchResultHandler handler = new SearchResultHandler(config);

      // SetCollectErrors is called only when "pusherrors" has a value. Otherwise the handler is
      // left as constructed.
      bool pushErrors = false;
      if (!StringUtil.Ot(config.nn("pusherrors"))) {
        pushErrors = StringUtil.yV(config.nn("pusherrors"), false);
        handler.SetCollectErrors(pushErrors);
      }

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");

      ItemList2<String> statusPaths = new ItemList2<String>();
      statusPaths.Add("/envelope/body/getasyncresultresponse/status/statusdetail");

      ItemList2<String> pagingPaths = new ItemList2<String>();
      // Paging uses the same writeResponse path as the records.
      pagingPaths.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");

      // Paging and status paths are set before Start, which receives the response string and the
      // record paths.
      handler.SetPagingPaths(pagingPaths);
      handler.SetStatusPaths(statusPaths);
      handler.Start(response, recordPaths);
    }
  }
}
