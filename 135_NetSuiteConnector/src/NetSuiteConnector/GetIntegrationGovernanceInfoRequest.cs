/*
 * Requests integration governance information and streams the reply into a SearchResultHandler
 * through a SoapResponseHandler, rethrowing any fault that sink stored. Unlike most sibling calls,
 * the preferences header is set before the operation name and namespace, and there is no account
 * check.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetIntegrationGovernanceInfoRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl");

      // This is a synchronous request.
      Initialize();

      String header = EnvelopeBuilder.J();
      header = header + BuildPreferences(config);
      EnvelopeBuilder.C(header);

      EnvelopeBuilder.s("getIntegrationGovernanceInfo");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      // The body is a single empty element with no parameters.
      EnvelopeBuilder.J("    <platformMsgs:getIntegrationGovernanceInfo/>\r\n");

      EnvelopeBuilder.p(this.GetPortUrl());

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getintegrationgovernanceinforesponse/getintegrationgovernanceinforesult");

      SearchResultHandler handler = new SearchResultHandler(config);
      handler.Initialize(recordPaths, null, true);

      SoapResponseHandler responseHandler = new SoapResponseHandler(handler);
      EnvelopeBuilder.u(responseHandler);

      // A fault captured during the streamed exchange is raised only here, after u returns.
      if (responseHandler.Fault != null) {
        throw responseHandler.Fault;
      }
    }
  }
}
