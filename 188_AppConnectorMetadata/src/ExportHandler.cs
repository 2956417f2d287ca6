/*
 * ApplyExport calls r and sets cvd false and M true. It then lets the given connector fill cvb and
 * supply S, and calls b last. Subclasses choose which connector is passed.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ExportHandler : ExportHandlerBase, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal void ApplyExport (ConnectionContext context, ConnectorBase connector) {
      r (context);

      cvd = false;
      M = true;

      connector.ConfigureConnection (context, cvb);
      S = connector.ODataVersion (context);

      b (context);
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
