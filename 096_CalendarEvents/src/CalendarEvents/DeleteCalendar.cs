/*
 * Deletes one calendar through the Google Calendar API. Execute takes the value c.kJ gives for
 * "id", builds the calendar's path under GoogleCalendarApiBase.CalendarsUrl, gets a token from
 * GetAuthToken and sends the request with GoogleCalendarBase.MethodDelete through SendRequest. It
 * then writes a "success" output and calls tY. Describe returns the rsb:info XML that lists the
 * shared connection inputs, the required id input and the success output.
 */
using System;
using System.Windows.Forms;
using CalendarEvents;
using System.Web;
using System.Management;

namespace CalendarEvents
{
	internal class DeleteCalendar : GoogleCalendarApiBase, ICommand
	{
        public void Execute (ContactWriter c) 
        { 
            this.n = c; 
            if ( StringUtil2.V() ) { StringUtil2.xx(c, null); }
            string calendar_id = c.kJ("id");
            // When StringUtil2.LC returns true for the id, the command stops here with the error
            // from ErrorFactory.y, before any token is requested or URL built.
            if ( StringUtil2.LC(calendar_id) )
            {
                throw ErrorFactory.y("DeleteException",
                            "The Id must be specified."
                            );
            }

            string sAuthToken   = this.GetAuthToken(c, GoogleCalendarApiBase.CalendarServiceName);
     		// The id goes through StringUtil2.Lu before it is appended, so the path is
     		// CalendarsUrl, a slash, then that result. No query string is added for a calendar
     		// delete.
     		string sURLPath = GoogleCalendarApiBase.CalendarsUrl + "/" + StringUtil2.Lu(calendar_id);
            // C# needs sResponse to be assigned before the try, because it is read after the
            // catch. It keeps "" if SendRequest throws.
            string sResponse = "";
            try
            {
                // The body argument is null, so the request carries only the method, the token and
                // the path.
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
                    // If HandleError returns instead of throwing, execution goes on to the success
                    // output with sResponse still holding "".
                    HandleError(e);
                }
            }

            // success is the string "true" when StringUtil2.LC returns true for the response text,
            // and "false" otherwise.
            if ( StringUtil2.LC(sResponse) ) 
            {
                c.tD("success", "true");
            } 
            else 
            {
                c.tD("success", "false");
            }

            c.tY("Delete calendar " + calendar_id, null);
       }
        /// <summary>
        /// Passes fixed XML fragments to sb.XG in this order: the opening rsb:info tag, the shared
        /// GoogleCalendarBase input blocks, the id input marked required, the success output and
        /// the closing tag. It returns sb.ToString().
        /// </summary>
        public String Describe()
        {
            XmlBuilder sb = new XmlBuilder();
            sb.XG( "<rsb:info desc='Deletes a calendar.'>" );
            sb.XG( GoogleCalendarBase.NamespaceXml );
            sb.XG( GoogleCalendarBase.AuthTokenXml );
            sb.XG( GoogleCalendarBase.EmailXml );
            sb.XG( GoogleCalendarBase.PasswordXml );
            sb.XG( GoogleCalendarBase.CommonOptionsXml );
            sb.XG( GoogleCalendarBase.ShareAuthTokenXml );
            sb.XG( GoogleCalendarBase.ApiKeyXml );
            sb.XG( "<input name=id             desc='The calendar identifier.' required=true />" );
            sb.XG( "<output name=success       desc='Delete the calendar success or not.'/>" );
            sb.XG("</rsb:info>");
            String result = sb.ToString();
            return result;
        }
	} // DeleteCalendar

} // CalendarEvents
