/*
 * Runs ApplyExtension with a new CrossCompanyConnector. GetSourceName returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ExtensionCrossCompanyHandler : ExtensionHandler, IOperation {

    public void Execute (ConnectionContext context) {
      ApplyExtension (context, new CrossCompanyConnector());
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
