/*
 * Builds a feed in a single Execute. After r it sets cvd and M true and turns on ClientSidePaging.
 * It configures cvb through one CrossCompanyConnector, takes S from a second instance, and then
 * calls BuildFeed.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class CompanyOnlyHandler : FeedBuilder, IOperation {

    public void Execute (ConnectionContext context) {
      r (context);

      cvd = true;
      ((FeedBase) this).M = true;
      ClientSidePaging = true;

      new CrossCompanyConnector().ConfigureConnection (context, cvb);
      S = new CrossCompanyConnector().ODataVersion (context);

      BuildFeed (context);
    }

    public string GetEmptyString () {
      string value = "";
      return value;
    }
  }
}
