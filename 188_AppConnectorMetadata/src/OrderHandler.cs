/*
 * ApplyOrder calls r, then sets i and cvd false and M true. It lets the given connector fill cvb
 * and supply S, and finishes by calling U.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class OrderHandler : OrderHandlerBase, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal void ApplyOrder (ConnectionContext context, ConnectorBase connector) {
      r (context);

      i = false;
      cvd = false;
      M = true;

      connector.ConfigureConnection (context, cvb);
      S = connector.ODataVersion (context);

      U (context);
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
