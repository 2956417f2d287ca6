/*
 * Moves a calendar event from one calendar to another with a POST request, then copies the event
 * JSON returned by the server into the operation's outputs. Execute reads calendarid, id,
 * destination and the optional sendnotifications from the context. It builds the move URL and its
 * query string, sends the request through the base class's NetWorking2, and walks the response
 * with a TypeTable. Nested objects and arrays are flattened into output keys made by joining
 * parent and child names. HelpHTML describes the same inputs and the output keys that Execute
 * writes. Execute also stores the context and the TypeTable in members of the base class,
 * replacing both on every call.
 */
#region
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using rsbagent;
using rgo150X;
#endregion

namespace rgo150X
{
    /// <summary>
    /// Runs as an IOperation. Members it uses but doesn't declare, such as GetValue, NetWorking2,
    /// CalendarsBaseUrl, RequiredConnVia, context and jtab, come from the WizardInfo base.
    /// </summary>
    class EventMove : WizardInfo , IOperation 
    {
        public void Execute(OperationContext context)
        {

            // The context is stored on the instance before anything else, so base-class helpers
            // called later in this method can reach it.
            this.context = context;

            if (AgentGlobal.IsTrusted())
            {
                AgentGlobal.CheckTrust(context, null);
            }

            string id, evtid, destination;

            // These input names must match the input names listed in HelpHTML. The event id is
            // read from "id", not from a key named after events.
            id = context.GetValue("calendarid");
            evtid = context.GetValue("id");
            destination = context.GetValue("destination");

            // All three values are checked before any URL is built or any request is sent. A null
            // or blank value therefore fails fast, with no network traffic.
            if (Global.IsNullOrBlank(id) || Global.IsNullOrBlank(evtid) || Global.IsNullOrBlank(destination))
            {
                throw AgentGlobal.Oops("EventMoreException", "The Id, Destination, and CalendarId must be specified.");
            }

            String url;
            String MoveEventURL;

            // The connection value is read through the base helper and passed separately from the
            // event URL as the third argument of NetWorking2.
            url = GetValue(context, RequiredConnVia);       

            // The calendar id and event id are encoded on their own as path segments, so
            // characters like "/" in an id cannot split the path. For id "work" and evtid "e1",
            // the path ends in "/work/events/e1/move".
            MoveEventURL = CalendarsBaseUrl + "/" + Global.UrlEncode(id) + "/events/" + Global.UrlEncode(evtid) + "/move";

            NameValueCollection requestPropertyValues;
            // A NameValueCollection keeps keys in insertion order, so the query string lists
            // calendarId, eventId, destination, then sendNotifications if it was given.
            requestPropertyValues = new NameValueCollection();
            requestPropertyValues.Add("calendarId",  id);
            requestPropertyValues.Add("eventId",  evtid);
            // These query values are URL-encoded below, like the path segments
            // above.
            requestPropertyValues.Add("destination", destination);

            // When the input is blank, the parameter is left out of the query entirely rather than
            // sent empty.
            string flagValue = context.GetValue("sendnotifications");
            if (!Global.IsNullOrBlank(flagValue))
            {
                requestPropertyValues.Add("sendNotifications", flagValue);
            }

            StringBuilder requestStrBuilder = new StringBuilder();
            // Each key is added exactly once above, so Get returns that single value and never a
            // comma-joined list.
            IEnumerator requestEnumerator = requestPropertyValues.AllKeys.GetEnumerator();
            while (requestEnumerator.MoveNext())
            {
                string requestProperty = (string)requestEnumerator.Current;
                string requestPropertyValue = (string)requestPropertyValues.Get(requestProperty);
                // The first pair gets "?" and each later pair gets "&". Keys are appended
                // unencoded because they are fixed literals. Example with plain letters:
                // "?calendarId=work&eventId=e1&destination=home".
                if (requestStrBuilder.Length == 0)
                {
                    requestStrBuilder.Append("?");
                }
                else
                {
                    requestStrBuilder.Append("&");
                }
                requestStrBuilder.Append(requestProperty).Append("=").Append(Global.UrlEncode(requestPropertyValue));
            }
            // The query string is appended only after the loop, so an empty collection would leave
            // the URL unchanged. Here at least three pairs are always present.
            MoveEventURL += requestStrBuilder.ToString();
            

            String result = "";
            try
            {
                // The move is sent as a POST with a null second argument. The response text, when
                // the call returns, becomes the JSON parsed below.
                result = NetWorking2(HttpVerb.POST, null, url, MoveEventURL);
            }
            catch (Interruption ie)
            {
                if (!Global.IsNullOrBlank(result))
                {
                    throw new WrappedException(result);
                }
                else
                {
                    // With no response text, the interruption is passed to the base class's shared
                    // handler for connection failures.
                    HandleExceptionForConnectionVia(ie);
                }
            }

            // A new table is built for each call, so nothing parsed by an earlier call is read
            // again.
            jtab = new TypeTable();
            jtab.SetJsonFormat(true);
            jtab.Config("CacheContent=true");
            jtab.Config("ReturnRawString=false");
            // The response is parsed only after the settings above are applied, so JSON mode and
            // the two Config options are already set when Populate reads it.
            jtab.Populate(result);
            // Column index i of this root object matches JSON child [i+1], because the bracket
            // paths used below are 1-based while the column loops are 0-based.
            jtab.SetPath("/json");

            int i;
            // Each top-level property is handled once. The loop condition reads ColumnCount again
            // on each pass, so every branch must step back to "/json" before the next iteration.
            for(i=0;i<jtab.ColumnCount;i++)
            {
                string jpath = jtab.GetJsonPath(i);
                string value = jtab.GetString(i);

                // These five properties are single objects, so each child field is put under
                // parent name plus child name. For example, creator with email gives
                // "creatoremail".
                if(jpath.Equals("creator") || jpath.Equals("organizer") || jpath.Equals("start") || jpath.Equals("end") || jpath.Equals("originalStartTime"))
                {
                    // Column i is the (i+1)th child, so for i = 0 the path becomes "/json/[1]".
                    jtab.SetPath("/json/[" + (i+1) + "]");
                    
                    int j;
                    for(j=0;j<jtab.ColumnCount;j++)
                    {
                        string colName = jtab.GetJsonPath(j);
                        string colValue = jtab.GetString(j);
                        context.Put(jpath + colName, colValue);
                    }
                    
                    // Stepping back up returns to the root, so ColumnCount and GetJsonPath refer
                    // to the top-level properties again for the next i.
                    jtab.SetPath("..");
                }
                else if(jpath.Equals("recurrence"))
                {
                    // Recurrence is an array of strings. Each element is put under the same key
                    // "recurrence#", once per element.
                    jtab.SetPath("/json/[" + (i+1) + "]");
                    
                    int j;
                    for(j=0;j<jtab.ColumnCount;j++)
                    {
                        string colValue = jtab.GetString(j);
                        context.Put(jpath + "#", colValue);
                    }
                    
                    jtab.SetPath("..");
                }
                else if(jpath.Equals("attendees"))
                {
                    // Attendees is an array of objects. The j loop counts from 1 because it builds
                    // bracket paths, and the k loop counts from 0 because it reads columns.
                    jtab.SetPath("/json/[" + (i+1) + "]");
                    
                    int j;
                    for(j=1;j<=jtab.ColumnCount;j++)
                    {
                        // This steps into the jth attendee, whose columns are its own fields.
                        jtab.SetPath("./[" + j + "]");
                        int k;
                        for(k=0;k<jtab.ColumnCount;k++)
                        {
                            string colName = jtab.GetJsonPath(k);
                            string colValue = jtab.GetString(k);
                            // Every attendee field goes under parent name, field name and "#". For
                            // example, an attendee's email is put as "attendeesemail#", once per
                            // attendee.
                            context.Put(jpath + colName + "#", colValue);
                        }
                        // This returns to the attendees array, so the j loop's ColumnCount counts
                        // attendees again rather than fields of the last attendee.
                        jtab.SetPath("..");
                    }
                    
                    jtab.SetPath("..");
                }
                else if(jpath.Equals("extendedProperties"))
                {
                    jtab.SetPath("/json/[" + (i+1) + "]");
                    
                    int j;
                    for(j=1;j<=jtab.ColumnCount;j++)
                    {
                        // The category name, such as "private" or "shared", is read before
                        // stepping into the child. After the step, column names belong to the
                        // inner object instead.
                        string category = jtab.GetJsonPath(j - 1);
                        
                        jtab.SetPath("./[" + j + "]");
                        int k;
                        for(k=0;k<jtab.ColumnCount;k++)
                        {
                            string colName = jtab.GetJsonPath(k);
                            string colValue = jtab.GetString(k);
                            // Each property is written as a key and value pair. For example, under
                            // "private" the pair is "extendedPropertiesprivatekey" and
                            // "extendedPropertiesprivatevalue", written once per property.
                            context.Put(jpath + category + "key", colName);
                            context.Put(jpath + category + "value", colValue);
                        }
                        jtab.SetPath("..");
                    }
                    
                    jtab.SetPath("..");
                }
                else if(jpath.Equals("gadget"))
                {
                    // The gadget object mixes plain fields with one nested "preferences" object,
                    // which is reached by name rather than by index.
                    jtab.SetPath("/json/[" + (i+1) + "]");
                    int j;
                    for(j=0;j<jtab.ColumnCount;j++)
                    {
                        string colName = jtab.GetJsonPath(j);
                        string colValue = jtab.GetString(j);
                        
                        if(colName.Equals("preferences"))
                        {
                            // Preferences are flattened into repeated key and value pairs named
                            // "gadgetpreferenceskey" and "gadgetpreferencesvalue".
                            jtab.SetPath("./preferences");
                            int k;
                            for(k=0;k<jtab.ColumnCount;k++)
                            {
                                string prefName = jtab.GetJsonPath(k);
                                string prefValue = jtab.GetString(k);
                                context.Put(jpath + colName + "key", prefName);
                                context.Put(jpath + colName + "value", prefValue);
                            }
                            // This returns to the gadget object so the j loop keeps reading gadget
                            // fields.
                            jtab.SetPath("..");
                        }
                        else
                        {
                            // Plain gadget fields follow the same naming, so "gadget" plus a field
                            // such as "title" gives "gadgettitle".
                            context.Put(jpath + colName, colValue);
                        }
                    }
                    jtab.SetPath("..");
                }
                else if(jpath.Equals("reminders"))
                {
                    // The reminders object holds plain fields such as useDefault and one nested
                    // "overrides" array.
                    jtab.SetPath("/json/[" + (i+1) + "]");
                    int j;
                    for(j=0;j<jtab.ColumnCount;j++)
                    {
                        string colName = jtab.GetJsonPath(j);
                        string colValue = jtab.GetString(j);
                        
                        if(colName.Equals("overrides"))
                        {
                            jtab.SetPath("./overrides");
                            int k;
                            // The overrides are an array, so k counts from 1 to build bracket
                            // paths, while y counts from 0 over each override's fields.
                            for(k=1;k<=jtab.ColumnCount;k++)
                            {
                                jtab.SetPath("./[" + k + "]");
                                int y;
                                for(y=0;y<jtab.ColumnCount;y++)
                                {
                                    string colCaption = jtab.GetJsonPath(y);
                                    string colValue2 = jtab.GetString(y);
                                    // Each override field is put as "remindersoverrides" plus the
                                    // field name plus "#". For example, minutes gives
                                    // "remindersoverridesminutes#", once per override.
                                    context.Put(jpath + colName + colCaption + "#", colValue2);
                                }
                                jtab.SetPath("..");
                            }
                            // Two steps back are needed in total: one out of each override, then
                            // this one out of the overrides array. This leaves the path on the
                            // reminders object.
                            jtab.SetPath("..");
                        }
                        else 
                        {
                            context.Put(jpath + colName, colValue);
                        }
                    }
                    jtab.SetPath("..");
                }
                else
                {
                    // Any other top-level property is put under its own name with its string
                    // value, such as "summary" or "etag".
                    context.Put(jpath, value);
                }
            }
         
            // The info message is logged only after all outputs are written.
            context.Info("Move event " + evtid, null);
        }

        /// <summary>
        /// Returns the markup describing this operation. The input names here are the keys Execute
        /// reads. The output names follow Execute's flattening, with "#" marking keys that are put
        /// once per array element.
        /// </summary>
        public string HelpHTML()
        {
            StringBuilder strBuilder = new StringBuilder();
            // Apostrophes inside descriptions are written as &apos; because every attribute value
            // is in single quotes, and a bare apostrophe would end the attribute.
            strBuilder.Append("<rsb:info desc='Moves an event to another calendar, i.e. changes an event&apos;s organizer.'>");
            // These seven shared parts are appended in order before this operation's own inputs.
            strBuilder.Append(OAuth2HelpInputs.Part1);
            strBuilder.Append(OAuth2HelpInputs.Part2);
            strBuilder.Append(OAuth2HelpInputs.Part3);
            strBuilder.Append(OAuth2HelpInputs.Part4);
            strBuilder.Append(OAuth2HelpInputs.Part5);
            strBuilder.Append(OAuth2HelpInputs.Part6);
            strBuilder.Append(OAuth2HelpInputs.Part7);
            strBuilder.Append("<input name=calendarid                      desc='Calendar identifier of the source calendar where the event currently is on.' required=true />");
            strBuilder.Append("<input name=destination                     desc='Calendar identifier of the target calendar where the event is to be moved to.' required=true />");
            strBuilder.Append("<input name=id                              desc='The event identifier.' required=true />");
            // The values and default attributes only describe this input. Execute sends the flag
            // only when the input is non-blank.
            strBuilder.Append("<input name=sendnotifications               desc='Whether to send notifications about the change of the event&apos;s organizer. The default is False.' values='true,false' default='false'/>");
            strBuilder.Append("<output name=kind                           desc='Type of the resource (\"calendar#event\").'/>");
            strBuilder.Append("<output name=etag                           desc='ETag of the resource.'/>");
            strBuilder.Append("<output name=id                             desc='Identifier of the event.'/>");
            strBuilder.Append("<output name=status                         desc='Status of the event.'/>");
            strBuilder.Append("<output name=htmllink                       desc='An absolute link to this event in the Google Calendar Web UI.'/>");
            strBuilder.Append("<output name=created                        desc='Creation time of the event (as a RFC 3339 timestamp).'/>");
            strBuilder.Append("<output name=updated                        desc='Last modification time of the event (as a RFC 3339 timestamp).'/>");
            strBuilder.Append("<output name=summary                        desc='Title of the event.'/>");
            strBuilder.Append("<output name=description                    desc='Description of the event.'/>");
            strBuilder.Append("<output name=location                       desc='Geographic location of the event as free-form text.'/>");
            strBuilder.Append("<output name=colorid                        desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
            strBuilder.Append("<output name=creatoremail                   desc='The creator&apos;s email address, if available.'/>");
            strBuilder.Append("<output name=creatordisplayname             desc='The creator&apos;s name, if available.'/>");
            strBuilder.Append("<output name=organizeremail                 desc='The organizer&apos;s email address, if available.'/>");
            strBuilder.Append("<output name=organizerdisplayname           desc='The organizer&apos;s name, if available.'/>");
            strBuilder.Append("<output name=startdate                      desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            strBuilder.Append("<output name=startdatetime                  desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            strBuilder.Append("<output name=starttimezone                  desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            strBuilder.Append("<output name=enddate                        desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            strBuilder.Append("<output name=enddatetime                    desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            strBuilder.Append("<output name=endtimezone                    desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            strBuilder.Append("<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
            strBuilder.Append("<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
            strBuilder.Append("<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            strBuilder.Append("<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            strBuilder.Append("<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            strBuilder.Append("<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>");
            strBuilder.Append("<output name=visibility                     desc='Visibility of the event.'/>");
            strBuilder.Append("<output name=icaluid                        desc='Event ID in the iCalendar format.'/>");
            strBuilder.Append("<output name=sequence                       desc='Sequence number as per iCalendar.'/>");
            strBuilder.Append("<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
            strBuilder.Append("<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>");
            strBuilder.Append("<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>");
            strBuilder.Append("<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
            strBuilder.Append("<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>");
            strBuilder.Append("<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>");
            strBuilder.Append("<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>");
            strBuilder.Append("<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>");
            strBuilder.Append("<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>");
            strBuilder.Append("<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");
            strBuilder.Append("<output name=extendedpropertiesprivatekey   desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
            strBuilder.Append("<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
            strBuilder.Append("<output name=extendedpropertiessharedkey    desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
            strBuilder.Append("<output name=extendedpropertiessharedvalue  desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
            strBuilder.Append("<output name=gadgettype                     desc='The gadget&apos;s type.'/>");
            strBuilder.Append("<output name=gadgettitle                    desc='The gadget&apos;s title.'/>");
            strBuilder.Append("<output name=gadgetlink                     desc='The gadget&apos;s URL.'/>");
            strBuilder.Append("<output name=gadgeticonlink                 desc='The gadget&apos;s icon URL.'/>");
            strBuilder.Append("<output name=gadgetwidth                    desc='The gadget&apos;s width in pixels.'/>");
            strBuilder.Append("<output name=gadgetheight                   desc='The gadget&apos;s height in pixels.'/>");
            strBuilder.Append("<output name=gadgetdisplay                  desc='The gadget&apos;s display mode.'/>");
            strBuilder.Append("<output name=gadgetpreferenceskey           desc='Preferences.'/>");
            strBuilder.Append("<output name=gadgetpreferencesvalue         desc='Preferences.'/>");
            strBuilder.Append("<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>");
            strBuilder.Append("<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>");
            strBuilder.Append("<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");
            strBuilder.Append("<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");
            strBuilder.Append("<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>");
            strBuilder.Append("<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>");
            strBuilder.Append("<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
            // The closing tag must come last so that every input and output element sits inside
            // the info element.
            strBuilder.Append("</rsb:info>");
            return strBuilder.ToString();
            
        }
    }
}
