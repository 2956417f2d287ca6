/*
 * Configures a paged-data search by setting a SearchDefinition as the result writer and adding the
 * searchDefinition columns and count paths before handing off to the base Send.
 */
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class PagedDataSearchRequest : GetRequestBase, IRecordHandler, IResponseSink, IXmlSink {
    protected internal override void Send(ConfigSource config) {
      ResultWriter = new SearchDefinition(config);

      ResponsePaths.Add("/json/pagedData/searchDefinition/columns");
      ResponsePaths.Add("/json/pagedData/searchDefinition/count");
      base.Send(config);
    }
  }
}
