/*
 * ApplyCalendar calls r and sets cvd false and M true. The given connector then fills cvb and
 * supplies the OData version stored in S. Only after that does it call v, so the connection
 * entries exist before v runs.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class CalendarHandler : CalendarHandlerBase, IOperation, IFeedCallback {

    public void Execute (ConnectionContext context) {
    }

    protected internal void ApplyCalendar (ConnectionContext context, ConnectorBase connector) {
      r (context);

      cvd = false;
      M = true;

      connector.ConfigureConnection (context, cvb);
      S = connector.ODataVersion (context);

      v (context);
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }

}
