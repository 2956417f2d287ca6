/*
 * ApplyBasicSettings calls r, sets cvd false and M true, and lets the given connector fill cvb. It
 * then copies the connector's OData version into S and finally calls b.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class BasicConnector : ReaderHandlerBase, IOperation {
    public void Execute (ConnectionContext context) {
    }

    protected internal void ApplyBasicSettings (ConnectionContext context, ConnectorBase connector) {
      r (context);

      cvd = false;
      ((FeedBase) this).M = true;

      connector.ConfigureConnection (context, cvb);

      ((FeedBase) this).S = connector.ODataVersion (context);

      b (context);
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
