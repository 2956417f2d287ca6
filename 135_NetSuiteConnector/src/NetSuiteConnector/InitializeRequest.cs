/*
 * Asks NetSuite to initialize a vendor bill from a purchase order whose internal id comes from
 * "InternalId", and parses the resulting record. The body comes from a fixed template filled by
 * StringUtil.SJ with the version and the internal id. The reply is taken as a string and parsed
 * with StartParsing, with expenseList and itemList passed as ignored elements.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class InitializeRequest : RequestBase, IRecordHandler {
    /// <summary>
    /// Placeholder {0} appears three times for the versioned namespaces, and {1} is the purchase
    /// order internal id. The record type and the reference type are fixed in the text.
    /// </summary>
    private String requestTemplate = "         <initialize xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">   \n            <initializeRecord>    \n               <ns7:type xmlns:ns7=\"urn:core_{0}.platform.webservices.netsuite.com\">vendorBill</ns7:type>    \n               <ns8:referenceList xmlns:ns8=\"urn:core_{0}.platform.webservices.netsuite.com\">     \n                  <ns8:initializeRef internalId=\"{1}\" type=\"purchaseOrder\"/>     \n               </ns8:referenceList>   \n            </initializeRecord>  \n         </initialize> \r\n";

    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("webservicesurl"); // required
      RequireField("nsversion"); // required
      // The key "InternalId" is mixed case, and the same spelling is used when the template is
      // filled.
      RequireField("InternalId"); // required

      // This is a synchronous request.
      Initialize();

      String template = requestTemplate;

      String body = StringUtil.SJ(template, new String[] { aek.nn("nsversion"), config.nn("InternalId") });
      // Namespace, port URL, body and operation name are set in a different order than in the
      // sibling requests, and no header or account check is added.
      EnvelopeBuilder.A("urn:messages_" + config.nn("nsversion") + ".platform.webservices.netsuite.com");
      EnvelopeBuilder.p(this.GetPortUrl());
      EnvelopeBuilder.J(body);
      EnvelopeBuilder.s("initialize");
      // u receives a null IResponseSink, and the string it returns feeds StartParsing below.
      String response = EnvelopeBuilder.u((IResponseSink) null);

      ItemList2<String> recordPaths = new ItemList2<String>();
      recordPaths.Add("/envelope/body/initializeresponse/readresponse/record");

      ItemList2<String> listNames = new ItemList2<String>();
      listNames.Add("expenseList");
      listNames.Add("itemList");

      // The handler is built with aek, which was assigned from config at the start of Execute.
      SearchResultHandler handler = new SearchResultHandler(aek);
      handler.SetIgnoredElements(listNames);

      handler.SetResultPathPrefix("/envelope/body/initializeresponse/");
      handler.StartParsing(response, recordPaths, null, true);
    }
  }
}
