/*
 * Fetches the calendar and event color palettes from GoogleCalendarApiBase.ColorsUrl with
 * MethodGet and turns the JSON reply into ContactWriter outputs. The response is given to a new
 * JsonReader, and the code moves through it by passing path strings to jsonReader.Q. Each
 * top-level property is either written under its own name or, for "calendar" and "event", walked
 * one level deeper. In that case each entry gives an id output plus one output per sub-property.
 * Every Q call into a deeper path is later matched by a Q(".."), and Describe lists the output
 * names that result.
 */
using System;
using System.Windows.Forms;
using CalendarEvents;
using System.Web;
using System.Management;

namespace CalendarEvents
{
	internal class GetColorDefinitions : GoogleCalendarApiBase, ICommand
	{
        public void Execute (ContactWriter c) 
        { 
            this.n = c; 
            if ( StringUtil2.V() ) { StringUtil2.xx(c, null); }
            string sAuthToken = GetAuthToken(c, GoogleCalendarApiBase.CalendarServiceName);
            // No ids or query parameters are needed: the request path is ColorsUrl on its own.
            string sURLPath = GoogleCalendarApiBase.ColorsUrl;
            string sResponse = "";
            try
            {
                sResponse = SendRequest(GoogleCalendarBase.MethodGet, null, sAuthToken, sURLPath);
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

            // A new JsonReader is assigned to the inherited jsonReader field on each Execute. The
            // strings "CacheContent=true" and "ReturnRawString=false" are passed to u before H
            // receives sResponse.
            jsonReader = new JsonReader();
            jsonReader.L(true);
            jsonReader.u("CacheContent=true");
            jsonReader.u("ReturnRawString=false");
            jsonReader.H(sResponse);
            jsonReader.Q("/json");
            
            // count is read once, after Q("/json") and before the loop, so the loop bound stays
            // fixed while the branches below call Q.
            int count = jsonReader.u();
            for ( int i = 0; i < count; i++ )
            {
                string sProperty = jsonReader.y(i);
                string sValue    = jsonReader.i(i);

                // For a "calendar" property, each entry's name is written as "calendarcolid#". The
                // entry is then entered at bracket index j + 1, so j = 0 addresses
                // "/json/calendar/[1]". Its fields are written as "calendarcol" + sSubProperty +
                // "#", so sSubProperty "background" gives "calendarcolbackground#".
                if ( sProperty.Equals("calendar") ) 
                {
                    jsonReader.Q("/json/calendar");
                    for (int j = 0; j < jsonReader.u(); j++)
                    {
                        string sCaledarId = jsonReader.y(j);
                        c.tD("calendarcolid#", sCaledarId);
                        jsonReader.Q("/json/calendar/[" + (j + 1) + "]");
                        for (int k = 0; k < jsonReader.u(); k++)
                        {
                            string sSubProperty = jsonReader.y(k);
                            string sSubValue = jsonReader.i(k);
                            c.tD("calendarcol" + sSubProperty + "#", sSubValue);
                        }
                        // This Q("..") follows each entry, and the one after the loop follows the
                        // whole "calendar" node, which pairs them with the two descents above.
                        jsonReader.Q("..");
                    }
                    jsonReader.Q("..");
                } 
                else if ( sProperty.Equals("event") ) 
                {
                    jsonReader.Q("/json/event");
                    for (int j = 0; j < jsonReader.u(); j++)
                    {
                        string sCaledarId = jsonReader.y(j);
                        c.tD("eventcolid#", sCaledarId);
                        jsonReader.Q("/json/event/[" + (j + 1) + "]");
                        for (int k = 0; k < jsonReader.u(); k++)
                        {
                            string sSubProperty = jsonReader.y(k);
                            string sSubValue = jsonReader.i(k);
                            c.tD("eventcol" + sSubProperty + "#", sSubValue);
                        }
                        jsonReader.Q("..");
                    }
                    jsonReader.Q("..");
                }
                else 
                {
                    // Any other top-level property is written under its own name with sValue.
                    // Describe lists kind and updated for this case.
                    c.tD(sProperty, sValue);
                }
            } 

            c.tY("Get the color definitions", null);
       }
        /// <summary>
        /// The output names ending in # are the ones Execute writes once per color entry. kind and
        /// updated come from the pass-through branch.
        /// </summary>
        public String Describe()
        {
            XmlBuilder sb = new XmlBuilder();
            sb.XG( "<rsb:info desc='Get the color definitions for calendars and events.'>" );
            sb.XG( GoogleCalendarBase.NamespaceXml );
            sb.XG( GoogleCalendarBase.AuthTokenXml );
            sb.XG( GoogleCalendarBase.EmailXml );
            sb.XG( GoogleCalendarBase.PasswordXml );
            sb.XG( GoogleCalendarBase.CommonOptionsXml );
            sb.XG( GoogleCalendarBase.ShareAuthTokenXml );
            sb.XG( GoogleCalendarBase.ApiKeyXml );
            sb.XG( "<output name=kind                      desc='Type of the resource (\"calendar#colors\").'/>" );
            sb.XG( "<output name=updated                   desc='Last modification time of the color palette (as a RFC 3339 timestamp).'/>" );
            sb.XG( "<output name=calendarcolid#            desc='A calendar color definition.'/>" );
            sb.XG( "<output name=calendarcolbackground#    desc='The background color associated with this color definition.'/>" );
            sb.XG( "<output name=calendarcolforeground#    desc='The foreground color that can be used to write on top of a background with \"background\" color.'/>" );
            sb.XG( "<output name=eventcolid#               desc='An event color definition.'/>" );
            sb.XG( "<output name=eventcolbackground#       desc='The background color associated with this color definition.'/>" );
            sb.XG( "<output name=eventcolforeground#       desc='The foreground color that can be used to write on top of a background with \"background\" color.'/>" );
            sb.XG("</rsb:info>");
            String result = sb.ToString();
            return result;
        }
	} // GetColorDefinitions

} // CalendarEvents
