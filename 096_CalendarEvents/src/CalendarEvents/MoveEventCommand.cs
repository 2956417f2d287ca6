/*
 * Moves a calendar event from one calendar to another through a REST call, then turns the returned
 * event JSON into flat named outputs. Process reads calendarid, id and destination from c and
 * rejects the call if any of them is empty. It then builds a URL that carries these values in both
 * its path and its query, and sends it with the token from GetAuthToken. The JSON reply is walked
 * member by member: nested objects and arrays are flattened by joining parent and child names,
 * names that repeat per list item end in '#', and one record is written at the end. GetDescription
 * returns the XML text listing the inputs and outputs that Process uses.
 */
using System;
using System.Collections.Generic;

namespace CalendarEvents
{
    //-------------------------------------------------------------------------
    //  CLASS: MoveEventCommand
    //  Move event.
    //-------------------------------------------------------------------------
    internal class MoveEventCommand : GoogleCalendarApiBase, ICommand
    {
        //---------------------------------------------------------------------
        //  INTERFACE
        //---------------------------------------------------------------------
        public void Process(ContactWriter c)
        {
            // Context is set before any other step, so it is already in place when the trace,
            // token lookup and request below run.
            Context = c;
            // Request variables.
            // Obtains parameters from input.
            if (StringUtil2.IsTraceEnabled()) {StringUtil2.Trace(c, null);}
            // All three values are read before any check, so a single error covers whichever of
            // them is missing.
            string calendarid = c.GetInput("calendarid");
            string id = c.GetInput("id");
            string destination = c.GetInput("destination");
            // CalendarId, Id, and Destination are required.
            if (StringUtil2.IsNullOrEmpty(calendarid)
                || StringUtil2.IsNullOrEmpty(id)
                || StringUtil2.IsNullOrEmpty(destination)) {
                // Thrown before the token lookup and the request, so nothing is sent when any of
                // the three required values is null or empty.
                throw ErrorFactory.Create(
                    "EventMoreException",
                    "The Id, Destination, and CalendarId must be specified."
                );
            }
            // ---------------------------------------------------
            // PREPARE URL
            // Events.move.
            // Parameters: calendarid, eventid, destination, (sendnotifications)
            string action = GetAuthToken(c, GoogleCalendarApiBase.CalendarServiceName);
            // Each identifier is URL-encoded on its own before it is joined into the path, so
            // characters inside an id cannot split the path. For example, ids "a" and "b" give
            // CalendarsUrl + "/a/events/b/move".
            string uri = GoogleCalendarApiBase.CalendarsUrl + "/" + StringUtil2.UrlEncode(calendarid) + "/events/"
                + StringUtil2.UrlEncode(id) + "/move";
            // Parameters for URL.
            ConnectionStringReader parameters = new ConnectionStringReader();
            // The same values that appear in the path are also sent as query parameters.
            parameters.Set( "calendarId", calendarid);
            parameters.Set( "eventId", id);
            parameters.Set( "destination", destination); 
            // sendnotifications is optional and passed through exactly as given; it is not checked
            // against true or false.
            string sendnotifications = c.GetInput("sendnotifications");
            // When sendnotifications is absent or empty, it is left out of the query entirely
            // rather than sent as false.
            if (!StringUtil2.IsNullOrEmpty(sendnotifications)) {
                parameters.Set( "sendNotifications", sendnotifications);
            }
            // Create the URI query from the set parameters.
            XmlBuilder query = new XmlBuilder();
            // The query is built from whatever keys the reader holds, so the parameter order in
            // the URL follows the order its Keys enumeration returns.
            var parameterEnum = parameters.Keys();
            while (parameterEnum.MoveNext()) {
                string parameterName = ((string) parameterEnum.GetCurrent());
                string parameterValue =  ((string) 
                    parameters.Get( parameterName));
                // The first parameter is prefixed with '?' and each later one with '&'. For
                // example, two parameters x=1 and y=2 give "?x=1&y=2".
                if (query.Length() == 0) {
                    query.Append( "?");
                } else {
                    query.Append( "&");
                }
                // Only the value is URL-encoded; the parameter names are fixed literals set above.
                query.Append( parameterName)
                    .Append( "=")
                    .Append( StringUtil2.UrlEncode(parameterValue));
            }
            // Complete URI.
            uri += query.ToString();

            // ---------------------------------------------------
            // PERFORM
            // Execute action.
            string o = "";
            // The request is sent with a null body, so everything the move needs travels in the
            // URL built above.
            try {
                o = SendRequest( GoogleCalendarBase.MethodInsert, null, action, uri);
            } catch (ServiceException e) {
                // Should have an error message in json.
                if (!StringUtil2.IsNullOrEmpty(o)) {
                    // A non-empty response text is raised as the error message itself; otherwise
                    // the ServiceException is passed to HandleError.
                    throw new ConnectorException( o);
                }
                // Otherwise handle the exception.
                HandleError( e);
            }
            // Parse the JSON response.
            jsonReader = new JsonReader();
            // The reader is configured before Parse, and a new reader replaces any earlier one on
            // every call.
            jsonReader.SetStrict( true);
            jsonReader.Config( "CacheContent=true");
            jsonReader.Config( "ReturnRawString=false");
            jsonReader.Parse( o);
            // Moves to the top-level event object, so that Count, GetName and GetValue in the loop
            // below refer to its members.
            jsonReader.Navigate( "/json");
            // The loop condition re-reads Count on every pass, so each branch below must navigate
            // back to /json before the next iteration starts.
            for (int i = 0; i < jsonReader.Count(); i++)
            {
                string name = jsonReader.GetName( i);
                string value = jsonReader.GetValue( i);
                // Fields storing objects.
                if (
                    name.Equals( "creator")
                    || name.Equals( "organizer")
                    || name.Equals( "start")
                    || name.Equals( "end")
                    || name.Equals( "originalStartTime")
                ) {
                    // Path indexes are one-based while GetName and GetValue are zero-based, so
                    // member i is selected as "[i+1]"; for example, i = 0 selects "[1]".
                    jsonReader.Navigate( "/json/[" + (i+1) + "]");
                    for ( int j = 0; j < jsonReader.Count(); j++) {
                        string  subname = jsonReader.GetName( j);
                        string  subvalue = jsonReader.GetValue( j);
                        // Child names are appended to the parent name. For example, "creator" with
                        // child "email" becomes the output "creatoremail".
                        c.AddOutput( name + subname, subvalue);
                    }
                    // Returns to /json; without this step, the outer loop would go on reading the
                    // child object's members.
                    jsonReader.Navigate( "..");
                    continue;
                }
                // Recurrence.
                if ( name.Equals( "recurrence")) {
                    jsonReader.Navigate( "/json/[" + (i+1) + "]");
                    for ( int j = 0; j < jsonReader.Count(); j++) {
                        string  subvalue = jsonReader.GetValue( j);
                        // Every recurrence line is added under the same name, so an event with
                        // three rules produces three "recurrence#" outputs.
                        c.AddOutput( "recurrence#", subvalue);
                    }
                    jsonReader.Navigate( "..");
                    continue;
                }
                // Attendees.
                if ( name.Equals( "attendees")) {
                    jsonReader.Navigate( "/json/[" + (i+1) + "]");
                    // j runs from 1 to Count inclusive because it is used as a one-based path
                    // index; each pass enters one attendee object.
                    for ( int j = 1; j <= jsonReader.Count(); j++) {
                        jsonReader.Navigate( "./[" + j + "]");
                        for ( int k = 0; k < jsonReader.Count(); k++) {
                            string  subname = jsonReader.GetName( k);
                            string  subvalue = jsonReader.GetValue( k);
                            // Each attendee's fields are added with a trailing '#'. For example,
                            // two attendees each with an email give "attendeesemail#" twice.
                            c.AddOutput( name + subname + "#", subvalue);
                        }
                        // The first ".." leaves the current attendee; the ".." after the loop
                        // leaves the attendees array itself.
                        jsonReader.Navigate( "..");
                    }
                    jsonReader.Navigate( "..");
                    continue;
                }
                // Extended properties.
                if ( name.Equals( "extendedProperties")) {
                    jsonReader.Navigate( "/json/[" + (i+1) + "]");
                    for ( int j = 1; j <= jsonReader.Count(); j++) {
                        // The group name is read with the zero-based index j - 1 before moving
                        // into the same group with the one-based "[j]".
                        string  subname = jsonReader.GetName( j - 1);
                        jsonReader.Navigate( "./[" + j + "]");
                        for ( int k = 0; k < jsonReader.Count(); k++) {
                            string  key = jsonReader.GetName( k);
                            string  value2 = jsonReader.GetValue( k);
                            // Each property becomes a key output and a value output under the
                            // group name; a group with two properties adds two pairs under the
                            // same names.
                            c.AddOutput( name + subname + "key", key);
                            c.AddOutput( name + subname + "value", value2);
                        }
                        jsonReader.Navigate( "..");
                    }
                    jsonReader.Navigate( "..");
                    continue;
                }
                // Gadget.
                if ( name.Equals( "gadget")) {
                    jsonReader.Navigate( "/json/[" + (i+1) + "]");
                    for ( int j = 0; j < jsonReader.Count(); j++) {
                        string  subname = jsonReader.GetName( j);
                        string  subvalue = jsonReader.GetValue( j);
                        // Preferences.
                        if ( subname.Equals( "preferences")) {
                            // preferences is entered by name rather than by index, and its members
                            // are emitted as key/value pairs like the extended properties.
                            jsonReader.Navigate( "./preferences");
                            for ( int k = 0; k < jsonReader.Count(); k++) {
                                string  subsubname = jsonReader.GetName( k);
                                string  subsubvalue = jsonReader.GetValue( k);
                                c.AddOutput( name + subname + "key", subsubname);
                                c.AddOutput( name + subname + "value", subsubvalue);
                            }
                            // Returns to the gadget object so the remaining gadget fields are read
                            // at the right level.
                            jsonReader.Navigate( "..");
                        } else {
                            // Any other gadget property.
                            c.AddOutput( name + subname, subvalue);
                        }
                    }
                    jsonReader.Navigate( "..");
                    continue;
                }

                // Reminders.
                if ( name.Equals( "reminders")) {
                    jsonReader.Navigate( "/json/[" + (i+1) + "]");
                    for ( int j = 0; j < jsonReader.Count(); j++) {
                        string  subname = jsonReader.GetName( j);
                        string  subvalue = jsonReader.GetValue( j);
                        // Overrides.
                        if ( subname.Equals( "overrides")) {
                            // overrides is an array: k is a one-based path index into it, and l is
                            // a zero-based index over each entry's fields.
                            jsonReader.Navigate( "./overrides");
                            for ( int k = 1; k <= jsonReader.Count(); k++) {
                                jsonReader.Navigate( "./[" + k + "]");
                                for ( int l = 0; l < jsonReader.Count(); l++) {
                                    string  subsubname = jsonReader.GetName( l);
                                    string  subsubvalue = jsonReader.GetValue( l);
                                    // Three names are joined with a trailing '#'. For example, an
                                    // override with method and minutes adds
                                    // "remindersoverridesmethod#" and "remindersoverridesminutes#"
                                    // once per entry.
                                    c.AddOutput( name + subname + subsubname + "#", 
                                        subsubvalue);
                                }
                                jsonReader.Navigate( "..");
                            }
                            // Leaves overrides and goes back to the reminders object before the
                            // next reminders member is read.
                            jsonReader.Navigate( "..");
                        } else {
                            // Any other reminders property.
                            c.AddOutput( name + subname, subvalue);
                        }
                    }
                    // Returns from reminders to /json, matching the navigation into it above.
                    jsonReader.Navigate( "..");
                    continue;
                }
                // Fields with a single value.
                c.AddOutput( name, value);
            }
            // Runs only after every member has been added, so all outputs belong to one record.
            // For example, id "abc" gives the label "Move event abc".
            c.WriteRecord( "Move event " + id, null);
        }

        //---------------------------------------------------------------------
        //  ENDPOINT INFORMATION
        //---------------------------------------------------------------------
        public string GetDescription() {
            // The description is assembled as script-style XML text; apostrophes inside desc
            // values are written as &apos; because the attributes are single-quoted.
            XmlBuilder b = new XmlBuilder();
            // The opening info element must come first; the closing tag is appended last, and
            // every shared and endpoint element sits between them.
            b.Append( "<rsb:info desc='Moves an event to another calendar, i.e. "
                + "changes an event&apos;s organizer.'>");
            // Blocks shared with other endpoints are appended from GoogleCalendarBase constants
            // before this endpoint's own inputs.
            b.Append( GoogleCalendarBase.NamespaceXml);
            b.Append( GoogleCalendarBase.AuthTokenXml);
            b.Append( GoogleCalendarBase.EmailXml);
            b.Append( GoogleCalendarBase.PasswordXml);
            b.Append( GoogleCalendarBase.CommonOptionsXml);
            b.Append( GoogleCalendarBase.ShareAuthTokenXml);
            b.Append( GoogleCalendarBase.ApiKeyXml);
            // Request parameters.
            b.Append( "<input name=calendarid                      desc='Calendar "
                + "identifier of the source calendar where the event currently "
                + "is on.' required=true />");
            // calendarid, destination and id are marked required=true, which matches the empty
            // check in Process that throws when any of them is missing.
            b.Append( "<input name=destination                     desc='Calendar "
                + "identifier of the target calendar where the event is to be "
                + "moved to.' required=true />");
            b.Append( "<input name=id                              desc='The event "
                + "identifier.' required=true />");
            // The listed default of false is not sent by Process; when the input is empty, the
            // parameter is simply omitted from the query.
            b.Append( "<input name=sendnotifications               desc='Whether "
                + "to send notifications about the change of the event&apos;s "
                + "organizer. The default is False.' values='true,false' "
                + "default='false'/>");
            // Response parameters.
            b.Append( "<output name=kind                           desc='Type of "
                + "the resource (\"calendar#event\").'/>");
            // These top-level output names match members that Process adds unchanged through its
            // single-value case.
            b.Append( "<output name=etag                           desc='ETag of "
                + "the resource.'/>");
            b.Append( "<output name=id                             desc='Identifier "
                + "of the event.'/>");
            b.Append( "<output name=status                         desc='Status "
                + "of the event.'/>");
            b.Append( "<output name=htmllink                       desc='An absolute "
                + "link to this event in the Google Calendar Web UI.'/>");
            b.Append( "<output name=created                        desc='Creation "
                + "time of the event (as a RFC 3339 timestamp).'/>");
            b.Append( "<output name=updated                        desc='Last "
                + "modification time of the event (as a RFC 3339 timestamp).'/>");
            b.Append( "<output name=summary                        desc='Title of "
                + "the event.'/>");
            b.Append( "<output name=description                    desc='Description "
                + "of the event.'/>");
            b.Append( "<output name=location                       desc='Geographic "
                + "location of the event as free-form text.'/>");
            b.Append( "<output name=colorid                        desc='The color "
                + "of the event. This is an ID referring to an entry in the "
                + "\"event\" section of the colors definition (see the \"colors\" "
                + "endpoint).'/>");
            // The creator and organizer outputs correspond to the object branch in Process, which
            // joins the parent name and the child name.
            b.Append( "<output name=creatoremail                   desc='The creator&apos;s "
                + "email address, if available.'/>");
            b.Append( "<output name=creatordisplayname             desc='The creator&apos;s "
                + "name, if available.'/>");
            b.Append( "<output name=organizeremail                 desc='The organizer&apos;s "
                + "email address, if available.'/>");
            b.Append( "<output name=organizerdisplayname           desc='The organizer&apos;s "
                + "name, if available.'/>");
            // The start, end and originalstarttime outputs come from the same object branch, with
            // date, datetime and timezone as the child names.
            b.Append( "<output name=startdate                      desc='The date, "
                + "in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            b.Append( "<output name=startdatetime                  desc='The time, "
                + "as a combined date-time value (formatted according to RFC 3339). "
                + "A time zone offset is required unless a time zone is explicitly "
                + "specified in &apos;timeZone&apos;.'/>");
            b.Append( "<output name=starttimezone                  desc='The name "
                + "of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). "
                + "Optional. The default is the time zone of the calendar.'/>");
            b.Append( "<output name=enddate                        desc='The date, "
                + "in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            b.Append( "<output name=enddatetime                    desc='The time, "
                + "as a combined date-time value (formatted according to RFC 3339). "
                + "A time zone offset is required unless a time zone is explicitly "
                + "specified in &apos;timeZone&apos;.'/>");
            b.Append( "<output name=endtimezone                    desc='The name "
                + "of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). "
                + "Optional. The default is the time zone of the calendar.'/>");
            // The '#' suffix marks outputs that Process adds once per list item, here once per
            // recurrence line.
            b.Append( "<output name=recurrence#                    desc='List of "
                + "RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. "
                + "This field is omitted for single events or instances of recurring "
                + "events.'/>");
            b.Append( "<output name=recurringeventid               desc='For an "
                + "instance of a recurring event, this is the event ID of the "
                + "recurring event itself. Immutable.'/>");
            b.Append( "<output name=originalstarttimedate          desc='The date, "
                + "in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            b.Append( "<output name=originalstarttimedatetime      desc='The time, "
                + "as a combined date-time value (formatted according to RFC 3339). "
                + "A time zone offset is required unless a time zone is explicitly "
                + "specified in &apos;timeZone&apos;.'/>");
            b.Append( "<output name=originalstarttimetimezone      desc='The name "
                + "of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). "
                + "Optional. The default is the time zone of the calendar.'/>");
            b.Append( "<output name=transparency                   desc='Whether "
                + "the event blocks time on the calendar.'/>");
            b.Append( "<output name=visibility                     desc='Visibility "
                + "of the event.'/>");
            b.Append( "<output name=icaluid                        desc='Event ID "
                + "in the iCalendar format.'/>");
            b.Append( "<output name=sequence                       desc='Sequence "
                + "number as per iCalendar.'/>");
            // The attendee outputs carry '#' because Process adds one set of them for each entry
            // in the attendees array.
            b.Append( "<output name=attendeesemail#                desc='The attendee&apos;s "
                + "email address, if available. This field must be present when "
                + "adding an attendee.'/>");
            b.Append( "<output name=attendeesdisplayname#          desc='The attendee&apos;s "
                + "name, if available.'/>");
            b.Append( "<output name=attendeesorganizer#            desc='Whether "
                + "the attendee is the organizer of the event.'/>");
            b.Append( "<output name=attendeesself#                 desc='Whether "
                + "this entry represents the calendar on which this copy of the "
                + "event appears.'/>");
            b.Append( "<output name=attendeesresource#             desc='Whether "
                + "the attendee is a resource.'/>");
            b.Append( "<output name=attendeesoptional#             desc='Whether "
                + "this is an optional attendee.'/>");
            b.Append( "<output name=attendeesresponsestatus#       desc='The attendee&apos;s "
                + "response status.'/>");
            b.Append( "<output name=attendeescomment#              desc='The attendee&apos;s "
                + "response comment.'/>");
            b.Append( "<output name=attendeesadditionalguests#     desc='Number of "
                + "additional guests.'/>");
            b.Append( "<output name=attendeesomitted               desc='Whether attendees "
                + "have been omitted from the event&apos;s representation. When retrieving "
                + "an event, this is due to a restriction specified by the &apos;maxAttendee&apos; "
                + "query parameter. When updating an event, this can be used to only update "
                + "the participant&apos;s response. '/>");
            // These four names correspond to the private and shared groups that Process emits as
            // key and value outputs.
            b.Append( "<output name=extendedpropertiesprivatekey   desc='Properties "
                + "that are private to the copy of the event that appears on this "
                + "calendar.'/>");
            b.Append( "<output name=extendedpropertiesprivatevalue desc='Properties "
                + "that are private to the copy of the event that appears on this "
                + "calendar.'/>");
            b.Append( "<output name=extendedpropertiessharedkey    desc='Properties "
                + "that are shared between copies of the event on other attendees&apos; "
                + "calendars.'/>");
            b.Append( "<output name=extendedpropertiessharedvalue  desc='Properties "
                + "that are shared between copies of the event on other attendees&apos; "
                + "calendars.'/>");
            // Gadget outputs other than preferences come from the scalar part of the gadget
            // branch.
            b.Append( "<output name=gadgettype                     desc='The gadget&apos;s "
                + "type.'/>");
            b.Append( "<output name=gadgettitle                    desc='The gadget&apos;s "
                + "title.'/>");
            b.Append( "<output name=gadgetlink                     desc='The gadget&apos;s "
                + "URL.'/>");
            b.Append( "<output name=gadgeticonlink                 desc='The gadget&apos;s "
                + "icon URL.'/>");
            b.Append( "<output name=gadgetwidth                    desc='The gadget&apos;s "
                + "width in pixels.'/>");
            b.Append( "<output name=gadgetheight                   desc='The gadget&apos;s "
                + "height in pixels.'/>");
            b.Append( "<output name=gadgetdisplay                  desc='The gadget&apos;s "
                + "display mode.'/>");
            // The preferences key and value names match the pair that Process adds for each gadget
            // preference.
            b.Append( "<output name=gadgetpreferenceskey           desc='Preferences.'/>");
            b.Append( "<output name=gadgetpreferencesvalue         desc='Preferences.'/>");
            b.Append( "<output name=anyonecanaddself               desc='Whether anyone "
                + "can invite themselves to the event.'/>");
            b.Append( "<output name=guestscaninviteothers          desc='Whether "
                + "attendees other than the organizer can invite others to the "
                + "event.'/>");
            b.Append( "<output name=guestscanseeotherguests        desc='Whether "
                + "attendees other than the organizer can see who the event&apos;s "
                + "attendees are.'/>");
            b.Append( "<output name=privatecopy                    desc='Whether this "
                + "is a private event copy where changes are not shared with other "
                + "copies on other calendars.'/>");
            // remindersusedefault comes from the non-overrides part of the reminders branch; the
            // two outputs after it are repeated once per override entry.
            b.Append( "<output name=remindersusedefault            desc='Whether "
                + "the default reminders of the calendar apply to the event.'/>");
            b.Append( "<output name=remindersoverridesmethod#      desc='The method "
                + "used by this reminder.'/>");
            b.Append( "<output name=remindersoverridesminutes#     desc='Number of "
                + "minutes before the start of the event when the reminder should "
                + "trigger.'/>");
            // Closes the info element opened at the start; any new output must be appended before
            // this line.
            b.Append( "</rsb:info>");
            string description = b.ToString();
            return description;
        }
    }
}
