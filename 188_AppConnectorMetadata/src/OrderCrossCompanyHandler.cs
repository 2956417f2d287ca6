/*
 * Runs ApplyOrder with a new CrossCompanyConnector. GetSourceName returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class OrderCrossCompanyHandler : OrderHandler, IOperation {

    public void Execute (ConnectionContext context) {
      ApplyOrder (context, new CrossCompanyConnector());
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
