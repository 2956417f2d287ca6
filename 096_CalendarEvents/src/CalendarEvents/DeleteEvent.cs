/*
 * Deletes one event from a calendar through the Google Calendar API. Execute takes the values c.kJ
 * gives for "calendarid", "id" and the optional "sendnotifications". It builds the path
 * CalendarsUrl/<calendar>/events/<event> and appends a query string made from the entries of a
 * ConnectionStringReader. The request goes out with MethodDelete and the token from GetAuthToken.
 * A "success" output is written before tY is called, and Describe returns the rsb:info XML that
 * lists these inputs and the output.
 */
using System;
using System.Windows.Forms;
using CalendarEvents;
using System.Web;
using System.Management;

namespace CalendarEvents
{
	internal class DeleteEvent : GoogleCalendarApiBase, ICommand
	{
        public void Execute (ContactWriter c) 
        { 
            this.n = c; 
            if ( StringUtil2.V() ) { StringUtil2.xx(c, null); }
            string calendar_id = c.kJ("calendarid");
            string event_id = c.kJ("id");
            if ( StringUtil2.LC(calendar_id) )
            {
                throw ErrorFactory.y("EventDeleteException",
                            "The Id and CalendarId must be specified."
                            );
            }

            string sAuthToken   = this.GetAuthToken(c, GoogleCalendarApiBase.CalendarServiceName);
     		// Both ids go through StringUtil2.Lu before they are placed in the path. For calendar
     		// "a" and event "b" the path is CalendarsUrl + "/" + Lu("a") + "/events/" + Lu("b").
     		string sURLPath = GoogleCalendarApiBase.CalendarsUrl + "/" + StringUtil2.Lu(calendar_id) + "/events/" + StringUtil2.Lu(event_id);
            string sResponse = "";

            // The parameter names use the API's camelCase spelling (calendarId, eventId,
            // sendNotifications), while the inputs are read under lower-case names.
            ConnectionStringReader oParams = new ConnectionStringReader();
            oParams.B("calendarId", calendar_id);
            oParams.B("eventId", event_id);

            string sendnotifications = c.kJ("sendnotifications");
            // sendNotifications is added only when StringUtil2.LC is false for the input. Its
            // value passes through StringUtil2.Nx with false as the second argument, then through
            // kZ, and ToLower is applied last, so the text sent is in lower case.
            if ( !StringUtil2.LC(sendnotifications) )
            {
                oParams.B("sendNotifications", StringUtil2.kZ(StringUtil2.Nx(sendnotifications, false)).ToLower());
            }

            // Builds the query string. The test sb.L() == 0 picks "?" before a pair and "&"
            // otherwise, so pairs calendarId=X and eventId=Y, in the order oKeys yields them, give
            // ?calendarId=X&eventId=Y.
            XmlBuilder sb = new XmlBuilder();
            KeyEnumerator oKeys = oParams.d();
            while ( oKeys.kM() )
            {
                // Both the key and the value are cast to String. An entry that is neither a string
                // nor null would throw InvalidCastException here.
                string sParam = (String)oKeys.kU();
                string sValue = (String)oParams.L(sParam);
                if ( sb.L() == 0 ) 
                { 
                    sb.XG("?");
                } 
                else 
                {
                    sb.XG("&");
                }
                sb.XG(sParam).XG("=").XG(sValue);
            }

            // The query string goes after the whole path, that is, after the Lu-processed event
            // id.
            sURLPath = sURLPath + sb.ToString();
            try
            {
                // The body is null, so the parameters travel only in the query string.
                sResponse = SendRequest(GoogleCalendarBase.MethodDelete, null, sAuthToken, sURLPath);
            }
            catch (ServiceException e)
            {
                if ( StringUtil2.LC(sResponse) == false )
                {
                    throw new ConnectorException(sResponse);
                }
                else
                {
                    HandleError(e);
                }
            }

            // The outcome is judged the same way as in the calendar delete: "true" when
            // StringUtil2.LC returns true for the response text.
            if ( StringUtil2.LC(sResponse) ) 
            {
                c.tD("success", "true");
            } 
            else 
            {
                c.tD("success", "false");
            }

            c.tY("Delete event " + event_id, null);
       }

		/// <summary>
		/// The three inputs listed here match the names Execute reads. sendnotifications is the
		/// only one that is not marked required=true.
		/// </summary>
		public String Describe()
        {
            XmlBuilder sb = new XmlBuilder();
            sb.XG( "<rsb:info desc='Deletes an event rule of a calendar.'>" );
            sb.XG( GoogleCalendarBase.NamespaceXml );
            sb.XG( GoogleCalendarBase.AuthTokenXml );
            sb.XG( GoogleCalendarBase.EmailXml );
            sb.XG( GoogleCalendarBase.PasswordXml );
            sb.XG( GoogleCalendarBase.CommonOptionsXml );
            sb.XG( GoogleCalendarBase.ShareAuthTokenXml );
            sb.XG( GoogleCalendarBase.ApiKeyXml );
            sb.XG( "<input name=calendarid         desc='The calendar identifier.' required=true />" );
            sb.XG( "<input name=id                 desc='The event identifier.' required=true />" );
            sb.XG( "<input name=sendnotifications  desc='Whether to send notifications about the change of the event&apos;s organizer. The default is False.'/>" );
            sb.XG( "<output name=success           desc='Delete the event success or not.'/>" );
            sb.XG("</rsb:info>");
            String result = sb.ToString();
            return result;
        }
	} // DeleteEvent

} // CalendarEvents
