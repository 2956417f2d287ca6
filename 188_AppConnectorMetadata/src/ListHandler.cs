/*
 * ApplyList calls r and sets cvd false and M true. It lets the given connector fill cvb and supply
 * S, then calls W. Subclasses decide which connector is used.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ListHandler : ListHandlerBase, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal void ApplyList (ConnectionContext context, ConnectorBase connector) {
      r (context);

      cvd = false;
      M = true;

      connector.ConfigureConnection (context, cvb);
      S = connector.ODataVersion (context);

      W (context);
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }

}
