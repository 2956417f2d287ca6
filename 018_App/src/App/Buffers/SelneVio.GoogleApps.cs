/*
 * Lists the events on one calendar. ListEvents reads named inputs from the parameters object and
 * requires calendarid. It builds a query string from the optional filters and sends a single
 * request through the base class. It then walks the JSON response's nextPageToken and items,
 * turning nested objects and arrays into compound keys that are written back through Pe, and calls
 * Ph once per item. BuildDescription returns fixed markup naming the same inputs and the flattened
 * outputs. The cws field is replaced on every ListEvents call, so a handler instance should not
 * run two listings at the same time.
 */
namespace App.Buffers
{
	internal class EventListOperation : ApiClientBase, IApiHandler
	{
		public void ListEvents(IRequestParameters parameters)
		{
			((IRequestContext)this).V = parameters;
			if (!StringHelper.n())
			{
				StringHelper.nG(parameters, null);
			}
			// calendarid is the only input whose absence stops the call: when StringHelper.wA
			// returns true for it, an EventListException is raised before any credentials are
			// fetched or a request is made.
			string calendarId = parameters.bM("calendarid");
			if (!StringHelper.wA(calendarId))
			{
				throw ErrorFactory.m("EventListException", "The CalendarId must be specified.");
			}
			// The credentials come from the base class using ApiClientBase.V and are passed as the
			// third argument of the request below.
			string credentials = this.u(parameters, ApiClientBase.V);
			// The calendar id is placed in the path after passing through StringHelper.wQ. Among
			// the query values, only the three date filters go through wQ; the others are appended
			// exactly as supplied.
			string url = ApiClientBase.D + "/" + StringHelper.wQ(calendarId) + "/events";
			// The query object collects name/value pairs under the API's camel-case names. Its
			// iteration order decides the order of the pairs in the URL. calendarId is added here
			// even though it is also part of the path.
			JsonObject query = new JsonObject();
			query.u("calendarId", calendarId);
			string iCalUid = parameters.bM("icaluid");
			if (!StringHelper.wA(iCalUid))
			{
				query.u("iCalUID", iCalUid);
			}
			string maxAttendees = parameters.bM("maxattendees");
			if (!StringHelper.wA(maxAttendees))
			{
				query.u("maxAttendees", maxAttendees);
			}
			string maxResults = parameters.bM("maxresults");
			if (!StringHelper.wA(maxResults))
			{
				query.u("maxResults", maxResults);
			}
			string orderBy = parameters.bM("orderby");
			if (!StringHelper.wA(orderBy))
			{
				query.u("orderBy", orderBy);
			}
			string pageToken = parameters.bM("pagetoken");
			if (!StringHelper.wA(pageToken))
			{
				query.u("pageToken", pageToken);
			}
			string searchText = parameters.bM("query");
			if (!StringHelper.wA(searchText))
			{
				query.u("q", searchText);
			}
			string showDeleted = parameters.bM("showdeleted");
			if (!StringHelper.wA(showDeleted))
			{
				// The three boolean inputs are parsed with StringHelper.i using a default of
				// false. The wK result is then lowercased, so any capitalised form is sent in
				// lower case.
				query.u("showDeleted", StringHelper.wK(StringHelper.i(showDeleted, false)).ToLower());
			}
			string showHiddenInvitations = parameters.bM("showhiddeninvitations");
			if (!StringHelper.wA(showHiddenInvitations))
			{
				query.u("showHiddenInvitations", StringHelper.wK(StringHelper.i(showHiddenInvitations, false)).ToLower());
			}
			string singleEvents = parameters.bM("singleevents");
			if (!StringHelper.wA(singleEvents))
			{
				query.u("singleEvents", StringHelper.wK(StringHelper.i(singleEvents, false)).ToLower());
			}
			string timeMax = parameters.bM("timemax");
			if (!StringHelper.wA(timeMax))
			{
				// The date inputs are parsed by DateValue.J and formatted with qq(""), and the
				// result passes through wQ before it is stored. The same three steps repeat for
				// timeMin and updatedMin.
				DateValue date = DateValue.J(timeMax);
				query.u("timeMax", StringHelper.wQ(date.qq("")));
			}
			string timeMin = parameters.bM("timemin");
			if (!StringHelper.wA(timeMin))
			{
				DateValue date = DateValue.J(timeMin);
				query.u("timeMin", StringHelper.wQ(date.qq("")));
			}
			string timeZone = parameters.bM("timezone");
			if (!StringHelper.wA(timeZone))
			{
				query.u("timeZone", timeZone);
			}
			string updatedMin = parameters.bM("updatedmin");
			if (!StringHelper.wA(updatedMin))
			{
				DateValue date = DateValue.J(updatedMin);
				query.u("updatedMin", StringHelper.wQ(date.qq("")));
			}
			// Each stored pair is written as key=value. It is preceded by "?" when builder.Q()
			// returns 0 and by "&" otherwise. With only calendarid "abc" and maxresults "10"
			// supplied, the suffix reads ?calendarId=abc&maxResults=10, in the order the cursor
			// yields the keys.
			TextBuilder builder = new TextBuilder();
			IKeyCursor cursor = query.p();
			while (cursor.bU())
			{
				string key = (string)cursor.bj();
				// The one-argument u call returns the value stored under the key by the
				// two-argument calls above, cast back to string.
				string value = (string)query.u(key);
				if (builder.Q() == 0)
				{
					builder.Wg("?");
				}
				else
				{
					builder.Wg("&");
				}
				builder.Wg(key).Wg("=").Wg(value);
			}
			url += builder.ToString();
			string response = "";
			try
			{
				// The request uses ApiConstants.r, no body argument, the credentials and the
				// finished URL. Its text result is parsed below.
				response = this.u(ApiConstants.r, null, credentials, url);
			}
			catch (ApiException ex)
			{
				// The catch block chooses between two paths based on wA(response): throwing an
				// ApiResponseException that carries the response text, or passing the exception to
				// J. If J returns normally, parsing continues with the response still empty.
				if (!StringHelper.wA(response))
				{
					throw new ApiResponseException(response);
				}
				this.J(ex);
			}
			// A new navigator replaces the shared cws field on every call. Its settings are
			// applied through X before r receives the response text.
			cws = new JsonNavigator();
			cws.G(true);
			cws.X("CacheContent=true");
			cws.X("ReturnRawString=false");
			cws.r(response);
			// Properties at "/json" are read by 0-based index through B (name) and c (value). The
			// item paths below use 1-based bracket indices instead.
			cws.D("/json");
			string nextPageToken = "";
			for (int i = 0; i < cws.D(); i++)
			{
				string name = cws.B(i);
				// The token is kept in a local variable and written once per item at the end of
				// each item. Each item therefore carries whatever value was held at that point,
				// which is "" unless nextPageToken comes before items in the response order.
				if (name.Equals("nextPageToken"))
				{
					nextPageToken = cws.c(i);
					continue;
				}
				if (name.Equals("items"))
				{
					cws.D("/json/items");
					// Items are addressed as "/json/items/[1]", "/json/items/[2]" and so on, so
					// the loop runs from 1 up to and including the bound.
					for (int item = 1; item <= cws.D(); item++)
					{
						cws.D("/json/items/[" + item + "]");
						for (int field = 0; field < cws.D(); field++)
						{
							string fieldName = cws.B(field);
							string fieldValue = cws.c(field);
							// Nested objects such as start are flattened by joining the field name
							// and the child name. For example, a start object with dateTime and
							// timeZone children writes "startdateTime" and "starttimeZone".
							if (fieldName.Equals("creator") || fieldName.Equals("organizer") || fieldName.Equals("start") || fieldName.Equals("end") || fieldName.Equals("originalStartTime"))
							{
								// The field index is 0-based but the bracket path is 1-based,
								// hence field + 1. For the fourth field of the second item, the
								// path is "/json/items/[2]/[4]".
								cws.D("/json/items/[" + item + "]/[" + (field + 1) + "]");
								for (int l = 0; l < cws.D(); l++)
								{
									string childName = cws.B(l);
									string childValue = cws.c(l);
									parameters.Pe(fieldName + childName, childValue);
								}
								// Every descent in these branches is matched by one "..". The next
								// branch starts again from an absolute path, but the relative
								// paths inside a branch depend on these pairs staying balanced.
								cws.D("..");
							}
							else if (fieldName.Equals("recurrence"))
							{
								// Each recurrence entry is written under the same key
								// "recurrence#", one call per line of the array, with no child
								// name added.
								cws.D("/json/items/[" + item + "]/[" + (field + 1) + "]");
								for (int l = 0; l < cws.D(); l++)
								{
									string childValue = cws.c(l);
									parameters.Pe("recurrence#", childValue);
								}
								cws.D("..");
							}
							else if (fieldName.Equals("attendees"))
							{
								cws.D("/json/items/[" + item + "]/[" + (field + 1) + "]");
								// Attendees form an array of objects. Each object is entered with
								// the relative path "./[l]" from the array, and every property is
								// written as "attendees" + name + "#", for example
								// "attendeesemail#" once per attendee.
								for (int l = 1; l <= cws.D(); l++)
								{
									cws.D("./[" + l + "]");
									for (int m = 0; m < cws.D(); m++)
									{
										string childName = cws.B(m);
										string childValue = cws.c(m);
										parameters.Pe(fieldName + childName + "#", childValue);
									}
									cws.D("..");
								}
								cws.D("..");
							}
							else if (fieldName.Equals("extendedProperties"))
							{
								cws.D("/json/items/[" + item + "]/[" + (field + 1) + "]");
								for (int l = 1; l <= cws.D(); l++)
								{
									// The group name (for example private or shared) is read with
									// B(l - 1) before stepping into "./[l]". This is because B
									// uses 0-based indices while the bracket path is 1-based.
									string childName = cws.B(l - 1);
									cws.D("./[" + l + "]");
									for (int m = 0; m < cws.D(); m++)
									{
										string entryName = cws.B(m);
										string entryValue = cws.c(m);
										// Each property in a group is written as two keys. A
										// private entry color=red, for example, gives
										// "extendedPropertiesprivatekey" = "color" and
										// "extendedPropertiesprivatevalue" = "red".
										parameters.Pe(fieldName + childName + "key", entryName);
										parameters.Pe(fieldName + childName + "value", entryValue);
									}
									cws.D("..");
								}
								cws.D("..");
							}
							else if (fieldName.Equals("gadget"))
							{
								cws.D("/json/items/[" + item + "]/[" + (field + 1) + "]");
								for (int l = 0; l < cws.D(); l++)
								{
									string childName = cws.B(l);
									string childValue = cws.c(l);
									// Only the gadget's preferences child is entered and split
									// into key/value pairs. Every other gadget child is written
									// flat as "gadget" + name.
									if (childName.Equals("preferences"))
									{
										cws.D("./preferences");
										for (int m = 0; m < cws.D(); m++)
										{
											string entryName = cws.B(m);
											string entryValue = cws.c(m);
											parameters.Pe(fieldName + childName + "key", entryName);
											parameters.Pe(fieldName + childName + "value", entryValue);
										}
										cws.D("..");
									}
									else
									{
										parameters.Pe(fieldName + childName, childValue);
									}
								}
								cws.D("..");
							}
							else if (fieldName.Equals("reminders"))
							{
								cws.D("/json/items/[" + item + "]/[" + (field + 1) + "]");
								for (int l = 0; l < cws.D(); l++)
								{
									string childName = cws.B(l);
									string childValue = cws.c(l);
									// Reminder overrides are an array of objects entered by
									// 1-based index. Each property is written as
									// "remindersoverrides" + name + "#", such as
									// "remindersoverridesminutes#". Any other reminders child,
									// such as useDefault, is written flat.
									if (childName.Equals("overrides"))
									{
										cws.D("./overrides");
										for (int m = 1; m <= cws.D(); m++)
										{
											cws.D("./[" + m + "]");
											for (int n = 0; n < cws.D(); n++)
											{
												string entryName = cws.B(n);
												string entryValue = cws.c(n);
												parameters.Pe(fieldName + childName + entryName + "#", entryValue);
											}
											cws.D("..");
										}
										cws.D("..");
									}
									else
									{
										parameters.Pe(fieldName + childName, childValue);
									}
								}
								cws.D("..");
							}
							else
							{
								// Any field not named above is written under its own name with the
								// value c returned for it, whatever its shape.
								parameters.Pe(fieldName, fieldValue);
							}
						}
						// After leaving the item, the token is written and Ph is called with a
						// 1-based label, giving "Event 1", "Event 2" and so on, once per item.
						cws.D("..");
						parameters.Pe("nextpagetoken", nextPageToken);
						parameters.Ph("Event " + item, null);
					}
					continue;
				}
			}
		}

		/// <summary>
		/// Builds the descriptor from constant text only. It reads no state and does not depend on
		/// ListEvents having run. The seven ApiConstants fragments come first, then the inputs and
		/// outputs, and finally the closing tag.
		/// </summary>
		public string BuildDescription()
		{
			TextBuilder builder = new TextBuilder();
			builder.Wg("<rsb:info desc='List all events on the specified calendar.'>");
			builder.Wg(ApiConstants.s);
			builder.Wg(ApiConstants.x);
			builder.Wg(ApiConstants.J);
			builder.Wg(ApiConstants.i);
			builder.Wg(ApiConstants.cwn);
			builder.Wg(ApiConstants.G);
			builder.Wg(ApiConstants.C);
			// The input names are the lowercase keys that ListEvents reads through bM. Only
			// calendarid is marked required, matching the single check that throws.
			builder.Wg("<input name=calendarid                      desc='The calendar identifier.' required=true />");
			builder.Wg("<input name=icaluid                         desc='Specifies iCalendar UID (iCalUID) of events to be included in the response.' />");
			builder.Wg("<input name=maxattendees                    desc='The maximum number of attendees to include in the response. If there are more than the specified number of attendees, only the participant is returned.' />");
			builder.Wg("<input name=maxresults                      desc='Maximum number of events returned on one result page.' />");
			builder.Wg("<input name=orderby                         desc='The order of the events returned in the result. Acceptable values are: startTime, updated' values='startTime,updated' />");
			builder.Wg("<input name=pagetoken                       desc='Token specifying which result page to return.' />");
			builder.Wg("<input name=query                           desc='Free text search terms to find events that match these terms in any field, except for extended properties. ' />");
			builder.Wg("<input name=showdeleted                     desc='Whether to include deleted events (with \"eventStatus\" equals \"cancelled\") in the result. The default is False.'/>");
			builder.Wg("<input name=showhiddeninvitations           desc='Whether to include hidden invitations in the result. The default is False.' />");
			builder.Wg("<input name=singleevents                    desc='Whether to expand recurring events into instances and only return single one-off events and instances of recurring events, but not the underlying recurring events themselves. The default is False.' />");
			builder.Wg("<input name=timemax                         desc='Upper bound (exclusive) for an event&apos;s start time to filter by.' />");
			builder.Wg("<input name=timemin                         desc='Lower bound (inclusive) for an event&apos;s end time to filter by.' />");
			builder.Wg("<input name=timezone                        desc='Time zone used in the response. The default is the time zone of the calendar.' />");
			builder.Wg("<input name=updatedmin                      desc='Lower bound for an event&apos;s last modification time (as a RFC 3339 timestamp) to filter by.' />");
			// The output names correspond to the keys ListEvents writes. Nested values appear
			// under joined names such as startdatetime, and a trailing # marks keys written once
			// per array entry.
			builder.Wg("<output name=kind                           desc='Type of the resource (\"calendar#event\").'/>");
			builder.Wg("<output name=etag                           desc='ETag of the resource.'/>");
			builder.Wg("<output name=id                             desc='Identifier of the event.'/>");
			builder.Wg("<output name=status                         desc='Status of the event.'/>");
			builder.Wg("<output name=htmllink                       desc='An absolute link to this event in the Google Calendar Web UI.'/>");
			builder.Wg("<output name=created                        desc='Creation time of the event (as a RFC 3339 timestamp).'/>");
			builder.Wg("<output name=updated                        desc='Last modification time of the event (as a RFC 3339 timestamp).'/>");
			builder.Wg("<output name=summary                        desc='Title of the event.'/>");
			builder.Wg("<output name=description                    desc='Description of the event.'/>");
			builder.Wg("<output name=location                       desc='Geographic location of the event as free-form text.'/>");
			builder.Wg("<output name=colorid                        desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
			builder.Wg("<output name=creatoremail                   desc='The creator&apos;s email address, if available.'/>");
			builder.Wg("<output name=creatordisplayname             desc='The creator&apos;s name, if available.'/>");
			builder.Wg("<output name=organizeremail                 desc='The organizer&apos;s email address, if available.'/>");
			builder.Wg("<output name=organizerdisplayname           desc='The organizer&apos;s name, if available.'/>");
			builder.Wg("<output name=startdate                      desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			builder.Wg("<output name=startdatetime                  desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			builder.Wg("<output name=starttimezone                  desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			builder.Wg("<output name=enddate                        desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			builder.Wg("<output name=enddatetime                    desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			builder.Wg("<output name=endtimezone                    desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			builder.Wg("<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			builder.Wg("<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
			builder.Wg("<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			builder.Wg("<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			builder.Wg("<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			builder.Wg("<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>");
			builder.Wg("<output name=visibility                     desc='Visibility of the event.'/>");
			builder.Wg("<output name=icaluid                        desc='Event ID in the iCalendar format.'/>");
			builder.Wg("<output name=sequence                       desc='Sequence number as per iCalendar.'/>");
			builder.Wg("<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			builder.Wg("<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>");
			builder.Wg("<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>");
			builder.Wg("<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
			builder.Wg("<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>");
			builder.Wg("<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>");
			builder.Wg("<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>");
			builder.Wg("<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>");
			builder.Wg("<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>");
			// attendeesomitted has no # because it is a top-level field written once per item by
			// the default branch, not an attendee property.
			builder.Wg("<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");
			builder.Wg("<output name=extendedpropertiesprivatekey   desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			builder.Wg("<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			builder.Wg("<output name=extendedpropertiessharedkey    desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			builder.Wg("<output name=extendedpropertiessharedvalue  desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			builder.Wg("<output name=gadgettype                     desc='The gadget&apos;s type.'/>");
			builder.Wg("<output name=gadgettitle                    desc='The gadget&apos;s title.'/>");
			builder.Wg("<output name=gadgetlink                     desc='The gadget&apos;s URL.'/>");
			builder.Wg("<output name=gadgeticonlink                 desc='The gadget&apos;s icon URL.'/>");
			builder.Wg("<output name=gadgetwidth                    desc='The gadget&apos;s width in pixels.'/>");
			builder.Wg("<output name=gadgetheight                   desc='The gadget&apos;s height in pixels.'/>");
			builder.Wg("<output name=gadgetdisplay                  desc='The gadget&apos;s display mode.'/>");
			builder.Wg("<output name=gadgetpreferenceskey           desc='Preferences.'/>");
			builder.Wg("<output name=gadgetpreferencesvalue         desc='Preferences.'/>");
			builder.Wg("<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>");
			builder.Wg("<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>");
			builder.Wg("<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");
			builder.Wg("<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");
			builder.Wg("<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>");
			builder.Wg("<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>");
			builder.Wg("<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
			// The rsb:info element opened at the start is closed here, and the whole descriptor is
			// returned as a single string.
			builder.Wg("</rsb:info>");
			string description = builder.ToString();
			return description;
		}
	}
}
