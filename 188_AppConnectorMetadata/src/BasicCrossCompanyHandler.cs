/*
 * Runs ApplyBasicSettings with a new CrossCompanyConnector, so the request gets that connector's
 * service URL and cross-company parameters.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class BasicCrossCompanyHandler : BasicConnector, IOperation {

    public void Execute (ConnectionContext context) {
      ApplyBasicSettings(context, new CrossCompanyConnector());
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
