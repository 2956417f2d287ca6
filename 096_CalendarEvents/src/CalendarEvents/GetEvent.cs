/*
 * Fetches one event from a calendar and turns its JSON representation into ContactWriter outputs.
 * Execute needs both "calendarid" and "id". It builds CalendarsUrl/<calendar>/events/<event> plus
 * a query string made from the two ids and the optional maxattendees and timezone values, then
 * sends it with MethodGet. The reply goes into a new JsonReader, and each top-level property is
 * handled by its name. Nested objects are written with the parent name as a prefix, list-like
 * parts (recurrence, attendees, reminder overrides) use names ending in "#", and everything else
 * is written under its own name. Describe lists the matching inputs and outputs.
 */
using System;
using System.Windows.Forms;
using CalendarEvents;
using System.Web;
using System.Runtime.InteropServices;
using System.Management;

namespace CalendarEvents
{
	internal class GetEvent : GoogleCalendarApiBase, ICommand
	{
        public void Execute (ContactWriter c) 
        { 
            this.n = c; 
            if ( StringUtil2.V() ) { StringUtil2.xx(c, null); }
            string calendar_id = c.kJ("calendarid");
            string event_id = c.kJ("id");
            // Both calendar_id and event_id are tested. Either one for which StringUtil2.LC
            // returns true throws before GetAuthToken is called.
            if ( StringUtil2.LC(calendar_id)  || StringUtil2.LC(event_id) ) 
            {
                throw ErrorFactory.y("EventGetException",
                            "The Id and CalendarId must be specified."
                            );
            }

            string sAuthToken   = GetAuthToken(c, GoogleCalendarApiBase.CalendarServiceName);
     		// Both ids pass through StringUtil2.Lu. For calendar "a" and event "b" the path is
     		// CalendarsUrl + "/" + Lu("a") + "/events/" + Lu("b").
     		string sURLPath = GoogleCalendarApiBase.CalendarsUrl + "/" + StringUtil2.Lu(calendar_id) + "/events/" + StringUtil2.Lu(event_id);

            ConnectionStringReader oParams = new ConnectionStringReader();
            oParams.B("calendarId", calendar_id);
            oParams.B("eventId", event_id);

            // maxAttendees and timeZone are added only when StringUtil2.LC is false for their
            // inputs. Their values are passed on exactly as given, with no conversion.
            string maxattendees = c.kJ("maxattendees");
            if ( !StringUtil2.LC(maxattendees) ) 
            {
                oParams.B("maxAttendees", maxattendees);
            }

            string timezone = c.kJ("timezone");
            if ( !StringUtil2.LC(timezone) ) 
            {
                oParams.B("timeZone", timezone);
            }

            // The test sb.L() == 0 picks "?" or "&" before each pair. With only the two ids the
            // result is ?calendarId=<cal>&eventId=<evt>, in the order oKeys yields them. A
            // timezone input adds a third pair, timeZone=<tz>.
            XmlBuilder sb = new XmlBuilder();
            KeyEnumerator oKeys = oParams.d();
            while ( oKeys.kM() )
            {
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

            sURLPath = sURLPath + sb.ToString();
            // sResponse keeps "" if SendRequest throws and HandleError returns. In that case "" is
            // the text handed to jsonReader.H below.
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

            // This reader setup matches the one in GetColorDefinitions: a new JsonReader in the
            // inherited field, the same two strings passed to u, then the response text, then
            // Q("/json").
            jsonReader = new JsonReader();
            jsonReader.L(true);
            jsonReader.u("CacheContent=true");
            jsonReader.u("ReturnRawString=false");
            jsonReader.H(sResponse);
            jsonReader.Q("/json");
            
            // The loop bound jsonReader.u() is evaluated again on each pass. Each branch that
            // calls Q with a deeper path ends with Q("..") before the next i is handled.
            for ( int i = 0; i < jsonReader.u(); i++ )
            {
                string sProperty = jsonReader.y(i);
                string sValue    = jsonReader.i(i);

                // For these five properties the child at [i + 1] is entered and each field is
                // written as sProperty + sSubProperty. For example, sProperty "start" with
                // sSubProperty "dateTime" gives "startdateTime".
                if ( sProperty.Equals("creator") 
                    ||  sProperty.Equals("organizer")
                    ||  sProperty.Equals("start")
                    ||  sProperty.Equals("end") 
                    ||  sProperty.Equals("originalStartTime")
                    )
                {
                    // The bracket index is i + 1 because the loop counts from 0, so i = 0
                    // addresses "/json/[1]".
                    jsonReader.Q("/json/[" + (i + 1) + "]");
                    for (int j = 0; j < jsonReader.u(); j++)
                    {
                        string sSubProperty = jsonReader.y(j);
                        string sSubValue    = jsonReader.i(j);
                        c.tD(sProperty + sSubProperty, sSubValue);
                    }
                    jsonReader.Q("..");
                } 
                else if ( sProperty.Equals("recurrence") )
                {
                    jsonReader.Q("/json/[" + (i + 1) + "]");
                    for (int j = 0; j < jsonReader.u(); j++)
                    {
                        string sSubValue    = jsonReader.i(j);
                        c.tD(sProperty + "#", sSubValue);
                    }
                    jsonReader.Q("..");
                } 
                else if ( sProperty.Equals("attendees") )
                {
                    jsonReader.Q("/json/[" + (i + 1) + "]");
                    for (int j = 0; j < jsonReader.u(); j++)
                    {
                        jsonReader.Q("./[" + (j + 1) + "]");
                        for (int k = 0; k < jsonReader.u(); k++)
                        {
                            string sSubProperty = jsonReader.y(k);
                            string sSubValue = jsonReader.i(k);
                            c.tD(sProperty + sSubProperty + "#", sSubValue);
                        }
                        jsonReader.Q("..");
                    }
                    jsonReader.Q("..");
                }
                else if ( sProperty.Equals("extendedProperties") ) 
                {
                    jsonReader.Q("/json/[" + (i + 1) + "]");
                    for (int j = 0; j < jsonReader.u(); j++)
                    {
                        string sSubProperty = jsonReader.y(j);
                        jsonReader.Q("./[" + (j + 1) + "]");
                        for (int k = 0; k < jsonReader.u(); k++)
                        {
                            // tD is called twice per entry, once with the entry's name and once
                            // with its value, so names and values are linked only by the order of
                            // the calls.
                            string k_ = jsonReader.y(k);
                            string v_ = jsonReader.i(k);
                            c.tD(sProperty + sSubProperty + "key", k_);
                            c.tD(sProperty + sSubProperty + "value", v_);
                        }
                        jsonReader.Q("..");
                    }
                    jsonReader.Q("..");
                }
                else if ( sProperty.Equals("gadget") ) 
                {
                    jsonReader.Q("/json/[" + (i + 1) + "]");
                    for (int j = 0; j < jsonReader.u(); j++)
                    {
                        string sSubProperty = jsonReader.y(j);
                        // sSubValue is read for every child, including preferences, but only the
                        // else branch uses it.
                        string sSubValue = jsonReader.i(j);
                        if ( sSubProperty.Equals("preferences") ) 
                        {
                            jsonReader.Q("./preferences");
                            for (int k = 0; k < jsonReader.u(); k++)
                            {
                                string k_ = jsonReader.y(k);
                                string v_ = jsonReader.i(k);
                                c.tD(sProperty + sSubProperty + "key", k_);
                                c.tD(sProperty + sSubProperty + "value", v_);
                            }
                            jsonReader.Q("..");
                        } 
                        else 
                        {
                            c.tD(sProperty + sSubProperty, sSubValue);
                        }
                    }
                    jsonReader.Q("..");
                }
                else if ( sProperty.Equals("reminders") ) 
                {
                    jsonReader.Q("/json/[" + (i + 1) + "]");
                    for (int j = 0; j < jsonReader.u(); j++)
                    {
                        string sSubProperty = jsonReader.y(j);
                        string sSubValue    = jsonReader.i(j);
                        if ( sSubProperty.Equals("overrides") ) 
                        {
                            jsonReader.Q("./overrides");
                            for (int k = 0; k < jsonReader.u(); k++)
                            {
                                // Each item of overrides is entered by index k + 1, and each of
                                // its fields becomes "reminders" + "overrides" + field + "#", so
                                // "minutes" gives "remindersoverridesminutes#".
                                jsonReader.Q("./[" + (k + 1) + "]");
                                for(int s = 0; s < jsonReader.u(); s ++) 
                                {
                                    String sSSubProperty = jsonReader.y(s);
                                    String sSSubValue = jsonReader.i(s);
                                    c.tD(sProperty + sSubProperty + sSSubProperty + "#", sSSubValue);
                                }
                                // Three Q("..") calls undo the descent in turn: this one after
                                // each override item, the next after the overrides node, and the
                                // last after the j loop over reminders.
                                jsonReader.Q("..");
                            }
                            jsonReader.Q("..");
                        } 
                        else 
                        {
                            c.tD(sProperty + sSubProperty, sSubValue);
                        }
                    }
                    jsonReader.Q("..");
                }
                else 
                {
                    // Any property not named above is written under its own name with sValue,
                    // unchanged.
                    c.tD(sProperty, sValue);
                }
            } 
            
            // tY is called last, with a label that names the event id.
            c.tY("Get event " + event_id, null);
       }

		/// <summary>
		/// The input names match those Execute reads, and only calendarid and id are marked
		/// required=true. The output names ending in # match the branches that append "#".
		/// </summary>
		public String Describe()
        {
            XmlBuilder sb = new XmlBuilder();
            sb.XG( "<rsb:info desc='Get an event on the specified calendar.'>" );
            sb.XG( GoogleCalendarBase.NamespaceXml );
            sb.XG( GoogleCalendarBase.AuthTokenXml );
            sb.XG( GoogleCalendarBase.EmailXml );
            sb.XG( GoogleCalendarBase.PasswordXml );
            sb.XG( GoogleCalendarBase.CommonOptionsXml );
            sb.XG( GoogleCalendarBase.ShareAuthTokenXml );
            sb.XG( GoogleCalendarBase.ApiKeyXml );
            sb.XG( "<input name=calendarid                      desc='The calendar identifier.' required=true />" );
            sb.XG( "<input name=id                              desc='The event  identifier.' required=true />" );
            sb.XG( "<input name=maxattendees                    desc='The maximum number of attendees to include in the response. If there are more than the specified number of attendees, only the participant is returned.'/>" );
            sb.XG( "<input name=timezone                        desc='Time zone used in the response.'/>" );
            sb.XG( "<output name=kind                           desc='Type of the resource (\"calendar#event\").'/>" );
            sb.XG( "<output name=etag                           desc='ETag of the resource.'/>" );
            sb.XG( "<output name=id                             desc='Identifier of the event.'/>" );
            sb.XG( "<output name=status                         desc='Status of the event.'/>" );
            sb.XG( "<output name=htmllink                       desc='An absolute link to this event in the Google Calendar Web UI.'/>" );
            sb.XG( "<output name=created                        desc='Creation time of the event (as a RFC 3339 timestamp).'/>" );
            sb.XG( "<output name=updated                        desc='Last modification time of the event (as a RFC 3339 timestamp).'/>" );
            sb.XG( "<output name=summary                        desc='Title of the event.'/>" );
            sb.XG( "<output name=description                    desc='Description of the event.'/>" );
            sb.XG( "<output name=location                       desc='Geographic location of the event as free-form text.'/>" );
            sb.XG( "<output name=colorid                        desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>" );
            sb.XG( "<output name=creatoremail                   desc='The creator&apos;s email address, if available.'/>" );
            sb.XG( "<output name=creatordisplayname             desc='The creator&apos;s name, if available.'/>" );
            sb.XG( "<output name=organizeremail                 desc='The organizer&apos;s email address, if available.'/>" );
            sb.XG( "<output name=organizerdisplayname           desc='The organizer&apos;s name, if available.'/>" );
            sb.XG( "<output name=startdate                      desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>" );
            sb.XG( "<output name=startdatetime                  desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>" );
            sb.XG( "<output name=starttimezone                  desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>" );
            sb.XG( "<output name=enddate                        desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>" );
            sb.XG( "<output name=enddatetime                    desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>" );
            sb.XG( "<output name=endtimezone                    desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>" );
            sb.XG( "<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>" );
            sb.XG( "<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>" );
            sb.XG( "<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>" );
            sb.XG( "<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>" );
            sb.XG( "<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>" );
            sb.XG( "<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>" );
            sb.XG( "<output name=visibility                     desc='Visibility of the event.'/>" );
            sb.XG( "<output name=icaluid                        desc='Event ID in the iCalendar format.'/>" );
            sb.XG( "<output name=sequence                       desc='Sequence number as per iCalendar.'/>" );
            sb.XG( "<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>" );
            sb.XG( "<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>" );
            sb.XG( "<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>" );
            sb.XG( "<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>" );
            sb.XG( "<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>" );
            sb.XG( "<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>" );
            sb.XG( "<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>" );
            sb.XG( "<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>" );
            sb.XG( "<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>" );
            sb.XG( "<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>" );
            sb.XG( "<output name=extendedpropertiesprivatekey   desc='Properties that are private to the copy of the event that appears on this calendar.'/>" );
            sb.XG( "<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>" );
            sb.XG( "<output name=extendedpropertiessharedkey    desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>" );
            sb.XG( "<output name=extendedpropertiessharedvalue  desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>" );
            sb.XG( "<output name=gadgettype                     desc='The gadget&apos;s type.'/>" );
            sb.XG( "<output name=gadgettitle                    desc='The gadget&apos;s title.'/>" );
            sb.XG( "<output name=gadgetlink                     desc='The gadget&apos;s URL.'/>" );
            sb.XG( "<output name=gadgeticonlink                 desc='The gadget&apos;s icon URL.'/>" );
            sb.XG( "<output name=gadgetwidth                    desc='The gadget&apos;s width in pixels.'/>" );
            sb.XG( "<output name=gadgetheight                   desc='The gadget&apos;s height in pixels.'/>" );
            sb.XG( "<output name=gadgetdisplay                  desc='The gadget&apos;s display mode.'/>" );
            sb.XG( "<output name=gadgetpreferenceskey           desc='Preferences.'/>" );
            sb.XG( "<output name=gadgetpreferencesvalue         desc='Preferences.'/>" );
            sb.XG( "<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>" );
            sb.XG( "<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>" );
            sb.XG( "<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>" );
            sb.XG( "<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>" );
            sb.XG( "<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>" );
            sb.XG( "<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>" );
            sb.XG( "<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>" );
            sb.XG("</rsb:info>");
            String result = sb.ToString();
            return result;
        }

	} // GetEvent

} // CalendarEvents
