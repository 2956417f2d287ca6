/*
 * Sends an update for one calendar event and writes the returned event's fields back into the
 * caller's parameters. UpdateEvent first builds a URL that carries calendarId, eventId and an
 * optional sendNotifications flag in the query string. It then rebuilds collGA as the request body
 * from the flat inputs, nesting them into objects and arrays, and sends that body with the value
 * h. It then walks the JSON response through the cws field and flattens nested names back into
 * input under concatenated keys. GetInterfaceDescription returns the matching list of input and
 * output names as markup, and its names line up with the keys that UpdateEvent reads and writes.
 */
using System;
namespace App.Buffers {
	class EventUpdater : ApiClientBase, IApiHandler {

		public void UpdateEvent(IRequestParameters input) {
			((IRequestContext)this).V = input;

			if (!StringHelper.n()) {
				StringHelper.nG(input, null);
			}

			// Both identifiers are used in the URL path and in the query string, so each is read
			// once here and reused below.
			string caid = input.bM("calendarid");
			string id = input.bM("id");

			// Only caid goes through the StringHelper.wA check here, and the exception is thrown
			// when that check returns true.
			if (StringHelper.wA(caid)) {
				throw ErrorFactory.m("EventUpdateException", "The Id and CalendarId must be specified.");
			}

			// h is computed before the body is built and is passed, together with the body and the
			// URL, to the request call further down.
			string h = u(input, ApiClientBase.V);
			string sendNotifications = "";
			// The URL is ApiClientBase.D, then "/", the StringHelper.wQ form of caid, "/events/",
			// and the StringHelper.wQ form of id.
			string url = ApiClientBase.D + "/" + StringHelper.wQ(caid) + "/events/" + StringHelper.wQ(id);

			// At this point collGA holds only query parameters. It is replaced by a new object for
			// the request body further down, so the query string must be fully appended to url
			// before that replacement.
			JsonObject collGA = new JsonObject();
			collGA.u("calendarId", caid);
			collGA.u("eventId", id);

			// sendNotifications enters the query string only when StringHelper.wA returns false
			// for it. The text is converted through StringHelper.i with false as its second
			// argument, then passed to StringHelper.wK and lowercased.
			sendNotifications = input.bM("sendnotifications");
			if (!StringHelper.wA(sendNotifications)) {
				collGA.u("sendNotifications", StringHelper.wK(StringHelper.i(sendNotifications, false)).ToLower());
			}

			TextBuilder queryString = new TextBuilder();


			IKeyCursor queryKeys = collGA.p();

			// Each key in collGA becomes one key=value pair, in the order that queryKeys yields
			// them, and the values are appended as they stand.
			while (queryKeys.bU()) {
				string key = (string)queryKeys.bj();
				string value = (string)collGA.u(key);

				// The separator is "?" while queryString.Q() is zero and "&" otherwise.
				if (queryString.Q() == 0) {
					queryString.Wg("?");
				} else {
					queryString.Wg("&");
				}

				queryString.Wg(key).Wg("=").Wg(value);
			}

			url += queryString.ToString();

			// read content
			collGA = new JsonObject();
			collGA.u("id", id);


			// The number of loop passes comes from input.bS("attendeesemail"), and every attendee
			// field is read at the same index i. The other attendee inputs therefore pair with the
			// email entries by position, and any entries of theirs past that count are never read.
			int content_attendeesemail = input.bS("attendeesemail");
			JsonArray content_attendees = new JsonArray();
			// Each attendee object gets only the fields whose values pass the StringHelper.wA
			// check. The object is appended on every pass, even when all six checks skip their
			// field.
			for (int i = 0; i < content_attendeesemail; i++) {

				string content_attendeesemail_val = input.aZ("attendeesemail", i);
				string content_attendeesadditionalguests_val = input.aZ("attendeesadditionalguests", i);
				string content_attendeescomment_val = input.aZ("attendeescomment", i);
				string content_attendeesdisplayname_val = input.aZ("attendeesdisplayname", i);
				string content_attendeesoptional_val = input.aZ("attendeesoptional", i);
				string content_attendeesresponsestatus_val = input.aZ("attendeesresponsestatus", i);

				JsonObject content_attendees_attendee = new JsonObject();

				if (!StringHelper.wA(content_attendeesemail_val)) {
					content_attendees_attendee.u("email", content_attendeesemail_val);
				}

				if (!StringHelper.wA(content_attendeesadditionalguests_val)) {
					content_attendees_attendee.u("additionalGuests", content_attendeesadditionalguests_val);
				}

				if (!StringHelper.wA(content_attendeescomment_val)) {
					content_attendees_attendee.u("comment", content_attendeescomment_val);
				}

				if (!StringHelper.wA(content_attendeesdisplayname_val)) {
					content_attendees_attendee.u("displayName", content_attendeesdisplayname_val);
				}

				// The optional flag is converted like sendnotifications, except that
				// StringHelper.i receives true as its second argument instead of false.
				if (!StringHelper.wA(content_attendeesoptional_val)) {
					content_attendees_attendee.u("optional", StringHelper.wK(StringHelper.i(content_attendeesoptional_val, true)).ToLower());
				}

				if (!StringHelper.wA(content_attendeesresponsestatus_val)) {
					content_attendees_attendee.u("responseStatus", content_attendeesresponsestatus_val);
				}


				content_attendees.Add(content_attendees_attendee);
			}

			// The attendees array is attached only if the loop ran at least once. When bS returns
			// zero, the body carries no attendees key.
			if (content_attendees.Q() > 0) {
				collGA.u("attendees", content_attendees);
			}

			// end is built from three independent inputs. Any subset may be present, and none of
			// them is checked against the others here.
			string content_enddate = input.bM("enddate");

			string content_enddatetime = input.bM("enddatetime");

			string content_endtimezone = input.bM("endtimezone");

			JsonObject content_end = new JsonObject();

			if (!StringHelper.wA(content_enddate)) {
				content_end.u("date", content_enddate);
			}

			if (!StringHelper.wA(content_enddatetime)) {
				content_end.u("dateTime", content_enddatetime);
			}

			if (!StringHelper.wA(content_endtimezone)) {
				content_end.u("timeZone", content_endtimezone);
			}


			// content_end receives members only from the three checks above, so the "end" key is
			// left out of the body when none of enddate, enddatetime or endtimezone passes.
			if (content_end.u() > 0) {
				collGA.u("end", content_end);
			}

			// start follows the same pattern as end, with the startdate, startdatetime and
			// starttimezone inputs.
			string content_startdate = input.bM("startdate");

			string content_startdatetime = input.bM("startdatetime");

			string content_starttimezone = input.bM("starttimezone");

			JsonObject content_start = new JsonObject();

			if (!StringHelper.wA(content_startdate)) {
				content_start.u("date", content_startdate);
			}

			if (!StringHelper.wA(content_startdatetime)) {
				content_start.u("dateTime", content_startdatetime);
			}

			if (!StringHelper.wA(content_starttimezone)) {
				content_start.u("timeZone", content_starttimezone);
			}


			if (content_start.u() > 0) {
				collGA.u("start", content_start);
			}


			JsonObject content_reminders = new JsonObject();
			JsonArray content_reminders_overrides = new JsonArray();

			// useDefault is converted with true as the second argument to StringHelper.i, as for
			// the attendee optional flag.
			string content_remindersusedefault = input.bM("remindersusedefault");

			if (!StringHelper.wA(content_remindersusedefault)) {
				content_reminders.u("useDefault", StringHelper.wK(StringHelper.i(content_remindersusedefault, true)).ToLower());
			}

			// The override count comes from input.bS("remindersoverridesmethod"). Minutes are read
			// at the same index, so each method is paired by position with its minutes value.
			int content_remindersoverridesmethod = input.bS("remindersoverridesmethod");
			for (int i = 0; i < content_remindersoverridesmethod; i++) {

				string content_remindersoverridesmethod_val = input.aZ("remindersoverridesmethod", i);
				string content_remindersoverridesminutes_val = input.aZ("remindersoverridesminutes", i);

				JsonObject content_reminders_overrides_override = new JsonObject();

				if (!StringHelper.wA(content_remindersoverridesmethod_val)) {
					content_reminders_overrides_override.u("method", content_remindersoverridesmethod_val);
				}

				if (!StringHelper.wA(content_remindersoverridesminutes_val)) {
					// minutes is stored as the input string without any conversion to a number.
					content_reminders_overrides_override.u("minutes", content_remindersoverridesminutes_val);
				}


				content_reminders_overrides.Add(content_reminders_overrides_override);
			}

			if (content_reminders_overrides.Q() > 0) {
				content_reminders.u("overrides", content_reminders_overrides);
			}

			// reminders is attached when it holds useDefault, overrides or both. For example, one
			// override with no useDefault still yields a reminders object that contains only
			// overrides.
			if (content_reminders.u() > 0) {
				collGA.u("reminders", content_reminders);
			}


			// The three guest and self-invite flags below use false as the second argument to
			// StringHelper.i, unlike optional and useDefault.
			string content_anyonecanaddself = input.bM("anyonecanaddself");
			if (!StringHelper.wA(content_anyonecanaddself)) {
				collGA.u("anyoneCanAddSelf", StringHelper.wK(StringHelper.i(content_anyonecanaddself, false)).ToLower());
			}

			string content_colorid = input.bM("colorid");
			if (!StringHelper.wA(content_colorid)) {
				collGA.u("colorId", content_colorid);
			}

			string content_description = input.bM("description");
			if (!StringHelper.wA(content_description)) {
				collGA.u("description", content_description);
			}


			// Each call supports at most one private pair and one shared pair. The key comes from
			// the ...key input and becomes a property name inside the matching object.
			JsonObject content_extendedproperties = new JsonObject();

			string content_extendedpropertiesprivatekey = input.bM("extendedpropertiesprivatekey");
			string content_extendedpropertiesprivatevalue = input.bM("extendedpropertiesprivatevalue");
			string content_extendedpropertiessharedkey = input.bM("extendedpropertiessharedkey");
			string content_extendedpropertiessharedvalue = input.bM("extendedpropertiessharedvalue");

			JsonObject content_extendedproperties_private = new JsonObject();
			if (!StringHelper.wA(content_extendedpropertiesprivatekey)) {
				// A private key without a value still gets an entry. Its value is StringHelper.E
				// applied to the value input and an empty string.
				content_extendedproperties_private.u(content_extendedpropertiesprivatekey, StringHelper.E(content_extendedpropertiesprivatevalue, ""));
				// "private" is attached only when a key is present. A private value given without
				// a key is dropped.
				content_extendedproperties.u("private", content_extendedproperties_private);
			}

			JsonObject content_extendedproperties_shared = new JsonObject();
			if (!StringHelper.wA(content_extendedpropertiessharedkey)) {
				content_extendedproperties_shared.u(content_extendedpropertiessharedkey, StringHelper.E(content_extendedpropertiessharedvalue, ""));
				content_extendedproperties.u("shared", content_extendedproperties_shared);
			}


			if (content_extendedproperties.u() > 0) {
				collGA.u("extendedProperties", content_extendedproperties);
			}


			// The gadget object takes up to seven scalar fields plus a single preferences pair,
			// which is built the same way as the extended properties pairs.
			JsonObject content_gadget = new JsonObject();


			JsonObject content_gadget_preferences = new JsonObject();

			string content_gadgettype = input.bM("gadgettype");
			string content_gadgettitle = input.bM("gadgettitle");
			string content_gadgetlink = input.bM("gadgetlink");
			string content_gadgeticonlink = input.bM("gadgeticonlink");
			string content_gadgetwidth = input.bM("gadgetwidth");
			string content_gadgetheight = input.bM("gadgetheight");
			string content_gadgetdisplay = input.bM("gadgetdisplay");
			string content_gadgetpreferenceskey = input.bM("gadgetpreferenceskey");
			string content_gadgetpreferencesvalue = input.bM("gadgetpreferencesvalue");



			if (!StringHelper.wA(content_gadgettype)) {
				content_gadget.u("type", content_gadgettype);
			}
			if (!StringHelper.wA(content_gadgettitle)) {
				content_gadget.u("title", content_gadgettitle);
			}
			if (!StringHelper.wA(content_gadgetlink)) {
				content_gadget.u("link", content_gadgetlink);
			}
			if (!StringHelper.wA(content_gadgeticonlink)) {
				content_gadget.u("iconLink", content_gadgeticonlink);
			}
			if (!StringHelper.wA(content_gadgetwidth)) {
				content_gadget.u("width", content_gadgetwidth);
			}
			if (!StringHelper.wA(content_gadgetheight)) {
				content_gadget.u("height", content_gadgetheight);
			}
			if (!StringHelper.wA(content_gadgetdisplay)) {
				content_gadget.u("display", content_gadgetdisplay);
			}

			// "preferences" is attached only when gadgetpreferenceskey passes the StringHelper.wA
			// check, and the gadget object is attached below only if at least one of these eight
			// steps added a member.
			if (!StringHelper.wA(content_gadgetpreferenceskey)) {
				content_gadget_preferences.u(content_gadgetpreferenceskey, StringHelper.E(content_gadgetpreferencesvalue, ""));
				content_gadget.u("preferences", content_gadget_preferences);
			}

			if (content_gadget.u() > 0) {
				collGA.u("gadget", content_gadget);
			}


			string content_guestscaninviteothers = input.bM("guestscaninviteothers");
			if (!StringHelper.wA(content_guestscaninviteothers)) {
				collGA.u("guestsCanInviteOthers", StringHelper.wK(StringHelper.i(content_guestscaninviteothers, false)).ToLower());
			}

			string content_guestscanseeotherguests = input.bM("guestscanseeotherguests");
			if (!StringHelper.wA(content_guestscanseeotherguests)) {
				collGA.u("guestsCanSeeOtherGuests", StringHelper.wK(StringHelper.i(content_guestscanseeotherguests, false)).ToLower());
			}

			string content_location = input.bM("location");
			if (!StringHelper.wA(content_location)) {
				collGA.u("location", content_location);
			}


			// originalStartTime follows the same three-part pattern as start and end, with the
			// originalstarttime inputs.
			JsonObject content_originalstarttime = new JsonObject();

			string content_originalstarttimedate = input.bM("originalstarttimedate");

			string content_originalstarttimedatetime = input.bM("originalstarttimedatetime");

			string content_originalstarttimetimezone = input.bM("originalstarttimetimezone");

			if (!StringHelper.wA(content_originalstarttimedate)) {
				content_originalstarttime.u("date", content_originalstarttimedate);
			}

			if (!StringHelper.wA(content_originalstarttimedatetime)) {
				content_originalstarttime.u("dateTime", content_originalstarttimedatetime);
			}

			if (!StringHelper.wA(content_originalstarttimetimezone)) {
				content_originalstarttime.u("timeZone", content_originalstarttimetimezone);
			}


			if (content_originalstarttime.u() > 0) {
				collGA.u("originalStartTime", content_originalstarttime);
			}

			// Every recurrence entry from index 0 to the count is added, with no StringHelper.wA
			// filter, so the array keeps whatever strings are read at each index.
			int content_recurrence = input.bS("recurrence");
			JsonArray content_recurrence_val = new JsonArray();
			for (int i = 0; i < content_recurrence; i++) {

				string content_recurrence_val_val = input.aZ("recurrence", i);

				content_recurrence_val.Add(content_recurrence_val_val);
			}

			if (content_recurrence_val.Q() > 0) {
				collGA.u("recurrence", content_recurrence_val);
			}

			// sequence, like minutes, is sent as the input string.
			string content_sequence = input.bM("sequence");
			if (!StringHelper.wA(content_sequence)) {
				collGA.u("sequence", content_sequence);
			}

			string content_status = input.bM("status");
			if (!StringHelper.wA(content_status)) {
				collGA.u("status", content_status);
			}

			string content_summary = input.bM("summary");
			if (!StringHelper.wA(content_summary)) {
				collGA.u("summary", content_summary);
			}

			string content_transparency = input.bM("transparency");
			if (!StringHelper.wA(content_transparency)) {
				collGA.u("transparency", content_transparency);
			}

			string content_visibility = input.bM("visibility");
			if (!StringHelper.wA(content_visibility)) {
				collGA.u("visibility", content_visibility);
			}


			// The body text is produced from the completed collGA only after every optional member
			// has been decided.
			string requestBody = n(collGA);
			// response starts as an empty string so that it has a value on every path that reaches
			// the parsing below.
			string response = "";

			try {
				// The request call takes ApiConstants.O, the body, h, the assembled URL with its
				// query string, and the "application/json" content type.
				response = u(ApiConstants.O, requestBody, h, url, "application/json");
			} catch (ApiException ex) {
				if (!StringHelper.wA(response)) {
					throw new ApiResponseException(response);
				}

				J(ex);
			}

			// A fresh JsonNavigator is assigned to the cws field on each call, so nothing from a
			// previous update carries into this walk.
			cws = new JsonNavigator();

			cws.G(true);

			cws.X("CacheContent=true");

			cws.X("ReturnRawString=false");

			cws.r(response);

			// Top-level entries of the response are visited by index i. B(i) supplies the name
			// rse, which selects one of the branches below, and c(i) supplies rseValue, which is
			// used only by the plain fallback.
			cws.D("/json");


			for (int i = 0; i < cws.D(); i++) {

				string rse = cws.B(i);
				string rseValue = cws.c(i);

				// For these five objects, each child name is appended directly to the parent name.
				// For example, a child dateTime under start is written to input as
				// "startdateTime".
				if (rse.Equals("creator") || rse.Equals("organizer") || rse.Equals("start") || rse.Equals("end") || rse.Equals("originalStartTime")) {
					// The bracket index is i + 1 while the loop counter starts at 0, so the first
					// entry, i = 0, is addressed as "/json/[1]".
					cws.D("/json/[" + (i + 1) + "]");

					for (int j = 0; j < cws.D(); j++) {

						string rse_childrse = cws.B(j);
						string rse_childrseValue = cws.c(j);

						input.Pe(rse + rse_childrse, rse_childrseValue);

					}

					// Every path passed to cws.D inside a branch is followed by a matching "..".
					// Later relative paths such as "./[n]" are issued only after that step.
					cws.D("..");
				} else if (rse.Equals("recurrence")) {
					cws.D("/json/[" + (i + 1) + "]");

					for (int j = 0; j < cws.D(); j++) {

						string rseValue_childrseValue = cws.c(j);

						// Every recurrence line is written under the same key, "recurrence#", once
						// per element of the array.
						input.Pe(rse + "#", rseValue_childrseValue);

					}

					cws.D("..");
				} else if (rse.Equals("attendees")) {
					cws.D("/json/[" + (i + 1) + "]");

					for (int j = 0; j < cws.D(); j++) {

						// Attendees form an array of objects, so a second level is entered for
						// each element j + 1, and each of that element's fields is written
						// separately.
						cws.D("./[" + (j + 1) + "]");

						for (int k = 0; k < cws.D(); k++) {

							string rse_childrse = cws.B(k);
							string rse_childrseValue = cws.c(k);

							// The key is the parent name, then the field name, then "#". For
							// example, an attendee's email field becomes "attendeesemail#", which
							// is the repeated name listed in the description.
							input.Pe(rse + rse_childrse + "#", rse_childrseValue);

						}

						cws.D("..");
					}

					cws.D("..");
				} else if (rse.Equals("extendedProperties")) {
					cws.D("/json/[" + (i + 1) + "]");

					// Children here are "private" and "shared". Each of their members writes two
					// keys: one holds the member's name and the other holds its value.
					for (int j = 0; j < cws.D(); j++) {

						string rse_childrse = cws.B(j);

						cws.D("./[" + (j + 1) + "]");

						for (int k = 0; k < cws.D(); k++) {

							string rse_childrse_childrse = cws.B(k);
							string rse_childrse_childrseValue = cws.c(k);

							// With several members under the same child, the same two keys, such
							// as "extendedPropertiesprivatekey" and
							// "extendedPropertiesprivatevalue", are written once per member.
							input.Pe(rse + rse_childrse + "key", rse_childrse_childrse);
							input.Pe(rse + rse_childrse + "value", rse_childrse_childrseValue);

						}

						cws.D("..");
					}

					cws.D("..");
				} else if (rse.Equals("gadget")) {
					cws.D("/json/[" + (i + 1) + "]");

					for (int j = 0; j < cws.D(); j++) {

						string rse_childrse = cws.B(j);
						string rse_childrseValue = cws.c(j);

						// Within the gadget object, only "preferences" is descended into. Every
						// other child is written as "gadget" followed by the child name.
						if (rse_childrse.Equals("preferences")) {
							cws.D("./preferences");

							for (int k = 0; k < cws.D(); k++) {

								string rse_childrse_childrse = cws.B(k);
								string rse_childrse_childrseValue = cws.c(k);


								// Preferences are flattened the same way as extended properties,
								// into "gadgetpreferenceskey" and "gadgetpreferencesvalue" for
								// each member.
								input.Pe(rse + rse_childrse + "key", rse_childrse_childrse);
								input.Pe(rse + rse_childrse + "value", rse_childrse_childrseValue);

							}

							cws.D("..");
						} else {
							input.Pe(rse + rse_childrse, rse_childrseValue);
						}
					}

					cws.D("..");
				} else if (rse.Equals("reminders")) {
					cws.D("/json/[" + (i + 1) + "]");

					for (int j = 0; j < cws.D(); j++) {

						string rse_childrse = cws.B(j);
						string rse_childrseValue = cws.c(j);

						// Only "overrides" is descended into. Other reminder children, such as
						// useDefault, are written as "reminders" followed by the child name.
						if (rse_childrse.Equals("overrides")) {
							cws.D("./overrides");

							// This loop counts from 1 up to and including cws.D() and uses k
							// directly as the bracket index. The other branches count from 0 and
							// add 1, so both forms address elements 1 through n.
							for (int k = 1; k <= cws.D(); k++) {

								cws.D("./[" + k + "]");

								for (int l = 0; l < cws.D(); l++) {

									string rse_childrse_childrse = cws.B(l);
									string rse_childrse_childrseValue = cws.c(l);

									// Each override field becomes "remindersoverrides" followed by
									// the field name and "#". For example, method becomes
									// "remindersoverridesmethod#".
									input.Pe(rse + rse_childrse + rse_childrse_childrse + "#", rse_childrse_childrseValue);

								}

								cws.D("..");
							}

							cws.D("..");
						} else {
							input.Pe(rse + rse_childrse, rse_childrseValue);
						}
					}

					cws.D("..");
				} else {
					// Any other top-level name, such as id, kind or status, is written under its
					// own name with the value taken from c(i).
					input.Pe(rse, rseValue);
				}
			}

			// Ph runs once, after all the response fields have been written to input, and its text
			// includes the event id.
			input.Ph("Update event " + id, null);

		}

		/// <summary>
		/// The returned markup opens with the seven ApiConstants fragments and then lists each
		/// input and output name, with required=true marked only on calendarid and id. Names that
		/// end in "#" are the ones UpdateEvent reads in indexed loops or writes once per element
		/// (the attendees, reminder overrides and recurrence fields), while the rest are single
		/// values. Apostrophes inside desc are written as &amp;apos; because each desc value is
		/// enclosed in single quotes.
		/// </summary>
		public string GetInterfaceDescription() {
			TextBuilder d = new TextBuilder();
			d.Wg("<rsb:info desc='Update an event.'>");
			d.Wg(ApiConstants.s);
			d.Wg(ApiConstants.x);
			d.Wg(ApiConstants.J);
			d.Wg(ApiConstants.i);
			d.Wg(ApiConstants.cwn);
			d.Wg(ApiConstants.G);
			d.Wg(ApiConstants.C);
			d.Wg("<input name=calendarid desc='Calendar identifier of the source calendar where the event currently is on.' required=true />");
			d.Wg("<input name=id desc='The event identifier.' required=true />");
			d.Wg("<input name=sendnotifications desc='Whether to send notifications about the change of the event&apos;s organizer. The default is False.' />");
			d.Wg("<input name=attendeesemail# desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			d.Wg("<input name=attendeesadditionalguests# desc='Number of additional guests.'/>");
			d.Wg("<input name=attendeescomment# desc='The attendee&apos;s response comment.'/>");
			d.Wg("<input name=attendeesdisplayname# desc='The attendee&apos;s name, if available.'/>");
			d.Wg("<input name=attendeesoptional# desc='Whether this is an optional attendee.' />");
			d.Wg("<input name=attendeesresponsestatus# desc='The attendee&apos;s response status.' values='needsAction,declined,tentative,accepted'/>");
			d.Wg("<input name=enddate desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			d.Wg("<input name=enddatetime desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			d.Wg("<input name=endtimezone desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			d.Wg("<input name=startdate desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			d.Wg("<input name=startdatetime desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			d.Wg("<input name=starttimezone desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			d.Wg("<input name=remindersusedefault desc='Whether the default reminders of the calendar apply to the event.' />");
			d.Wg("<input name=remindersoverridesmethod# desc='The method used by this reminder.' values='email,sms,popup'/>");
			d.Wg("<input name=remindersoverridesminutes# desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
			d.Wg("<input name=anyonecanaddself desc='Whether anyone can invite themselves to the event. The default is False.' />");
			d.Wg("<input name=colorid desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
			d.Wg("<input name=description desc='Description of the event.'/>");
			d.Wg("<input name=extendedpropertiesprivatekey desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			d.Wg("<input name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			d.Wg("<input name=extendedpropertiessharedkey desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			d.Wg("<input name=extendedpropertiessharedvalue desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			d.Wg("<input name=gadgettype desc='The gadget&apos;s type.'/>");
			d.Wg("<input name=gadgettitle desc='The gadget&apos;s title.'/>");
			d.Wg("<input name=gadgetlink desc='The gadget&apos;s URL.'/>");
			d.Wg("<input name=gadgeticonlink desc='The gadget&apos;s icon URL.'/>");
			d.Wg("<input name=gadgetwidth desc='The gadget&apos;s width in pixels.'/>");
			d.Wg("<input name=gadgetheight desc='The gadget&apos;s height in pixels.'/>");
			d.Wg("<input name=gadgetdisplay desc='The gadget&apos;s display mode.'/>");
			d.Wg("<input name=gadgetpreferenceskey desc='Preferences key.'/>");
			d.Wg("<input name=gadgetpreferencesvalue desc='Preferences value.'/>");
			d.Wg("<input name=guestscaninviteothers desc='Whether attendees other than the organizer can invite others to the event. The default is False.'/>");
			d.Wg("<input name=guestscanseeotherguests desc='Whether attendees other than the organizer can see who the event&apos;s attendees are. The default is False.'/>");
			d.Wg("<input name=location desc='Geographic location of the event as free-form text.'/>");
			d.Wg("<input name=originalstarttimedate desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			d.Wg("<input name=originalstarttimedatetime desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			d.Wg("<input name=originalstarttimetimezone desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			d.Wg("<input name=recurrence# desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			d.Wg("<input name=sequence desc='Sequence number as per iCalendar.'/>");
			d.Wg("<input name=status desc='Status of the event.' values='confirmed,tentative,cancelled'/>");
			d.Wg("<input name=summary desc='Title of the event.'/>");
			d.Wg("<input name=transparency desc='Whether the event blocks time on the calendar.' values='opaque,transparent'/>");
			d.Wg("<input name=visibility desc='Visibility of the event.' values='default,public,private,confidential'/>");
			// The output names listed from here mirror the keys that UpdateEvent writes into
			// input, with the nested ones given in their concatenated and flattened form.
			d.Wg("<output name=kind desc='Type of the resource (\"calendar#event\").'/>");
			d.Wg("<output name=etag desc='ETag of the resource.'/>");
			d.Wg("<output name=id desc='Identifier of the event.'/>");
			d.Wg("<output name=status desc='Status of the event.'/>");
			d.Wg("<output name=htmllink desc='An absolute link to this event in the Google Calendar Web UI.'/>");
			d.Wg("<output name=created desc='Creation time of the event (as a RFC 3339 timestamp).'/>");
			d.Wg("<output name=updated desc='Last modification time of the event (as a RFC 3339 timestamp).'/>");
			d.Wg("<output name=summary desc='Title of the event.'/>");
			d.Wg("<output name=description desc='Description of the event.'/>");
			d.Wg("<output name=location desc='Geographic location of the event as free-form text.'/>");
			d.Wg("<output name=colorid desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
			d.Wg("<output name=creatoremail desc='The creator&apos;s email address, if available.'/>");
			d.Wg("<output name=creatordisplayname desc='The creator&apos;s name, if available.'/>");
			d.Wg("<output name=organizeremail desc='The organizer&apos;s email address, if available.'/>");
			d.Wg("<output name=organizerdisplayname desc='The organizer&apos;s name, if available.'/>");
			d.Wg("<output name=startdate desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			d.Wg("<output name=startdatetime desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			d.Wg("<output name=starttimezone desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			d.Wg("<output name=enddate desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			d.Wg("<output name=enddatetime desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			d.Wg("<output name=endtimezone desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			d.Wg("<output name=recurrence# desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			d.Wg("<output name=recurringeventid desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
			d.Wg("<output name=originalstarttimedate desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			d.Wg("<output name=originalstarttimedatetime desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			d.Wg("<output name=originalstarttimetimezone desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			d.Wg("<output name=transparency desc='Whether the event blocks time on the calendar.'/>");
			d.Wg("<output name=visibility desc='Visibility of the event.'/>");
			d.Wg("<output name=icaluid desc='Event ID in the iCalendar format.'/>");
			d.Wg("<output name=sequence desc='Sequence number as per iCalendar.'/>");
			d.Wg("<output name=attendeesemail# desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			d.Wg("<output name=attendeesdisplayname# desc='The attendee&apos;s name, if available.'/>");
			d.Wg("<output name=attendeesorganizer# desc='Whether the attendee is the organizer of the event.'/>");
			d.Wg("<output name=attendeesself# desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
			d.Wg("<output name=attendeesresource# desc='Whether the attendee is a resource.'/>");
			d.Wg("<output name=attendeesoptional# desc='Whether this is an optional attendee.'/>");
			d.Wg("<output name=attendeesresponsestatus# desc='The attendee&apos;s response status.'/>");
			d.Wg("<output name=attendeescomment# desc='The attendee&apos;s response comment.'/>");
			d.Wg("<output name=attendeesadditionalguests# desc='Number of additional guests.'/>");
			d.Wg("<output name=attendeesomitted desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");
			d.Wg("<output name=extendedpropertiesprivatekey desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			d.Wg("<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			d.Wg("<output name=extendedpropertiessharedkey desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			d.Wg("<output name=extendedpropertiessharedvalue desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			d.Wg("<output name=gadgettype desc='The gadget&apos;s type.'/>");
			d.Wg("<output name=gadgettitle desc='The gadget&apos;s title.'/>");
			d.Wg("<output name=gadgetlink desc='The gadget&apos;s URL.'/>");
			d.Wg("<output name=gadgeticonlink desc='The gadget&apos;s icon URL.'/>");
			d.Wg("<output name=gadgetwidth desc='The gadget&apos;s width in pixels.'/>");
			d.Wg("<output name=gadgetheight desc='The gadget&apos;s height in pixels.'/>");
			d.Wg("<output name=gadgetdisplay desc='The gadget&apos;s display mode.'/>");
			d.Wg("<output name=gadgetpreferenceskey desc='Preferences.'/>");
			d.Wg("<output name=gadgetpreferencesvalue desc='Preferences.'/>");
			d.Wg("<output name=anyonecanaddself desc='Whether anyone can invite themselves to the event.'/>");
			d.Wg("<output name=guestscaninviteothers desc='Whether attendees other than the organizer can invite others to the event.'/>");
			d.Wg("<output name=guestscanseeotherguests desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");
			d.Wg("<output name=privatecopy desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");
			d.Wg("<output name=remindersusedefault desc='Whether the default reminders of the calendar apply to the event.'/>");
			d.Wg("<output name=remindersoverridesmethod# desc='The method used by this reminder.'/>");
			d.Wg("<output name=remindersoverridesminutes# desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
			// The closing tag must stay last, after every input and output element, because all of
			// the fragments are appended in order to a single TextBuilder.
			d.Wg("</rsb:info>");

			return d.ToString();
		}
	}
}
