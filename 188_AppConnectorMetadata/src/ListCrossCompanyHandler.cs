/*
 * Runs ApplyList with a new CrossCompanyConnector. GetSourceName returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ListCrossCompanyHandler : ListHandler, IOperation {

    public void Execute (ConnectionContext context) {
      ApplyList (context, new CrossCompanyConnector());
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
