/*
 * Issues a NetSuite getAll call for the record type named by "recordtype" and streams the reply
 * into a result handler. Execute checks the required settings and calls Initialize. It then gives
 * EnvelopeBuilder the service URL, operation name, messages namespace, header plus preferences and
 * body, and finally the port URL. Elements under getAllResult/recordList/record go to a
 * SearchResultHandler wrapped in a SoapResponseHandler, and any fault that wrapper stored is
 * rethrown once the exchange returns.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetAllRequest : RequestBase, IRecordHandler {
    /// <summary>
    /// Returns an empty string, so this request contributes no header XML of its own.
    /// </summary>
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); // required
      RequireField("recordtype"); // required

      // This is a synchronous request.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getAll");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      String header = EnvelopeBuilder.J();
      header = header + BuildPreferences(config);
      EnvelopeBuilder.C(header);

      // When Ot reports true for the "accountid" value, the call stops here, after the header is
      // set but before any body is added.
      if (StringUtil.Ot(config.nn("accountid"))) {
        throw (ErrorMessages2.CreateException("GetAll", "An account must be specified in order to login to NetSuite.",  new object[] { }));
      }

      String body = "" +
                    "    <getAll xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
                    "      <record recordType=\"{1}\"/>\r\n" +
                    "    </getAll>\r\n";
      // Both {0} placeholders take the version value, so the body namespace matches the one given
      // to A. The record type goes through Oi first.
      EnvelopeBuilder.J(String.Format(body,
                config.nn("nsversion"),
                StringUtil.Oi(config.nn("recordtype"))));

      EnvelopeBuilder.p(this.GetPortUrl());
      SearchResultHandler handler = new SearchResultHandler(config);

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getallresponse/getallresult/recordlist/record");

      handler.SetResultPathPrefix("/envelope/body/getallresponse/getallresult/");

      if (!StringUtil.Ot(config.nn("pushexactnetsuiteaggregates"))) {
        handler.SetEmitRawFields(StringUtil.yV(config.nn("pushexactnetsuiteaggregates"), false));
      }

      if (!StringUtil.Ot(config.nn("printtags"))) {
        handler.SetResolveNamespaces(StringUtil.yV(config.nn("printtags"), false));
      }

      // Calls that parse a returned string work differently: this one registers the record path
      // first and lets the SoapResponseHandler feed the reply into the handler during the
      // exchange.
      handler.Initialize(recordPaths, null, true);

      SoapResponseHandler responseHandler = new SoapResponseHandler(handler);
      EnvelopeBuilder.u(responseHandler);

      // Faults are stored inside the sink during the exchange, so this check after u returns is
      // the only place they are raised.
      if (responseHandler.Fault != null) {
        throw responseHandler.Fault;
      }
    }
  }
}
