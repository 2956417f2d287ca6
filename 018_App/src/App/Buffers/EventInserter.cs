/*
 * Creates a calendar event through a JSON web API and describes the inputs and outputs of that
 * operation. InsertEvent reads flat, lowercase parameter names, with indexed ones for attendees,
 * reminder overrides and recurrence. It rejects calls that lack a calendar id, an end or a start,
 * then builds a request URL with a query string and a nested JSON body and sends the body as
 * application/json. It then walks the JSON reply with the cws member and writes every value back
 * into the same parameters object. Nested objects become joined names, and array members get a '#'
 * suffix. DescribeInsertEvent returns the matching parameter list as one fixed markup string, and
 * its names line up with the keys InsertEvent reads and writes.
 */
using System;

namespace App.Buffers {
	/// <summary>
	/// Beyond locals, the only state InsertEvent touches here is cws, which it replaces with a new
	/// navigator on every call.
	/// </summary>
	internal class EventInserter: ApiClientBase, IApiHandler {
		/// <summary>
		/// Runs in three phases: check the inputs and build the URL, build the JSON body, send it
		/// and flatten the reply into parameters. Any of the three validation throws ends the call
		/// before a request is made.
		/// </summary>
		public void InsertEvent(IRequestParameters parameters) {
			((IRequestContext)this).V = parameters;
			string calendarId, headers, url;
			JsonObject json;
			string sendNotifications;
			TextBuilder query;
			IKeyCursor keys;
			string key, value;
			JsonArray attendees;
			int attendeeCount, index;
			string email, additionalGuests, comment, displayName, optional, responseStatus;
			JsonObject attendee;
			string endDate, endDateTime, endTimeZone;
			JsonObject end;
			string startDate, startDateTime, startTimeZone;
			JsonObject start, reminders;
			JsonArray overrides;
			string useDefault;
			int overrideCount;
			string method, minutes;
			JsonObject reminder;
			string anyoneCanAddSelf, colorId, description;
			JsonObject extendedProperties;
			string privateKey, privateValue, sharedKey, sharedValue;
			JsonObject privateProperties, sharedProperties, gadget;
			string gadgetType, gadgetTitle, gadgetLink, gadgetIconLink, gadgetWidth, gadgetHeight, gadgetDisplay, preferencesKey, preferencesValue;
			JsonObject preferences;
			string guestsCanInviteOthers, guestsCanSeeOtherGuests, location, originalStartDate, originalStartDateTime, originalStartTimeZone;
			JsonObject originalStartTime;
			int recurrenceCount;
			JsonArray recurrence;
			string rule, sequence, status, summary, transparency, visibility, body, response;
			int field;
			string fieldName, fieldValue;
			int child;
			string childName, childValue;
			int item;
			string itemName, itemValue;
			int property;
			if (StringHelper.n()) {
				StringHelper.nG(parameters, null);
			}
			// calendarid is the one value used both in the path and in the query string, so it is
			// checked first and an EventInsertException is thrown when the StringHelper.wA test on
			// it is true.
			calendarId = parameters.bM("calendarid");
			if (StringHelper.wA(calendarId)) {
				throw ErrorFactory.m("EventInsertException", "The CalendarId must be specified.");
			}
			headers = u(parameters, ApiClientBase.V);
			// The calendar id goes through StringHelper.wQ before it sits between the base address
			// and "/events". For an id "team" the path ends ".../" + wQ("team") + "/events".
			url = ApiClientBase.D + "/" + StringHelper.wQ(calendarId) + "/events";
			json = new JsonObject();
			json.u("calendarId", calendarId);
			sendNotifications = parameters.bM("sendnotifications");
			if (!StringHelper.wA(sendNotifications)) {
				// The raw text is not copied as given: it passes through StringHelper.i with false
				// as the second argument, then StringHelper.wK, and is lowercased. The body flags
				// anyoneCanAddSelf and both guestsCan options use the same chain with false;
				// attendee optional and remindersusedefault pass true.
				json.u("sendNotifications", StringHelper.wK(StringHelper.i(sendNotifications, false)).ToLower());
			}
			// Turns each stored key into key=value, with '?' before the first pair (query still
			// empty) and '&' before every later one. With both keys present the URL ends like
			// ?calendarId=abc&sendNotifications=true, in whatever order the key cursor yields
			// them.
			query = new TextBuilder();
			keys = json.p();
			while (keys.bU()) {
				key = (string)keys.bj();
				value = (string)json.u(key);
				if ((query.Q() == 0)) {
					query.Wg("?");
				} else {
					query.Wg("&");
				}
				query.Wg(key).Wg("=").Wg(value);
			}
			url += query.ToString();
			// The body starts empty, so calendarId and sendNotifications travel only in the URL,
			// not in the JSON.
			json = new JsonObject();
			attendees = new JsonArray();
			// The attendee count comes from the attendeesemail list alone. The other attendee
			// lists are read at the same index, so their entries line up with emails by position,
			// and entries beyond the email count are ignored.
			attendeeCount = parameters.bS("attendeesemail");
			for (index = 0; index < attendeeCount; index++) {
				email = parameters.aZ("attendeesemail", index);
				additionalGuests = parameters.aZ("attendeesadditionalguests", index);
				comment = parameters.aZ("attendeescomment", index);
				displayName = parameters.aZ("attendeesdisplayname", index);
				optional = parameters.aZ("attendeesoptional", index);
				responseStatus = parameters.aZ("attendeesresponsestatus", index);
				attendee = new JsonObject();
				// Each attendee field is written only when its test is false, so a blank comment
				// or display name is left out of the JSON rather than sent as an empty string.
				if (!StringHelper.wA(email)) {
					attendee.u("email", email);
				}
				if (!StringHelper.wA(additionalGuests)) {
					attendee.u("additionalGuests", additionalGuests);
				}
				if (!StringHelper.wA(comment)) {
					attendee.u("comment", comment);
				}
				if (!StringHelper.wA(displayName)) {
					attendee.u("displayName", displayName);
				}
				if (!StringHelper.wA(optional)) {
					attendee.u("optional", StringHelper.wK(StringHelper.i(optional, true)).ToLower());
				}
				if (!StringHelper.wA(responseStatus)) {
					attendee.u("responseStatus", responseStatus);
				}
				// The attendee object is appended even if none of its six fields was written, so
				// an index with all-blank values still yields an empty object in the array.
				attendees.Add(attendee);
			}
			// Unlike reminders, recurrence and the other optional objects, the attendees array is
			// added to the body unconditionally, even when the count is zero and the array is
			// empty.
			json.u("attendees", attendees);
			endDate = parameters.bM("enddate");
			endDateTime = parameters.bM("enddatetime");
			endTimeZone = parameters.bM("endtimezone");
			// At least one of enddate and enddatetime must pass the test; endtimezone alone is not
			// enough and throws. Both may be given, and then both date and dateTime are sent.
			if ((StringHelper.wA(endDate) && StringHelper.wA(endDateTime))) {
				throw ErrorFactory.m("EventInsertException", "The EndDate or EndDateTime must be specified.");
			}
			end = new JsonObject();
			if (!StringHelper.wA(endDate)) {
				end.u("date", endDate);
			}
			if (!StringHelper.wA(endDateTime)) {
				// Only the date-time value is passed through l before it is stored; plain dates
				// and time zone names go in as given.
				end.u("dateTime", l(endDateTime));
			}
			if (!StringHelper.wA(endTimeZone)) {
				end.u("timeZone", endTimeZone);
			}
			// The end object is attached only when it received at least one entry; start and
			// originalStartTime follow the same pattern.
			if ((end.u() > 0)) {
				json.u("end", end);
			}
			startDate = parameters.bM("startdate");
			startDateTime = parameters.bM("startdatetime");
			startTimeZone = parameters.bM("starttimezone");
			// Same rule as for the end: a start date or start date-time is required, checked after
			// the end so a call missing both reports the end first.
			if ((StringHelper.wA(startDate) && StringHelper.wA(startDateTime))) {
				throw ErrorFactory.m("EventInsertException", "The StartDate or StartDateTime must be specified.");
			}
			start = new JsonObject();
			if (!StringHelper.wA(startDate)) {
				start.u("date", startDate);
			}
			if (!StringHelper.wA(startDateTime)) {
				start.u("dateTime", l(startDateTime));
			}
			if (!StringHelper.wA(startTimeZone)) {
				start.u("timeZone", startTimeZone);
			}
			if ((start.u() > 0)) {
				json.u("start", start);
			}
			reminders = new JsonObject();
			overrides = new JsonArray();
			// useDefault and overrides share one reminders object, which is attached only when at
			// least one of them was set.
			useDefault = parameters.bM("remindersusedefault");
			if (!StringHelper.wA(useDefault)) {
				reminders.u("useDefault", StringHelper.wK(StringHelper.i(useDefault, true)).ToLower());
			}
			// The override count comes from the method list; minutes are read at the same index,
			// and an entry whose method and minutes are both blank is still appended as an empty
			// object.
			overrideCount = parameters.bS("remindersoverridesmethod");
			for (index = 0; index < overrideCount; index++) {
				method = parameters.aZ("remindersoverridesmethod", index);
				minutes = parameters.aZ("remindersoverridesminutes", index);
				reminder = new JsonObject();
				if (!StringHelper.wA(method)) {
					reminder.u("method", method);
				}
				if (!StringHelper.wA(minutes)) {
					reminder.u("minutes", minutes);
				}
				overrides.Add(reminder);
			}
			// The overrides array is attached only when it has entries, so a zero count leaves
			// reminders with at most useDefault.
			if ((overrides.Q() > 0)) {
				reminders.u("overrides", overrides);
			}
			if ((reminders.u() > 0)) {
				json.u("reminders", reminders);
			}
			anyoneCanAddSelf = parameters.bM("anyonecanaddself");
			if (!StringHelper.wA(anyoneCanAddSelf)) {
				json.u("anyoneCanAddSelf", StringHelper.wK(StringHelper.i(anyoneCanAddSelf, false)).ToLower());
			}
			colorId = parameters.bM("colorid");
			if (!StringHelper.wA(colorId)) {
				json.u("colorId", colorId);
			}
			description = parameters.bM("description");
			if (!StringHelper.wA(description)) {
				json.u("description", description);
			}
			extendedProperties = new JsonObject();
			// Extended properties accept one private and one shared key/value pair. A value is
			// used only when its key is present; a value given without a key is dropped.
			privateKey = parameters.bM("extendedpropertiesprivatekey");
			privateValue = parameters.bM("extendedpropertiesprivatevalue");
			sharedKey = parameters.bM("extendedpropertiessharedkey");
			sharedValue = parameters.bM("extendedpropertiessharedvalue");
			privateProperties = new JsonObject();
			if (!StringHelper.wA(privateKey)) {
				// The key supplied by the caller becomes the JSON property name, and the value is
				// passed through StringHelper.E with an empty-string second argument.
				privateProperties.u(privateKey, StringHelper.E(privateValue, ""));
				extendedProperties.u("private", privateProperties);
			}
			sharedProperties = new JsonObject();
			if (!StringHelper.wA(sharedKey)) {
				sharedProperties.u(sharedKey, StringHelper.E(sharedValue, ""));
				// The shared object is attached under "shared" right after it is filled, so
				// extendedProperties ends up with zero, one or two children.
				extendedProperties.u("shared", sharedProperties);
			}
			// An extendedProperties object with neither private nor shared is not sent.
			if ((extendedProperties.u() > 0)) {
				json.u("extendedProperties", extendedProperties);
			}
			// All nine gadget inputs are read up front. Each field is written only when it passes
			// the test, and width and height stay strings rather than numbers.
			gadget = new JsonObject();
			gadgetType = parameters.bM("gadgettype");
			gadgetTitle = parameters.bM("gadgettitle");
			gadgetLink = parameters.bM("gadgetlink");
			gadgetIconLink = parameters.bM("gadgeticonlink");
			gadgetWidth = parameters.bM("gadgetwidth");
			gadgetHeight = parameters.bM("gadgetheight");
			gadgetDisplay = parameters.bM("gadgetdisplay");
			preferencesKey = parameters.bM("gadgetpreferenceskey");
			preferencesValue = parameters.bM("gadgetpreferencesvalue");
			if (!StringHelper.wA(gadgetType)) {
				gadget.u("type", gadgetType);
			}
			if (!StringHelper.wA(gadgetTitle)) {
				gadget.u("title", gadgetTitle);
			}
			if (!StringHelper.wA(gadgetLink)) {
				gadget.u("link", gadgetLink);
			}
			if (!StringHelper.wA(gadgetIconLink)) {
				gadget.u("iconLink", gadgetIconLink);
			}
			if (!StringHelper.wA(gadgetWidth)) {
				gadget.u("width", gadgetWidth);
			}
			if (!StringHelper.wA(gadgetHeight)) {
				gadget.u("height", gadgetHeight);
			}
			if (!StringHelper.wA(gadgetDisplay)) {
				gadget.u("display", gadgetDisplay);
			}
			preferences = new JsonObject();
			// Like the extended properties, preferences hold a single pair whose key names the
			// JSON property; without a key no preferences object is added to the gadget.
			if (!StringHelper.wA(preferencesKey)) {
				preferences.u(preferencesKey, StringHelper.E(preferencesValue, ""));
				gadget.u("preferences", preferences);
			}
			// The gadget is attached only if at least one field or the preferences object was
			// written.
			if ((gadget.u() > 0)) {
				json.u("gadget", gadget);
			}
			guestsCanInviteOthers = parameters.bM("guestscaninviteothers");
			if (!StringHelper.wA(guestsCanInviteOthers)) {
				json.u("guestsCanInviteOthers", StringHelper.wK(StringHelper.i(guestsCanInviteOthers, false)).ToLower());
			}
			guestsCanSeeOtherGuests = parameters.bM("guestscanseeotherguests");
			if (!StringHelper.wA(guestsCanSeeOtherGuests)) {
				json.u("guestsCanSeeOtherGuests", StringHelper.wK(StringHelper.i(guestsCanSeeOtherGuests, false)).ToLower());
			}
			location = parameters.bM("location");
			if (!StringHelper.wA(location)) {
				json.u("location", location);
			}
			// originalStartTime is built like start and end but has no required check, so it may
			// be omitted entirely.
			originalStartDate = parameters.bM("originalstarttimedate");
			originalStartDateTime = parameters.bM("originalstarttimedatetime");
			originalStartTimeZone = parameters.bM("originalstarttimetimezone");
			originalStartTime = new JsonObject();
			if (!StringHelper.wA(originalStartDate)) {
				originalStartTime.u("date", originalStartDate);
			}
			if (!StringHelper.wA(originalStartDateTime)) {
				originalStartTime.u("dateTime", l(originalStartDateTime));
			}
			if (!StringHelper.wA(originalStartTimeZone)) {
				originalStartTime.u("timeZone", originalStartTimeZone);
			}
			if ((originalStartTime.u() > 0)) {
				json.u("originalStartTime", originalStartTime);
			}
			// Each recurrence line is appended as read, with no blank test, so blank entries
			// within the count are sent as they are.
			recurrenceCount = parameters.bS("recurrence");
			recurrence = new JsonArray();
			for (index = 0; index < recurrenceCount; index++) {
				rule = parameters.aZ("recurrence", index);
				recurrence.Add(rule);
			}
			// Recurrence is attached only when the count was above zero.
			if ((recurrence.Q() > 0)) {
				json.u("recurrence", recurrence);
			}
			// sequence is stored as text, like every other scalar in this body; no numeric
			// conversion is done here.
			sequence = parameters.bM("sequence");
			if (!StringHelper.wA(sequence)) {
				json.u("sequence", sequence);
			}
			status = parameters.bM("status");
			if (!StringHelper.wA(status)) {
				json.u("status", status);
			}
			summary = parameters.bM("summary");
			if (!StringHelper.wA(summary)) {
				json.u("summary", summary);
			}
			transparency = parameters.bM("transparency");
			if (!StringHelper.wA(transparency)) {
				json.u("transparency", transparency);
			}
			visibility = parameters.bM("visibility");
			if (!StringHelper.wA(visibility)) {
				json.u("visibility", visibility);
			}
			// The finished JsonObject is turned into the request body by n. The body, headers and
			// URL built above are the only inputs to the call below.
			body = n(json);
			// response is set to an empty string before the try so it is definitely assigned when
			// the catch block and the parsing below read it.
			response = "";
			try {
				// The request is sent with ApiConstants.U as the first argument and
				// "application/json" as the content type; its return value is the text parsed
				// below.
				response = u(ApiConstants.U, body, headers, url, "application/json");
			}
			catch (ApiException ex) {
				// A non-empty response is wrapped in ApiResponseException; otherwise the
				// ApiException goes to J.
				if (!StringHelper.wA(response)) {
					throw new ApiResponseException(response);
				}
				J(ex);
			}
			// A new navigator is built for each call, so paths and cached content from an earlier
			// call do not carry over.
			cws = new JsonNavigator();
			cws.G(true);
			cws.X("CacheContent=true");
			cws.X("ReturnRawString=false");
			cws.r(response);
			// Moves to the reply's root object; every later path either starts from /json or goes
			// up with "..", so the loop index always refers to top-level fields.
			cws.D("/json");
			for (field = 0; field < cws.D(); field++) {
				fieldName = cws.B(field);
				fieldValue = cws.c(field);
				// These five fields are objects with scalar children, flattened by joining names:
				// creator with child email becomes "creatoremail".
				if ((fieldName.Equals("creator") || fieldName.Equals("organizer") || fieldName.Equals("start") || fieldName.Equals("end") || fieldName.Equals("originalStartTime"))) {
					// The loop index starts at 0, but the bracketed path index is one higher:
					// field 0 gives "/json/[1]", field 3 gives "/json/[4]".
					cws.D("/json/[" + (field + 1) + "]");
					for (child = 0; child < cws.D(); child++) {
						childName = cws.B(child);
						childValue = cws.c(child);
						parameters.Pe(fieldName + childName, childValue);
					}
					// Stepping back up to the parent is needed so the loop's cws.D() count and the
					// B and c lookups again apply to the top-level fields.
					cws.D("..");
				} else if (fieldName.Equals("recurrence")) {
					cws.D("/json/[" + (field + 1) + "]");
					for (child = 0; child < cws.D(); child++) {
						childValue = cws.c(child);
						// Every recurrence line is written under the same name "recurrence#".
						parameters.Pe("recurrence#", childValue);
					}
					cws.D("..");
				} else if (fieldName.Equals("attendees")) {
					cws.D("/json/[" + (field + 1) + "]");
					// Attendee entries are addressed with 1-based paths, so this loop runs from 1
					// up to and including the count, while the inner loop over each attendee's
					// fields is 0-based.
					for (child = 1; child <= cws.D(); child++) {
						cws.D("./[" + child + "]");
						for (item = 0; item < cws.D(); item++) {
							childName = cws.B(item);
							childValue = cws.c(item);
							// Each attendee field is written under a '#' name, for example the
							// email of every attendee goes to "attendeesemail#".
							parameters.Pe(fieldName + childName + "#", childValue);
						}
						// Two levels of ".." are needed in this branch: this one leaves the single
						// attendee, the one after the loop leaves the attendees array.
						cws.D("..");
					}
					cws.D("..");
				} else if (fieldName.Equals("extendedProperties")) {
					cws.D("/json/[" + (field + 1) + "]");
					for (child = 1; child <= cws.D(); child++) {
						// The name is read from the 0-based position child - 1 before moving into
						// the 1-based path "./[child]"; for child 1 that is name index 0, such as
						// "private".
						childName = cws.B(child - 1);
						cws.D("./[" + child + "]");
						for (item = 0; item < cws.D(); item++) {
							itemName = cws.B(item);
							itemValue = cws.c(item);
							// Every entry inside private or shared is written to the same two
							// names, such as "extendedPropertiesprivatekey" and
							// "extendedPropertiesprivatevalue", with the entry's property name as
							// the key and its content as the value.
							parameters.Pe(fieldName + childName + "key", itemName);
							parameters.Pe(fieldName + childName + "value", itemValue);
						}
						cws.D("..");
					}
					cws.D("..");
				} else if (fieldName.Equals("gadget")) {
					cws.D("/json/[" + (field + 1) + "]");
					for (child = 0; child < cws.D(); child++) {
						childName = cws.B(child);
						childValue = cws.c(child);
						// Preferences is the one nested object inside the gadget; it is entered by
						// name rather than by index, and each entry is written as a key/value pair
						// like the extended properties.
						if (childName.Equals("preferences")) {
							cws.D("./preferences");
							for (item = 0; item < cws.D(); item++) {
								itemName = cws.B(item);
								itemValue = cws.c(item);
								parameters.Pe(fieldName + childName + "key", itemName);
								parameters.Pe(fieldName + childName + "value", itemValue);
							}
							cws.D("..");
						} else {
							// Other gadget fields are scalars joined by name, for example type
							// becomes "gadgettype".
							parameters.Pe(fieldName + childName, childValue);
						}
					}
					cws.D("..");
				} else if (fieldName.Equals("reminders")) {
					cws.D("/json/[" + (field + 1) + "]");
					for (child = 0; child < cws.D(); child++) {
						childName = cws.B(child);
						childValue = cws.c(child);
						// Overrides is an array of objects, so it needs two more levels: by name
						// into overrides, then by 1-based index into each reminder.
						if (childName.Equals("overrides")) {
							cws.D("./overrides");
							for (item = 1; item <= cws.D(); item++) {
								cws.D("./[" + item + "]");
								for (property = 0; property < cws.D(); property++) {
									itemName = cws.B(property);
									itemValue = cws.c(property);
									// A reminder's method is written under
									// "remindersoverridesmethod#" and its minutes under
									// "remindersoverridesminutes#", one value per override.
									parameters.Pe(fieldName + childName + itemName + "#", itemValue);
								}
								cws.D("..");
							}
							cws.D("..");
						} else {
							// Non-array reminder children such as useDefault are joined by name,
							// giving "remindersuseDefault".
							parameters.Pe(fieldName + childName, childValue);
						}
					}
					cws.D("..");
				} else {
					// Every top-level field not handled above, such as id, kind or summary, is
					// copied under its own name with no prefix.
					parameters.Pe(fieldName, fieldValue);
				}
			}
			// The last step passes a text made from "Insert event " and the id read through
			// parameters.ba(), after the reply's id has been written into the parameters.
			parameters.Ph(("Insert event " + parameters.ba().bZ("id")), null);
		}

		/// <summary>
		/// Returns the metadata for InsertEvent as one string of markup. Input names match the
		/// lowercase keys InsertEvent reads, and a trailing '#' marks the lists read by index.
		/// </summary>
		public string DescribeInsertEvent() {
			TextBuilder info = new TextBuilder();
			// The whole description is one rsb:info element, closed at the end of the method, with
			// a fixed description attribute.
			info.Wg("<rsb:info desc=\'Creates an event.\'>");
			// Seven shared fragments from ApiConstants come between the opening tag and the
			// event-specific inputs.
			info.Wg(ApiConstants.s);
			info.Wg(ApiConstants.x);
			info.Wg(ApiConstants.J);
			info.Wg(ApiConstants.i);
			info.Wg(ApiConstants.cwn);
			info.Wg(ApiConstants.G);
			info.Wg(ApiConstants.C);
			// Only calendarid carries required=true in this list, although InsertEvent also throws
			// when neither form of the start or of the end is supplied.
			info.Wg("<input name=calendarid                      desc=\'Calendar identifier of the source calendar where the event currently is on.\' required=true />");
			info.Wg("<input name=sendnotifications               desc=\'Whether to send notifications about the change of the event&apos;s organizer. The default is False.\' />");
			// The '#' names here correspond to the indexed lists InsertEvent reads by position;
			// attendeesemail# also sets how many attendees are sent.
			info.Wg("<input name=attendeesemail#                 desc=\'The attendee&apos;s email address, if available. This field must be present when adding an attendee.\'/>");
			info.Wg("<input name=attendeesadditionalguests#      desc=\'Number of additional guests.\'/>");
			info.Wg("<input name=attendeescomment#               desc=\'The attendee&apos;s response comment.\'/>");
			info.Wg("<input name=attendeesdisplayname#           desc=\'The attendee&apos;s name, if available.\'/>");
			info.Wg("<input name=attendeesoptional#              desc=\'Whether this is an optional attendee.\' />");
			info.Wg("<input name=attendeesresponsestatus#        desc=\'The attendee&apos;s response status.\' values=\'needsAction,declined,tentative,accepted\'/>");
			info.Wg("<input name=enddate                         desc=\'The date, in the format \"yyyy-mm-dd\", if this is an all-day event.\'/>");
			info.Wg("<input name=enddatetime                     desc=\'The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.\'/>");
			info.Wg("<input name=endtimezone                     desc=\'The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.\'/>");
			info.Wg("<input name=startdate                       desc=\'The date, in the format \"yyyy-mm-dd\", if this is an all-day event.\'/>");
			info.Wg("<input name=startdatetime                   desc=\'The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.\'/>");
			info.Wg("<input name=starttimezone                   desc=\'The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.\'/>");
			// Both reminder override lists are read by the same index, with
			// remindersoverridesmethod# setting the count.
			info.Wg("<input name=remindersusedefault             desc=\'Whether the default reminders of the calendar apply to the event.\' />");
			info.Wg("<input name=remindersoverridesmethod#       desc=\'The method used by this reminder.\' values=\'email,sms,popup\'/>");
			info.Wg("<input name=remindersoverridesminutes#      desc=\'Number of minutes before the start of the event when the reminder should trigger.\'/>");
			info.Wg("<input name=anyonecanaddself                desc=\'Whether anyone can invite themselves to the event. The default is False.\' />");
			info.Wg("<input name=colorid                         desc=\'The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).\'/>");
			info.Wg("<input name=description                     desc=\'Description of the event.\'/>");
			// Each key and value pair of extended properties is listed separately, matching the
			// single pair InsertEvent sends under private and under shared.
			info.Wg("<input name=extendedpropertiesprivatekey    desc=\'Properties that are private to the copy of the event that appears on this calendar.\'/>");
			info.Wg("<input name=extendedpropertiesprivatevalue  desc=\'Properties that are private to the copy of the event that appears on this calendar.\'/>");
			info.Wg("<input name=extendedpropertiessharedkey     desc=\'Properties that are shared between copies of the event on other attendees&apos; calendars.\'/>");
			info.Wg("<input name=extendedpropertiessharedvalue   desc=\'Properties that are shared between copies of the event on other attendees&apos; calendars.\'/>");
			info.Wg("<input name=gadgettype                      desc=\'The gadget&apos;s type.\'/>");
			info.Wg("<input name=gadgettitle                     desc=\'The gadget&apos;s title.\'/>");
			info.Wg("<input name=gadgetlink                      desc=\'The gadget&apos;s URL.\'/>");
			info.Wg("<input name=gadgeticonlink                  desc=\'The gadget&apos;s icon URL.\'/>");
			info.Wg("<input name=gadgetwidth                     desc=\'The gadget&apos;s width in pixels.\'/>");
			info.Wg("<input name=gadgetheight                    desc=\'The gadget&apos;s height in pixels.\'/>");
			info.Wg("<input name=gadgetdisplay                   desc=\'The gadget&apos;s display mode.\'/>");
			info.Wg("<input name=gadgetpreferenceskey            desc=\'Preferences key.\'/>");
			info.Wg("<input name=gadgetpreferencesvalue          desc=\'Preferences value.\'/>");
			info.Wg("<input name=guestscaninviteothers           desc=\'Whether attendees other than the organizer can invite others to the event. The default is False.\' />");
			info.Wg("<input name=guestscanseeotherguests         desc=\'Whether attendees other than the organizer can see who the event&apos;s attendees are. The default is False.\' />");
			info.Wg("<input name=location                        desc=\'Geographic location of the event as free-form text.\'/>");
			// The three originalstarttime inputs have no required flag and match the optional
			// originalStartTime object in InsertEvent.
			info.Wg("<input name=originalstarttimedate           desc=\'The date, in the format \"yyyy-mm-dd\", if this is an all-day event.\'/>");
			info.Wg("<input name=originalstarttimedatetime       desc=\'The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.\'/>");
			info.Wg("<input name=originalstarttimetimezone       desc=\'The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.\'/>");
			// recurrence# matches the plain list that InsertEvent copies line by line into the
			// body.
			info.Wg("<input name=recurrence#                     desc=\'List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.\'/>");
			info.Wg("<input name=sequence                        desc=\'Sequence number as per iCalendar.\'/>");
			info.Wg("<input name=status                          desc=\'Status of the event.\' values=\'confirmed,tentative,cancelled\'/>");
			info.Wg("<input name=summary                         desc=\'Title of the event.\'/>");
			info.Wg("<input name=transparency                    desc=\'Whether the event blocks time on the calendar.\' values=\'opaque,transparent\'/>");
			info.Wg("<input name=visibility                      desc=\'Visibility of the event.\' values=\'default,public,private,confidential\'/>");
			// The outputs name the flattened keys that InsertEvent writes from the reply, in
			// lowercase form.
			info.Wg("<output name=kind                           desc=\'Type of the resource (\"calendar#event\").\'/>");
			info.Wg("<output name=etag                           desc=\'ETag of the resource.\'/>");
			info.Wg("<output name=id                             desc=\'Identifier of the event.\'/>");
			info.Wg("<output name=status                         desc=\'Status of the event.\'/>");
			info.Wg("<output name=htmllink                       desc=\'An absolute link to this event in the Google Calendar Web UI.\'/>");
			info.Wg("<output name=created                        desc=\'Creation time of the event (as a RFC 3339 timestamp).\'/>");
			info.Wg("<output name=updated                        desc=\'Last modification time of the event (as a RFC 3339 timestamp).\'/>");
			info.Wg("<output name=summary                        desc=\'Title of the event.\'/>");
			info.Wg("<output name=description                    desc=\'Description of the event.\'/>");
			info.Wg("<output name=location                       desc=\'Geographic location of the event as free-form text.\'/>");
			info.Wg("<output name=colorid                        desc=\'The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).\'/>");
			// The creator and organizer outputs come from joining the object name with its child
			// name, like the start and end outputs.
			info.Wg("<output name=creatoremail                   desc=\'The creator&apos;s email address, if available.\'/>");
			info.Wg("<output name=creatordisplayname             desc=\'The creator&apos;s name, if available.\'/>");
			info.Wg("<output name=organizeremail                 desc=\'The organizer&apos;s email address, if available.\'/>");
			info.Wg("<output name=organizerdisplayname           desc=\'The organizer&apos;s name, if available.\'/>");
			info.Wg("<output name=startdate                      desc=\'The date, in the format \"yyyy-mm-dd\", if this is an all-day event.\'/>");
			info.Wg("<output name=startdatetime                  desc=\'The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.\'/>");
			info.Wg("<output name=starttimezone                  desc=\'The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.\'/>");
			info.Wg("<output name=enddate                        desc=\'The date, in the format \"yyyy-mm-dd\", if this is an all-day event.\'/>");
			info.Wg("<output name=enddatetime                    desc=\'The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.\'/>");
			info.Wg("<output name=endtimezone                    desc=\'The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.\'/>");
			info.Wg("<output name=recurrence#                    desc=\'List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.\'/>");
			info.Wg("<output name=recurringeventid               desc=\'For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.\'/>");
			info.Wg("<output name=originalstarttimedate          desc=\'The date, in the format \"yyyy-mm-dd\", if this is an all-day event.\'/>");
			info.Wg("<output name=originalstarttimedatetime      desc=\'The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.\'/>");
			info.Wg("<output name=originalstarttimetimezone      desc=\'The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.\'/>");
			info.Wg("<output name=transparency                   desc=\'Whether the event blocks time on the calendar.\'/>");
			info.Wg("<output name=visibility                     desc=\'Visibility of the event.\'/>");
			info.Wg("<output name=icaluid                        desc=\'Event ID in the iCalendar format.\'/>");
			info.Wg("<output name=sequence                       desc=\'Sequence number as per iCalendar.\'/>");
			// The attendee outputs carry '#' because InsertEvent writes one value per attendee
			// under each of these names.
			info.Wg("<output name=attendeesemail#                desc=\'The attendee&apos;s email address, if available. This field must be present when adding an attendee.\'/>");
			info.Wg("<output name=attendeesdisplayname#          desc=\'The attendee&apos;s name, if available.\'/>");
			info.Wg("<output name=attendeesorganizer#            desc=\'Whether the attendee is the organizer of the event.\'/>");
			info.Wg("<output name=attendeesself#                 desc=\'Whether this entry represents the calendar on which this copy of the event appears.\'/>");
			info.Wg("<output name=attendeesresource#             desc=\'Whether the attendee is a resource.\'/>");
			info.Wg("<output name=attendeesoptional#             desc=\'Whether this is an optional attendee.\'/>");
			info.Wg("<output name=attendeesresponsestatus#       desc=\'The attendee&apos;s response status.\'/>");
			info.Wg("<output name=attendeescomment#              desc=\'The attendee&apos;s response comment.\'/>");
			info.Wg("<output name=attendeesadditionalguests#     desc=\'Number of additional guests.\'/>");
			// attendeesomitted has no '#' because it is a top-level scalar in the reply and is
			// copied by the final branch of the parse loop.
			info.Wg("<output name=attendeesomitted               desc=\'Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. \'/>");
			// The key and value outputs match the two names written for each private or shared
			// entry.
			info.Wg("<output name=extendedpropertiesprivatekey   desc=\'Properties that are private to the copy of the event that appears on this calendar.\'/>");
			info.Wg("<output name=extendedpropertiesprivatevalue desc=\'Properties that are private to the copy of the event that appears on this calendar.\'/>");
			info.Wg("<output name=extendedpropertiessharedkey    desc=\'Properties that are shared between copies of the event on other attendees&apos; calendars.\'/>");
			info.Wg("<output name=extendedpropertiessharedvalue  desc=\'Properties that are shared between copies of the event on other attendees&apos; calendars.\'/>");
			info.Wg("<output name=gadgettype                     desc=\'The gadget&apos;s type.\'/>");
			info.Wg("<output name=gadgettitle                    desc=\'The gadget&apos;s title.\'/>");
			info.Wg("<output name=gadgetlink                     desc=\'The gadget&apos;s URL.\'/>");
			info.Wg("<output name=gadgeticonlink                 desc=\'The gadget&apos;s icon URL.\'/>");
			info.Wg("<output name=gadgetwidth                    desc=\'The gadget&apos;s width in pixels.\'/>");
			info.Wg("<output name=gadgetheight                   desc=\'The gadget&apos;s height in pixels.\'/>");
			info.Wg("<output name=gadgetdisplay                  desc=\'The gadget&apos;s display mode.\'/>");
			// The gadget preferences outputs are filled from the nested preferences object, one
			// key and value per entry.
			info.Wg("<output name=gadgetpreferenceskey           desc=\'Preferences.\'/>");
			info.Wg("<output name=gadgetpreferencesvalue         desc=\'Preferences.\'/>");
			info.Wg("<output name=anyonecanaddself               desc=\'Whether anyone can invite themselves to the event.\'/>");
			info.Wg("<output name=guestscaninviteothers          desc=\'Whether attendees other than the organizer can invite others to the event.\'/>");
			info.Wg("<output name=guestscanseeotherguests        desc=\'Whether attendees other than the organizer can see who the event&apos;s attendees are.\'/>");
			info.Wg("<output name=privatecopy                    desc=\'Whether this is a private event copy where changes are not shared with other copies on other calendars.\'/>");
			info.Wg("<output name=remindersusedefault            desc=\'Whether the default reminders of the calendar apply to the event.\'/>");
			// The reminder override outputs carry '#' since one method and one minutes value is
			// written per override.
			info.Wg("<output name=remindersoverridesmethod#      desc=\'The method used by this reminder.\'/>");
			info.Wg("<output name=remindersoverridesminutes#     desc=\'Number of minutes before the start of the event when the reminder should trigger.\'/>");
			// Closes the rsb:info element; the built text is returned as a single string.
			info.Wg("</rsb:info>");
			return info.ToString();
		}
	}
}
