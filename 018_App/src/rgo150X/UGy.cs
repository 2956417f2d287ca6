/*
 * Updates one calendar event. Yr reads named inputs from the oti context and builds a request URL
 * from the calendar and event identifiers plus a query string. It then assembles a body object
 * from the optional inputs and sends it with the content type "application/json". Finally it walks
 * the returned document and writes each top-level field, and flattened children of nested ones,
 * back to the context. Nested objects and lists go into the body only when their size check is
 * above zero, so omitted inputs leave those fields out of the request. YG returns a fixed rsb:info
 * descriptor whose input names are the context keys Yr reads and whose output names correspond to
 * the keys it writes; names ending in '#' are the indexed, repeating values.
 */
using System;
using System.Collections.Generic;
namespace rgo150X
{
	/// <summary>
	/// Besides the context parameter, Yr touches two members of this class: R, set from the context
	/// on entry, and G, replaced with a new fD once the send step has been passed.
	/// </summary>
	class UGy : UUz, QU
	{
		/// <summary>
		/// Runs the update in a fixed order: set R, the oaa.Q/XJ step, read the identifiers, get
		/// the authorization, build the URL and query, build the body, send, then copy the reply
		/// into the context. The body is serialised by this.T only after every field has been
		/// considered, so a new input must be added before that call.
		/// </summary>
		public void Yr(oti context) {
			this.R = context;
			// XJ receives the context, with null as its second argument, only when oaa.Q() returns
			// false, and this happens before any input is read.
			if (!oaa.Q())
			{
				oaa.XJ(context, null);
			}
			// Both identifiers are read first because they feed the URL path and the query string;
			// the event id also goes into the body and into the final message passed to lV.
			string calendarId = context.ND("calendarid");
			string eventId = context.ND("id");
			// When oaa.EP returns true for calendarId, the result of UGS.p with code
			// 'EventUpdateException' is thrown and no request is built or sent.
			if (oaa.EP(calendarId))
			{
				throw UGS.p("EventUpdateException", "The Id and CalendarId must be specified.");
			}
			// The result of this.U with UUz.v is kept as authorization and passed unchanged to the
			// send call further down.
			string authorization = this.U(context, UUz.v);
			// Path segments go through oaa.EK, unlike the query values below; with calendarId 'c1'
			// and eventId 'e9', and if EK leaves them unchanged, the URL ends in '/c1/events/e9'.
			string url = UUz.d + "/" + oaa.EK(calendarId) + "/events/" + oaa.EK(eventId);
			// This first oiQ holds only query parameters; it is replaced by a fresh object once
			// the query string is built, so none of these entries reach the body.
			oiQ fields = new oiQ();
			fields.K("calendarId", calendarId);
			fields.K("eventId", eventId);
			// The text of sendnotifications passes through oaa.A with false as the second
			// argument, then oaa.Ev, then ToLower, so a value rendered as 'True' would be sent as
			// 'true'.
			string sendNotifications = context.ND("sendnotifications");
			if (!oaa.EP(sendNotifications))
			{
				fields.K("sendNotifications", oaa.Ev(oaa.A(sendNotifications, false)).ToLower());
			}
			oyD query = new oyD();
			// Keys are visited through the enumeration from fields.d() using Nm and NP, so the
			// query order follows that enumeration rather than the order of the K calls.
			oiC keys = fields.d();
			while (keys.Nm())
			{
				string key = (string)keys.NP();
				string value = (string)fields.K(key);
				// When query.T() is 0 the separator is '?', otherwise '&'; if T() is non-zero
				// after the first append, entries calendarId=c1 and eventId=e9 give
				// '?calendarId=c1&eventId=e9'.
				if (query.T() == 0)
				{
					query.fS("?");
				}
				else
				{
					query.fS("&");
				}
				// Keys and values are appended exactly as stored, with no call through oaa.EK as
				// the path segments had.
				query.fS(key).fS("=").fS(value);
			}
			url += query.ToString();
			// From here fields is the request body, and 'id' is always put in it, whatever other
			// inputs are given.
			fields = new oiQ();
			fields.K("id", eventId);
			oil attendees = new oil();
			// The attendee count comes from the attendeesemail entries alone. The other attendee
			// lists are read at the same index, so their entries past that count are never read.
			int attendeeCount = context.Nb("attendeesemail");
			for (int i = 0; i < attendeeCount; i++)
			{
				string email = context.cz("attendeesemail", i);
				string additionalGuests = context.cz("attendeesadditionalguests", i);
				string comment = context.cz("attendeescomment", i);
				string displayName = context.cz("attendeesdisplayname", i);
				string optional = context.cz("attendeesoptional", i);
				string responseStatus = context.cz("attendeesresponsestatus", i);
				oiQ attendee = new oiQ();
				if (!oaa.EP(email))
				{
					attendee.K("email", email);
				}
				if (!oaa.EP(additionalGuests))
				{
					attendee.K("additionalGuests", additionalGuests);
				}
				if (!oaa.EP(comment))
				{
					attendee.K("comment", comment);
				}
				if (!oaa.EP(displayName))
				{
					attendee.K("displayName", displayName);
				}
				if (!oaa.EP(optional))
				{
					// Like remindersusedefault, and unlike the other flags, optional is converted
					// with true as the second argument to oaa.A.
					attendee.K("optional", oaa.Ev(oaa.A(optional, true)).ToLower());
				}
				if (!oaa.EP(responseStatus))
				{
					attendee.K("responseStatus", responseStatus);
				}
				// The attendee object is added even when none of its six values passed the checks,
				// so a count of 2 always yields two list entries.
				attendees.Add(attendee);
			}
			// The list goes into the body only when I() is above zero, so with no attendeesemail
			// entries no 'attendees' key is sent.
			if (attendees.I() > 0)
			{
				fields.K("attendees", attendees);
			}
			string endDate = context.ND("enddate");
			string endDateTime = context.ND("enddatetime");
			string endTimeZone = context.ND("endtimezone");
			// end, start and originalStartTime follow one pattern: up to three parts (date,
			// dateTime, timeZone) are gathered in their own oiQ, which joins the body only when
			// its p() is above zero. Nothing here stops both date and dateTime from being given.
			oiQ end = new oiQ();
			if (!oaa.EP(endDate))
			{
				end.K("date", endDate);
			}
			if (!oaa.EP(endDateTime))
			{
				end.K("dateTime", endDateTime);
			}
			if (!oaa.EP(endTimeZone))
			{
				end.K("timeZone", endTimeZone);
			}
			if (end.p() > 0)
			{
				fields.K("end", end);
			}
			string startDate = context.ND("startdate");
			string startDateTime = context.ND("startdatetime");
			string startTimeZone = context.ND("starttimezone");
			oiQ start = new oiQ();
			if (!oaa.EP(startDate))
			{
				start.K("date", startDate);
			}
			if (!oaa.EP(startDateTime))
			{
				start.K("dateTime", startDateTime);
			}
			if (!oaa.EP(startTimeZone))
			{
				start.K("timeZone", startTimeZone);
			}
			if (start.p() > 0)
			{
				fields.K("start", start);
			}
			// reminders combines a scalar useDefault with an overrides list. The list joins
			// reminders, and reminders joins the body, each only when its own size check is above
			// zero.
			oiQ reminders = new oiQ();
			oil overrides = new oil();
			string useDefault = context.ND("remindersusedefault");
			if (!oaa.EP(useDefault))
			{
				reminders.K("useDefault", oaa.Ev(oaa.A(useDefault, true)).ToLower());
			}
			// The override count comes from remindersoverridesmethod, and minutes are read at the
			// same index, so a minutes entry past that count is ignored.
			int overrideCount = context.Nb("remindersoverridesmethod");
			for (int i = 0; i < overrideCount; i++)
			{
				string method = context.cz("remindersoverridesmethod", i);
				string minutes = context.cz("remindersoverridesminutes", i);
				oiQ reminderOverride = new oiQ();
				if (!oaa.EP(method))
				{
					reminderOverride.K("method", method);
				}
				if (!oaa.EP(minutes))
				{
					reminderOverride.K("minutes", minutes);
				}
				// As with attendees, an override object is added even if both its method and
				// minutes were skipped.
				overrides.Add(reminderOverride);
			}
			if (overrides.I() > 0)
			{
				reminders.K("overrides", overrides);
			}
			if (reminders.p() > 0)
			{
				fields.K("reminders", reminders);
			}
			string anyoneCanAddSelf = context.ND("anyonecanaddself");
			if (!oaa.EP(anyoneCanAddSelf))
			{
				fields.K("anyoneCanAddSelf", oaa.Ev(oaa.A(anyoneCanAddSelf, false)).ToLower());
			}
			string colorId = context.ND("colorid");
			if (!oaa.EP(colorId))
			{
				fields.K("colorId", colorId);
			}
			string description = context.ND("description");
			if (!oaa.EP(description))
			{
				fields.K("description", description);
			}
			// Each of private and shared carries at most one key/value pair per call. The value
			// goes through oaa.Xf with "" as its second argument. The sub-object joins
			// extendedProperties only when its key passed the check, so a value given without a
			// key is dropped.
			oiQ extendedProperties = new oiQ();
			string privateKey = context.ND("extendedpropertiesprivatekey");
			string privateValue = context.ND("extendedpropertiesprivatevalue");
			string sharedKey = context.ND("extendedpropertiessharedkey");
			string sharedValue = context.ND("extendedpropertiessharedvalue");
			oiQ privateProperties = new oiQ();
			if (!oaa.EP(privateKey))
			{
				privateProperties.K(privateKey, oaa.Xf(privateValue, ""));
				extendedProperties.K("private", privateProperties);
			}
			oiQ sharedProperties = new oiQ();
			if (!oaa.EP(sharedKey))
			{
				sharedProperties.K(sharedKey, oaa.Xf(sharedValue, ""));
				extendedProperties.K("shared", sharedProperties);
			}
			if (extendedProperties.p() > 0)
			{
				fields.K("extendedProperties", extendedProperties);
			}
			// The gadget has seven optional scalars plus one preferences pair built like the
			// extended properties; it joins the body only when p() on it is above zero.
			oiQ gadget = new oiQ();
			string gadgetType = context.ND("gadgettype");
			string gadgetTitle = context.ND("gadgettitle");
			string gadgetLink = context.ND("gadgetlink");
			string gadgetIconLink = context.ND("gadgeticonlink");
			string gadgetWidth = context.ND("gadgetwidth");
			string gadgetHeight = context.ND("gadgetheight");
			string gadgetDisplay = context.ND("gadgetdisplay");
			string preferenceKey = context.ND("gadgetpreferenceskey");
			string preferenceValue = context.ND("gadgetpreferencesvalue");
			if (!oaa.EP(gadgetType))
			{
				gadget.K("type", gadgetType);
			}
			if (!oaa.EP(gadgetTitle))
			{
				gadget.K("title", gadgetTitle);
			}
			if (!oaa.EP(gadgetLink))
			{
				gadget.K("link", gadgetLink);
			}
			if (!oaa.EP(gadgetIconLink))
			{
				gadget.K("iconLink", gadgetIconLink);
			}
			if (!oaa.EP(gadgetWidth))
			{
				gadget.K("width", gadgetWidth);
			}
			if (!oaa.EP(gadgetHeight))
			{
				gadget.K("height", gadgetHeight);
			}
			if (!oaa.EP(gadgetDisplay))
			{
				gadget.K("display", gadgetDisplay);
			}
			oiQ preferences = new oiQ();
			if (!oaa.EP(preferenceKey))
			{
				preferences.K(preferenceKey, oaa.Xf(preferenceValue, ""));
				gadget.K("preferences", preferences);
			}
			if (gadget.p() > 0)
			{
				fields.K("gadget", gadget);
			}
			string guestsCanInviteOthers = context.ND("guestscaninviteothers");
			if (!oaa.EP(guestsCanInviteOthers))
			{
				fields.K("guestsCanInviteOthers", oaa.Ev(oaa.A(guestsCanInviteOthers, false)).ToLower());
			}
			string guestsCanSeeOtherGuests = context.ND("guestscanseeotherguests");
			if (!oaa.EP(guestsCanSeeOtherGuests))
			{
				fields.K("guestsCanSeeOtherGuests", oaa.Ev(oaa.A(guestsCanSeeOtherGuests, false)).ToLower());
			}
			string location = context.ND("location");
			if (!oaa.EP(location))
			{
				fields.K("location", location);
			}
			string originalStartDate = context.ND("originalstarttimedate");
			string originalStartDateTime = context.ND("originalstarttimedatetime");
			string originalStartTimeZone = context.ND("originalstarttimetimezone");
			oiQ originalStart = new oiQ();
			if (!oaa.EP(originalStartDate))
			{
				originalStart.K("date", originalStartDate);
			}
			if (!oaa.EP(originalStartDateTime))
			{
				originalStart.K("dateTime", originalStartDateTime);
			}
			if (!oaa.EP(originalStartTimeZone))
			{
				originalStart.K("timeZone", originalStartTimeZone);
			}
			if (originalStart.p() > 0)
			{
				fields.K("originalStartTime", originalStart);
			}
			// Recurrence lines have no oaa.EP check, so every indexed value up to the count is
			// added as given.
			int recurrenceCount = context.Nb("recurrence");
			oil recurrence = new oil();
			for (int i = 0; i < recurrenceCount; i++)
			{
				string rule = context.cz("recurrence", i);
				recurrence.Add(rule);
			}
			if (recurrence.I() > 0)
			{
				fields.K("recurrence", recurrence);
			}
			string sequence = context.ND("sequence");
			if (!oaa.EP(sequence))
			{
				fields.K("sequence", sequence);
			}
			string status = context.ND("status");
			if (!oaa.EP(status))
			{
				fields.K("status", status);
			}
			string summary = context.ND("summary");
			if (!oaa.EP(summary))
			{
				fields.K("summary", summary);
			}
			string transparency = context.ND("transparency");
			if (!oaa.EP(transparency))
			{
				fields.K("transparency", transparency);
			}
			string visibility = context.ND("visibility");
			if (!oaa.EP(visibility))
			{
				fields.K("visibility", visibility);
			}
			// The body is serialised here, so a field added to fields after this call would not be
			// sent.
			string body = this.T(fields);
			string response = "";
			// response starts as "" and changes only if the send call returns; that call gets
			// UUp.M, the body, the authorization, the built URL and the JSON content type.
			try
			{
				response = this.U(UUp.M, body, authorization, url, "application/json");
			}
			catch (ota error)
			{
				if (!oaa.EP(response))
				{
					throw new oai(response);
				}
				this.B(error);
			}
			// A new fD replaces G on each call, so nothing from an earlier reply carries over. The
			// two option strings and the response text are passed to it before '/json' is
			// selected.
			this.G = new fD();
			this.G.R(true);
			this.G.U("CacheContent=true");
			this.G.U("ReturnRawString=false");
			this.G.T(response);
			this.G.I("/json");
			// Top-level fields are walked by a zero-based position, but the nested branches select
			// '/json/[index + 1]', so position 0 maps to '[1]'.
			for (int index = 0; index < this.G.U(); index++)
			{
				string field = this.G.A(index);
				string fieldValue = this.G.W(index);
				// These five objects are flattened by joining parent and child names with no
				// separator: 'dateTime' under 'start' is written as 'startdateTime', and 'email'
				// under 'creator' as 'creatoremail'.
				if (field.Equals("creator") || field.Equals("organizer") || field.Equals("start") || field.Equals("end") || field.Equals("originalStartTime"))
				{
					this.G.I("/json/[" + (index + 1) + "]");
					for (int j = 0; j < this.G.U(); j++)
					{
						string child = this.G.A(j);
						string childValue = this.G.W(j);
						context.lG(field + child, childValue);
					}
					// Every descent into '/json/[n]', './[n]' or a named child is followed by an
					// I("..") call, and each branch has as many of these calls as levels it
					// entered. A new nested level needs its own matching call.
					this.G.I("..");
				}
				else if (field.Equals("recurrence"))
				{
					// Every array item is written to the same key, 'recurrence#', once per item;
					// the '#' suffix matches the repeating recurrence# entry listed by YG.
					this.G.I("/json/[" + (index + 1) + "]");
					for (int j = 0; j < this.G.U(); j++)
					{
						string childValue = this.G.W(j);
						context.lG("recurrence#", childValue);
					}
					this.G.I("..");
				}
				else if (field.Equals("attendees"))
				{
					// Attendees are two levels deep: each item './[j + 1]' is entered and its
					// children are written as 'attendees' + child + '#', e.g. 'attendeesemail#'
					// once for every attendee.
					this.G.I("/json/[" + (index + 1) + "]");
					for (int j = 0; j < this.G.U(); j++)
					{
						this.G.I("./[" + (j + 1) + "]");
						for (int k = 0; k < this.G.U(); k++)
						{
							string child = this.G.A(k);
							string childValue = this.G.W(k);
							context.lG(field + child + "#", childValue);
						}
						this.G.I("..");
					}
					this.G.I("..");
				}
				else if (field.Equals("extendedProperties"))
				{
					// Each child here, such as 'private' or 'shared', holds key/value pairs, and
					// each pair is written as two entries, e.g. 'extendedPropertiesprivatekey' and
					// 'extendedPropertiesprivatevalue'. Several pairs under one child write the
					// same two names again.
					this.G.I("/json/[" + (index + 1) + "]");
					for (int j = 0; j < this.G.U(); j++)
					{
						string child = this.G.A(j);
						this.G.I("./[" + (j + 1) + "]");
						for (int k = 0; k < this.G.U(); k++)
						{
							string subKey = this.G.A(k);
							string subValue = this.G.W(k);
							context.lG(field + child + "key", subKey);
							context.lG(field + child + "value", subValue);
						}
						this.G.I("..");
					}
					this.G.I("..");
				}
				else if (field.Equals("gadget"))
				{
					this.G.I("/json/[" + (index + 1) + "]");
					for (int j = 0; j < this.G.U(); j++)
					{
						string child = this.G.A(j);
						string childValue = this.G.W(j);
						// 'preferences' is entered by name rather than by position and flattened
						// into gadgetpreferences key and value entries; every other gadget child
						// is written as 'gadget' + child.
						if (child.Equals("preferences"))
						{
							this.G.I("./preferences");
							for (int k = 0; k < this.G.U(); k++)
							{
								string subKey = this.G.A(k);
								string subValue = this.G.W(k);
								context.lG(field + child + "key", subKey);
								context.lG(field + child + "value", subValue);
							}
							this.G.I("..");
						}
						else
						{
							context.lG(field + child, childValue);
						}
					}
					this.G.I("..");
				}
				else if (field.Equals("reminders"))
				{
					this.G.I("/json/[" + (index + 1) + "]");
					for (int j = 0; j < this.G.U(); j++)
					{
						string child = this.G.A(j);
						string childValue = this.G.W(j);
						if (child.Equals("overrides"))
						{
							this.G.I("./overrides");
							// This loop counts k from 1 up to and including U() and uses './[k]'
							// directly, unlike the other loops, which add 1 to a zero-based
							// counter. With two overrides it selects './[1]' and './[2]'.
							for (int k = 1; k <= this.G.U(); k++)
							{
								this.G.I("./[" + k + "]");
								for (int n = 0; n < this.G.U(); n++)
								{
									string subKey = this.G.A(n);
									string subValue = this.G.W(n);
									// Each override part is written as 'reminders' + 'overrides' +
									// part + '#', e.g. 'remindersoverridesminutes#' once per
									// override.
									context.lG(field + child + subKey + "#", subValue);
								}
								this.G.I("..");
							}
							this.G.I("..");
						}
						else
						{
							context.lG(field + child, childValue);
						}
					}
					this.G.I("..");
				}
				else
				{
					// Scalar top-level fields such as 'id', 'summary' or 'status' are written
					// under their own names, using the fieldValue read before the branch was
					// chosen.
					context.lG(field, fieldValue);
				}
			}
			// After the whole reply has been walked, this passes a message built from the event
			// id, e.g. 'Update event e9', with null as the second argument.
			context.lV("Update event " + eventId, null);
		}
		/// <summary>
		/// YG builds the descriptor from fixed text: the rsb:info opening tag, seven UUp members,
		/// the input entries, the output entries and the closing tag, in that order.
		/// </summary>
		public string YG() {
			oyD builder = new oyD();
			builder.fS("<rsb:info desc='Update an event.'>");
			builder.fS(UUp.W);
			builder.fS(UUp.x);
			builder.fS(UUp.czm);
			builder.fS(UUp.l);
			builder.fS(UUp.F);
			builder.fS(UUp.Y);
			builder.fS(UUp.j);

			// These input names are the context keys Yr reads; names ending in '#' are the indexed
			// ones read through Nb and cz, so a renamed key must change in both places.
			builder.fS("<input name=calendarid                      desc='Calendar identifier of the source calendar where the event currently is on.' required=true />");
			builder.fS("<input name=id                              desc='The event identifier.' required=true />");
			// Descriptions sit inside single-quoted attributes, so each apostrophe is written as
			// &apos; to avoid ending the attribute early.
			builder.fS("<input name=sendnotifications               desc='Whether to send notifications about the change of the event&apos;s organizer. The default is False.' />");
			builder.fS("<input name=attendeesemail#                 desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			builder.fS("<input name=attendeesadditionalguests#      desc='Number of additional guests.'/>");
			builder.fS("<input name=attendeescomment#               desc='The attendee&apos;s response comment.'/>");
			builder.fS("<input name=attendeesdisplayname#           desc='The attendee&apos;s name, if available.'/>");
			builder.fS("<input name=attendeesoptional#              desc='Whether this is an optional attendee.' />");
			builder.fS("<input name=attendeesresponsestatus#        desc='The attendee&apos;s response status.' values='needsAction,declined,tentative,accepted'/>");
			builder.fS("<input name=enddate                         desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			builder.fS("<input name=enddatetime                     desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			builder.fS("<input name=endtimezone                     desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			builder.fS("<input name=startdate                       desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			builder.fS("<input name=startdatetime                   desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			builder.fS("<input name=starttimezone                   desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			builder.fS("<input name=remindersusedefault             desc='Whether the default reminders of the calendar apply to the event.' />");
			builder.fS("<input name=remindersoverridesmethod#       desc='The method used by this reminder.' values='email,sms,popup'/>");
			builder.fS("<input name=remindersoverridesminutes#      desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
			builder.fS("<input name=anyonecanaddself                desc='Whether anyone can invite themselves to the event. The default is False.' />");
			builder.fS("<input name=colorid                         desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
			builder.fS("<input name=description                     desc='Description of the event.'/>");
			builder.fS("<input name=extendedpropertiesprivatekey    desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			builder.fS("<input name=extendedpropertiesprivatevalue  desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			builder.fS("<input name=extendedpropertiessharedkey     desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			builder.fS("<input name=extendedpropertiessharedvalue   desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			builder.fS("<input name=gadgettype                      desc='The gadget&apos;s type.'/>");
			builder.fS("<input name=gadgettitle                     desc='The gadget&apos;s title.'/>");
			builder.fS("<input name=gadgetlink                      desc='The gadget&apos;s URL.'/>");
			builder.fS("<input name=gadgeticonlink                  desc='The gadget&apos;s icon URL.'/>");
			builder.fS("<input name=gadgetwidth                     desc='The gadget&apos;s width in pixels.'/>");
			builder.fS("<input name=gadgetheight                    desc='The gadget&apos;s height in pixels.'/>");
			builder.fS("<input name=gadgetdisplay                   desc='The gadget&apos;s display mode.'/>");
			builder.fS("<input name=gadgetpreferenceskey            desc='Preferences key.'/>");
			builder.fS("<input name=gadgetpreferencesvalue          desc='Preferences value.'/>");
			builder.fS("<input name=guestscaninviteothers           desc='Whether attendees other than the organizer can invite others to the event. The default is False.'/>");
			builder.fS("<input name=guestscanseeotherguests         desc='Whether attendees other than the organizer can see who the event&apos;s attendees are. The default is False.'/>");
			builder.fS("<input name=location                        desc='Geographic location of the event as free-form text.'/>");
			builder.fS("<input name=originalstarttimedate           desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			builder.fS("<input name=originalstarttimedatetime       desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			builder.fS("<input name=originalstarttimetimezone       desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			builder.fS("<input name=recurrence#                     desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			builder.fS("<input name=sequence                        desc='Sequence number as per iCalendar.'/>");
			builder.fS("<input name=status                          desc='Status of the event.' values='confirmed,tentative,cancelled'/>");
			builder.fS("<input name=summary                         desc='Title of the event.'/>");
			builder.fS("<input name=transparency                    desc='Whether the event blocks time on the calendar.' values='opaque,transparent'/>");
			builder.fS("<input name=visibility                      desc='Visibility of the event.' values='default,public,private,confidential'/>");

			// Output names are lower-case forms of the keys Yr writes: a reply field written as
			// 'htmlLink' corresponds to htmllink, and 'startdateTime' to startdatetime.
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
			builder.fS("<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			builder.fS("<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
			builder.fS("<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			builder.fS("<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			builder.fS("<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			builder.fS("<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>");
			builder.fS("<output name=visibility                     desc='Visibility of the event.'/>");
			builder.fS("<output name=icaluid                        desc='Event ID in the iCalendar format.'/>");
			builder.fS("<output name=sequence                       desc='Sequence number as per iCalendar.'/>");
			// The repeating attendee outputs are the '#' keys written by the attendees branch of
			// Yr, one value per attendee.
			builder.fS("<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			builder.fS("<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>");
			builder.fS("<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>");
			builder.fS("<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
			builder.fS("<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>");
			builder.fS("<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>");
			builder.fS("<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>");
			builder.fS("<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>");
			builder.fS("<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>");
			builder.fS("<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");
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
			builder.fS("<output name=gadgetpreferenceskey           desc='Preferences.'/>");
			builder.fS("<output name=gadgetpreferencesvalue         desc='Preferences.'/>");
			builder.fS("<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>");
			builder.fS("<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>");
			builder.fS("<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");
			builder.fS("<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");
			builder.fS("<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>");
			builder.fS("<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>");
			builder.fS("<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>");

			// The closing tag must come last so that every input and output entry sits inside
			// rsb:info.
			builder.fS("</rsb:info>");
			string info = builder.ToString();
			return info;
		}
	}
}
