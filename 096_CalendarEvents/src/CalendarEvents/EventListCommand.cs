/*
 * Lists the events of one Google Calendar and turns each returned event into flat name/value pairs
 * on the request context. ProcessRequest builds a query string from the optional context values
 * and sends a GET with an auth token through the inherited SendRequest. It then walks the JSON
 * response with a JsonReader held in a field, handing every field of every item to context.tD and
 * closing each item with context.tY. Nested objects and arrays are flattened by joining parent and
 * child names, with a trailing '#' on keys that repeat once per array element. GetDescription
 * returns a fixed XML block naming the accepted inputs and the keys ProcessRequest can emit.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Web;
using System.Management;

namespace CalendarEvents{
	/// <summary>
	/// Builds on GoogleCalendarApiBase, whose GetAuthToken, SendRequest and HandleError it calls.
	/// Each ProcessRequest call overwrites the fields n and jsonReader, so an instance holds the
	/// state of only the latest request.
	/// </summary>
	internal class EventListCommand : GoogleCalendarApiBase, ICommand{
		/// <summary>
		/// Steps run in a fixed order: the optional StringUtil2.xx call, the calendarid check, the
		/// token fetch, URL and query assembly, the request, then parsing. Nothing is sent if the
		/// calendarid check throws.
		/// </summary>
		public void ProcessRequest(ContactWriter context) {
			// The context is stored in n before any inherited call runs.
			this.n = context;
			// The negation is undone by the test below, so StringUtil2.xx(context, null) runs
			// exactly when StringUtil2.V() returns true.
			bool cond = !StringUtil2.V();
			if (!cond) {
				StringUtil2.xx(context, null);
			}
			// calendarid is required: when StringUtil2.LC returns true for its value, an
			// EventListException error is thrown before any token is fetched or request sent. The
			// optional inputs below use the same test the other way round, adding a parameter only
			// when LC returns false.
			string calendarId = context.kJ("calendarid");
			cond = !StringUtil2.LC(calendarId);
			if (!cond) {
				throw ErrorFactory.y("EventListException", "The CalendarId must be specified.");
			}

			// The token for CalendarServiceName is fetched before the URL is built and is later
			// passed to SendRequest together with that URL.
			string authToken = this.GetAuthToken(context, GoogleCalendarApiBase.CalendarServiceName);
			// For calendar "primary" the path is CalendarsUrl + "/" + StringUtil2.Lu("primary") +
			// "/events". The raw calendarId, not the Lu result, is also added as a query parameter
			// below, so the id appears in the URL twice.
			string url = GoogleCalendarApiBase.CalendarsUrl + '/' + StringUtil2.Lu(calendarId) + "/events";

			// parameters collects every query pair under the API's camel-case names (iCalUID,
			// maxResults and so on), while the context keys read are lower case; the query input
			// is sent as q.
			var parameters = new ConnectionStringReader();
			parameters.B("calendarId", calendarId);

			// From here each optional value is copied unchanged, except the three flags and the
			// three times, which are transformed first.
			string iCalUid = context.kJ("icaluid");
			cond = StringUtil2.LC(iCalUid);
			if (!cond) {
				parameters.B("iCalUID", iCalUid);
			}
			string maxAttendees = context.kJ("maxattendees");
			cond = StringUtil2.LC(maxAttendees);
			if (!cond) {
				parameters.B("maxAttendees", maxAttendees);
			}
			string maxResults = context.kJ("maxresults");
			cond = StringUtil2.LC(maxResults);
			if (!cond) {
				parameters.B("maxResults", maxResults);
			}
			string orderBy = context.kJ("orderby");
			cond = StringUtil2.LC(orderBy);
			if (!cond) {
				parameters.B("orderBy", orderBy);
			}
			string pageToken = context.kJ("pagetoken");
			cond = StringUtil2.LC(pageToken);
			if (!cond) {
				parameters.B("pageToken", pageToken);
			}
			string query = context.kJ("query");
			cond = StringUtil2.LC(query);
			if (!cond) {
				parameters.B("q", query);
			}
			// Flag values are not sent as entered: the text goes through StringUtil2.Nx with false
			// as the second argument, then kZ, and the result is lowercased, so if kZ yields
			// "True" the API receives showDeleted=true.
			string showDeleted = context.kJ("showdeleted");
			cond = StringUtil2.LC(showDeleted);
			if (!cond) {
				parameters.B("showDeleted", StringUtil2.kZ(StringUtil2.Nx(showDeleted, false)).ToLower());
			}
			string showHiddenInvitations = context.kJ("showhiddeninvitations");
			cond = StringUtil2.LC(showHiddenInvitations);
			if (!cond) {
				parameters.B("showHiddenInvitations", StringUtil2.kZ(StringUtil2.Nx(showHiddenInvitations, false)).ToLower());
			}
			string singleEvents = context.kJ("singleevents");
			cond = StringUtil2.LC(singleEvents);
			if (!cond) {
				parameters.B("singleEvents", StringUtil2.kZ(StringUtil2.Nx(singleEvents, false)).ToLower());
			}
			// timeMax, timeMin and updatedMin pass through DateParser.m and the resulting object's
			// x("") before StringUtil2.Lu, while timeZone below is sent exactly as entered.
			string timeMax = context.kJ("timemax");
			cond = StringUtil2.LC(timeMax);
			if (!cond) {
				var timeMaxDate = DateParser.m(timeMax);
				parameters.B("timeMax", StringUtil2.Lu(timeMaxDate.x("")));
			}
			string timeMin = context.kJ("timemin");
			cond = StringUtil2.LC(timeMin);
			if (!cond) {
				var timeMinDate = DateParser.m(timeMin);
				parameters.B("timeMin", StringUtil2.Lu(timeMinDate.x("")));
			}
			string timeZone = context.kJ("timezone");
			cond = StringUtil2.LC(timeZone);
			if (!cond) {
				parameters.B("timeZone", timeZone);
			}
			string updatedMin = context.kJ("updatedmin");
			cond = StringUtil2.LC(updatedMin);
			if (!cond) {
				var updatedMinDate = DateParser.m(updatedMin);
				parameters.B("updatedMin", StringUtil2.Lu(updatedMinDate.x("")));
			}

			// Pairs come out in the order parameters.d() enumerates its keys, not necessarily the
			// order they were added. Each value is cast to string; only the time values have been
			// through Lu, so the others, calendarId included, go into the URL as stored.
			var queryString = new XmlBuilder();
			var keys = parameters.d();
			while (keys.kM()) {
				var key = (string) keys.kU();
				var value = (string) parameters.L(key);
				// If queryString.L() returns 0 only before the first pair, the pairs
				// calendarId=abc and q=team produce ?calendarId=abc&q=team.
				cond = queryString.L() == 0;
				if (cond) {
					queryString.XG("?");
				} else {
					queryString.XG("&");
				}
				queryString.XG(key).XG("=").XG(value);
			}
			url += queryString.ToString();
			// response starts as "" and is assigned only when SendRequest returns, so inside the
			// catch block it still holds the value it had before the call.
			string response = "";
			try {
				response = this.SendRequest(GoogleCalendarBase.MethodGet, null, authToken, url);
			} catch (ServiceException ex) {
				cond = StringUtil2.LC(response);
				if (!cond) {
					throw new ConnectorException(response);
				} else {
					this.HandleError(ex);
				}
			}

			// A new JsonReader is created per request and replaces any earlier one in the
			// jsonReader field. It is set up with L(true) and two option strings, given the
			// response through H, and Q is called with "/json" before the walk.
			this.jsonReader = new JsonReader();
			this.jsonReader.L(true);
			this.jsonReader.u("CacheContent=true");
			this.jsonReader.u("ReturnRawString=false");
			this.jsonReader.H(response);
			this.jsonReader.Q("/json");

			// nextPageToken is filled only when the member of that name is visited. Each event row
			// receives the value held at the moment the row is written, so rows written before
			// that member is reached carry the initial empty value.
			string nextPageToken = "";
			for (int i = 0; i < this.jsonReader.u(); i++) {
				string name = this.jsonReader.y(i);
				// Top-level members other than nextPageToken and items are skipped, so no row is
				// written for them.
				cond = name.Equals("nextPageToken");
				if (cond) {
					nextPageToken = this.jsonReader.i(i);
				} else {
					cond = name.Equals("items");
					if (cond) {
						this.jsonReader.Q("/json/items");
						// Items are addressed 1-based in paths ("/json/items/[1]" is the first
						// event), and the bound this.jsonReader.u() is re-read on every pass,
						// after the Q("..") that closes the loop body.
						for (int item = 1; item <= this.jsonReader.u(); item++) {
							this.jsonReader.Q("/json/items/[" + item + ']');
							// Field names and values are read with 0-based indexes while the paths
							// below use field + 1; for the third field of the first event, y(2)
							// gives its name and its path is "/json/items/[1]/[3]".
							for (int field = 0; field < this.jsonReader.u(); field++) {
								string fieldName = this.jsonReader.y(field);
								string fieldValue = this.jsonReader.i(field);
								// These five objects are flattened by joining names without a
								// separator: a start object's dateTime member is written under
								// "startdateTime", and creator's email under "creatoremail".
								cond = fieldName.Equals("creator") || fieldName.Equals("organizer") || fieldName.Equals("start") || fieldName.Equals("end") || fieldName.Equals("originalStartTime");
								if (cond) {
									// Every Q into a child path in this loop is matched by a
									// Q("..") before the next field is taken, and the field loop's
									// later y(field) and i(field) calls rely on that pairing.
									// Dropping one half of a pair would shift every later read.
									this.jsonReader.Q("/json/items/[" + item + "]/[" + (field + 1) + "]");
									for (int sub = 0; sub < this.jsonReader.u(); sub++) {
										string subName = this.jsonReader.y(sub);
										string subValue = this.jsonReader.i(sub);
										context.tD(fieldName + subName, subValue);
									}
									this.jsonReader.Q("..");
								} else {
									// recurrence is an array of strings, and each element is
									// written under the same key "recurrence#": a list of three
									// rule lines gives three values with that key and no element
									// names.
									cond = fieldName.Equals("recurrence");
									if (cond) {
										this.jsonReader.Q("/json/items/[" + item + "]/[" + (field + 1) + "]");
										for (int sub = 0; sub < this.jsonReader.u(); sub++) {
											string subValue = this.jsonReader.i(sub);
											context.tD("recurrence#", subValue);
										}
										this.jsonReader.Q("..");
									} else {
										// Each attendee object is opened 1-based with "./[" + sub
										// + "]", and every property is written as "attendees" +
										// name + "#". For example, email becomes
										// "attendeesemail#", repeated once per attendee.
										cond = fieldName.Equals("attendees");
										if (cond) {
											this.jsonReader.Q("/json/items/[" + item + "]/[" + (field + 1) + "]");
											for (int sub = 1; sub <= this.jsonReader.u(); sub++) {
												this.jsonReader.Q("./[" + sub + "]");
												for (int entry = 0; entry < this.jsonReader.u(); entry++) {
													string subName = this.jsonReader.y(entry);
													string subValue = this.jsonReader.i(entry);
													context.tD(fieldName + subName + '#', subValue);
												}
												this.jsonReader.Q("..");
											}
											this.jsonReader.Q("..");
										} else {
											// extendedProperties holds named groups, and each
											// group's entries become key/value pairs. A private
											// entry "room" = "12" writes
											// "extendedPropertiesprivatekey" = "room" and
											// "extendedPropertiesprivatevalue" = "12".
											cond = fieldName.Equals("extendedProperties");
											if (cond) {
												this.jsonReader.Q("/json/items/[" + item + "]/[" + (field + 1) + "]");
												for (int sub = 1; sub <= this.jsonReader.u(); sub++) {
													// The group name is read with the 0-based index sub
													// - 1 while its path uses the 1-based sub, so both
													// refer to the same child.
													string subName = this.jsonReader.y(sub - 1);
													this.jsonReader.Q("./[" + sub + "]");
													for (int entry = 0; entry < this.jsonReader.u(); entry++) {
														string entryName = this.jsonReader.y(entry);
														string entryValue = this.jsonReader.i(entry);
														context.tD(fieldName + subName + "key", entryName);
														context.tD(fieldName + subName + "value", entryValue);
													}
													this.jsonReader.Q("..");
												}
												this.jsonReader.Q("..");
											} else {
												// Within gadget, only preferences is descended into,
												// by name with "./preferences", and written as
												// key/value pairs. Every other gadget member is
												// written flat, for example "gadgettitle".
												cond = fieldName.Equals("gadget");
												if (cond) {
													this.jsonReader.Q("/json/items/[" + item + "]/[" + (field + 1) + "]");
													for (int sub = 0; sub < this.jsonReader.u(); sub++) {
														string subName = this.jsonReader.y(sub);
														string subValue = this.jsonReader.i(sub);
														cond = subName.Equals("preferences");
														if (cond) {
															this.jsonReader.Q("./preferences");
															for (int entry = 0; entry < this.jsonReader.u(); entry++) {
																string entryName = this.jsonReader.y(entry);
																string entryValue = this.jsonReader.i(entry);
																context.tD(fieldName + subName + "key", entryName);
																context.tD(fieldName + subName + "value", entryValue);
															}
															this.jsonReader.Q("..");
														} else {
															context.tD(fieldName + subName, subValue);
														}
													}
													this.jsonReader.Q("..");
												} else {
													// Within reminders, overrides is an array of objects
													// written per property with a '#' suffix, so minutes
													// becomes "remindersoverridesminutes#". Other
													// members such as useDefault are written flat as
													// "remindersuseDefault".
													cond = fieldName.Equals("reminders");
													if (cond) {
														this.jsonReader.Q("/json/items/[" + item + "]/[" + (field + 1) + "]");
														for (int sub = 0; sub < this.jsonReader.u(); sub++) {
															string subName = this.jsonReader.y(sub);
															string subValue = this.jsonReader.i(sub);
															cond = subName.Equals("overrides");
															if (cond) {
																// overrides is opened by name, then each element
																// 1-based, mirroring the attendees walk one level
																// deeper.
																this.jsonReader.Q("./overrides");
																for (int entry = 1; entry <= this.jsonReader.u(); entry++) {
																	this.jsonReader.Q("./[" + entry + "]");
																	for (int prop = 0; prop < this.jsonReader.u(); prop++) {
																		string entryName = this.jsonReader.y(prop);
																		string entryValue = this.jsonReader.i(prop);
																		context.tD(fieldName + subName + entryName + '#', entryValue);
																	}
																	this.jsonReader.Q("..");
																}
																this.jsonReader.Q("..");
															} else {
																context.tD(fieldName + subName, subValue);
															}
														}
														this.jsonReader.Q("..");
													} else {
														// Any other field, including objects or arrays not
														// listed above, is written under its own name with
														// the value i(field) returned for it.
														context.tD(fieldName, fieldValue);
													}
												}
											}
										}
									}
								}
							}
							// This Q("..") matches the Q at the top of the item. Then
							// nextpagetoken is written with every event, and context.tY is called
							// with "Event " plus the 1-based item number, for example "Event 1".
							this.jsonReader.Q("..");
							context.tD("nextpagetoken", nextPageToken);
							context.tY("Event " + item, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the description by appending fixed fragments in order: the shared
		/// GoogleCalendarBase blocks first, then one input tag per value ProcessRequest reads, then
		/// the output tags. No request state is used.
		/// </summary>
		public string GetDescription() {
			var info = new XmlBuilder();
			info.XG("<rsb:info desc='List all events on the specified calendar.'>");
			info.XG(GoogleCalendarBase.NamespaceXml);
			info.XG(GoogleCalendarBase.AuthTokenXml);
			info.XG(GoogleCalendarBase.EmailXml);
			info.XG(GoogleCalendarBase.PasswordXml);
			info.XG(GoogleCalendarBase.CommonOptionsXml);
			info.XG(GoogleCalendarBase.ShareAuthTokenXml);
			info.XG(GoogleCalendarBase.ApiKeyXml);
			// Input names match the lower-case context keys read in ProcessRequest, and only
			// calendarid is marked required, matching the exception thrown there.
			info.XG("<input name=calendarid                      desc='The calendar identifier.' required=true />"); 
			info.XG("<input name=icaluid                         desc='Specifies iCalendar UID (iCalUID) of events to be included in the response.' />"); 
			info.XG("<input name=maxattendees                    desc='The maximum number of attendees to include in the response. If there are more than the specified number of attendees, only the participant is returned.' />"); 
			info.XG("<input name=maxresults                      desc='Maximum number of events returned on one result page.' />"); 
			info.XG("<input name=orderby                         desc='The order of the events returned in the result. Acceptable values are: startTime, updated' values='startTime,updated' />"); 
			info.XG("<input name=pagetoken                       desc='Token specifying which result page to return.' />"); 
			info.XG("<input name=query                           desc='Free text search terms to find events that match these terms in any field, except for extended properties. ' />"); 
			info.XG("<input name=showdeleted                     desc='Whether to include deleted events (with \"eventStatus\" equals \"cancelled\") in the result. The default is False.'/>"); 
			info.XG("<input name=showhiddeninvitations           desc='Whether to include hidden invitations in the result. The default is False.' />"); 
			info.XG("<input name=singleevents                    desc='Whether to expand recurring events into instances and only return single one-off events and instances of recurring events, but not the underlying recurring events themselves. The default is False.' />"); 
			info.XG("<input name=timemax                         desc='Upper bound (exclusive) for an event&apos;s start time to filter by.' />"); 
			info.XG("<input name=timemin                         desc='Lower bound (inclusive) for an event&apos;s end time to filter by.' />"); 
			info.XG("<input name=timezone                        desc='Time zone used in the response. The default is the time zone of the calendar.' />"); 
			info.XG("<input name=updatedmin                      desc='Lower bound for an event&apos;s last modification time (as a RFC 3339 timestamp) to filter by.' />"); 
			// Output names are the flattened keys ProcessRequest writes, in lower case; names
			// ending in '#' are the ones written once per array element.
			info.XG("<output name=kind                           desc='Type of the resource (\"calendar#event\").'/>");
			info.XG("<output name=etag                           desc='ETag of the resource.'/>");
			info.XG("<output name=id                             desc='Identifier of the event.'/>");
			info.XG("<output name=status                         desc='Status of the event.'/>");
			info.XG("<output name=htmllink                       desc='An absolute link to this event in the Google Calendar Web UI.'/>");
			info.XG("<output name=created                        desc='Creation time of the event (as a RFC 3339 timestamp).'/>");
			info.XG("<output name=updated                        desc='Last modification time of the event (as a RFC 3339 timestamp).'/>");
			info.XG("<output name=summary                        desc='Title of the event.'/>");
			info.XG("<output name=description                    desc='Description of the event.'/>");
			info.XG("<output name=location                       desc='Geographic location of the event as free-form text.'/>");
			info.XG("<output name=colorid                        desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
			info.XG("<output name=creatoremail                   desc='The creator&apos;s email address, if available.'/>");
			info.XG("<output name=creatordisplayname             desc='The creator&apos;s name, if available.'/>");
			info.XG("<output name=organizeremail                 desc='The organizer&apos;s email address, if available.'/>");
			info.XG("<output name=organizerdisplayname           desc='The organizer&apos;s name, if available.'/>");
			info.XG("<output name=startdate                      desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			info.XG("<output name=startdatetime                  desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			info.XG("<output name=starttimezone                  desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			info.XG("<output name=enddate                        desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			info.XG("<output name=enddatetime                    desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			info.XG("<output name=endtimezone                    desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			info.XG("<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			info.XG("<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
			info.XG("<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			info.XG("<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			info.XG("<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			info.XG("<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>");
			info.XG("<output name=visibility                     desc='Visibility of the event.'/>");
			info.XG("<output name=icaluid                        desc='Event ID in the iCalendar format.'/>");
			info.XG("<output name=sequence                       desc='Sequence number as per iCalendar.'/>");
			info.XG("<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			info.XG("<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>");
			info.XG("<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>");
			info.XG("<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
			info.XG("<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>");
			info.XG("<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>");
			info.XG("<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>");
			info.XG("<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>");
			info.XG("<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>");
			info.XG("<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");
			info.XG("<output name=extendedpropertiesprivatekey   desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			info.XG("<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			info.XG("<output name=extendedpropertiessharedkey    desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			info.XG("<output name=extendedpropertiessharedvalue  desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			info.XG("<output name=gadgettype                     desc='The gadget&apos;s type.'/>");
			info.XG("<output name=gadgettitle                    desc='The gadget&apos;s title.'/>");
			info.XG("<output name=gadgetlink                     desc='The gadget&apos;s URL.'/>");
			info.XG("<output name=gadgeticonlink                 desc='The gadget&apos;s icon URL.'/>");
			info.XG("<output name=gadgetwidth                    desc='The gadget&apos;s width in pixels.'/>");
			info.XG("<output name=gadgetheight                   desc='The gadget&apos;s height in pixels.'/>");
			info.XG("<output name=gadgetdisplay                  desc='The gadget&apos;s display mode.'/>");
			info.XG("<output name=gadgetpreferenceskey           desc='Preferences.'/>");
			info.XG("<output name=gadgetpreferencesvalue         desc='Preferences.'/>");
			info.XG("<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>");
			info.XG("<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>");
			info.XG("<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");
			info.XG("<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");
			info.XG("<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>");
			info.XG("<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>");
			info.XG("<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
			// The closing tag must stay last, because every fragment is appended in order between
			// the opening rsb:info tag and this one.
			info.XG("</rsb:info>");
			string result = info.ToString();
			return result;
		}

	}
}
