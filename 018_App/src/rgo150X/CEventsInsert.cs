/*
 * Creates one calendar event through an HTTP POST and maps the created event back into output
 * parameters. Insert reads every input from the CSData it is given, checks the calendar id and the
 * start and end values, and builds a nested dictionary holding only the fields that were supplied.
 * It serializes that dictionary to JSON and sends it with an access token to the calendar's events
 * URL. It then walks the JSON reply with a CSReader, flattening nested objects and arrays into
 * concatenated output names. DocsInsert returns the markup that declares these same input and
 * output names, so the two methods must be kept in step.
 */
using System;
using System.Web;
using System.Text;
using System.Collections.Generic;

namespace rgo150X
{
    /// <summary>
    /// Event-creation operation built on CGC, which supplies the token, request, serialization,
    /// date formatting and error-handling helpers used here. The mTD and sdtRead fields it fills in
    /// Insert are shared state that later steps of the same call read.
    /// </summary>
    class CEventsInsert : CGC, CClientEnt
    {
        /// <summary>
        /// Reads inputs from evdefen and keeps them in mTD for the rest of the call. It builds a
        /// JSON body containing only the fields that were supplied, posts it, and writes the
        /// created event's fields as outputs.
        /// </summary>
        public void Insert(CSData evdefen)
        {
            // Stored in the field before anything else, because every later step reads its inputs
            // and writes its outputs through mTD.
            this.mTD = evdefen;

            // The abort check runs before validation or any network work, so an aborted call sends
            // no request.
            if (Common.CheckAbort())
            {
                Common.Abort(mTD, null);
            }

            string cid = mTD.getString("calendarid");

            // A missing calendar id fails before a token is fetched, because the id is needed both
            // in the URL path and in the query string.
            if (Common.IsNullOrEmpty(cid))
            {
                throw CGCException.E("EventInsertException", "The CalendarId must be specified.", new object[0]);
            }

            // The token is fetched before the body is built, so a token failure ends the call
            // without any body work.
            string token = GetAccessToken(mTD, CGC.AUTH_METHOD);
            // The calendar id passes through Common.EscQuoted before it becomes the path segment
            // between the calendars URL and "/events".
            string URI_CLIENT_ENT = CGC.CALENDARS_URL + "/" + Common.EscQuoted(cid) + "/events";
            Dictionary<string, object> pBod = new Dictionary<string, object>();
            Dictionary<string, string> qrys = new Dictionary<string, string>();

            // The same id is also sent as the calendarId query parameter, but here it is added
            // exactly as given.
            qrys.Add("calendarId", cid);

            string snotif = mTD.getString("sendnotifications");

            if (!Common.IsNullOrEmpty(snotif))
            {
                // Any non-empty input is reduced to a boolean, with false as the fallback passed
                // to Str2Bool. It is then turned back into text and lowercased, so the query
                // carries a lowercase word and not the raw input.
                qrys.Add("sendNotifications", Common.BoolStr(Common.Str2Bool(snotif, false)).ToLower());
            }

            StringBuilder sb = new StringBuilder();

            // Each pair is written as key=value, with "?" before the first pair and "&" before the
            // rest; with two entries this gives "?calendarId=abc&sendNotifications=true". Values
            // are appended as they are.
            foreach (string k in qrys.Keys)
            {
                if (sb.Length == 0)
                {
                    sb.Append("?");
                }
                else sb.Append("&");
                sb.Append(k).Append("=").Append(qrys[k]);
            }
            URI_CLIENT_ENT = URI_CLIENT_ENT + sb.ToString();

			// The number of attendees comes only from the count of attendeesemail. Every other
			// attendee field is read at the same index, so entries beyond that count are never
			// read.
			int attendeesemailCount = mTD.getCount("attendeesemail");
			List<Object> attendeesList = new List<Object> { };
			for (int attendeesi = 0; attendeesi < attendeesemailCount; attendeesi++) {
				string _attendeesemail = mTD.getString("attendeesemail", attendeesi);
				string _attendeesadditionalguests = mTD.getString("attendeesadditionalguests", attendeesi);
				string _attendeescomment = mTD.getString("attendeescomment", attendeesi);
				string _attendeesdisplayname = mTD.getString("attendeesdisplayname", attendeesi);
				string _attendeesoptional = mTD.getString("attendeesoptional", attendeesi);
				string _attendeesresponsestatus = mTD.getString("attendeesresponsestatus", attendeesi);

				// Each attendee object holds only the fields that are non-empty at that index. An
				// index whose fields are all empty still adds an empty object to the list.
				Dictionary<String, Object> attendeeHash = new Dictionary<String, Object> { };
				if (!Common.IsNullOrEmpty(_attendeesemail)) {
					attendeeHash.Add("email", _attendeesemail);
				}
				if (!Common.IsNullOrEmpty(_attendeesadditionalguests)) {
					attendeeHash.Add("additionalGuests", _attendeesadditionalguests);
				}
				if (!Common.IsNullOrEmpty(_attendeescomment)) {
					attendeeHash.Add("comment", _attendeescomment);
				}
				if (!Common.IsNullOrEmpty(_attendeesdisplayname)) {
					attendeeHash.Add("displayName", _attendeesdisplayname);
				}
				if (!Common.IsNullOrEmpty(_attendeesoptional)) {
					// Unlike sendnotifications, this conversion falls back to true, so a non-empty
					// value that Str2Bool cannot read marks the attendee as optional.
					attendeeHash.Add("optional", Common.BoolStr(Common.Str2Bool(_attendeesoptional, true)).ToLower());
				}
				if (!Common.IsNullOrEmpty(_attendeesresponsestatus)) {
					attendeeHash.Add("responseStatus", _attendeesresponsestatus);
				}
				attendeesList.Add(attendeeHash);
			}
			// The attendees list is added even when it is empty, so the body always carries an
			// attendees array. The other groups are added only when they have content.
			pBod.Add("attendees", attendeesList);

			// At least one of the two end values is required. The end is validated before the
			// start, so when both are missing the end error is the one reported.
			if (Common.IsNullOrEmpty(mTD.getString("enddate")) && Common.IsNullOrEmpty(mTD.getString("enddatetime"))) {
				throw CGCException.E("EventInsertException", "The EndDate or EndDateTime must be specified.", new object[0]);
			}
			Dictionary<String, Object> endHash = new Dictionary<String, Object> {};
			if (!Common.IsNullOrEmpty(mTD.getString("enddate"))) {
				endHash.Add("date", mTD.getString("enddate"));
			}
			if (!Common.IsNullOrEmpty(mTD.getString("enddatetime"))) {
				// Only the date-time form goes through FormatDateTime; the plain date is sent as
				// given. When both are supplied, both keys go into the end object.
				endHash.Add("dateTime", FormatDateTime(mTD.getString("enddatetime")));
			}
			if (!Common.IsNullOrEmpty(mTD.getString("endtimezone"))) {
				endHash.Add("timeZone", mTD.getString("endtimezone"));
			}
			// Because of the check above, this is always true here. The guard keeps the same
			// pattern as the optional groups that follow.
			if (endHash.Count > 0) {
				pBod.Add("end", endHash);
			}

			// The start has the same rule as the end: a date or a date-time must be present, and
			// either or both end up in the start object.
			if (Common.IsNullOrEmpty(mTD.getString("startdate")) && Common.IsNullOrEmpty(mTD.getString("startdatetime"))) {
				throw CGCException.E("EventInsertException", "The StartDate or StartDateTime must be specified.", new object[0]);
			}
			Dictionary<String, Object> startHash = new Dictionary<String, Object> {};
			if (!Common.IsNullOrEmpty(mTD.getString("startdate"))) {
				startHash.Add("date", mTD.getString("startdate"));
			}
			if (!Common.IsNullOrEmpty(mTD.getString("startdatetime"))) {
				startHash.Add("dateTime", FormatDateTime(mTD.getString("startdatetime")));
			}
			if (!Common.IsNullOrEmpty(mTD.getString("starttimezone"))) {
				startHash.Add("timeZone", mTD.getString("starttimezone"));
			}
			if (startHash.Count > 0) {
				pBod.Add("start", startHash);
			}

			// The reminders object collects useDefault and overrides. It is sent only if at least
			// one of them was supplied.
			Dictionary<String, Object> remindersHash = new Dictionary<String, Object> {};
			List<Object> remindersoverridesList = new List<Object> { };
			if (!Common.IsNullOrEmpty(mTD.getString("remindersusedefault"))) {
				// The fallback here is true, so a non-empty but unreadable value turns the
				// calendar's default reminders on.
				remindersHash.Add("useDefault", Common.BoolStr(Common.Str2Bool(mTD.getString("remindersusedefault"), true)).ToLower());
			}
			// The number of overrides comes from the count of remindersoverridesmethod, and
			// minutes are read at the same index. As with attendees, an index with no method and
			// no minutes still adds an empty override object.
			int remindersoverridesmethodCount = mTD.getCount("remindersoverridesmethod");
			for (int remindersoverridesi = 0; remindersoverridesi < remindersoverridesmethodCount; remindersoverridesi++) {
				string _remindersoverridesmethod = mTD.getString("remindersoverridesmethod", remindersoverridesi);
				string _remindersoverridesminutes = mTD.getString("remindersoverridesminutes", remindersoverridesi);

				Dictionary<String, Object> overrideHash = new Dictionary<String, Object> { };
				if (!Common.IsNullOrEmpty(_remindersoverridesmethod)) {
					overrideHash.Add("method", _remindersoverridesmethod);
				}
				if (!Common.IsNullOrEmpty(_remindersoverridesminutes)) {
					overrideHash.Add("minutes", _remindersoverridesminutes);
				}
				remindersoverridesList.Add(overrideHash);
			}
			if (remindersoverridesList.Count > 0)
			{
				remindersHash.Add("overrides", remindersoverridesList);
			}
			if (remindersHash.Count > 0) {
				pBod.Add("reminders", remindersHash);
			}

			if (!Common.IsNullOrEmpty(mTD.getString("anyonecanaddself"))) {
				// The fallback is false, the same as for sendnotifications, which matches the
				// documented default.
				pBod.Add("anyoneCanAddSelf", Common.BoolStr(Common.Str2Bool(mTD.getString("anyonecanaddself"), false)).ToLower());
			}
			if (!Common.IsNullOrEmpty(mTD.getString("colorid"))) {
				pBod.Add("colorId", mTD.getString("colorid"));
			}
			if (!Common.IsNullOrEmpty(mTD.getString("description"))) {
				pBod.Add("description", mTD.getString("description"));
			}

			// Only one private pair and one shared pair can be supplied. A value without its key
			// is dropped, and a key without a value is sent with an empty string through
			// Common.NVL.
			string EXTENDEDPROPERTIESPRIVATEKEY = mTD.getString("extendedpropertiesprivatekey");
			string EXTENDEDPROPERTIESPRIVATEVALUE = mTD.getString("extendedpropertiesprivatevalue");
			string EXTENDEDPROPERTIESSHAREDKEY = mTD.getString("extendedpropertiessharedkey");
			string EXTENDEDPROPERTIESSHAREDVALUE = mTD.getString("extendedpropertiessharedvalue");
			Dictionary<String, Object> extpropsHash = new Dictionary<String, Object> {};
			Dictionary<String, Object> extpropsPrivHash = new Dictionary<String, Object> {};
			if (!Common.IsNullOrEmpty(EXTENDEDPROPERTIESPRIVATEKEY)) {
				extpropsPrivHash.Add(EXTENDEDPROPERTIESPRIVATEKEY, Common.NVL(EXTENDEDPROPERTIESPRIVATEVALUE, ""));
				extpropsHash.Add("private", extpropsPrivHash);
			}
			Dictionary<String, Object> extpropsSharHash = new Dictionary<String, Object> {};
			if (!Common.IsNullOrEmpty(EXTENDEDPROPERTIESSHAREDKEY)) {
				extpropsSharHash.Add(EXTENDEDPROPERTIESSHAREDKEY, Common.NVL(EXTENDEDPROPERTIESSHAREDVALUE, ""));
				extpropsHash.Add("shared", extpropsSharHash);
			}
			// The extendedProperties object is sent only if a private key or a shared key was
			// given, so it never appears empty.
			if (extpropsHash.Count > 0) {
				pBod.Add("extendedProperties", extpropsHash);
			}

			// The gadget fields are copied as strings without conversion, so width and height
			// reach the JSON as text. Preferences form a nested object of at most one key/value
			// pair.
			string GADGETTYPE = mTD.getString("gadgettype");
			string GADGETTITLE = mTD.getString("gadgettitle");
			string GADGETLINK = mTD.getString("gadgetlink");
			string GADGETICONLINK = mTD.getString("gadgeticonlink");
			string GADGETWIDTH = mTD.getString("gadgetwidth");
			string GADGETHEIGHT = mTD.getString("gadgetheight");
			string GADGETDISPLAY = mTD.getString("gadgetdisplay");
			string GADGETPREFERENCESKEY = mTD.getString("gadgetpreferenceskey");
			string GADGETPREFERENCESVALUE = mTD.getString("gadgetpreferencesvalue");
			Dictionary<String, Object> gadgetHash = new Dictionary<String, Object> {};
			if (!Common.IsNullOrEmpty(GADGETTYPE)) {
				gadgetHash.Add("type", GADGETTYPE);
			}
			if (!Common.IsNullOrEmpty(GADGETTITLE)) {
				gadgetHash.Add("title", GADGETTITLE);
			}
			if (!Common.IsNullOrEmpty(GADGETLINK)) {
				gadgetHash.Add("link", GADGETLINK);
			}
			if (!Common.IsNullOrEmpty(GADGETICONLINK)) {
				gadgetHash.Add("iconLink", GADGETICONLINK);
			}
			if (!Common.IsNullOrEmpty(GADGETWIDTH)) {
				gadgetHash.Add("width", GADGETWIDTH);
			}
			if (!Common.IsNullOrEmpty(GADGETHEIGHT)) {
				gadgetHash.Add("height", GADGETHEIGHT);
			}
			if (!Common.IsNullOrEmpty(GADGETDISPLAY)) {
				gadgetHash.Add("display", GADGETDISPLAY);
			}
			Dictionary<String, Object> gadgetprefsHash = new Dictionary<String, Object> {};
			if (!Common.IsNullOrEmpty(GADGETPREFERENCESKEY)) {
				// As with extended properties, a preference key without a value is sent with an
				// empty string, and a value without a key is dropped.
				gadgetprefsHash.Add(GADGETPREFERENCESKEY, Common.NVL(GADGETPREFERENCESVALUE, ""));
				gadgetHash.Add("preferences", gadgetprefsHash);
			}
			if (gadgetHash.Count > 0) {
				pBod.Add("gadget", gadgetHash);
			}

			if (!Common.IsNullOrEmpty(mTD.getString("guestscaninviteothers"))) {
				pBod.Add("guestsCanInviteOthers", Common.BoolStr(Common.Str2Bool(mTD.getString("guestscaninviteothers"), false)).ToLower());
			}
			if (!Common.IsNullOrEmpty(mTD.getString("guestscanseeotherguests"))) {
				pBod.Add("guestsCanSeeOtherGuests", Common.BoolStr(Common.Str2Bool(mTD.getString("guestscanseeotherguests"), false)).ToLower());
			}
			if (!Common.IsNullOrEmpty(mTD.getString("location"))) {
				pBod.Add("location", mTD.getString("location"));
			}

			// The original start time is optional, so unlike start and end it has no required
			// check. Its date-time also goes through FormatDateTime.
			string ORIGSTARTTIMEDATE = mTD.getString("originalstarttimedate");
			string ORIGSTARTTIMEDATETIME = mTD.getString("originalstarttimedatetime");
			string ORIGSTARTTIMETIMEZONE = mTD.getString("originalstarttimetimezone");
			Dictionary<String, Object> origstarttimeHash = new Dictionary<String, Object> {};
			if (!Common.IsNullOrEmpty(ORIGSTARTTIMEDATE)) {
				origstarttimeHash.Add("date", ORIGSTARTTIMEDATE);
			}
			if (!Common.IsNullOrEmpty(ORIGSTARTTIMEDATETIME)) {
				origstarttimeHash.Add("dateTime", FormatDateTime(ORIGSTARTTIMEDATETIME));
			}
			if (!Common.IsNullOrEmpty(ORIGSTARTTIMETIMEZONE)) {
				origstarttimeHash.Add("timeZone", ORIGSTARTTIMETIMEZONE);
			}
			if (origstarttimeHash.Count > 0) {
				pBod.Add("originalStartTime", origstarttimeHash);
			}

			// Each recurrence line is copied as given, including empty ones, and the key is added
			// only when at least one line exists.
			int recurrenceCount = mTD.getCount("recurrence");
			List<Object> recurrenceList = new List<Object> { };
			for (int recurrencei = 0; recurrencei < recurrenceCount; recurrencei++) {
				string _recurrencei = mTD.getString("recurrence", recurrencei);

				recurrenceList.Add(_recurrencei);
			}
			if (recurrenceList.Count > 0)
			{
				pBod.Add("recurrence", recurrenceList);
			}

			// Sequence is sent as the input string and is not converted to a number.
			if (!Common.IsNullOrEmpty(mTD.getString("sequence"))) {
				pBod.Add("sequence", mTD.getString("sequence"));
			}
			if (!Common.IsNullOrEmpty(mTD.getString("status"))) {
				pBod.Add("status", mTD.getString("status"));
			}
			if (!Common.IsNullOrEmpty(mTD.getString("summary"))) {
				pBod.Add("summary", mTD.getString("summary"));
			}
			if (!Common.IsNullOrEmpty(mTD.getString("transparency"))) {
				pBod.Add("transparency", mTD.getString("transparency"));
			}
			if (!Common.IsNullOrEmpty(mTD.getString("visibility"))) {
				pBod.Add("visibility", mTD.getString("visibility"));
			}

            // The assembled dictionary is serialized only once every field has been added. Any
            // field added after this line would not be sent.
            string jsonstr = rsb2JSON(pBod);
            string results = "";

            try
            {
                // The POST sends the JSON with an application/json content type to the URL that
                // carries the query string. On success the reply text becomes the source of every
                // output.
                results = SendJSONRequest(InnerDocs.HTTP_POST, jsonstr, token, URI_CLIENT_ENT, "application/json");
			} 
			catch (CGCHttpException gce)
			{
				// When the exception comes with reply text, that text is raised as a
				// CGCResponseException. Otherwise the exception is passed to the shared
				// HandleException helper.
				if (!Common.IsNullOrEmpty(results))
				{
					throw new CGCResponseException(results);
				}
				else HandleException(gce);
			}
            
            // A new reader is created for each call and kept in the field. Attributes are enabled
            // and content caching is set on before the reply is loaded.
            this.sdtRead = new CSReader();
            sdtRead.setUseAttributes(true);
            sdtRead.setOption("CacheContent=true");
            sdtRead.setOption("ReturnRawString=false");
            sdtRead.loadString(results);
            // The JSON root becomes the current scope, so getCount, getName and getValue then
            // refer to the event's top-level properties.
            sdtRead.addParent("/json");

			// getName and getValue take zero-based indexes, but path steps such as "[n]" are
			// one-based, which is why the nested branches below use parenti + 1. For example, the
			// property at index 2 is entered as "/json/[3]".
			for (int parenti = 0; parenti < sdtRead.getCount(); parenti++)
			{
				String name = sdtRead.getName(parenti);
				String value = sdtRead.getValue(parenti);

				// These single-level objects are flattened by joining the parent and child names.
				// For example, start.dateTime is written as the output "startdateTime", and
				// organizer.email as "organizeremail".
				if (
					name.Equals("creator") || 
					name.Equals("organizer") || 
					name.Equals("start") || 
					name.Equals("end") || 
					name.Equals("originalStartTime")
				)
				{

					// The absolute path enters the child object, and the child loop then indexes
					// its members from zero.
					sdtRead.addParent("/json/[" + (parenti + 1) + "]");

					for (int childi = 0; childi < sdtRead.getCount(); childi++)
					{
						String childname = sdtRead.getName(childi);
						String childvalue = sdtRead.getValue(childi);

						mTD.SetOutputParam(name + childname, childvalue);
					}

					// Going back up with ".." is needed so that the outer loop's parenti again
					// indexes the top-level properties and not the child's members.
					sdtRead.addParent("..");

				}
				else if (
					name.Equals("recurrence")
				)
				{
					sdtRead.addParent("/json/[" + (parenti + 1) + "]");

					for (int childi = 0; childi < sdtRead.getCount(); childi++)
					{
						String childvalue = sdtRead.getValue(childi);

						// Every array element is written under the same "recurrence#" name. The
						// trailing # matches the repeated output names declared in DocsInsert.
						mTD.SetOutputParam("recurrence" + "#", childvalue);
					}

					sdtRead.addParent("..");
				}
				else if (
					name.Equals("attendees")
				)
				{

					sdtRead.addParent("/json/[" + (parenti + 1) + "]");

					// This loop starts at 1 because childi builds the one-based "./[n]" path to
					// each attendee object. The inner loop is zero-based because it indexes that
					// object's members. Each member becomes a repeated output such as
					// "attendeesemail#".
					for (int childi = 1; childi <= sdtRead.getCount(); childi++)
					{
						sdtRead.addParent("./[" + childi + "]");
						for (int childj = 0; childj < sdtRead.getCount(); childj++)
						{
							String childname = sdtRead.getName(childj);
							String childvalue = sdtRead.getValue(childj);

							mTD.SetOutputParam(name + childname + "#", childvalue);
						}
						// Each attendee scope is left before the next one is entered, because the
						// "./[n]" path is resolved against the attendees array.
						sdtRead.addParent("..");
					}

					sdtRead.addParent("..");

				}
				else if (
					name.Equals("extendedProperties")
				)
				{

					sdtRead.addParent("/json/[" + (parenti + 1) + "]");

					// Each child here is an object named private or shared. Its name is read with
					// childi - 1, the zero-based index, before the one-based path enters it. Each
					// pair inside is written as name+property+"key"/"value", for example
					// "extendedPropertiesprivatekey".
					for (int childi = 1; childi <= sdtRead.getCount(); childi++)
					{
						String property = sdtRead.getName(childi - 1);
						sdtRead.addParent("./[" + childi + "]");
						for (int childj = 0; childj < sdtRead.getCount(); childj++)
						{
							String childname = sdtRead.getName(childj);
							String childvalue = sdtRead.getValue(childj);

							mTD.SetOutputParam(name + property + "key", childname);
							mTD.SetOutputParam(name + property + "value", childvalue);
						}
						sdtRead.addParent("..");
					}

					sdtRead.addParent("..");

				}
				else if (
					name.Equals("gadget")
				)
				{

					sdtRead.addParent("/json/[" + (parenti + 1) + "]");

					for (int childi = 0; childi < sdtRead.getCount(); childi++)
					{
						String childname = sdtRead.getName(childi);
						String childvalue = sdtRead.getValue(childi);

						// Preferences is the only nested object inside the gadget. Its pairs
						// become "gadgetpreferenceskey" and "gadgetpreferencesvalue", and every
						// other gadget member is flattened as "gadget"+childname.
						if (childname.Equals("preferences"))
						{
							// nested object within object
							sdtRead.addParent("./preferences");
							for (int preferencei = 0; preferencei < sdtRead.getCount(); preferencei++)
							{
								String property = sdtRead.getName(preferencei);
								String preferenceval = sdtRead.getValue(preferencei);

								mTD.SetOutputParam(name + childname + "key", property);
								mTD.SetOutputParam(name + childname + "value", preferenceval);
							}
							sdtRead.addParent("..");

						}
						else mTD.SetOutputParam(name + childname, childvalue);

					}

					sdtRead.addParent("..");

				}
				else if (
					name.Equals("reminders")
				)
				{

					sdtRead.addParent("/json/[" + (parenti + 1) + "]");

					for (int childi = 0; childi < sdtRead.getCount(); childi++)
					{
						String childname = sdtRead.getName(childi);
						String childvalue = sdtRead.getValue(childi);

						// Overrides is an array of objects, so it takes the same one-based path
						// and zero-based member pattern as attendees. For example, a method member
						// is written as "remindersoverridesmethod#". Other members such as
						// useDefault are written as "reminders"+childname.
						if (childname.Equals("overrides"))
						{
							// nested object within object
							sdtRead.addParent("./overrides");
							for (int overridei = 1; overridei <= sdtRead.getCount(); overridei++)
							{
								sdtRead.addParent("./[" + overridei + "]");
								for (int overridej = 0; overridej < sdtRead.getCount(); overridej++)
								{
									String overridename = sdtRead.getName(overridej);
									String overridevalue = sdtRead.getValue(overridej);

									mTD.SetOutputParam(name + childname + overridename + "#", overridevalue);
								}
								sdtRead.addParent("..");
							}
							sdtRead.addParent("..");

						}
						else mTD.SetOutputParam(name + childname, childvalue);

					}

					sdtRead.addParent("..");

				}
				else mTD.SetOutputParam(name, value);

			}

            // The log line takes the event id from the selected statement's dynamic value, which
            // is read after all outputs have been set.
            mTD.Log("Insert event " + mTD.getSelectedStatement().getDynamic("id"), null);

        }

        /// <summary>
        /// Returns the markup that declares this operation's description, inputs and outputs. Each
        /// name must match the strings Insert reads through getString/getCount or writes through
        /// SetOutputParam. Attribute values are single-quoted, which is why apostrophes inside
        /// descriptions are written as &amp;apos;.
        /// </summary>
        public string DocsInsert()
        {

            CRawString b = new CRawString();

            b.append("<rsb:info desc='Creates an event.'>");
            // Shared fragments from InnerDocs for authentication and OAuth come before the
            // operation's own inputs, in this fixed order.
            b.append(InnerDocs.DEF_AUTH).append(InnerDocs.REFRESH).append(InnerDocs.AUTH_SCOPE);
            b.append(InnerDocs.USE_ACCESSTOKEN).append(InnerDocs.ACCESSTOKEN).append(InnerDocs.OAUTH_PARAMS).append(InnerDocs.EPILOG_RSB);

			// Input
			b.append("<input name=calendarid                      desc='Calendar identifier of the source calendar where the event currently is on.' required=true />");
			// The documented default of False matches the false fallback that Insert passes to
			// Str2Bool for this input.
			b.append("<input name=sendnotifications               desc='Whether to send notifications about the change of the event&apos;s organizer. The default is False.' />");

			// A trailing # marks an input that Insert reads by index. The count of attendeesemail
			// alone decides how many attendees are sent.
			b.append("<input name=attendeesemail#                 desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			b.append("<input name=attendeesadditionalguests#      desc='Number of additional guests.'/>");
			b.append("<input name=attendeescomment#               desc='The attendee&apos;s response comment.'/>");
			b.append("<input name=attendeesdisplayname#           desc='The attendee&apos;s name, if available.'/>");
			b.append("<input name=attendeesoptional#              desc='Whether this is an optional attendee.' />");
			b.append("<input name=attendeesresponsestatus#        desc='The attendee&apos;s response status.' values='needsAction,declined,tentative,accepted'/>");

			// Neither enddate nor enddatetime is marked required here, yet Insert throws unless at
			// least one of them is set; the same holds for the start pair.
			b.append("<input name=enddate                         desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b.append("<input name=enddatetime                     desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b.append("<input name=endtimezone                     desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			b.append("<input name=startdate                       desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b.append("<input name=startdatetime                   desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b.append("<input name=starttimezone                   desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");

			// Insert treats a non-empty unreadable value for this input as true.
			b.append("<input name=remindersusedefault             desc='Whether the default reminders of the calendar apply to the event.' />");
			b.append("<input name=remindersoverridesmethod#       desc='The method used by this reminder.' values='email,sms,popup'/>");
			b.append("<input name=remindersoverridesminutes#      desc='Number of minutes before the start of the event when the reminder should trigger.'/>");

			b.append("<input name=anyonecanaddself                desc='Whether anyone can invite themselves to the event. The default is False.' />");
			b.append("<input name=colorid                         desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
			b.append("<input name=description                     desc='Description of the event.'/>");

			b.append("<input name=extendedpropertiesprivatekey    desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			b.append("<input name=extendedpropertiesprivatevalue  desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			b.append("<input name=extendedpropertiessharedkey     desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			b.append("<input name=extendedpropertiessharedvalue   desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");

			b.append("<input name=gadgettype                      desc='The gadget&apos;s type.'/>");
			b.append("<input name=gadgettitle                     desc='The gadget&apos;s title.'/>");
			b.append("<input name=gadgetlink                      desc='The gadget&apos;s URL.'/>");
			b.append("<input name=gadgeticonlink                  desc='The gadget&apos;s icon URL.'/>");
			b.append("<input name=gadgetwidth                     desc='The gadget&apos;s width in pixels.'/>");
			b.append("<input name=gadgetheight                    desc='The gadget&apos;s height in pixels.'/>");
			b.append("<input name=gadgetdisplay                   desc='The gadget&apos;s display mode.'/>");
			b.append("<input name=gadgetpreferenceskey            desc='Preferences key.'/>");
			b.append("<input name=gadgetpreferencesvalue          desc='Preferences value.'/>");

			b.append("<input name=guestscaninviteothers           desc='Whether attendees other than the organizer can invite others to the event. The default is False.' />");
			b.append("<input name=guestscanseeotherguests         desc='Whether attendees other than the organizer can see who the event&apos;s attendees are. The default is False.' />");

			b.append("<input name=location                        desc='Geographic location of the event as free-form text.'/>");

			b.append("<input name=originalstarttimedate           desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b.append("<input name=originalstarttimedatetime       desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b.append("<input name=originalstarttimetimezone       desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");

			// Insert copies each recurrence line as given, in index order.
			b.append("<input name=recurrence#                     desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			b.append("<input name=sequence                        desc='Sequence number as per iCalendar.'/>");
			b.append("<input name=status                          desc='Status of the event.' values='confirmed,tentative,cancelled'/>");
			b.append("<input name=summary                         desc='Title of the event.'/>");
			b.append("<input name=transparency                    desc='Whether the event blocks time on the calendar.' values='opaque,transparent'/>");
			b.append("<input name=visibility                      desc='Visibility of the event.' values='default,public,private,confidential'/>");

			// Outputs such as kind, etag and id come from the top-level branch of Insert, which
			// writes each name exactly as the reply spells it.
			b.append("<output name=kind                           desc='Type of the resource (\"calendar#event\").'/>");
			b.append("<output name=etag                           desc='ETag of the resource.'/>");
			b.append("<output name=id                             desc='Identifier of the event.'/>");
			b.append("<output name=status                         desc='Status of the event.'/>");
			b.append("<output name=htmllink                       desc='An absolute link to this event in the Google Calendar Web UI.'/>");

			b.append("<output name=created                        desc='Creation time of the event (as a RFC 3339 timestamp).'/>");
			b.append("<output name=updated                        desc='Last modification time of the event (as a RFC 3339 timestamp).'/>");

			b.append("<output name=summary                        desc='Title of the event.'/>");
			b.append("<output name=description                    desc='Description of the event.'/>");
			b.append("<output name=location                       desc='Geographic location of the event as free-form text.'/>");
			b.append("<output name=colorid                        desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");

			// The creator and organizer outputs come from the flattening branch, which joins the
			// parent and child names.
			b.append("<output name=creatoremail                   desc='The creator&apos;s email address, if available.'/>");
			b.append("<output name=creatordisplayname             desc='The creator&apos;s name, if available.'/>");

			b.append("<output name=organizeremail                 desc='The organizer&apos;s email address, if available.'/>");
			b.append("<output name=organizerdisplayname           desc='The organizer&apos;s name, if available.'/>");

			b.append("<output name=startdate                      desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b.append("<output name=startdatetime                  desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b.append("<output name=starttimezone                  desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");		
			b.append("<output name=enddate                        desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b.append("<output name=enddatetime                    desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b.append("<output name=endtimezone                    desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");

			b.append("<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
			b.append("<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
			b.append("<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
			b.append("<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
			b.append("<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
			b.append("<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>");
			b.append("<output name=visibility                     desc='Visibility of the event.'/>");
			b.append("<output name=icaluid                        desc='Event ID in the iCalendar format.'/>");
			b.append("<output name=sequence                       desc='Sequence number as per iCalendar.'/>");

			// The attendee outputs carry # because Insert writes one value per attendee under the
			// same name.
			b.append("<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
			b.append("<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>");
			b.append("<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>");
			b.append("<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
			b.append("<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>");
			b.append("<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>");
			b.append("<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>");
			b.append("<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>");
			b.append("<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>");
			b.append("<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");

		   	// These four names correspond to the key/value outputs that Insert writes for each
		   	// member of the private and shared objects.
		   	b.append("<output name=extendedpropertiesprivatekey   desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
		   	b.append("<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
			b.append("<output name=extendedpropertiessharedkey    desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
			b.append("<output name=extendedpropertiessharedvalue  desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");

			b.append("<output name=gadgettype                     desc='The gadget&apos;s type.'/>");
			b.append("<output name=gadgettitle                    desc='The gadget&apos;s title.'/>");
			b.append("<output name=gadgetlink                     desc='The gadget&apos;s URL.'/>");
			b.append("<output name=gadgeticonlink                 desc='The gadget&apos;s icon URL.'/>");
			b.append("<output name=gadgetwidth                    desc='The gadget&apos;s width in pixels.'/>");
			b.append("<output name=gadgetheight                   desc='The gadget&apos;s height in pixels.'/>");
			b.append("<output name=gadgetdisplay                  desc='The gadget&apos;s display mode.'/>");
			// The preference outputs come from the nested preferences branch inside the gadget
			// handling.
			b.append("<output name=gadgetpreferenceskey           desc='Preferences.'/>");
			b.append("<output name=gadgetpreferencesvalue         desc='Preferences.'/>");

			b.append("<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>");

			b.append("<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>");
			b.append("<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");

			b.append("<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");

			// The reminder outputs come from the reminders branch, and the override entries repeat
			// once per array element.
			b.append("<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>");
			b.append("<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>");
			b.append("<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>");

			b.append("</rsb:info>");

			// The finished markup is returned as a single string, and this method has no other
			// effects.
			String returns = b.ToString();

			return returns;
		}

    }
}
