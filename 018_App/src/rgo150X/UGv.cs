/*
 * Fetches one event and flattens its nested structure into output entries. Yr requires both
 * calendarid and id, then builds the event path and a query string from calendarId, eventId and
 * the optional maxattendees and timezone inputs. It calls K with UUp.H and loads the response into
 * a new fD held in G. It then walks the top-level entries under "/json": start, attendees,
 * extendedProperties, gadget, reminders and similar names are expanded with prefixed keys, and the
 * rest are written under their own names. YG returns the descriptor listing those inputs and
 * outputs.
 */
using System;
using System.Collections.Generic;
using rsb.bsp.common;
using rsb.hrac.common;
using rsb.tun.common;
using rsb.ves.common;

namespace rgo150X
{
	internal class UGv : UUz, QU
    {
		/// <summary>
		/// Every branch below that descends with G.I ends with the same number of G.I("..") calls
		/// before the outer loop's next U(), A(i) and W(i) calls. Adding a level without its
		/// matching ".." would leave those calls following a different sequence of paths.
		/// </summary>
		public void Yr(oti c)
		{
			((opQ)this).R = c;
			string calendarId;
			string eventId;
			oiQ parameters;
			string authToken;
			string maxAttendees;
			oyD query;
			oiC keys;
			string key;
			string paramValue;
			string Output;
            int i;
            int j;
            int k;
            string Value2;
            string Name;
            string Value;
            string PropertyName;
            string PropertyValue;
            bool condition = oaa.Q();
			if (condition)
			{
				oaa.XJ(c, null);
			}
			calendarId = c.ND("calendarid");
			eventId = c.ND("id");
            // Both ids must pass. If oaa.EP reports true for either one, the exception built by
            // UGS.p is thrown before any request is made.
            condition = !oaa.EP(calendarId) && !oaa.EP(eventId);
			if (!condition)
			{
				throw UGS.p("EventGetException", "The Id and CalendarId must be specified.", new object[0]);
			}
			authToken = base.U(c, UUz.v);
			// Path shape: UUz.d, "/", calendar id, "/events/", event id, with each id passed
			// through oaa.EK.
			string path = string.Concat(new string[]
			{
				UUz.d,
				"/",
				oaa.EK(calendarId),
				"/events/",
				oaa.EK(eventId)
			});
			// calendarId and eventId go into the query as well as the path. maxAttendees and
			// timeZone are added only when oaa.EP reports false for their inputs.
			parameters = new oiQ();
			parameters.K("calendarId", calendarId);
			parameters.K("eventId", eventId);
			maxAttendees = c.ND("maxattendees");
			condition = !oaa.EP(maxAttendees);
			if (condition)
			{
				// maxattendees is passed through as given, with no conversion, unlike
				// sendnotifications in UGt.
				parameters.K("maxAttendees", maxAttendees);
			}
			string value = c.ND("timezone");
			condition = !oaa.EP(value);
			if (condition)
			{
				parameters.K("timeZone", value);
			}
			// This loop matches the one in UGt: query.T() returning 0 selects "?" before the first
			// pair and "&" before each later one. With three entries it gives, for example,
			// "?calendarId=abc&eventId=x1&timeZone=UTC" if the enumeration yields that order.
			query = new oyD();
			keys = parameters.d();
			while (keys.Nm())
			{
				key = (string)keys.NP();
				paramValue = (string)parameters.K(key);
				condition = (query.T() == 0);
				if (condition)
				{
					query.fS("?");
				}
				else
				{
					query.fS("&");
				}
				query.fS(key).fS("=").fS(paramValue);
			}
			path += query.ToString();
			// Output is set before the try so that it is definitely assigned after the catch.
			// There this.B(ex) can return and let parsing continue.
			Output = "";
			try
			{
				Output = this.K(UUp.H, null, authToken, path);
			}
			catch (ota ex)
			{
				condition = oaa.EP(Output);
                if (condition)
                {
                    this.B(ex);
                }
                else
                {
                    throw new oai(Output);
                }
			}
            
            // G gets a new fD on each call. Its setup calls and T(Output) come before "/json", the
            // root from which every absolute path below is built.
            this.G = new fD();
            this.G.R(true);
            this.G.U("CacheContent=true");
            this.G.U("ReturnRawString=false");
            this.G.T(Output);
            this.G.I("/json");

            // Unlike UGe, the bound this.G.U() is re-evaluated on every pass, after each branch's
            // closing ".." calls.
            for (i = 0; i < this.G.U(); i++)
            {
                Name = this.G.A(i);
                Value = this.G.W(i);

                // These five names are handled as a single level of children. Each child is
                // written as Name + A(j) with no index, so Name "start" with child "dateTime"
                // gives the key "startdateTime".
                condition = (Name.Equals("creator") || Name.Equals("organizer") || Name.Equals("start") || Name.Equals("end") || Name.Equals("originalStartTime"));
                if (condition)
                {
                    // Top-level paths use the 1-based position of the entry, not its name: when i
                    // is 4, the path is "/json/[5]".
                    this.G.I(string.Concat(new object[]
                    {
                        "/json/[",
                        i + 1,
                        "]"
                    }));
                    for (j = 0; j < this.G.U(); j++)
                    {
                        Value2 = this.G.A(j);
                        Value = this.G.W(j);
                        c.lG(Name + Value2, Value);
                    }

                    this.G.I("..");
                }
                else
                {
                    // recurrence children are written by their W value alone, one recurrence#
                    // entry per child, with A not used.
                    condition = Name.Equals("recurrence");
                    if (condition)
                    {
                        this.G.I(string.Concat(new object[]
                    {
                        "/json/[",
                        i + 1,
                        "]"
                    }));
                        for (j = 0; j < this.G.U(); j++)
                        {
                            Value = this.G.W(j);
                            c.lG("recurrence#", Value);
                        }

                        this.G.I("..");
                    }
                    else
                    {
                        // attendees go two levels deep. Each attendee j uses the relative path
                        // "./[j+1]", and each of its fields k is written as "attendees" + A(k) +
                        // "#", for example attendeesemail#.
                        condition = Name.Equals("attendees");
                        if (condition)
                        {
                            this.G.I(string.Concat(new object[]
                        {
                            "/json/[",
                            i + 1,
                            "]"
                        }));
                            for (j = 0; j < this.G.U(); j++)
                            {
                                this.G.I(string.Concat(new object[]
                            {
                                "./[",
                                j + 1,
                                "]"
                            }));
                                for (k = 0; k < this.G.U(); k++)
                                {
                                    Value2 = this.G.A(k);
                                    Value = this.G.W(k);
                                    c.lG(Name + Value2 + "#", Value);
                                }

                                // Closing each attendee before the next relative "./[j+1]" means
                                // every relative path is issued after the same balanced sequence
                                // of calls.
                                this.G.I("..");
                            }

                            this.G.I("..");
                        }
                        else
                        {
                            // extendedProperties children are groups named by A(j), such as
                            // private or shared. Each property inside a group yields two entries:
                            // Name + group + "key" with A(k), and Name + group + "value" with
                            // W(k).
                            condition = Name.Equals("extendedProperties");
                            if (condition)
                            {
                                this.G.I(string.Concat(new object[]
                            {
                                "/json/[",
                                i + 1,
                                "]"
                            }));
                                for (j = 0; j < this.G.U(); j++)
                                {
                                    Value2 = this.G.A(j);
                                    this.G.I(string.Concat(new object[]
                                {
                                    "./[",
                                    j + 1,
                                    "]"
                                }));
                                    for (k = 0; k < this.G.U(); k++)
                                    {
                                        PropertyName = this.G.A(k);
                                        PropertyValue = this.G.W(k);
                                        // These keys carry no "#", so a group holding several
                                        // properties passes the same key pair to c.lG once per
                                        // property. Group "shared", for example, gives
                                        // "extendedPropertiessharedkey" each time.
                                        c.lG(Name + Value2 + "key", PropertyName);
                                        c.lG(Name + Value2 + "value", PropertyValue);
                                    }

                                    this.G.I("..");
                                }

                                this.G.I("..");
                            }
                            else
                            {
                                // gadget mixes plain fields with one nested group. A child named
                                // "preferences" is expanded, and every other child is written as
                                // Name + A(j) with its W value.
                                condition = Name.Equals("gadget");
                                if (condition)
                                {
                                    this.G.I(string.Concat(new object[]
                                {
                                    "/json/[",
                                    i + 1,
                                    "]"
                                }));
                                    for (j = 0; j < this.G.U(); j++)
                                    {
                                        Value2 = this.G.A(j);
                                        Value = this.G.W(j);
                                        condition = Value2.Equals("preferences");
                                        if (condition)
                                        {
                                            // preferences is reached by the named path
                                            // "./preferences", not by index. Its pairs use the
                                            // same key and value suffixes as extendedProperties.
                                            this.G.I("./preferences");
                                            for (k = 0; k < this.G.U(); k++)
                                            {
                                                PropertyName = this.G.A(k);
                                                PropertyValue = this.G.W(k);
                                                c.lG(Name + Value2 + "key", PropertyName);
                                                c.lG(Name + Value2 + "value", PropertyValue);
                                            }

                                            this.G.I("..");
                                        }
                                        else
                                        {
                                            c.lG(Name + Value2, Value);
                                        }
                                    }

                                    this.G.I("..");
                                }
                                else
                                {
                                    // reminders can go three levels deep: "/json/[i+1]", then
                                    // "./overrides", then "./[k+1]" for each override. Each field
                                    // n is written as Name + "overrides" + A(n) + "#", for example
                                    // remindersoverridesminutes#.
                                    condition = Name.Equals("reminders");
                                    if (condition)
                                    {
                                        this.G.I(string.Concat(new object[]
                                    {
                                        "/json/[",
                                        i + 1,
                                        "]"
                                    }));
                                        for (j = 0; j < this.G.U(); j++)
                                        {
                                            Value2 = this.G.A(j);
                                            Value = this.G.W(j);
                                            condition = Value2.Equals("overrides");
                                            if (condition)
                                            {
                                                this.G.I("./overrides");
                                                for (k = 0; k < this.G.U(); k++)
                                                {
                                                    this.G.I(string.Concat(new object[]
                                                {
                                                    "./[",
                                                    k + 1,
                                                    "]"
                                                }));
                                                    for (int n = 0; n < this.G.U(); n++)
                                                    {
                                                        PropertyName = this.G.A(n);
                                                        PropertyValue = this.G.W(n);
                                                        c.lG(Name + Value2 + PropertyName + "#", PropertyValue);
                                                    }

                                                    this.G.I("..");
                                                }

                                                this.G.I("..");
                                            }
                                            else
                                            {
                                                // Any other reminders child becomes Name + A(j) with
                                                // its W value. A child named "useDefault", for
                                                // example, gives "remindersuseDefault".
                                                c.lG(Name + Value2, Value);
                                            }
                                        }

                                        // This is the last of three ".." calls on the overrides
                                        // path, matching "/json/[i+1]", "./overrides" and each
                                        // "./[k+1]".
                                        this.G.I("..");
                                    }
                                    else
                                    {
                                        // Entries matching none of the names above, such as kind,
                                        // etag or summary, are written under their own name with
                                        // W(i).
                                        c.lG(Name, Value);
                                    }
                                }
                            }
                        }
                    }
                }

            }
			// c.lV is reached only after the whole walk finishes. A throw during validation or the
			// request stops before it.
			c.lV("Get event " + eventId, null);
		}
		/// <summary>
		/// Builds the descriptor from seven shared UUp entries, the four inputs Yr reads, and the
		/// outputs for the keys Yr writes.
		/// </summary>
		public string YG()
		{
			oyD info = new oyD();
			info.fS("<rsb:info desc='Get an event on the specified calendar.'>");
			info.fS(UUp.W);
			info.fS(UUp.x);
			info.fS(UUp.czm);
			info.fS(UUp.l);
			info.fS(UUp.F);
			info.fS(UUp.Y);
			info.fS(UUp.j);
			info.fS("<input name=calendarid                      desc='The calendar identifier.' required=true />");
			info.fS("<input name=id                              desc='The event  identifier.' required=true />");
			info.fS("<input name=maxattendees                    desc='The maximum number of attendees to include in the response. If there are more than the specified number of attendees, only the participant is returned.'/>");
			info.fS("<input name=timezone                        desc='Time zone used in the response.'/>");
			info.fS("<output name=kind                           desc='Type of the resource (\"calendar#event\").'/>");
			info.fS("<output name=etag                           desc='ETag of the resource.'/>");
			info.fS("<output name=id                             desc='Identifier of the event.'/>");
			info.fS("<output name=status                         desc='Status of the event.'/>");
			info.fS("<output name=htmllink                       desc='An absolute link to this event in the Google Calendar Web UI.'/>");
			info.fS("<output name=created                        desc='Creation time of the event (as a RFC 3339 timestamp).'/>");
			info.fS("<output name=updated                        desc='Last modification time of the event (as a RFC 3339 timestamp).'/>");
			info.fS("<output name=summary                        desc='Title of the event.'/>");
			info.fS("<output name=description                    desc='Description of the event.'/>");
			info.fS("<output name=location                       desc='Geographic location of the event as free-form text.'/>");
			info.fS("<output name=colorid                        desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
			info.fS("<output name=creatoremail                   desc='The creator&apos;s email address, if available.'/>");
			info.fS("<output name=creatordisplayname             desc='The creator&apos;s name, if available.'/>");
			info.fS("<output name=organizeremail                 desc='The organizer&apos;s email address, if available.'/>");
			info.fS("<output name=organizerdisplayname           desc='The organizer&apos;s name, if available.'/>");
			info.fS("<output name=startdate                      desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			info.fS("<output name=startdatetime                  desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			info.fS("<output name=starttimezone                  desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			info.fS("<output name=enddate                        desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			info.fS("<output name=enddatetime                    desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			info.fS("<output name=endtimezone                    desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			info.fS("<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			info.fS("<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
			info.fS("<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			info.fS("<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			info.fS("<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			info.fS("<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>");
			info.fS("<output name=visibility                     desc='Visibility of the event.'/>");
			info.fS("<output name=icaluid                        desc='Event ID in the iCalendar format.'/>");
			info.fS("<output name=sequence                       desc='Sequence number as per iCalendar.'/>");
			// The # suffix marks names that Yr writes once per list item, matching the "#" it
			// appends for attendees, recurrence and reminder overrides.
			info.fS("<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			info.fS("<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>");
			info.fS("<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>");
			info.fS("<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
			info.fS("<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>");
			info.fS("<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>");
			info.fS("<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>");
			info.fS("<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>");
			info.fS("<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>");
			info.fS("<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");
			info.fS("<output name=extendedpropertiesprivatekey   desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			info.fS("<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			info.fS("<output name=extendedpropertiessharedkey    desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			info.fS("<output name=extendedpropertiessharedvalue  desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			info.fS("<output name=gadgettype                     desc='The gadget&apos;s type.'/>");
			info.fS("<output name=gadgettitle                    desc='The gadget&apos;s title.'/>");
			info.fS("<output name=gadgetlink                     desc='The gadget&apos;s URL.'/>");
			info.fS("<output name=gadgeticonlink                 desc='The gadget&apos;s icon URL.'/>");
			info.fS("<output name=gadgetwidth                    desc='The gadget&apos;s width in pixels.'/>");
			info.fS("<output name=gadgetheight                   desc='The gadget&apos;s height in pixels.'/>");
			info.fS("<output name=gadgetdisplay                  desc='The gadget&apos;s display mode.'/>");
			info.fS("<output name=gadgetpreferenceskey           desc='Preferences.'/>");
			info.fS("<output name=gadgetpreferencesvalue         desc='Preferences.'/>");
			info.fS("<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>");
			info.fS("<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>");
			info.fS("<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");
			info.fS("<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");
			info.fS("<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>");
			info.fS("<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>");
			info.fS("<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
			info.fS("</rsb:info>");
			return info.ToString();
		}
	}
}
