/*
 * Fetches records by reference in one getList call, building one baseRef per indexed "type" entry,
 * and streams the reply through a SoapResponseHandler. The indexed inputs are checked and turned
 * into XML before Initialize runs, so a count mismatch fails before any envelope work. Optional
 * settings tune the handler: list element names to ignore, raw aggregate fields, namespace
 * resolution and a pushonlist value.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class GetListRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); // required
      RequireIndexedValue("type", 0); // required
      RequireIndexedValue("basereftype", 0); // required
      RequireIndexedValue("internalid", 0); // required

      // The nS values for basereftype, type and internalid must all be equal. scriptid is not
      // compared, so it may have fewer entries.
      if (config.nS("basereftype") != config.nS("type") ||
        config.nS("basereftype") != config.nS("internalid")) {
        throw (ErrorMessages2.CreateException("GetList", "The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.",  new object[] { }));
      }

      PathTracker refs = new PathTracker();
      // One baseRef is written per type entry. For example, at i = 1 the Rz values at position 1
      // of basereftype, type, internalid and scriptid are used.
      for (int i = 0; i < config.nS("type"); i++) {
        // internalId and scriptId attributes are written only when an entry exists at this index
        // and Ot reports false for it. Otherwise the slot stays empty and the element keeps the
        // surrounding spaces.
        String internalId = (config.nS("internalid") > i && !StringUtil.Ot(config.Rz("internalid", i))) ? "internalId=\"" + StringUtil.Oi(config.Rz("internalid", i)) + "\"" : "";
        String scriptId = (config.nS("scriptid") > i && !StringUtil.Ot(config.Rz("scriptid", i))) ? "scriptId=\"" + StringUtil.Oi(config.Rz("scriptid", i)) + "\"" : "";
        // The xsi:type is platformCore: followed by the base ref type, so a base ref type of
        // RecordRef gives platformCore:RecordRef.
        refs.FX(String.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:{0}\" {1} {2} type=\"{3}\"/>\r\n",
                              StringUtil.Oi(config.Rz("basereftype", i)),
                              internalId,
                              scriptId,
                              StringUtil.Oi(config.Rz("type", i))));
      }

      // This is a synchronous request.
      Initialize();

      EnvelopeBuilder.p(GetServiceUrl());
      EnvelopeBuilder.s("getList");
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");

      String header = EnvelopeBuilder.J();
      header = header + BuildPreferences(config);
      EnvelopeBuilder.C(header);

      String body = "" +
                    "    <platformMsgs:getList>\r\n" +
                    refs.ToString() +
                    "    </platformMsgs:getList>";
      EnvelopeBuilder.J(body);
      EnvelopeBuilder.p(this.GetPortUrl());

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");

      ItemList2<String> listNames = new ItemList2<String>();
      // The listnames value goes to cL with a comma, and each returned part is added as it stands,
      // with no trimming here.
      if (!StringUtil.Ot(config.nn("listnames"))) {
        String names = config.nn("listnames");
        String[] parts = TextSlicer.cL(names, ",");

        for (int i = 0; i < parts.Length; i++) {
          listNames.Add(parts[i]);
        }
      }

      SearchResultHandler handler = new SearchResultHandler(config);
      if (!StringUtil.Ot(config.nn("pushexactnetsuiteaggregates"))) {
        handler.SetEmitRawFields(StringUtil.yV(config.nn("pushexactnetsuiteaggregates"), false));
      }

      if (!StringUtil.Ot(config.nn("printtags"))) {
        handler.SetResolveNamespaces(StringUtil.yV(config.nn("printtags"), false));
      }

      if (!StringUtil.Ot(config.nn("pushonlist"))) {
        handler.SearchHelper(config.nn("pushonlist"));
      }

      handler.SetIgnoredElements(listNames);
      // All handler options are applied before Initialize and the streamed exchange.
      handler.Initialize(recordPaths, null, true);

      SoapResponseHandler responseHandler = new SoapResponseHandler(handler);
      EnvelopeBuilder.u(responseHandler);

      // A fault stored by the sink during streaming is raised only after u returns.
      if (responseHandler.Fault != null) {
        throw responseHandler.Fault;
      }
    }
  }
}
