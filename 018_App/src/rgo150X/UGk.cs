/*
 * Lists the events of one calendar: it builds a request from named inputs held by c, sends it, and
 * flattens each event in the JSON reply into output names on c. Yr first checks calendarid. It
 * then collects the optional filters into an oiQ and joins them into a query string after the
 * calendar's /events path. The method constant, token and URL go to K. The reply is loaded into a
 * new fD kept in G, and the walk through it is driven by path strings handed to I. Each nested
 * path set inside an event is paired with an I("..") call after its loop, so the event-level
 * reading resumes where it left off. YG returns the rsb:info descriptor, whose input and output
 * names match the keys Yr reads and writes.
 */
namespace rgo150X
{
    using System;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// UGk takes U and the static v and d from UUz, and also implements QU.
    /// </summary>
    internal class UGk : UUz, QU
    {
        /// <summary>
        /// Yr puts c into R through the opQ cast before anything else. It reads each input from c
        /// by the lowercase names YG declares and writes outputs back to c under flattened names,
        /// with one lV call per event.
        /// </summary>
        public void Yr(oti c)
        {
            ((opQ)this).R = c;
            // When oaa.Q returns true, c is passed to oaa.XJ with null as the second argument; the
            // rest of the method runs either way.
            if (oaa.Q())
            {
                oaa.XJ(c, null);
            }
            // calendarid is the only input that can stop the call. When the oaa.EP check on it
            // returns true, the exception is thrown before a token is fetched or a URL is formed.
            string iCcalendarId = c.ND("calendarid");
            if (oaa.EP(iCcalendarId))
            {
                throw UGS.p("EventListException", "The CalendarId must be specified.", new object[0]);
            }
            // The token is obtained through the base U with the static UUz.v, only after the
            // calendar id check has passed.
            string iCaccessToken = base.U(c, UUz.v);
            // The URL is UUz.d, a slash, the calendar id after oaa.EK, then /events. For an id of
            // abc that EK returns unchanged, this gives d + "/abc/events".
            string iCurl = (UUz.d + "/" + oaa.EK(iCcalendarId)) + "/events";
            // parameters holds query pairs under the camel-case names sent in the request, while c
            // is read with lowercase names. calendarId is added first, and it is also the only
            // value that also appears in the path.
            oiQ parameters = new oiQ();
            parameters.K("calendarId", iCcalendarId);
            // Each optional input below follows one pattern: its pair is added only when the
            // oaa.EP check on it returns false, so those inputs add no key at all otherwise.
            string iCvicalUId = c.ND("icaluid");
            if (!oaa.EP(iCvicalUId))
            {
                parameters.K("iCalUID", iCvicalUId);
            }
            string iCmaxattendees = c.ND("maxattendees");
            if (!oaa.EP(iCmaxattendees))
            {
                parameters.K("maxAttendees", iCmaxattendees);
            }
            string iCmaxresults = c.ND("maxresults");
            if (!oaa.EP(iCmaxresults))
            {
                parameters.K("maxResults", iCmaxresults);
            }
            string iCorderby = c.ND("orderby");
            if (!oaa.EP(iCorderby))
            {
                parameters.K("orderBy", iCorderby);
            }
            string iCpagetoken = c.ND("pagetoken");
            if (!oaa.EP(iCpagetoken))
            {
                parameters.K("pageToken", iCpagetoken);
            }
            string iCquery = c.ND("query");
            if (!oaa.EP(iCquery))
            {
                parameters.K("q", iCquery);
            }
            string iCshowdeleted = c.ND("showdeleted");
            if (!oaa.EP(iCshowdeleted))
            {
                // Each flag input goes through oaa.A with false as the second argument, then
                // oaa.Ev, then ToLower. The query therefore carries the lowercase form of the text
                // Ev returns, for example true rather than True.
                parameters.K("showDeleted", oaa.Ev(oaa.A(iCshowdeleted, false)).ToLower());
            }
            string iCshowhiddeninvitations = c.ND("showhiddeninvitations");
            if (!oaa.EP(iCshowhiddeninvitations))
            {
                parameters.K("showHiddenInvitations", oaa.Ev(oaa.A(iCshowhiddeninvitations, false)).ToLower());
            }
            string iCsingleevents = c.ND("singleevents");
            if (!oaa.EP(iCsingleevents))
            {
                parameters.K("singleEvents", oaa.Ev(oaa.A(iCsingleevents, false)).ToLower());
            }
            string iCtimemax = c.ND("timemax");
            if (!oaa.EP(iCtimemax))
            {
                // timemax, timemin and updatedmin are parsed with oaJ.U, formatted by K with an
                // empty argument, and passed through oaa.EK before being added. The other inputs
                // go in as read from c.
                oaJ timeMax = oaJ.U(iCtimemax);
                parameters.K("timeMax", oaa.EK(timeMax.K("")));
            }
            string iCtimemin = c.ND("timemin");
            if (!oaa.EP(iCtimemin))
            {
                oaJ timeMin = oaJ.U(iCtimemin);
                parameters.K("timeMin", oaa.EK(timeMin.K("")));
            }
            string iCtimezone = c.ND("timezone");
            if (!oaa.EP(iCtimezone))
            {
                parameters.K("timeZone", iCtimezone);
            }
            string iCupdatedmin = c.ND("updatedmin");
            if (!oaa.EP(iCupdatedmin))
            {
                oaJ updatedMin = oaJ.U(iCupdatedmin);
                parameters.K("updatedMin", oaa.EK(updatedMin.K("")));
            }
            // The query is built in the order that enumerator yields names from parameters. The
            // separator is chosen by whether query.T() is zero before it is written: the first
            // pair gets a question mark, each later pair an ampersand.
            oyD query = new oyD();
            oiC enumerator = parameters.d();

            while (enumerator.Nm())
            {
                string iCname = Conversions.ToString(enumerator.NP());
                // Each value is fetched back from parameters by its name. Names and values are
                // written as they stand here, so only the three time values have passed through
                // oaa.EK.
                string iCvalue = Conversions.ToString(parameters.K(iCname));
                // Example: if calendarId=abc and maxResults=10 are the only pairs and arrive in
                // that order, the suffix becomes ?calendarId=abc&maxResults=10.
                if (query.T() == 0)
                {
                    query.fS("?");
                }
                else
                {
                    query.fS("&");
                }
                query.fS(iCname).fS("=").fS(iCvalue);
            }
            iCurl = iCurl + query.ToString();
            string response = "";
            try
            {
                // The call passes UUp.H, a null second argument, the token and the finished URL.
                // An ota raised here is handed to B when response is empty; otherwise response is
                // thrown inside an oai.
                response = this.K(UUp.H, null, iCaccessToken, iCurl);
            }
            catch (ota ex)
            {
                if (oaa.EP(response))
                {
                    this.B(ex);
                }
                else
                {
                    throw new oai(response);
                }
            }
            // A new fD replaces any earlier one in G on every call, so nothing from a previous
            // reply is reused. R(true) and the two option strings are applied before T receives
            // response.
            this.G = new fD();
            this.G.R(true);
            this.G.U("CacheContent=true");
            this.G.U("ReturnRawString=false");
            this.G.T(response);
            // The walk starts at /json. At this level only the nextPageToken and items keys are
            // acted on; any other top-level key is passed over.
            this.G.I("/json");
            // nextPageToken keeps the value last read from its key, and stays an empty string when
            // no such key was met before the events are written.
            string nextPageToken = "";

            for (int i = 0; i < this.G.U(); i++)
            {
                string key = this.G.A(i);
                if (key.Equals("nextPageToken"))
                {
                    nextPageToken = this.G.W(i);
                }
                else if (key.Equals("items"))
                {
                    // Item paths count from 1, so item runs from 1 up to and including U(), while
                    // the key loop above counts from 0. For three events the paths are
                    // /json/items/[1] through /json/items/[3].
                    this.G.I("/json/items");

                    for (int item = 1; item <= this.G.U(); item++)
                    {
                        this.G.I("/json/items/[" + item + "]");

                        // column is the 0-based position passed to A and W, while nested fields
                        // are entered with column + 1 in the path. For column 5 the path ends in
                        // /[6].
                        for (int column = 0; column < this.G.U(); column++)
                        {
                            string field = this.G.A(column);
                            string fieldValue = this.G.W(column);
                            // These five fields are objects, and each of their members is written
                            // as the field name plus the member name. For example, start with a
                            // member date is written as startdate, one value per event.
                            if (field.Equals("creator") || (field.Equals("organizer") || (field.Equals("start") || (field.Equals("end") || field.Equals("originalStartTime")))))
                            {
                                this.G.I("/json/items/[" + item + "]/[" + (column + 1) + "]");

                                for (int index = 0; index < this.G.U(); index++)
                                {
                                    string name = this.G.A(index);
                                    string value = this.G.W(index);
                                    c.lG(field + name, value);
                                }
                                // Returning with ".." puts the position back at the event so the
                                // column loop continues with the event's next field.
                                this.G.I("..");
                            }
                            else if (field.Equals("recurrence"))
                            {
                                // recurrence is a list of plain values. Each entry is passed to lG
                                // under the one name recurrence#, so an event with two rules gives
                                // two values under that name.
                                this.G.I("/json/items/[" + item + "]/[" + (column + 1) + "]");

                                for (int index = 0; index < this.G.U(); index++)
                                {
                                    string value = this.G.W(index);
                                    c.lG("recurrence#", value);
                                }
                                this.G.I("..");
                            }
                            else if (field.Equals("attendees"))
                            {
                                // attendees is an array of objects. Each attendee is entered with
                                // the relative 1-based path ./[n], and each member is written as
                                // attendees + member + #, for example attendeesemail#. The #
                                // suffix matches the repeated outputs declared in YG.
                                this.G.I("/json/items/[" + item + "]/[" + (column + 1) + "]");

                                for (int attendee = 1; attendee <= this.G.U(); attendee++)
                                {
                                    this.G.I("./[" + attendee + "]");

                                    for (int property = 0; property < this.G.U(); property++)
                                    {
                                        string name = this.G.A(property);
                                        string value = this.G.W(property);
                                        c.lG(field + name + "#", value);
                                    }
                                    this.G.I("..");
                                }
                                // The first ".." leaves the last attendee; this one leaves the
                                // attendees list itself and returns to the event level.
                                this.G.I("..");
                            }
                            else if (field.Equals("extendedProperties"))
                            {
                                // Each group here, such as private or shared, is named with
                                // A(group - 1) because A counts from 0 while ./[group] counts from
                                // 1. Each property becomes a key/value pair: a private property
                                // color=blue gives extendedPropertiesprivatekey color and
                                // extendedPropertiesprivatevalue blue.
                                this.G.I("/json/items/[" + item + "]/[" + (column + 1) + "]");

                                for (int group = 1; group <= this.G.U(); group++)
                                {
                                    string groupName = this.G.A(group - 1);
                                    this.G.I("./[" + group + "]");

                                    for (int property = 0; property < this.G.U(); property++)
                                    {
                                        string name = this.G.A(property);
                                        string value = this.G.W(property);
                                        c.lG(field + groupName + "key", name);
                                        c.lG(field + groupName + "value", value);
                                    }
                                    this.G.I("..");
                                }
                                this.G.I("..");
                            }
                            else if (field.Equals("gadget"))
                            {
                                // gadget members are written as gadget + member name. The
                                // exception is preferences, which is entered by name with
                                // ./preferences; each of its entries is written as a
                                // gadgetpreferences key/value pair.
                                this.G.I("/json/items/[" + item + "]/[" + (column + 1) + "]");

                                for (int index = 0; index < this.G.U(); index++)
                                {
                                    string entryName = this.G.A(index);
                                    string entryValue = this.G.W(index);

                                    if (entryName.Equals("preferences"))
                                    {
                                        this.G.I("./preferences");

                                        for (int property = 0; property < this.G.U(); property++)
                                        {
                                            string name = this.G.A(property);
                                            string value = this.G.W(property);
                                            c.lG(field + entryName + "key", name);
                                            c.lG(field + entryName + "value", value);
                                        }
                                        this.G.I("..");
                                    }
                                    else
                                    {
                                        c.lG(field + entryName, entryValue);
                                    }
                                }
                                this.G.I("..");
                            }
                            else if (field.Equals("reminders"))
                            {
                                // reminders works like gadget, except that overrides is an array.
                                // Each override is entered with ./[n] from 1, and its members are
                                // written as remindersoverrides + member + #, for example
                                // remindersoverridesminutes#. Other entries, such as useDefault,
                                // are written directly as reminders + name.
                                this.G.I("/json/items/[" + item + "]/[" + (column + 1) + "]");

                                for (int index = 0; index < this.G.U(); index++)
                                {
                                    string entryName = this.G.A(index);
                                    string entryValue = this.G.W(index);

                                    if (entryName.Equals("overrides"))
                                    {
                                        this.G.I("./overrides");

                                        for (int reminder = 1; reminder <= this.G.U(); reminder++)
                                        {
                                            this.G.I("./[" + reminder + "]");

                                            for (int property = 0; property < this.G.U(); property++)
                                            {
                                                string name = this.G.A(property);
                                                string value = this.G.W(property);
                                                // The # suffix marks values that repeat once per
                                                // override, matching the remindersoverridesmethod#
                                                // and remindersoverridesminutes# outputs in YG.
                                                c.lG(field + entryName + name + "#", value);
                                            }
                                            this.G.I("..");
                                        }
                                        this.G.I("..");
                                    }
                                    else
                                    {
                                        c.lG(field + entryName, entryValue);
                                    }
                                }
                                this.G.I("..");
                            }
                            else
                            {
                                // Any other field, such as summary or id, is written under its own
                                // name with the W value read for that column.
                                c.lG(field, fieldValue);
                            }
                        }
                        // This climbs back from /json/items/[n] once all of the event's fields are
                        // done; the next item is then entered by its absolute path.
                        this.G.I("..");
                        // The same nextpagetoken value is written into each event before lV closes
                        // it under the label Event n. Here n is the same 1-based item number used
                        // in the path.
                        c.lG("nextpagetoken", nextPageToken);
                        c.lV("Event " + item, null);
                    }
                }
            }
        }

        /// <summary>
        /// YG builds the descriptor text. It starts with an rsb:info element whose desc states the
        /// operation, then seven UUp strings, then the input and output elements, and it returns
        /// builder.ToString(). A trailing # in an output name marks values Yr writes once per list
        /// entry.
        /// </summary>
        public string YG()
        {
            oyD builder = new oyD();
            builder.fS("<rsb:info desc='List all events on the specified calendar.'>");
            // The seven UUp members are passed in this fixed order before the inputs; their text
            // lies in UUp.
            builder.fS(UUp.W);
            builder.fS(UUp.x);
            builder.fS(UUp.czm);
            builder.fS(UUp.l);
            builder.fS(UUp.F);
            builder.fS(UUp.Y);
            builder.fS(UUp.j);
            // calendarid is the only input marked required=true, which matches Yr throwing when
            // the calendar id check fails.
            builder.fS("<input name=calendarid                      desc='The calendar identifier.' required=true />");
            builder.fS("<input name=icaluid                         desc='Specifies iCalendar UID (iCalUID) of events to be included in the response.' />");
            builder.fS("<input name=maxattendees                    desc='The maximum number of attendees to include in the response. If there are more than the specified number of attendees, only the participant is returned.' />");
            builder.fS("<input name=maxresults                      desc='Maximum number of events returned on one result page.' />");
            // values= lists the two accepted orderby settings; Yr sends whatever value it reads,
            // under orderBy.
            builder.fS("<input name=orderby                         desc='The order of the events returned in the result. Acceptable values are: startTime, updated' values='startTime,updated' />");
            builder.fS("<input name=pagetoken                       desc='Token specifying which result page to return.' />");
            builder.fS("<input name=query                           desc='Free text search terms to find events that match these terms in any field, except for extended properties. ' />");
            // The three flag inputs default to False as described. Yr sends them only when a value
            // is present, as lowercase text.
            builder.fS("<input name=showdeleted                     desc='Whether to include deleted events (with \"eventStatus\" equals \"cancelled\") in the result. The default is False.'/>");
            builder.fS("<input name=showhiddeninvitations           desc='Whether to include hidden invitations in the result. The default is False.' />");
            builder.fS("<input name=singleevents                    desc='Whether to expand recurring events into instances and only return single one-off events and instances of recurring events, but not the underlying recurring events themselves. The default is False.' />");
            // timemax, timemin and updatedmin are the inputs Yr parses through oaJ before sending.
            builder.fS("<input name=timemax                         desc='Upper bound (exclusive) for an event&apos;s start time to filter by.' />");
            builder.fS("<input name=timemin                         desc='Lower bound (inclusive) for an event&apos;s end time to filter by.' />");
            builder.fS("<input name=timezone                        desc='Time zone used in the response. The default is the time zone of the calendar.' />");
            builder.fS("<input name=updatedmin                      desc='Lower bound for an event&apos;s last modification time (as a RFC 3339 timestamp) to filter by.' />");
            // Outputs without a # are written once per event. Their names are the reply's field
            // names in lowercase, such as htmllink for the htmlLink field.
            builder.fS("<output name=kind                           desc='Type of the resource (\"calendar#event\").'/>");
            builder.fS("<output name=etag                           desc='ETag of the resource.'/>");
            builder.fS("<output name=id                             desc='Identifier of the event.'/>");
            builder.fS("<output name=status                         desc='Status of the event.'/>");
            builder.fS("<output name=htmllink                       desc='An absolute link to this event in the Google Calendar Web UI.'/>");
            builder.fS("<output name=created                        desc='Creation time of the event (as a RFC 3339 timestamp).'/>");
            builder.fS("<output name=updated                        desc='Last modification time of the event (as a RFC 3339 timestamp).'/>");
            builder.fS("<output name=summary                        desc='Title of the event.'/>");
            builder.fS("<output name=description                    desc='Description of the event.'/>");
            builder.fS("<output name=location                       desc='Geographic location of the event as free-form text.'/>");
            builder.fS("<output name=colorid                        desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
            // creator, organizer, start, end and originalstarttime outputs are the member names
            // joined to the field name by the object branch in Yr.
            builder.fS("<output name=creatoremail                   desc='The creator&apos;s email address, if available.'/>");
            builder.fS("<output name=creatordisplayname             desc='The creator&apos;s name, if available.'/>");
            builder.fS("<output name=organizeremail                 desc='The organizer&apos;s email address, if available.'/>");
            builder.fS("<output name=organizerdisplayname           desc='The organizer&apos;s name, if available.'/>");
            builder.fS("<output name=startdate                      desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            builder.fS("<output name=startdatetime                  desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            builder.fS("<output name=starttimezone                  desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            builder.fS("<output name=enddate                        desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            builder.fS("<output name=enddatetime                    desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            builder.fS("<output name=endtimezone                    desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            // recurrence# collects every rule of one event, one value per list entry.
            builder.fS("<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
            builder.fS("<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
            builder.fS("<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            builder.fS("<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            builder.fS("<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            builder.fS("<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>");
            builder.fS("<output name=visibility                     desc='Visibility of the event.'/>");
            builder.fS("<output name=icaluid                        desc='Event ID in the iCalendar format.'/>");
            builder.fS("<output name=sequence                       desc='Sequence number as per iCalendar.'/>");
            // The attendees outputs carry # because the attendee loop in Yr writes each member
            // once per attendee.
            builder.fS("<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
            builder.fS("<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>");
            builder.fS("<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>");
            builder.fS("<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
            builder.fS("<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>");
            builder.fS("<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>");
            builder.fS("<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>");
            builder.fS("<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>");
            builder.fS("<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>");
            // attendeesomitted has no # because it is a single event field. Yr writes it through
            // the generic branch rather than the attendee loop.
            builder.fS("<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");
            // Each extendedproperties output pairs key and value for the private or shared group,
            // matching the group-name joining in Yr.
            builder.fS("<output name=extendedpropertiesprivatekey   desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
            builder.fS("<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
            builder.fS("<output name=extendedpropertiessharedkey    desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
            builder.fS("<output name=extendedpropertiessharedvalue  desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
            builder.fS("<output name=gadgettype                     desc='The gadget&apos;s type.'/>");
            builder.fS("<output name=gadgettitle                    desc='The gadget&apos;s title.'/>");
            builder.fS("<output name=gadgetlink                     desc='The gadget&apos;s URL.'/>");
            builder.fS("<output name=gadgeticonlink                 desc='The gadget&apos;s icon URL.'/>");
            builder.fS("<output name=gadgetwidth                    desc='The gadget&apos;s width in pixels.'/>");
            builder.fS("<output name=gadgetheight                   desc='The gadget&apos;s height in pixels.'/>");
            builder.fS("<output name=gadgetdisplay                  desc='The gadget&apos;s display mode.'/>");
            // gadgetpreferenceskey and gadgetpreferencesvalue are the pairs from the preferences
            // branch inside gadget.
            builder.fS("<output name=gadgetpreferenceskey           desc='Preferences.'/>");
            builder.fS("<output name=gadgetpreferencesvalue         desc='Preferences.'/>");
            builder.fS("<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>");
            builder.fS("<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>");
            builder.fS("<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");
            builder.fS("<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");
            builder.fS("<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>");
            // The reminder override outputs carry # because each override in the array is written
            // separately.
            builder.fS("<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>");
            builder.fS("<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
            // The closing tag ends the descriptor before ToString produces the returned text.
            builder.fS("</rsb:info>");
            string YG = builder.ToString();
            return YG;
        }
    }
}
