/*
 * Runs the calendar path through ApplyCalendar with a new CrossCompanyConnector. GetSourceName
 * returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class CalendarCrossCompanyHandler : CalendarHandler, IOperation, IFeedCallback {

    public void Execute (ConnectionContext context) {
      ApplyCalendar (context, new CrossCompanyConnector());
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }

}
