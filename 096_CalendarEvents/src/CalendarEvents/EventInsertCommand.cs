/*
 * Builds a create-event request for one calendar from the writer's named inputs, sends it as JSON,
 * and copies the event returned in the response onto the writer's outputs. InsertEvent first
 * checks the calendar id, then builds a query string from one key/value map and a nested payload
 * from more maps and lists. It checks end and start, serializes the payload, and posts it with
 * SendJsonRequest. It then walks the parsed response, flattening nested objects into outputs named
 * parent plus child and list entries into '#'-suffixed names. BuildInfoDocument returns a fixed
 * description of those inputs and outputs. InsertEvent sets the Context and jsonReader members on
 * every call.
 */
using System ;
using System . Collections ;
using System . Xml ;
using System . Data ;
using System . IO ;


namespace  CalendarEvents
{
	
	/// <summary>
	/// Implements ICommand. InsertEvent calls members that are used here but not declared in this
	/// class, such as GetAuthToken, CalendarsUrl, FormatTimestamp, SerializeJsonObject,
	/// SendJsonRequest, HandleError and MethodInsert, so they come from GoogleCalendarApiBase.
	/// </summary>
	internal class EventInsertCommand	: GoogleCalendarApiBase, ICommand
	{
		/// <summary>
		/// Runs in a fixed order: validate calendarid, fetch the auth query value, build the
		/// endpoint with its query string, assemble the payload (end and start are validated during
		/// assembly), send, then flatten the response into outputs and push one result. Any
		/// EventInsertException is thrown before the request is sent, so a failed validation never
		/// reaches the service.
		/// </summary>
		public 		void 		InsertEvent			( ContactWriter c )
		{			
			// Context is assigned before anything else, so it refers to this call's writer for the
			// rest of the method.
			Context				= c;
			
			string	googlecalendarid	= "";
			string	queryParams		= "";
			string	calendarRestEndpoint	= "";
			string	jsonString		= "";


			// Inputs are traced only when tracing is switched on, so the normal path skips the
			// extra work.
			if ( StringUtil2.IsTraceEnabled()) 
			{
				StringUtil2.TraceInputs( c, null );
			} // end if
			
			// An empty calendar id would leave an empty path segment in the endpoint, so the
			// method stops here with an EventInsertException instead.
			googlecalendarid 	= c	. GetInput		( "calendarid" 				);
			if		( StringUtil2.IsNullOrEmpty( googlecalendarid		) ) {
				throw ErrorFactory.Create("EventInsertException", "The CalendarId must be specified.");
			}

			// The returned value is not added to the URL. It is passed separately to
			// SendJsonRequest as that call's query-parameter argument.
			queryParams		= GetAuthToken	( c, CalendarServiceName	);

			// Only the calendar id is URL-encoded, because it goes into a path segment. For
			// calendar id abc the result is CalendarsUrl followed by /abc/events.
			calendarRestEndpoint = CalendarsUrl + "/" + StringUtil2.UrlEncode(googlecalendarid) + "/events";

			// Collects the query parameters. calendarId is always present, so the query string
			// built below is never empty.
			var dsParams = new ConnectionStringReader();

			dsParams.Put("calendarId", googlecalendarid);
			// sendnotifications is optional. When given, it goes through ParseBool with false as
			// the second argument, then BoolToString, then lowercasing, so the URL carries a
			// lowercase value such as true.
			var sendNotifications = c.GetInput("sendnotifications");
			if (!StringUtil2.IsNullOrEmpty(sendNotifications)) {
				dsParams.Put("sendNotifications", StringUtil2.BoolToString(StringUtil2.ParseBool(sendNotifications, false)).ToLower());
			}

			// XmlBuilder serves only as a string builder here; the text it gathers is a URL query,
			// not XML.
			var queryParamsSB = new XmlBuilder();

            
            
                // Each pair is joined as key=value. The first pair is prefixed with '?' and later
                // ones with '&'. For calendarId=abc and sendNotifications=true this gives
                // ?calendarId=abc&sendNotifications=true, with pairs in the order Keys() yields
                // them. Values are appended as they stand.
                KeyEnumerator keys = dsParams.Keys();
                while (keys.MoveNext()){
                    var key = (string)keys.Current();
                    var value = (string)dsParams.Get(key);
				// The builder starts empty for this call, so a length of zero marks the first
				// pair.
				if (queryParamsSB.Length() == 0) {
					queryParamsSB.Append("?");
				} else {
					queryParamsSB.Append("&");
				}
				queryParamsSB.Append(key).Append("=").Append(value);
			}
			// The query string is appended only after every parameter has been collected.
			calendarRestEndpoint += queryParamsSB.ToString();

			// The JSON body is built up as a map. Nested objects are further maps and arrays are
			// ItemList2 lists, and SerializeJsonObject turns all of it into one string at the end.
			var payload = new ConnectionStringReader();

			var attendeesArr = new ItemList2();

			// The number of attendeesemail values sets how many attendees are built. The other
			// attendee inputs are read at the same index i, so the i-th display name, comment and
			// so on go with the i-th email, and values beyond that count are not read.
			var attendeesCount = c.GetInputCount("attendeesemail");
			for (int i = 0; i < attendeesCount; i++) {
				string attendees_email = c.GetInputAt("attendeesemail", i),
					attendees_additionalguests = c.GetInputAt("attendeesadditionalguests", i),
					attendees_comment = c.GetInputAt("attendeescomment", i),
					attendees_displayname = c.GetInputAt("attendeesdisplayname", i),
					attendees_optional = c.GetInputAt("attendeesoptional", i),
					attendees_responsestatus = c.GetInputAt("attendeesresponsestatus", i);

				// Each attendee gets its own map, and only the non-empty fields are put into it.
				// An index whose values are all empty still adds an empty object to the attendees
				// array.
				var attendeesObj = new ConnectionStringReader();

				if (!StringUtil2.IsNullOrEmpty(attendees_email)) attendeesObj.Put("email", attendees_email);
				if (!StringUtil2.IsNullOrEmpty(attendees_additionalguests)) attendeesObj.Put("additionalGuests", attendees_additionalguests);
				if (!StringUtil2.IsNullOrEmpty(attendees_comment)) attendeesObj.Put("comment", attendees_comment);
				if (!StringUtil2.IsNullOrEmpty(attendees_displayname)) attendeesObj.Put("displayName", attendees_displayname);
				// The optional flag is normalized like the other booleans but with true as
				// ParseBool's second argument, unlike sendnotifications, anyonecanaddself and the
				// guest flags, which pass false.
				if (!StringUtil2.IsNullOrEmpty(attendees_optional)) attendeesObj.Put("optional", StringUtil2.BoolToString(StringUtil2.ParseBool(attendees_optional, true)).ToLower());
				if (!StringUtil2.IsNullOrEmpty(attendees_responsestatus)) attendeesObj.Put("responseStatus", attendees_responsestatus);

				attendeesArr.Add(attendeesObj);
			}
			// attendees is put into the payload every time, so with no attendeesemail input the
			// body carries an empty attendees array.
			payload.Put("attendees", attendeesArr);

			var endDate = c.GetInput("enddate");
			var endDateTime = c.GetInput("enddatetime");
			var endTimeZone = c.GetInput("endtimezone");

			// Either an all-day date or a timestamp must be given for the end. End is checked
			// before start, so a request missing both reports the end error first.
			if (StringUtil2.IsNullOrEmpty(endDate) && StringUtil2.IsNullOrEmpty(endDateTime)) {
				throw ErrorFactory.Create("EventInsertException", "The EndDate or EndDateTime must be specified.");
            }
                var endDatePair = new ConnectionStringReader();
                if (!StringUtil2.IsNullOrEmpty(endDate)) endDatePair.Put("date", endDate);
                // dateTime values go through FormatTimestamp, while date and timeZone values are
                // sent as given. Both date and dateTime can be put if both inputs are set.
                if (!StringUtil2.IsNullOrEmpty(endDateTime)) endDatePair.Put("dateTime", FormatTimestamp(endDateTime));
                if (!StringUtil2.IsNullOrEmpty(endTimeZone)) endDatePair.Put("timeZone", endTimeZone);

                // The check above makes sure at least one entry was put, so end is included every
                // time the method gets this far.
                if (endDatePair.Count() > 0) payload.Put("end", endDatePair);


                var startDate = c.GetInput("startdate");
                var startDateTime = c.GetInput("startdatetime");
                var startTimeZone = c.GetInput("starttimezone");

                // Same rule as for the end: the start needs a date or a timestamp, or the method
                // throws before anything is sent.
                if (StringUtil2.IsNullOrEmpty(startDate) && StringUtil2.IsNullOrEmpty(startDateTime)) {
                    throw ErrorFactory.Create("EventInsertException", "The StartDate or StartDateTime must be specified.");
                }
                var startDatePair = new ConnectionStringReader();
                if (!StringUtil2.IsNullOrEmpty(startDate)) startDatePair.Put("date", startDate);
                if (!StringUtil2.IsNullOrEmpty(startDateTime)) startDatePair.Put("dateTime", FormatTimestamp(startDateTime));
                if (!StringUtil2.IsNullOrEmpty(startTimeZone)) startDatePair.Put("timeZone", startTimeZone);

                if (startDatePair.Count() > 0) payload.Put("start", startDatePair);


                // reminders is built from an optional useDefault flag and a list of override
                // objects, and the whole object is left out when both are absent.
                var remindersObj = new ConnectionStringReader();

			var reminderOverridesArr = new ItemList2();

			var useDefault = c.GetInput("remindersusedefault");
			// useDefault uses true as ParseBool's second argument, the same as attendee optional.
			if (!StringUtil2.IsNullOrEmpty(useDefault)) remindersObj.Put("useDefault", StringUtil2.BoolToString(StringUtil2.ParseBool(useDefault, true)).ToLower());

			// The count of remindersoverridesmethod values sets the number of overrides.
			// remindersoverridesminutes is read at the same index, so each method is paired with
			// its minutes, such as popup with 10.
			var reminderCount = c.GetInputCount("remindersoverridesmethod");
			for (int i = 0; i < reminderCount; i++) {
                    var remOverrideMethod = c.GetInputAt("remindersoverridesmethod", i);
    				var remOverrideMinutes = c.GetInputAt("remindersoverridesminutes", i);

                        // Minutes are put as the raw input string. An override is added even when
                        // both of its values are empty.
                        var thisObj = new ConnectionStringReader();
                        if (!StringUtil2.IsNullOrEmpty(remOverrideMethod)) thisObj.Put("method", remOverrideMethod);
                        if (!StringUtil2.IsNullOrEmpty(remOverrideMinutes)) thisObj.Put("minutes", remOverrideMinutes);
                reminderOverridesArr.Add(thisObj);
            }

			// overrides is added only when at least one method input existed, so an empty array is
			// never sent for it.
			if (reminderOverridesArr.Count() > 0) remindersObj.Put("overrides", reminderOverridesArr);

			// A reminders object is added only when it holds useDefault, overrides or both.
			if (remindersObj.Count() > 0) payload.Put("reminders", remindersObj);


			// From here on, flat scalar fields are copied only when non-empty, so unset inputs
			// leave the matching JSON property out. Boolean ones are normalized to lowercase text
			// first.
			var anyoneCanAddSelf = c.GetInput("anyonecanaddself");
			if (!StringUtil2.IsNullOrEmpty(anyoneCanAddSelf)) payload.Put("anyoneCanAddSelf", StringUtil2.BoolToString(StringUtil2.ParseBool(anyoneCanAddSelf, false)).ToLower());

			var colorid = c.GetInput("colorid");
			if (!StringUtil2.IsNullOrEmpty(colorid)) payload.Put("colorId", colorid);

			var description = c.GetInput("description");
			if (!StringUtil2.IsNullOrEmpty(description)) payload.Put("description", description);

			// One key/value pair can be given for each of private and shared. Each creates a
			// one-entry object under its group, such as private: { key: value }.
			var extprops = new ConnectionStringReader();

			var privateKey = c.GetInput("extendedpropertiesprivatekey");
			var privateValue = c.GetInput("extendedpropertiesprivatevalue");
			var sharedKey = c.GetInput("extendedpropertiessharedkey");
			var sharedValue = c.GetInput("extendedpropertiessharedvalue");

			if (!StringUtil2.IsNullOrEmpty(privateKey)) {
				var privatePair = new ConnectionStringReader();
				// A key without a value still creates the entry. DefaultIfNull is given "" as the
				// fallback for a missing value.
				privatePair.Put(privateKey, StringUtil2.DefaultIfNull(privateValue, ""));
				extprops.Put("private", privatePair);
			}

			if (!StringUtil2.IsNullOrEmpty(sharedKey)) {
				var sharedPair = new ConnectionStringReader();
				sharedPair.Put(sharedKey, StringUtil2.DefaultIfNull(sharedValue, ""));
				extprops.Put("shared", sharedPair);
			}

			// extendedProperties is added only when at least one of the two keys was given.
			if (extprops.Count() > 0) payload.Put("extendedProperties", extprops);

			// gadget properties are all optional strings. Width and height are put as the raw
			// input text, not as numbers.
			var gadgets = new ConnectionStringReader();

			var gadgettype = c.GetInput("gadgettype");
			var gadgettitle = c.GetInput("gadgettitle");
			var gadgetlink = c.GetInput("gadgetlink");
			var gadgeticonLink = c.GetInput("gadgeticonlink");
			var gadgetWidth = c.GetInput("gadgetwidth");
			var gadgetHeight = c.GetInput("gadgetheight");
			var gadgetDisplay = c.GetInput("gadgetdisplay");

			var gadgetPreferencesKey = c.GetInput("gadgetpreferenceskey");
			var gadgetPreferencesValue = c.GetInput("gadgetpreferencesvalue");

			if (!StringUtil2.IsNullOrEmpty(gadgettype)) gadgets.Put("type", gadgettype);

			if (!StringUtil2.IsNullOrEmpty(gadgettitle)) gadgets.Put("title", gadgettitle);

			if (!StringUtil2.IsNullOrEmpty(gadgetlink)) gadgets.Put("link", gadgetlink);

			if (!StringUtil2.IsNullOrEmpty(gadgeticonLink)) gadgets.Put("iconLink", gadgeticonLink);

			if (!StringUtil2.IsNullOrEmpty(gadgetWidth)) gadgets.Put("width", gadgetWidth);

			if (!StringUtil2.IsNullOrEmpty(gadgetHeight)) gadgets.Put("height", gadgetHeight);

			if (!StringUtil2.IsNullOrEmpty(gadgetDisplay)) gadgets.Put("display", gadgetDisplay);

			// Like the extended properties, preferences takes a single key/value pair and is added
			// only when its key is non-empty. The value defaults through DefaultIfNull to "".
			if (!StringUtil2.IsNullOrEmpty(gadgetPreferencesKey)) {
				var gadgetPreferencesPair = new ConnectionStringReader();
				gadgetPreferencesPair.Put(gadgetPreferencesKey, StringUtil2.DefaultIfNull(gadgetPreferencesValue, ""));
				gadgets.Put("preferences", gadgetPreferencesPair);
			}

			// gadget is left out unless at least one of its fields or the preferences entry was
			// set.
			if (gadgets.Count() > 0) payload.Put("gadget", gadgets);

			var guestsCanInviteOthers = c.GetInput("guestscaninviteothers");
			if (!StringUtil2.IsNullOrEmpty(guestsCanInviteOthers)) payload.Put("guestsCanInviteOthers", StringUtil2.BoolToString(StringUtil2.ParseBool(guestsCanInviteOthers, false)).ToLower());

			var guestsCanSeeOtherGuests = c.GetInput("guestscanseeotherguests");
			if (!StringUtil2.IsNullOrEmpty(guestsCanSeeOtherGuests)) payload.Put("guestsCanSeeOtherGuests", StringUtil2.BoolToString(StringUtil2.ParseBool(guestsCanSeeOtherGuests, false)).ToLower());

			var location = c.GetInput("location");
			if (!StringUtil2.IsNullOrEmpty(location)) payload.Put("location", location);

			// originalStartTime follows the same date, dateTime and timeZone shape as start and
			// end but is optional, so nothing is thrown when all three are empty.
			var origStartDate = c.GetInput("originalstarttimedate");
			var origStartDateTime = c.GetInput("originalstarttimedatetime");
			var origStartTimeZone = c.GetInput("originalstarttimetimezone");

			var origStartTimeObj = new ConnectionStringReader();

			if (!StringUtil2.IsNullOrEmpty(origStartDate)) origStartTimeObj.Put("date", origStartDate);
			if (!StringUtil2.IsNullOrEmpty(origStartDateTime)) origStartTimeObj.Put("dateTime", FormatTimestamp(origStartDateTime));
			if (!StringUtil2.IsNullOrEmpty(origStartTimeZone)) origStartTimeObj.Put("timeZone", origStartTimeZone);

			if (origStartTimeObj.Count() > 0) payload.Put("originalStartTime", origStartTimeObj);


			// Each recurrence input is added as it stands, empty values included, unlike the other
			// fields. The array is put only when at least one value exists.
			var recurrenceCount = c.GetInputCount("recurrence");
			var recurrenceArr = new ItemList2();

			for (int i = 0; i < recurrenceCount;i++ ) {
				var recurrence = c.GetInputAt("recurrence", i);
				recurrenceArr.Add(recurrence);
			}

			if (recurrenceArr.Count() > 0) payload.Put("recurrence", recurrenceArr);


			// sequence is put as the raw input string, not converted to a number.
			var sequence = c.GetInput("sequence");
			if (!StringUtil2.IsNullOrEmpty(sequence)) payload.Put("sequence", sequence);

			var status = c.GetInput("status");
			if (!StringUtil2.IsNullOrEmpty(status)) payload.Put("status", status);

			var summary = c.GetInput("summary");
			if (!StringUtil2.IsNullOrEmpty(summary)) payload.Put("summary", summary);

			var transparency = c.GetInput("transparency");
			if (!StringUtil2.IsNullOrEmpty(transparency)) payload.Put("transparency", transparency);

			var visibility = c.GetInput("visibility");
			if (!StringUtil2.IsNullOrEmpty(visibility)) payload.Put("visibility", visibility);

			// Serialization happens only after every field is in place. Later changes to payload
			// would not reach the request.
			jsonString = SerializeJsonObject(payload);

			// Starts empty, so the catch block below can tell whether any response text was
			// received before the failure.
			string responseString = "";

			try {
				// MethodInsert, the JSON body, the auth query value from GetAuthToken and the full
				// endpoint with its query string are passed together. The response text is parsed
				// below.
				responseString = SendJsonRequest(MethodInsert, jsonString, queryParams, calendarRestEndpoint, "application/json");
			}
			catch (ServiceException e) {
				// A non-empty response body is rethrown as its text inside a ConnectorException.
				// Otherwise the ServiceException goes to HandleError.
				if (!StringUtil2.IsNullOrEmpty(responseString)) {
					throw new ConnectorException(responseString);
				} else {
					HandleError(e);
				}
			}

			// A new JsonReader replaces the jsonReader member on every call, so no parse state
			// carries over from an earlier request. It is configured before Parse, and
			// SelectPath("/json") places it at the top-level object whose fields are walked below.
			jsonReader = new JsonReader();
			jsonReader.SetCacheEnabled(true);
			jsonReader.SetOption("CacheContent=true");
			jsonReader.SetOption("ReturnRawString=false");
			jsonReader.Parse(responseString);
			jsonReader.SelectPath("/json");

			// Each top-level field is copied to outputs. Nested objects are entered by selecting a
			// child path, read, and left with SelectPath(".."), so the cursor is back at /json
			// before the next field is read.
			for (int fieldNo = 0; fieldNo < jsonReader.FieldCount(); fieldNo++)
			{
				var fieldName = jsonReader.FieldName(fieldNo);
				var fieldValue = jsonReader.FieldValue(fieldNo);

				// These objects are flattened one level: each child becomes an output named parent
				// followed by child. For example start with dateTime gives startdateTime, and
				// creator with email gives creatoremail.
				if (   fieldName.Equals("creator")
				    || fieldName.Equals("organizer")
				    || fieldName.Equals("start")
				    || fieldName.Equals("end")
				    || fieldName.Equals("originalStartTime"))
				{
					// Field indexes are zero-based but path indexes here are one-based, hence
					// fieldNo + 1. The fourth field, fieldNo 3, is selected as /json/[4].
					jsonReader.SelectPath("/json/[" + (fieldNo + 1) + "]");
					for (int k = 0; k < jsonReader.FieldCount(); k++)
					{
						var subField = jsonReader.FieldName(k);
						var subFieldValue = jsonReader.FieldValue(k);
						c.SetOutput(fieldName + subField, subFieldValue);
					}
					jsonReader.SelectPath("..");
				}
				// Handle recurrence
				else if (fieldName.Equals("recurrence"))
				{
					// Each recurrence line is written under the same name, recurrence#, one call
					// per element, so the '#' suffix marks a repeated output.
					jsonReader.SelectPath("/json/[" + (fieldNo + 1) + "]");
					for (int k = 0; k < jsonReader.FieldCount(); k++)
					{
						string fieldValue2 = jsonReader.FieldValue(k);
						c.SetOutput("recurrence#", fieldValue2);
					}
					jsonReader.SelectPath("..");
				}
				// Handle attendees
				else if (fieldName.Equals("attendees"))
				{
					// attendees is an array, so each element is selected in turn with ./[i] for i
					// from 1 to FieldCount, matching the one-based paths. Each element's fields
					// become outputs such as attendeesemail#.
					jsonReader.SelectPath("/json/[" + (fieldNo + 1) + "]");
					for (int i = 1; i <= jsonReader.FieldCount();i++ ) {
						jsonReader.SelectPath("./[" + i + "]");
						for (int k = 0; k < jsonReader.FieldCount(); k++) {
							string subField = jsonReader.FieldName(k),
									subFieldValue = jsonReader.FieldValue(k);
							c.SetOutput(fieldName + subField + "#", subFieldValue);
						}
						// Two levels of '..' are needed: one after each element to return to the
						// array, and one after the loop to return to /json.
						jsonReader.SelectPath("..");
					}
					jsonReader.SelectPath("..");
				}

				// Handle extendedProperties
				else if (fieldName.Equals("extendedProperties"))
				{
					// The children of extendedProperties are the private and shared groups. Each
					// group's name is read by zero-based index i - 1 before ./[i] moves into it,
					// because the name must be taken from the parent level.
					jsonReader.SelectPath("/json/[" + (fieldNo + 1) + "]");

					for (int i = 1; i <= jsonReader.FieldCount(); i++)
					{

						string extendedPropertyType = jsonReader.FieldName(i - 1);
						jsonReader.SelectPath("./[" + i + "]");

						for (int k = 0; k < jsonReader.FieldCount(); k++)
						{
							string subField = jsonReader.FieldName(k),
								subFieldValue = jsonReader.FieldValue(k);
							// Each entry in a group is written as a key output and a value output,
							// such as extendedPropertiesprivatekey and
							// extendedPropertiesprivatevalue, with no '#' suffix, so one output
							// pair per call is declared for each group.
							c.SetOutput(fieldName + extendedPropertyType + "key", subField);
							c.SetOutput(fieldName + extendedPropertyType + "value", subFieldValue);
						}
						jsonReader.SelectPath("..");
					}
					jsonReader.SelectPath("..");
				}
				else if (fieldName.Equals("gadget"))
				{
					// gadget fields are copied as gadget plus name, except preferences, which is
					// entered by name and written as a gadgetpreferenceskey and
					// gadgetpreferencesvalue pair for each entry.
					jsonReader.SelectPath("/json/[" + (fieldNo + 1) + "]");
					for (int k = 0; k < jsonReader.FieldCount(); k++)
					{
						var subField = jsonReader.FieldName(k);
						var subFieldValue = jsonReader.FieldValue(k);
						if (subField.Equals("preferences")) {
							jsonReader.SelectPath("./preferences");
							for (int j = 0; j < jsonReader.FieldCount();j++) {
								var prefKey = jsonReader.FieldName(j);
								var prefValue = jsonReader.FieldValue(j);
								c.SetOutput(fieldName + subField + "key", prefKey);
								c.SetOutput(fieldName + subField + "value", prefValue);
							}
							// Returns from preferences to the gadget object so the outer loop's
							// FieldName and FieldValue calls read the right level again.
							jsonReader.SelectPath("..");
						} else {
							c.SetOutput(fieldName + subField, subFieldValue);
						}
					}
					jsonReader.SelectPath("..");
				}
				// Handle reminders
				else if (fieldName.Equals("reminders"))
				{
					// reminders keeps scalar children such as useDefault as remindersuseDefault.
					// The overrides array is walked element by element with one-based paths, and
					// each field is written with a '#' suffix, such as remindersoverridesminutes#.
					jsonReader.SelectPath("/json/[" + (fieldNo + 1) + "]");
					for (int k = 0; k < jsonReader.FieldCount(); k++)
					{
						var subField = jsonReader.FieldName(k);
						var subFieldValue = jsonReader.FieldValue(k);
						if (subField.Equals("overrides")) {
							jsonReader.SelectPath("./overrides");
							for (var i = 1; i <= jsonReader.FieldCount(); i++) {
								jsonReader.SelectPath("./[" + i + "]");
								for (int j = 0; j < jsonReader.FieldCount(); j++) {
									var remField = jsonReader.FieldName(j);
									var remFieldValue = jsonReader.FieldValue(j);
									c.SetOutput(fieldName + subField + remField + "#", remFieldValue);
								}
								// Three levels of '..' follow one another: element to overrides,
								// overrides to reminders, then reminders to /json after the outer
								// loop.
								jsonReader.SelectPath("..");
							}
							jsonReader.SelectPath("..");
						} else {
							c.SetOutput(fieldName + subField, subFieldValue);
						}
					}
					jsonReader.SelectPath("..");
				}

				else
				{
					// Every other top-level field, such as id, etag, summary or htmlLink, is
					// copied under its own JSON name.
					c.SetOutput(fieldName, fieldValue);
				}
			}

			// Pushes one result, labelled with the id attribute of the writer's current output
			// item, which is set from the response's id field above.
			c.PushResult("Insert event " + c.GetOutputItem().GetAttr("id"), null);
		}

		/// <summary>
		/// Returns a fixed description of the command's inputs and outputs. Names ending in '#'
		/// mark indexed values, which match the GetInputCount and GetInputAt keys InsertEvent reads
		/// without the '#'.
		/// </summary>
		public string BuildInfoDocument()
		{
			// Shared fragments for namespace, authentication, email, password, common options and
			// API key come first, followed by this command's own input and output entries.
			XmlBuilder b = new XmlBuilder();
			b . Append("<rsb:info desc='Creates an event.'>");
			b . Append(NamespaceXml);
			b . Append(AuthTokenXml);
			b . Append(EmailXml);
			b . Append(PasswordXml);
			b . Append(CommonOptionsXml);
			b . Append(ShareAuthTokenXml);
			b . Append(ApiKeyXml);
			// calendarid is the only input marked required. The end and start rules enforced in
			// InsertEvent are not expressed here.
			b . Append("<input name=calendarid                      desc='Calendar identifier of the source calendar where the event currently is on.' required=true />");
			b . Append("<input name=sendnotifications               desc='Whether to send notifications about the change of the event&apos;s organizer. The default is False.' />");
			b . Append("<input name=attendeesemail#                 desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			b . Append("<input name=attendeesadditionalguests#      desc='Number of additional guests.'/>");
			b . Append("<input name=attendeescomment#               desc='The attendee&apos;s response comment.'/>");
			b . Append("<input name=attendeesdisplayname#           desc='The attendee&apos;s name, if available.'/>");
			b . Append("<input name=attendeesoptional#              desc='Whether this is an optional attendee.' />");
			b . Append("<input name=attendeesresponsestatus#        desc='The attendee&apos;s response status.' values='needsAction,declined,tentative,accepted'/>");
			b . Append("<input name=enddate                         desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b . Append("<input name=enddatetime                     desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b . Append("<input name=endtimezone                     desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			b . Append("<input name=startdate                       desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b . Append("<input name=startdatetime                   desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b . Append("<input name=starttimezone                   desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			b . Append("<input name=remindersusedefault             desc='Whether the default reminders of the calendar apply to the event.' />");
			b . Append("<input name=remindersoverridesmethod#       desc='The method used by this reminder.' values='email,sms,popup'/>");
			b . Append("<input name=remindersoverridesminutes#      desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
			b . Append("<input name=anyonecanaddself                desc='Whether anyone can invite themselves to the event. The default is False.' />");
			b . Append("<input name=colorid                         desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
			b . Append("<input name=description                     desc='Description of the event.'/>");
			b . Append("<input name=extendedpropertiesprivatekey    desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			b . Append("<input name=extendedpropertiesprivatevalue  desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			b . Append("<input name=extendedpropertiessharedkey     desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			b . Append("<input name=extendedpropertiessharedvalue   desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			b . Append("<input name=gadgettype                      desc='The gadget&apos;s type.'/>");
			b . Append("<input name=gadgettitle                     desc='The gadget&apos;s title.'/>");
			b . Append("<input name=gadgetlink                      desc='The gadget&apos;s URL.'/>");
			b . Append("<input name=gadgeticonlink                  desc='The gadget&apos;s icon URL.'/>");
			b . Append("<input name=gadgetwidth                     desc='The gadget&apos;s width in pixels.'/>");
			b . Append("<input name=gadgetheight                    desc='The gadget&apos;s height in pixels.'/>");
			b . Append("<input name=gadgetdisplay                   desc='The gadget&apos;s display mode.'/>");
			b . Append("<input name=gadgetpreferenceskey            desc='Preferences key.'/>");
			b . Append("<input name=gadgetpreferencesvalue          desc='Preferences value.'/>");
			b . Append("<input name=guestscaninviteothers           desc='Whether attendees other than the organizer can invite others to the event. The default is False.' />");
			b . Append("<input name=guestscanseeotherguests         desc='Whether attendees other than the organizer can see who the event&apos;s attendees are. The default is False.' />");
			b . Append("<input name=location                        desc='Geographic location of the event as free-form text.'/>");
			b . Append("<input name=originalstarttimedate           desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b . Append("<input name=originalstarttimedatetime       desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b . Append("<input name=originalstarttimetimezone       desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			b . Append("<input name=recurrence#                     desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			b . Append("<input name=sequence                        desc='Sequence number as per iCalendar.'/>");
			b . Append("<input name=status                          desc='Status of the event.' values='confirmed,tentative,cancelled'/>");
			b . Append("<input name=summary                         desc='Title of the event.'/>");
			b . Append("<input name=transparency                    desc='Whether the event blocks time on the calendar.' values='opaque,transparent'/>");
			b . Append("<input name=visibility                      desc='Visibility of the event.' values='default,public,private,confidential'/>");
			// Output declarations begin here. They list names in lowercase, while InsertEvent
			// builds them by joining JSON names, for example startdateTime.
			b . Append("<output name=kind                           desc='Type of the resource (\"calendar#event\").'/>");
			b . Append("<output name=etag                           desc='ETag of the resource.'/>");
			b . Append("<output name=id                             desc='Identifier of the event.'/>");
			b . Append("<output name=status                         desc='Status of the event.'/>");
			b . Append("<output name=htmllink                       desc='An absolute link to this event in the Google Calendar Web UI.'/>");
			b . Append("<output name=created                        desc='Creation time of the event (as a RFC 3339 timestamp).'/>");
			b . Append("<output name=updated                        desc='Last modification time of the event (as a RFC 3339 timestamp).'/>");
			b . Append("<output name=summary                        desc='Title of the event.'/>");
			b . Append("<output name=description                    desc='Description of the event.'/>");
			b . Append("<output name=location                       desc='Geographic location of the event as free-form text.'/>");
			b . Append("<output name=colorid                        desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
			b . Append("<output name=creatoremail                   desc='The creator&apos;s email address, if available.'/>");
			b . Append("<output name=creatordisplayname             desc='The creator&apos;s name, if available.'/>");
			b . Append("<output name=organizeremail                 desc='The organizer&apos;s email address, if available.'/>");
			b . Append("<output name=organizerdisplayname           desc='The organizer&apos;s name, if available.'/>");
			b . Append("<output name=startdate                      desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b . Append("<output name=startdatetime                  desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b . Append("<output name=starttimezone                  desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			b . Append("<output name=enddate                        desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b . Append("<output name=enddatetime                    desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b . Append("<output name=endtimezone                    desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			b . Append("<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			b . Append("<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
			b . Append("<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b . Append("<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b . Append("<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			b . Append("<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>");
			b . Append("<output name=visibility                     desc='Visibility of the event.'/>");
			b . Append("<output name=icaluid                        desc='Event ID in the iCalendar format.'/>");
			b . Append("<output name=sequence                       desc='Sequence number as per iCalendar.'/>");
			b . Append("<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			b . Append("<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>");
			b . Append("<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>");
			b . Append("<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
			b . Append("<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>");
			b . Append("<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>");
			b . Append("<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>");
			b . Append("<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>");
			b . Append("<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>");
			b . Append("<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");
			b . Append("<output name=extendedpropertiesprivatekey   desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			b . Append("<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			b . Append("<output name=extendedpropertiessharedkey    desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			b . Append("<output name=extendedpropertiessharedvalue  desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			b . Append("<output name=gadgettype                     desc='The gadget&apos;s type.'/>");
			b . Append("<output name=gadgettitle                    desc='The gadget&apos;s title.'/>");
			b . Append("<output name=gadgetlink                     desc='The gadget&apos;s URL.'/>");
			b . Append("<output name=gadgeticonlink                 desc='The gadget&apos;s icon URL.'/>");
			b . Append("<output name=gadgetwidth                    desc='The gadget&apos;s width in pixels.'/>");
			b . Append("<output name=gadgetheight                   desc='The gadget&apos;s height in pixels.'/>");
			b . Append("<output name=gadgetdisplay                  desc='The gadget&apos;s display mode.'/>");
			b . Append("<output name=gadgetpreferenceskey           desc='Preferences.'/>");
			b . Append("<output name=gadgetpreferencesvalue         desc='Preferences.'/>");
			b . Append("<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>");
			b . Append("<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>");
			b . Append("<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");
			b . Append("<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");
			b . Append("<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>");
			b . Append("<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>");
			b . Append("<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
			b . Append("</rsb:info>");
            			// The result is the same text on every call, since nothing in the builder
            			// depends on input.
            			string info = b.ToString();
            			return info;
		}
			
	}
	
}
