/*
 * Sends a change for one event under a Google Calendar calendar, built from named inputs on a
 * ContactWriter, then writes the returned event back onto that writer; it also describes those
 * inputs and outputs as an rsb:info XML string. UpdateEvent first checks the calendar id and
 * fetches a token. It builds the events address with a query string from one
 * ConnectionStringReader, then reuses that variable for a fresh object that gathers the body
 * fields, nested objects and lists. The body goes through SerializeJsonObject and SendJsonRequest
 * with the MethodPatch constant. The response text is walked with jsonReader and flattened into
 * output names made by joining parent and child field names. BuildInfoXml uses none of that state
 * and only joins fixed text.
 */
using System;
using System.Web;
using System.Data.SqlTypes;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace CalendarEvents
{
    /// <summary>
    /// UpdateEvent keeps its per-call results in Context and jsonReader, while BuildInfoXml reads
    /// neither and returns fixed text listing the same input and output names.
    /// </summary>
    internal class EventUpdater: GoogleCalendarApiBase, ICommand
    {
        
        /* Update an event. */
        public void UpdateEvent(ContactWriter c)
        {
            // Context is assigned before any other step, so it already refers to c when
            // StringUtil2.xx and GetAuthToken run.
            Context = c;
            
            // Start of init
            if (StringUtil2.V())
            {
                // StringUtil2.xx is passed c and null, and runs only when StringUtil2.V() returns
                // true, before any input is read.
                StringUtil2.xx(c, null);
            }
            
            // Declaration of local variables
            string         p, q;
            // Locals are declared up front and assigned as each section runs. ak is the index for
            // the attendee, reminder-override and recurrence loops and is reset to 0 before each
            // one. ab is reassigned once, between the query-string stage and the body stage.
            string         z;
            string         aa;
            ConnectionStringReader           ab;
            string         ac;
            XmlBuilder        ad;
            KeyEnumerator  af;
            string         ag, ah;
            ItemList2         ai;
            int            aj, ak;
            string         al, am, an, ao, ap, aq;
            ConnectionStringReader           ar;
            string         @as, at, au;
            ConnectionStringReader           av;
            string         aw, ax, az;
            ConnectionStringReader           ba;
            ConnectionStringReader           bc;
            ItemList2         be;
            string         bh;
            int            bk;
            string         bm, bo;
            ConnectionStringReader           bp;
            string         bu, bv, bw;
            ConnectionStringReader           cc;
            string         ch, ck, cl, co;
            ConnectionStringReader           cp, cr;
            ConnectionStringReader           dc;
            string         de, @do, ea, eb, ec, ed, ee, ef, eg;
            ConnectionStringReader           eh;
            string         ei, ej, ek, el, em, en;
            ConnectionStringReader           eo;
            int            ep;
            ItemList2         eq;
            string         er, et, eu, ev, ew, ex;
            string         ey;
            // ez gets an initial value so that C# definite assignment holds for its reads in the
            // catch block and after the try/catch, where the assignment inside try may not have
            // run.
            string         ez = "";
            
            // End of declaration of local variables
            
            // Start of input
            p = c.kJ("calendarid");  /* Calendar identifier of the source calendar where the event currently is on. */
            q = c.kJ("id");  /* The event identifier. */
            // When StringUtil2.LC(p) holds, the call throws the ErrorFactory exception before
            // GetAuthToken or any address building runs.
            if (StringUtil2.LC(p))
            {
                throw ErrorFactory.y("EventUpdateException", "The Id and CalendarId must be specified.");
            }
            
            // End of input
            
            // Execute the command
            z = GetAuthToken(c, GoogleCalendarApiBase.CalendarServiceName);  // Access token
            // The path is CalendarsUrl, then "/", the calendar id, "/events/" and the event id,
            // with each id passed through StringUtil2.Lu. With p = "work" and q = "e1" it reads
            // CalendarsUrl + "/" + Lu("work") + "/events/" + Lu("e1"), and the query text is
            // appended to it later.
            aa = GoogleCalendarApiBase.CalendarsUrl + @"/" + StringUtil2.Lu(p) + @"/events/" + StringUtil2.Lu(q);
            // This first ab only gathers query-string pairs: calendarId, eventId and, when its
            // guard passes, sendNotifications. It is replaced at the body stage, so none of these
            // pairs reaches SerializeJsonObject.
            ab = new ConnectionStringReader();
            ab.B("calendarId", p);
            ab.B("eventId", q);
            ac = c.kJ("sendnotifications");  /* Whether to send notifications about the change of the event's organizer. The default is False. */
            if (!StringUtil2.LC(ac))
            {
                // Boolean inputs go through StringUtil2.Nx with a second argument, then
                // StringUtil2.kZ, then ToLower. sendnotifications passes false as that argument.
                ab.B("sendNotifications", StringUtil2.kZ(StringUtil2.Nx(ac, false)).ToLower());
            }
            
            // ad is a fresh builder used only for the query text that is later appended to aa.
            ad = new XmlBuilder();
            
            // The loop walks the names in ab through the af enumerator. It looks each name ag up
            // in ab to get ah, then appends ag, "=" and ah to ad.
            af = ab.d();
            while  (af.kM()) {
            	ag = ((string)(af.kU()));
            	ah = ((string)(ab.L(ag)));
            	// The separator depends on ad.L() == 0: that case appends "?", and every other
            	// pass appends "&" before the next name=value pair.
            	if (ad.L() == 0)
            	{
            		ad.XG("?");
            	}
            	else
            	{
            		ad.XG("&");
            	}
            	
            	ad.XG(ag).XG("=").XG(ah);
            }
            
            // aa now holds the full request address: the path built earlier plus the query text
            // taken from the first ab.
            aa = aa + ad.ToString();
            // ab is replaced with a new object that becomes the request body. id goes in first,
            // and every later section adds to it only when its own guard passes.
            ab = new ConnectionStringReader();
            ab.B("id", q);  /* The event identifier. */
            
            ai = new ItemList2();
            // The attendee count comes from c.kf("attendeesemail") alone. Each index reads all six
            // attendee inputs with c.lz, so an entry in another attendee input at an index past
            // that count is never read.
            aj = c.kf("attendeesemail");
            ak = 0;
            while (ak < aj)  /* The attendee's email address, if available. This field must be present when adding an attendee. */
            {
                al = c.lz("attendeesemail", ak);
                am = c.lz("attendeesadditionalguests", ak);  /* Number of additional guests. */
                an = c.lz("attendeescomment", ak);  /* The attendee's response comment. */
                ao = c.lz("attendeesdisplayname", ak);  /* The attendee's name, if available. */
                ap = c.lz("attendeesoptional", ak);  /* Whether this is an optional attendee. */
                aq = c.lz("attendeesresponsestatus", ak);  /* The attendee's response status. */
                
                // Each attendee gets its own ar holding only the fields that pass the
                // StringUtil2.LC guard. attendeesoptional is lowercased after StringUtil2.Nx with
                // true as its second argument, unlike the false used for most top-level flags.
                ar = new ConnectionStringReader();
                if (! StringUtil2.LC(al))
                {
                    ar.B("email", al);
                }
                
                if (! StringUtil2.LC(am))
                {
                    ar.B("additionalGuests", am);
                }
                
                if (! StringUtil2.LC(an))
                {
                    ar.B("comment", an);
                }
                
                if (! StringUtil2.LC(ao))
                {
                    ar.B("displayName", ao);
                }
                
                if (! StringUtil2.LC(ap))
                {
                    ar.B("optional", StringUtil2.kZ(StringUtil2.Nx(ap, true)).ToLower());
                }
                
                if (! StringUtil2.LC(aq))
                {
                    ar.B("responseStatus", aq);
                }
                
                // ar is added whether or not any field was put into it, so position ak in ai
                // always matches input index ak.
                ai.Add(ar);
                ak = ak + 1;
            }
            
            // With no loop passes ai has nothing added, and the body gets an attendees entry only
            // when ai.i() is above 0.
            if (ai.i() > 0)
            {
                ab.B("attendees", ai);
            }
            
            @as = c.kJ("enddate");  /* The date, in the format "yyyy-mm-dd", if this is an all-day event. */
            at = c.kJ("enddatetime");  /* The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in 'timeZone'. */
            au = c.kJ("endtimezone");  /* The name of the time zone in which the time is specified (e.g. "Europe/Zurich"). Optional. The default is the time zone of the calendar. */
            // End, start and original start each build their own object from date, dateTime and
            // timeZone. The code does not choose between date and dateTime, so every one of the
            // three that passes its guard is sent together.
            av = new ConnectionStringReader();
            if (! StringUtil2.LC(@as))
            {
                av.B("date", @as);
            }
            
            if (! StringUtil2.LC(at))
            {
                av.B("dateTime", at);
            }
            
            if (! StringUtil2.LC(au))
            {
                av.B("timeZone", au);
            }
            
            // end goes into the body only under the av.x() > 0 check. The same check pattern
            // guards start, reminders, extendedProperties, gadget and originalStartTime.
            if (av.x() > 0)
            {
                ab.B("end", av);
            }
            
            aw = c.kJ("startdate");  /* The date, in the format "yyyy-mm-dd", if this is an all-day event. */
            ax = c.kJ("startdatetime");  /* The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in 'timeZone'. */
            az = c.kJ("starttimezone");  /* The name of the time zone in which the time is specified (e.g. "Europe/Zurich"). Optional. The default is the time zone of the calendar. */
            ba = new ConnectionStringReader();
            if (! StringUtil2.LC(aw))
            {
                ba.B("date", aw);
            }
            
            if (! StringUtil2.LC(ax))
            {
                ba.B("dateTime", ax);
            }
            
            if (! StringUtil2.LC(az))
            {
                ba.B("timeZone", az);
            }
            
            if (ba.x() > 0)
            {
                ab.B("start", ba);
            }
            
            // bc collects the reminders object: useDefault from remindersusedefault, plus an
            // overrides list built from the indexed override inputs. It joins the body under the
            // bc.x() > 0 check further down.
            bc = new ConnectionStringReader();
            
            be = new ItemList2();
            bh = c.kJ("remindersusedefault");  /* Whether the default reminders of the calendar apply to the event. */
            if (! StringUtil2.LC(bh))
            {
                bc.B("useDefault", StringUtil2.kZ(StringUtil2.Nx(bh, true)).ToLower());
            }
            
            // The override count is taken from remindersoverridesmethod, and minutes are read at
            // the same index. ak is reset to 0 here because it still holds the attendee loop's
            // final value.
            bk = c.kf("remindersoverridesmethod");
            ak = 0;
            while (ak < bk)  /* The method used by this reminder. */
            {
                bm = c.lz("remindersoverridesmethod", ak);  /* The method used by this reminder. */
                bo = c.lz("remindersoverridesminutes", ak);  /* Number of minutes before the start of the event when the reminder should trigger. */
                
                bp = new ConnectionStringReader();
                if (! StringUtil2.LC(bm))
                {
                    bp.B("method", bm);
                }
                
                if (! StringUtil2.LC(bo))
                {
                    bp.B("minutes", bo);
                }
                
                // Each bp is added even when neither method nor minutes passed its guard, keeping
                // one list entry per input index.
                be.Add(bp);
                ak = ak + 1;
            }
            
            if (be.i() > 0)
            {
                bc.B("overrides", be);
            }
            
            if (bc.x() > 0)
            {
                ab.B("reminders", bc);
            }
            
            // Top-level flags such as anyoneCanAddSelf are written straight into ab in the same
            // lowercase form, here with false as the second argument of StringUtil2.Nx.
            bu = c.kJ("anyonecanaddself");  /* Whether anyone can invite themselves to the event. The default is False. */
            if (! StringUtil2.LC(bu))
            {
                ab.B("anyoneCanAddSelf", StringUtil2.kZ(StringUtil2.Nx(bu, false)).ToLower());
            }
            
            bv = c.kJ("colorid");  /* The color of the event. This is an ID referring to an entry in the "event" section of the colors definition (see the "colors" endpoint). */
            if (! StringUtil2.LC(bv))
            {
                ab.B("colorId", bv);
            }
            
            bw = c.kJ("description");  /* Description of the event. */
            if (! StringUtil2.LC(bw))
            {
                ab.B("description", bw);
            }
            
            // extendedProperties holds at most one private pair and one shared pair, because each
            // key and value is read with c.kJ rather than by index. A value whose key fails the
            // guard is dropped. A key that passes is kept, with its value passed through
            // StringUtil2.Nl with "" as the second argument.
            cc = new ConnectionStringReader();
            ch = c.kJ("extendedpropertiesprivatekey");  /* Properties that are private to the copy of the event that appears on this calendar. */
            ck = c.kJ("extendedpropertiesprivatevalue");  /* Properties that are private to the copy of the event that appears on this calendar. */
            cl = c.kJ("extendedpropertiessharedkey");  /* Properties that are shared between copies of the event on other attendees' calendars. */
            co = c.kJ("extendedpropertiessharedvalue");  /* Properties that are shared between copies of the event on other attendees' calendars. */
            cp = new ConnectionStringReader();
            if (! StringUtil2.LC(ch))
            {
                cp.B(ch, StringUtil2.Nl(ck, ""));
                // private is attached only inside the key's guard, so cc.x() is checked afterwards
                // to decide whether extendedProperties is sent at all.
                cc.B("private", cp);
            }
            
            cr = new ConnectionStringReader();
            if (! StringUtil2.LC(cl))
            {
                // The shared pair follows the same rule in its own object cr, so private and
                // shared can each be present or absent independently of the other.
                cr.B(cl, StringUtil2.Nl(co, ""));
                cc.B("shared", cr);
            }
            
            if (cc.x() > 0)
            {
                ab.B("extendedProperties", cc);
            }
            
            // dc collects the gadget fields. eh, its preferences object, is created up front but
            // attached only inside the guard on gadgetpreferenceskey, the same key/value pattern
            // used for extendedProperties.
            dc = new ConnectionStringReader();
            de = c.kJ("gadgettype");  /* The gadget's type. */
            @do = c.kJ("gadgettitle");  /* The gadget's title. */
            ea = c.kJ("gadgetlink");  /* The gadget's URL. */
            eb = c.kJ("gadgeticonlink");  /* The gadget's icon URL. */
            ec = c.kJ("gadgetwidth");  /* The gadget's width in pixels. */
            ed = c.kJ("gadgetheight");  /* The gadget's height in pixels. */
            ee = c.kJ("gadgetdisplay");  /* The gadget's display mode. */
            ef = c.kJ("gadgetpreferenceskey");  /* Preferences key. */
            eg = c.kJ("gadgetpreferencesvalue");  /* Preferences value. */
            eh = new ConnectionStringReader();
            if (! StringUtil2.LC(de))
            {
                dc.B("type", de);
            }
            
            if (! StringUtil2.LC(@do))
            {
                dc.B("title", @do);
            }
            
            if (! StringUtil2.LC(ea))
            {
                dc.B("link", ea);
            }
            
            if (! StringUtil2.LC(eb))
            {
                dc.B("iconLink", eb);
            }
            
            if (! StringUtil2.LC(ec))
            {
                dc.B("width", ec);
            }
            
            if (! StringUtil2.LC(ed))
            {
                dc.B("height", ed);
            }
            
            if (! StringUtil2.LC(ee))
            {
                dc.B("display", ee);
            }
            
            if (! StringUtil2.LC(ef))
            {
                eh.B(ef, StringUtil2.Nl(eg, ""));
                dc.B("preferences", eh);
            }
            
            if (dc.x() > 0)
            {
                ab.B("gadget", dc);
            }
            
            ei = c.kJ("guestscaninviteothers");  /* Whether attendees other than the organizer can invite others to the event. The default is False. */
            if (! StringUtil2.LC(ei))
            {
                ab.B("guestsCanInviteOthers", StringUtil2.kZ(StringUtil2.Nx(ei, false)).ToLower());
            }
            
            ej = c.kJ("guestscanseeotherguests");  /* Whether attendees other than the organizer can see who the event's attendees are. The default is False. */
            if (! StringUtil2.LC(ej))
            {
                ab.B("guestsCanSeeOtherGuests", StringUtil2.kZ(StringUtil2.Nx(ej, false)).ToLower());
            }
            
            ek = c.kJ("location");  /* Geographic location of the event as free-form text. */
            if (! StringUtil2.LC(ek))
            {
                ab.B("location", ek);
            }
            
            el = c.kJ("originalstarttimedate");  /* The date, in the format "yyyy-mm-dd", if this is an all-day event. */
            em = c.kJ("originalstarttimedatetime");  /* The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in 'timeZone'. */
            en = c.kJ("originalstarttimetimezone");  /* The name of the time zone in which the time is specified (e.g. "Europe/Zurich"). Optional. The default is the time zone of the calendar. */
            // originalStartTime is built the same way as start and end from the originalstarttime
            // inputs, and is sent only under the eo.x() > 0 check.
            eo = new ConnectionStringReader();
            if (! StringUtil2.LC(el))
            {
                eo.B("date", el);
            }
            
            if (! StringUtil2.LC(em))
            {
                eo.B("dateTime", em);
            }
            
            if (! StringUtil2.LC(en))
            {
                eo.B("timeZone", en);
            }
            
            if (eo.x() > 0)
            {
                ab.B("originalStartTime", eo);
            }
            
            // Recurrence lines are added to eq as plain strings, not objects, one per index up to
            // c.kf("recurrence"), in index order. ak is reset again for this third loop.
            ep = c.kf("recurrence");
            eq = new ItemList2();
            ak = 0;
            while (ak < ep)  /* List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events. */
            {
                er = c.lz("recurrence", ak);  /* List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events. */
                eq.Add(er);
                ak = ak + 1;
            }
            
            // When ep gives no loop passes, eq has nothing added, and recurrence is sent only when
            // eq.i() is above 0.
            if (eq.i() > 0)
            {
                ab.B("recurrence", eq);
            }
            
            // sequence is passed on as the input string with no number conversion in this code.
            // The same holds for colorId, the gadget width and height, and reminder minutes.
            et = c.kJ("sequence");  /* Sequence number as per iCalendar. */
            if (! StringUtil2.LC(et))
            {
                ab.B("sequence", et);
            }
            
            eu = c.kJ("status");  /* Status of the event. */
            if (! StringUtil2.LC(eu))
            {
                ab.B("status", eu);
            }
            
            ev = c.kJ("summary");  /* Title of the event. */
            if (! StringUtil2.LC(ev))
            {
                ab.B("summary", ev);
            }
            
            ew = c.kJ("transparency");  /* Whether the event blocks time on the calendar. */
            if (! StringUtil2.LC(ew))
            {
                ab.B("transparency", ew);
            }
            
            ex = c.kJ("visibility");  /* Visibility of the event. */
            if (! StringUtil2.LC(ex))
            {
                ab.B("visibility", ex);
            }
            
            // The body is turned into text only after every section has run, so a field added to
            // ab after this line would not be sent.
            ey = SerializeJsonObject(ab);
            try {
                // The request uses the MethodPatch constant, the token z from GetAuthToken, the
                // full address aa and application/json as the content type. Its return text lands
                // in ez and is the only input to the parsing below.
                ez = SendJsonRequest(GoogleCalendarBase.MethodPatch, ey, z, aa, "application/json");
                
            } catch (ServiceException ex3) {
                // In the catch, an ez that passes the StringUtil2.LC guard becomes the message of
                // a ConnectorException. Otherwise ex3 is handed to HandleError, and if that
                // returns, parsing continues with ez as it stands.
                if (! StringUtil2.LC(ez))
                {
                    throw new ConnectorException(ez);
                }
                HandleError(ex3);
                
            }
            
            // A new JsonReader is created for each call and stored in jsonReader, so reader state
            // from an earlier call is not reused.
            jsonReader = new JsonReader();
            jsonReader.L(true);
            
            // Reader settings.
            jsonReader.u("CacheContent=true");
            jsonReader.u("ReturnRawString=false");
            // End
            
            jsonReader.H(ez);
            // Parsing starts at /json. Each nested block below passes Q an absolute /json/[n] path
            // and later "..", pairing every descent with one return before the next top-level
            // field is handled.
            jsonReader.Q("/json");
            
            // Each top-level response field goes to one of seven branches chosen by its name.
            // Field names are joined to child names with no separator to build the names that are
            // set on c with tD.
            for (int e = 0; e < jsonReader.u(); e++) 
            {
                string field = jsonReader.y(e);
                string value = jsonReader.i(e);

                // creator, organizer, start, end and originalStartTime are flattened one level by
                // appending child names to the field name. start with child dateTime gives
                // startdateTime, and creator with email gives creatoremail.
                if (field.Equals("creator") || field.Equals("organizer") || field.Equals("start") || field.Equals("end") || field.Equals("originalStartTime"))
                {
                    // The reader paths used here count from 1 while e counts from 0, hence e + 1:
                    // the third top-level field, e = 2, is reached as /json/[3].
                    jsonReader.Q("/json/[" + (e + 1).ToString() + "]");
                    for (int i = 0; i < jsonReader.u(); i++)
                    {
                        string n = jsonReader.y(i);
                        string v = jsonReader.i(i);
                        c.tD(field + n, v);
                    }
                    jsonReader.Q("..");
                }
                else if (field.Equals("recurrence"))
                {
                    // Every recurrence item is written under the same name, recurrence#, once per
                    // item in order. A response with three rules calls tD three times with that
                    // one name.
                    jsonReader.Q("/json/[" + (e + 1).ToString() + "]");
                    for (int i = 0; i < jsonReader.u(); i++)
                    {
        				string v = jsonReader.i(i);
        				c.tD(field + "#", v);
                    }
                    jsonReader.Q("..");
                }
                else if (field.Equals("attendees"))
                {
                    // Attendees are two levels deep. Each attendee object is entered with ./[i +
                    // 1], and each of its fields is written as attendees + child name + #, such as
                    // attendeesemail#.
                    jsonReader.Q("/json/[" + (e + 1).ToString() + "]");
                    for (int i = 0; i < jsonReader.u(); i++)
                    {
                        jsonReader.Q("./[" + (i + 1).ToString() + "]");
                        for (int k = 0; k < jsonReader.u(); k++)
                        {
                            string n = jsonReader.y(k);
                            string v = jsonReader.i(k);
        				    c.tD(field + n + "#", v);
                        }
                        jsonReader.Q("..");
                    }
                    jsonReader.Q("..");
                }
                else if (field.Equals("extendedProperties"))
                {
                    // For each child object of extendedProperties, such as private or shared, both
                    // the key and the value of every pair inside are written. The names look like
                    // extendedPropertiesprivatekey and extendedPropertiesprivatevalue, so several
                    // pairs in one object repeat those two names.
                    jsonReader.Q("/json/[" + (e + 1).ToString() + "]");
                    for (int i = 0; i < jsonReader.u(); i++)
                    {
                        string n = jsonReader.y(i);
                        jsonReader.Q("./[" + (i + 1).ToString() + "]");
                        for (int j = 0; j < jsonReader.u(); j++)
                        {
                            string key = jsonReader.y(j);
                            string val = jsonReader.i(j);
        				    c.tD(field + n + "key", key);
        				    c.tD(field + n + "value", val);
                        }
                        jsonReader.Q("..");
                    }
                    jsonReader.Q("..");
                }
                else if (field.Equals("gadget"))
                {
                    jsonReader.Q("/json/[" + (e + 1).ToString() + "]");
                    for (int i = 0; i < jsonReader.u(); i++)
                    {
                        string n = jsonReader.y(i);
                        string v = jsonReader.i(i);

                        // Within gadget only preferences is nested. Its pairs use the key/value
                        // naming of extendedProperties, giving gadgetpreferenceskey and
                        // gadgetpreferencesvalue, while every other gadget child becomes gadget +
                        // name, for example gadgettitle.
                        if (n.Equals("preferences"))
                        {
                            jsonReader.Q("./preferences");
                            for (int j = 0; j < jsonReader.u(); j++)
                            {
                                string key = jsonReader.y(j);
                                string val = jsonReader.i(j);
            				    c.tD(field + n + "key", key);
            				    c.tD(field + n + "value", val);
                            }
                            jsonReader.Q("..");
                        }
                        else
                        {
            				c.tD(field + n, v);
                        }
                    }
                    jsonReader.Q("..");
                }
                else if (field.Equals("reminders"))
                {
                    // reminders mixes plain children with the overrides list, so each child name
                    // is checked before deciding whether to descend.
                    jsonReader.Q("/json/[" + (e + 1).ToString() + "]");
                    for (int i = 0; i < jsonReader.u(); i++)
                    {
                        string n = jsonReader.y(i);
                        string v = jsonReader.i(i);

                        if (n.Equals("overrides"))
                        {
                            jsonReader.Q("./overrides");
                            // This loop counts j from 1 up to the child count inclusive and uses j
                            // directly in ./[j], reaching the same 1-based positions the other
                            // loops reach with i + 1. Each override field becomes reminders +
                            // overrides + key + #, such as remindersoverridesminutes#.
                            for (int j = 1; j <= jsonReader.u(); j++)
                            {
                                jsonReader.Q("./[" + j + "]");
                                for (int l = 0; l < jsonReader.u(); l++)
                                {
                                    string key = jsonReader.y(l);
                                    string val = jsonReader.i(l);
            				        c.tD(field + n + key + "#", val);
                                }
                                jsonReader.Q("..");
                            }
                            jsonReader.Q("..");
                        }
                        else
                        {
            				// Other reminders children, such as useDefault, become reminders +
            				// name, giving remindersuseDefault.
            				c.tD(field + n, v);
                        }
                    }
                    jsonReader.Q("..");
                }
                else
                {
                    // Any field not named above, such as summary or etag, is set on c under its
                    // own name with its value unchanged.
                    c.tD(field, value);
                }
            }

            // After all output names are set, c.tY is called with "Update event " followed by the
            // event id q, and null.
            c.tY("Update event " + q, null);
        }
        
        
        /* Return Method_Info node. */
        public string BuildInfoXml()
        {
            // Builds the rsb:info description by plain concatenation. Nothing here reads Context
            // or the inputs, so it does not depend on an UpdateEvent call.
            XmlBuilder sb = new XmlBuilder();
            sb.XG("<rsb:info desc='Update an event.'>");
            // The shared blocks from GoogleCalendarBase come first, followed by this command's own
            // input and output entries.
            sb.XG(GoogleCalendarBase.NamespaceXml);
            sb.XG(GoogleCalendarBase.AuthTokenXml);
            sb.XG(GoogleCalendarBase.EmailXml);
            sb.XG(GoogleCalendarBase.PasswordXml);
            sb.XG(GoogleCalendarBase.CommonOptionsXml);
            sb.XG(GoogleCalendarBase.ShareAuthTokenXml);
            sb.XG(GoogleCalendarBase.ApiKeyXml);
            // calendarid and id are the only inputs marked required=true. UpdateEvent uses each of
            // the others only when it passes that input's StringUtil2.LC guard.
            sb.XG("<input name=calendarid                      desc='Calendar identifier of the source calendar where the event currently is on.' required=true />");
            sb.XG("<input name=id                              desc='The event identifier.' required=true />");
            // Apostrophes inside desc are written as &apos; because each desc value is delimited
            // by single quotes.
            sb.XG("<input name=sendnotifications               desc='Whether to send notifications about the change of the event&apos;s organizer. The default is False.' />");
            // Parent path - attendees
            sb.XG("<input name=attendeesemail#                 desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
            // The input names ending in # are exactly the ones UpdateEvent reads by index with
            // c.kf and c.lz: the six attendee fields, the two reminder-override fields and
            // recurrence.
            sb.XG("<input name=attendeesadditionalguests#      desc='Number of additional guests.'/>");
            sb.XG("<input name=attendeescomment#               desc='The attendee&apos;s response comment.'/>");
            sb.XG("<input name=attendeesdisplayname#           desc='The attendee&apos;s name, if available.'/>");
            sb.XG("<input name=attendeesoptional#              desc='Whether this is an optional attendee.' />");
            // The values attribute lists the accepted choices as one comma-separated string inside
            // single quotes.
            sb.XG("<input name=attendeesresponsestatus#        desc='The attendee&apos;s response status.' values='needsAction,declined,tentative,accepted'/>");
            // Parent path - end
            sb.XG("<input name=enddate                         desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            sb.XG("<input name=enddatetime                     desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            sb.XG("<input name=endtimezone                     desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            // Parent path - start
            sb.XG("<input name=startdate                       desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            sb.XG("<input name=startdatetime                   desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            sb.XG("<input name=starttimezone                   desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            // Parent path - reminders
            sb.XG("<input name=remindersusedefault             desc='Whether the default reminders of the calendar apply to the event.' />");
            // Parent path - reminders | overrides
            sb.XG("<input name=remindersoverridesmethod#       desc='The method used by this reminder.' values='email,sms,popup'/>");
            sb.XG("<input name=remindersoverridesminutes#      desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
            sb.XG("<input name=anyonecanaddself                desc='Whether anyone can invite themselves to the event. The default is False.' />");
            sb.XG("<input name=colorid                         desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
            sb.XG("<input name=description                     desc='Description of the event.'/>");
            // Parent path - extendedproperties | private
            sb.XG("<input name=extendedpropertiesprivatekey    desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
            sb.XG("<input name=extendedpropertiesprivatevalue  desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
            // Parent path - extendedproperties | shared
            sb.XG("<input name=extendedpropertiessharedkey     desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
            sb.XG("<input name=extendedpropertiessharedvalue   desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
            // Parent path - gadget
            sb.XG("<input name=gadgettype                      desc='The gadget&apos;s type.'/>");
            sb.XG("<input name=gadgettitle                     desc='The gadget&apos;s title.'/>");
            sb.XG("<input name=gadgetlink                      desc='The gadget&apos;s URL.'/>");
            sb.XG("<input name=gadgeticonlink                  desc='The gadget&apos;s icon URL.'/>");
            sb.XG("<input name=gadgetwidth                     desc='The gadget&apos;s width in pixels.'/>");
            sb.XG("<input name=gadgetheight                    desc='The gadget&apos;s height in pixels.'/>");
            sb.XG("<input name=gadgetdisplay                   desc='The gadget&apos;s display mode.'/>");
            // Parent path - gadget | preferences
            sb.XG("<input name=gadgetpreferenceskey            desc='Preferences key.'/>");
            sb.XG("<input name=gadgetpreferencesvalue          desc='Preferences value.'/>");
            sb.XG("<input name=guestscaninviteothers           desc='Whether attendees other than the organizer can invite others to the event. The default is False.'/>");
            sb.XG("<input name=guestscanseeotherguests         desc='Whether attendees other than the organizer can see who the event&apos;s attendees are. The default is False.'/>");
            sb.XG("<input name=location                        desc='Geographic location of the event as free-form text.'/>");
            // Parent path - originalstarttime
            sb.XG("<input name=originalstarttimedate           desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            sb.XG("<input name=originalstarttimedatetime       desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            sb.XG("<input name=originalstarttimetimezone       desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            sb.XG("<input name=recurrence#                     desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
            sb.XG("<input name=sequence                        desc='Sequence number as per iCalendar.'/>");
            sb.XG("<input name=status                          desc='Status of the event.' values='confirmed,tentative,cancelled'/>");
            sb.XG("<input name=summary                         desc='Title of the event.'/>");
            sb.XG("<input name=transparency                    desc='Whether the event blocks time on the calendar.' values='opaque,transparent'/>");
            sb.XG("<input name=visibility                      desc='Visibility of the event.' values='default,public,private,confidential'/>");
            // Output entries start here. The names with # are the repeated values, matching the #
            // suffix UpdateEvent adds for attendees, recurrence and reminder overrides.
            sb.XG("<output name=kind                           desc='Type of the resource (\"calendar#event\").'/>");
            sb.XG("<output name=etag                           desc='ETag of the resource.'/>");
            sb.XG("<output name=id                             desc='Identifier of the event.'/>");
            sb.XG("<output name=status                         desc='Status of the event.'/>");
            sb.XG("<output name=htmllink                       desc='An absolute link to this event in the Google Calendar Web UI.'/>");
            sb.XG("<output name=created                        desc='Creation time of the event (as a RFC 3339 timestamp).'/>");
            sb.XG("<output name=updated                        desc='Last modification time of the event (as a RFC 3339 timestamp).'/>");
            sb.XG("<output name=summary                        desc='Title of the event.'/>");
            sb.XG("<output name=description                    desc='Description of the event.'/>");
            sb.XG("<output name=location                       desc='Geographic location of the event as free-form text.'/>");
            sb.XG("<output name=colorid                        desc='The color of the event. This is an ID referring to an entry in the \"event\" section of the colors definition (see the \"colors\" endpoint).'/>");
            sb.XG("<output name=creatoremail                   desc='The creator&apos;s email address, if available.'/>");
            sb.XG("<output name=creatordisplayname             desc='The creator&apos;s name, if available.'/>");
            sb.XG("<output name=organizeremail                 desc='The organizer&apos;s email address, if available.'/>");
            sb.XG("<output name=organizerdisplayname           desc='The organizer&apos;s name, if available.'/>");
            sb.XG("<output name=startdate                      desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            sb.XG("<output name=startdatetime                  desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            sb.XG("<output name=starttimezone                  desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            sb.XG("<output name=enddate                        desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            sb.XG("<output name=enddatetime                    desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            sb.XG("<output name=endtimezone                    desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            sb.XG("<output name=recurrence#                    desc='List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event. This field is omitted for single events or instances of recurring events.'/>");
            sb.XG("<output name=recurringeventid               desc='For an instance of a recurring event, this is the event ID of the recurring event itself. Immutable.'/>");
            sb.XG("<output name=originalstarttimedate          desc='The date, in the format \"yyyy-mm-dd\", if this is an all-day event.'/>");
            sb.XG("<output name=originalstarttimedatetime      desc='The time, as a combined date-time value (formatted according to RFC 3339). A time zone offset is required unless a time zone is explicitly specified in &apos;timeZone&apos;.'/>");
            sb.XG("<output name=originalstarttimetimezone      desc='The name of the time zone in which the time is specified (e.g. \"Europe/Zurich\"). Optional. The default is the time zone of the calendar.'/>");
            sb.XG("<output name=transparency                   desc='Whether the event blocks time on the calendar.'/>");
            sb.XG("<output name=visibility                     desc='Visibility of the event.'/>");
            sb.XG("<output name=icaluid                        desc='Event ID in the iCalendar format.'/>");
            sb.XG("<output name=sequence                       desc='Sequence number as per iCalendar.'/>");
            // Parent path - attendees
            sb.XG("<output name=attendeesemail#                desc='The attendee&apos;s email address, if available. This field must be present when adding an attendee.'/>");
            sb.XG("<output name=attendeesdisplayname#          desc='The attendee&apos;s name, if available.'/>");
            sb.XG("<output name=attendeesorganizer#            desc='Whether the attendee is the organizer of the event.'/>");
            sb.XG("<output name=attendeesself#                 desc='Whether this entry represents the calendar on which this copy of the event appears.'/>");
            sb.XG("<output name=attendeesresource#             desc='Whether the attendee is a resource.'/>");
            sb.XG("<output name=attendeesoptional#             desc='Whether this is an optional attendee.'/>");
            sb.XG("<output name=attendeesresponsestatus#       desc='The attendee&apos;s response status.'/>");
            sb.XG("<output name=attendeescomment#              desc='The attendee&apos;s response comment.'/>");
            sb.XG("<output name=attendeesadditionalguests#     desc='Number of additional guests.'/>");
            // End
            sb.XG("<output name=attendeesomitted               desc='Whether attendees have been omitted from the event&apos;s representation. When retrieving an event, this is due to a restriction specified by the &apos;maxAttendee&apos; query parameter. When updating an event, this can be used to only update the participant&apos;s response. '/>");
            // Parent path - extendedproperties | private
            sb.XG("<output name=extendedpropertiesprivatekey   desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
            sb.XG("<output name=extendedpropertiesprivatevalue desc='Properties that are private to the copy of the event that appears on this calendar.'/>");
            // Parent path - extendedproperties | shared
            sb.XG("<output name=extendedpropertiessharedkey    desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
            sb.XG("<output name=extendedpropertiessharedvalue  desc='Properties that are shared between copies of the event on other attendees&apos; calendars.'/>");
            // Parent path - gadget
            sb.XG("<output name=gadgettype                     desc='The gadget&apos;s type.'/>");
            sb.XG("<output name=gadgettitle                    desc='The gadget&apos;s title.'/>");
            sb.XG("<output name=gadgetlink                     desc='The gadget&apos;s URL.'/>");
            sb.XG("<output name=gadgeticonlink                 desc='The gadget&apos;s icon URL.'/>");
            sb.XG("<output name=gadgetwidth                    desc='The gadget&apos;s width in pixels.'/>");
            sb.XG("<output name=gadgetheight                   desc='The gadget&apos;s height in pixels.'/>");
            sb.XG("<output name=gadgetdisplay                  desc='The gadget&apos;s display mode.'/>");
            // Parent path - gadget | preferences
            sb.XG("<output name=gadgetpreferenceskey           desc='Preferences.'/>");
            sb.XG("<output name=gadgetpreferencesvalue         desc='Preferences.'/>");
            sb.XG("<output name=anyonecanaddself               desc='Whether anyone can invite themselves to the event.'/>");
            sb.XG("<output name=guestscaninviteothers          desc='Whether attendees other than the organizer can invite others to the event.'/>");
            sb.XG("<output name=guestscanseeotherguests        desc='Whether attendees other than the organizer can see who the event&apos;s attendees are.'/>");
            sb.XG("<output name=privatecopy                    desc='Whether this is a private event copy where changes are not shared with other copies on other calendars.'/>");
            // Parent path - reminders
            sb.XG("<output name=remindersusedefault            desc='Whether the default reminders of the calendar apply to the event.'/>");
            // Parent path - reminders | overrides
            sb.XG("<output name=remindersoverridesmethod#      desc='The method used by this reminder.'/>");
            sb.XG("<output name=remindersoverridesminutes#     desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
            // End
            sb.XG("</rsb:info>");
            // The complete rsb:info text, from the opening tag to </rsb:info>, is returned as one
            // string.
            string rt = sb.ToString();
            return rt;
            
        }
        
        
    }
    
    
}
