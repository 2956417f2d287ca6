/*
 * ApplyExtension calls FeedBase's r through a cast and sets cvd false. The given connector then
 * fills cvb and supplies the OData version for S, and g runs last. GetSourceName returns an empty
 * string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ExtensionHandler : ExtensionHandlerBase, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal void ApplyExtension (ConnectionContext context, ConnectorBase connector) {
      ((FeedBase) this).r (context);

      cvd = false;

      connector.ConfigureConnection (context, cvb);

      S = connector.ODataVersion (context);

      g (context);
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }

}
