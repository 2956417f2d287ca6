/*
 * Runs ApplyExport with a new CrossCompanyConnector. GetSourceName returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ExportCrossCompanyHandler : ExportHandler, IOperation {

    public void Execute (ConnectionContext context) {
      ApplyExport (context, new CrossCompanyConnector());
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
