/*
 * Runs ApplyMetadataOptions with a new CrossCompanyConnector. GetSourceName returns an empty
 * string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class MetadataCrossCompanyHandler : MetadataConnector, IOperation {

    public void Execute (ConnectionContext context) {
      ApplyMetadataOptions (context, new CrossCompanyConnector());
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
