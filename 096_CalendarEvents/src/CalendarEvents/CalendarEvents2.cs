/*
 * Routes a calendar event request to one of four actions (get or list, insert, update, delete),
 * prepares its attributes, and later reshapes each returned row. Execute resolves the calendar id
 * and picks the ICommand for the action. It then reformats the date columns, splits the reminder
 * lists and builds gadget and attendee rows. Finally it passes the command, the attribute set and
 * this object to hC. Paginate reads calendarId, pageNumber and maxItems, which Execute sets, so it
 * depends on Execute having run first on the same instance.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Web;
using System.Resources;

namespace CalendarEvents {
	internal class CalendarEvents2 : ICommand, IOperation
	{
		protected internal ContactWriter Context;

	    protected internal string operationName;

	    protected internal ICommand operation;

	    protected internal string calendarId;

	    /// <summary>
	    /// Passed together with ReminderOutputNames and lined up by index, so both arrays must keep
	    /// the same length and order; attendeesemail and attendeesdisplayname also appear in
	    /// AttendeeInputNames.
	    /// </summary>
	    protected internal string[] ReminderInputNames = new string[]{"remindersoverridesmethod",                     "remindersoverridesminutes",                     "recurrence",                     "attendeesemail",                     "attendeesdisplayname"};

	    protected internal string[] ReminderOutputNames = new string[]{"ReminderOverrideMethods",                     "ReminderOverrideMinutes",                     "Recurrences",                     "AttendeesEmails",                     "AttendeesDisplayNames"};

	    /// <summary>
	    /// Lined up by index with GadgetOutputNames and used with the "GadgetAggregate" name both
	    /// when rows are built in Execute and when the table is rebuilt in Paginate.
	    /// </summary>
	    protected internal string[] GadgetInputNames = new string[]{"gadgettype",                     "gadgettitle",                     "gadgetlink",                     "gadgeticonlink",                     "gadgetwidth",                     "gadgetheight",                     "gadgetdisplay",                     "gadgetpreferenceskey",                     "gadgetpreferencesvalue"};

	    protected internal string[] GadgetOutputNames = new string[]{"GadgetType",                     "GadgetTitle",                     "GadgetLink",                     "GadgetIconLink",                     "GadgetWidth",                     "GadgetHeight",                     "GadgetDisplay",                     "GadgetPreferencesKey",                     "GadgetPreferencesValue"};

	    /// <summary>
	    /// Lined up by index with AttendeeOutputNames and used with "AttendeesAggregate" in both
	    /// Execute and Paginate.
	    /// </summary>
	    protected internal string[] AttendeeInputNames = new string[]{"attendeesemail",                     "attendeesdisplayname",                     "attendeesorganizer",                     "attendeesself",                     "attendeesresource",                     "attendeesoptional",                     "attendeesresponsestatus",                     "attendeescomment",                     "attendeesadditionalguests"};

	    protected internal string[] AttendeeOutputNames = new string[]{"AttendeesEmail",                     "AttendeesDisplayName",                     "AttendeesOrganizer",                     "AttendeesSelf",                     "AttendeesResource",                     "AttendeesOptional",                     "AttendeesResponseStatus",                     "AttendeesComment",                     "AttendeesAdditionalGuests"};

	    /// <summary>
	    /// Base names only; the date helpers add suffixes such as "DateTime", "Date", "date" and
	    /// "datetime", so Start becomes StartDateTime or StartDate.
	    /// </summary>
	    protected internal string[] DateColumns = new string[]{"Start", "End", "OriginalStartTime"};

	    /// <summary>
	    /// Restored from rows@next in Execute and raised by one on every Paginate call.
	    /// </summary>
	    protected internal int pageNumber = 0;

	    /// <summary>
	    /// Limit taken from MaxItems; a value of 0 turns off both limit checks in Paginate.
	    /// </summary>
	    protected internal int maxItems = 0;
			
		/// <summary>
		/// Returns the description markup joined from the five strings passed to XG; inputs and
		/// outputs are wildcards because they differ by action.
		/// </summary>
		public string Describe()
		{
			XmlBuilder a = new XmlBuilder();
			a.XG("<rsb:info                     desc='Perform an operation on calendar events.'>");
			a.XG("<input name='*'               desc='Inputs may vary for various operations.' />");
			a.XG("<output name='id'             desc='Id of the returned entity.' />");
			a.XG("<output name='*'              desc='Entities may be returned with many values.' />");
			a.XG("</rsb:info>");
			string b = a.ToString();
			return b;
		}

		public void Execute(ContactWriter a)
		{
			// Cleared at the start of each call so that a reused instance does not keep the name
			// from an earlier call.
			this.operationName = "";
			this.Context = a;
			IConfigService d = (IConfigService) a.kR("language.service");
			AttributeItemBase e = d.kY("_where");
			AttributeItemBase f = a.kS();
			StringUtil2.uu(a.kh(), f, false);
			System.String h = a.kJ("action");
			ConnectionSettingsCopier.CopyConnectionSettings(a, f);
			QueryRewriter.Rewrite(a, f, "CalendarEvents", new string[]{"maxitems", "timemax", "timemin", "updatedmin", "query", "orderby"});
			this.maxItems = StringUtil2.kQ(f.GetAttr("MaxItems"));
			// rows@next has the token:page form that Paginate writes. For "abc:def:3", the split
			// is at the last colon, giving pagetoken "abc:def" and passing "3" through kQ into
			// pageNumber.
			if (!StringUtil2.LC(f.GetAttr("rows@next")))
			{
			 string nextPage = f.GetAttr("rows@next");
			 // A value without a colon is ignored, so pagetoken stays unset and pageNumber keeps
			 // its value.
			 if (nextPage.Contains(":"))
			 {
			  int separatorIndex = nextPage.LastIndexOf(":");
			  f.SetAttr("pagetoken", nextPage.Substring(0, separatorIndex));
			  this.pageNumber = StringUtil2.kQ(nextPage.Substring(separatorIndex + 1));
			 }
			}
			// The calendar id is chosen in this order: the CalendarId attribute, then CalendarId
			// on the _where item, then the email attribute; if none is set, the request fails.
			if (!StringUtil2.LC(f.GetAttr("CalendarId")))
			 {
			  calendarId = f.GetAttr("CalendarId");
			 }
			 else
			 {
			  if (e != null && !StringUtil2.LC(e.GetAttr("CalendarId")))
			  {
			   calendarId = e.GetAttr("CalendarId");
			  }
			  else
			  {
			   if (!StringUtil2.LC(f.GetAttr("email")))
			   {
			    System.String email = f.GetAttr("email");
			    if (!email.Contains("@"))
			    {
			     email = email + "@gmail.com";
			    }
			    f.SetAttr("CalendarId", email);
			    calendarId = email;
			   }
			   else
			   {
			    throw ErrorFactory2.A("CalendarEventsException", "You must either specify the Email in the connection string or the calendar Id in the WHERE clause to query calendar events.", new object[0]);
			   }
			  }
			 }
			 // Get with an Id fetches a single event, and Get without one lists events.
			 if (h.Equals("Get"))
			 {
			  if (!StringUtil2.LC(a.kJ("Id")))
			  {
			   this.operationName = "googlecalEventGet";
			   operation = new GetEvent();
			  }
			  else
			  {
			   this.operationName = "googlecalEventList";
			   operation = new EventListCommand();
			  }
			 }
			 else
			 {
			  if (h.Equals("Post"))
			  {
			   this.operationName = "googlecalEventInsert";
			   operation = new EventInsertCommand();
			  }
			  else
			  {
			   // Update needs an event Id, and the error is raised before any command is created.
			   if (h.Equals("Merge"))
			   {
			    if (StringUtil2.LC(a.kJ("Id")))
			    {
			     throw ErrorFactory2.A("CalendarEventsException", "You must specify the Id (event Id) of the event you want to update.", new object[0]);
			    }
			    if (e != null && !StringUtil2.LC(e.GetAttr("calendarId")))
			    {
			     f.SetAttr("CalendarId", e.GetAttr("CalendarId"));
			    }
			    this.operationName = "googlecalEventUpdate";
			    operation = new EventUpdater();
			   }
			   else
			   {
			    // Delete has the same Id requirement as Merge.
			    if (h.Equals("Delete"))
			    {
			     if (StringUtil2.LC(a.kJ("Id")))
			     {
			      throw ErrorFactory2.A("CalendarEventsException", "You must specify the Id (event Id) of the event you want to delete.", new object[0]);
			     }
			     if (e != null && !StringUtil2.LC(e.GetAttr("calendarId")))
			     {
			      f.SetAttr("CalendarId", e.GetAttr("CalendarId"));
			     }
			     this.operationName = "googlecalEventDelete";
			     operation = new DeleteEvent();
			    }
			    else
			    {
			     throw ErrorFactory2.A("CalendarEventsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
			    }
			   }
			  }
			 }
			 // FormatDates must run before ConvertAllDayDates, because the latter looks for
			 // "T00:00:00" in the DateTime text that FormatDates writes.
			 this.FormatDates(f, DateColumns);
			 this.ConvertAllDayDates(f, DateColumns);
			 // The two values are compared by the Length of K's result with ";" as separator. The
			 // check applies only when both attributes are non-null.
			 if (!(f.GetAttr("ReminderOverrideMethods") == null || f.GetAttr("ReminderOverrideMinutes") == null || StringUtil2.K(f.GetAttr("ReminderOverrideMethods"), true, ";").Length == StringUtil2.K(f.GetAttr("ReminderOverrideMinutes"), true, ";").Length))
			 {
			  throw ErrorFactory2.A("CalendarEventsException", "You must specify the same number of ReminderMethods and ReminderMinutes.", new object[0]);
			 }
			 GoogleAttributeHelper.SplitAttributes(f, ReminderInputNames, ReminderOutputNames);
			 GoogleAttributeHelper.AddRowsFromXml(a, f, GadgetInputNames, GadgetOutputNames, "GadgetAggregate");
			 GoogleAttributeHelper.AddRowsFromXml(a, f, AttendeeInputNames, AttendeeOutputNames, "AttendeesAggregate");
			 if (!StringUtil2.LC(f.GetAttr("query")))
			 {
			  f.SetAttr("query", StringUtil2.Lu(f.GetAttr("query")));
			 }
			 // Hands the chosen command, the prepared attributes and this object, as the
			 // IOperation, to hC.
			 a.hC(operation, f, this);
			}

	    /// <summary>
	    /// With maxItems 2, the first call sets rows@next to "token:1" if nextpagetoken is present.
	    /// The second call sets no rows@next, since 2 &gt;= 2, and the third skips Context.ka
	    /// altogether. With maxItems 0, only nextpagetoken decides.
	    /// </summary>
	    public void Paginate(AttributeItemBase a)
	  	{
	   		this.NormalizeDates(a, this.DateColumns);
	   		GoogleAttributeHelper.BuildXmlTable(a, this.GadgetInputNames, this.GadgetOutputNames, "GadgetAggregate");
	   		GoogleAttributeHelper.BuildXmlTable(a, this.AttendeeInputNames, this.AttendeeOutputNames, "AttendeesAggregate");
	   		GoogleAttributeHelper.JoinAttributes(a, this.ReminderInputNames, this.ReminderOutputNames);
	   		// Every row gets the calendar id that Execute resolved, whatever its source.
	   		a.SetAttr("CalendarId", calendarId);
	   		this.pageNumber = this.pageNumber + 1;
	   		if (!(this.pageNumber > this.maxItems && this.maxItems != 0))
	   		{
	    		if (!(StringUtil2.LC(a.GetAttr("nextpagetoken")) || this.pageNumber >= this.maxItems && this.maxItems != 0))
	    		{
	     			a.SetAttr("rows@next", a.GetAttr("nextpagetoken") + ":" + this.pageNumber);
	    		}
	    		Context.ka();
	   		}
	  	}
	  	
	 	/// <summary>
	 	/// For each base name, the "date" value is used if present, otherwise the "datetime" value.
	 	/// The value goes through DateParser.m, and its ToString is stored under "DateTime". The
	 	/// flag records whether the last column that had a value came from "date", so Start with a
	 	/// date and End with a datetime gives FALSE. AllDayEvent is written only when LC holds for
	 	/// its current value.
	 	/// </summary>
	 	private void NormalizeDates(AttributeItemBase a, string[] d)
	 	{
	  		DateParser e;
	  		e = new DateParser();
	  		bool f;
	  		f = false;
	  		foreach (string b in d)
	  		{
	   			if (!StringUtil2.LC(a.GetAttr(b + "date")))
	   			{
	    			e = DateParser.m(a.GetAttr(b + "date"));
	    			a.SetAttr(b + "DateTime", e.ToString());
	    			f = true;
	   			}
	   			else
	   			{
	    			if (!StringUtil2.LC(a.GetAttr(b + "datetime")))
	    			{
	     				e = DateParser.m(a.GetAttr(b + "datetime"));
	     				a.SetAttr(b + "DateTime", e.ToString());
	     				f = false;
	    			}
	   			}
	  		}
	  		
	  		if (StringUtil2.LC(a.GetAttr("AllDayEvent")))
	  		{
	   			a.SetAttr("AllDayEvent", f ? "TRUE" : "FALSE");
	  		}
	 	}

	 	/// <summary>
	 	/// For each base name, the DateTime value is rewritten through DateParser.x and x(""). Only
	 	/// when that value is empty is the Date value rewritten with x("yyyy-MM-dd"), so a column
	 	/// that has both keeps its Date unchanged.
	 	/// </summary>
	 	private void FormatDates(AttributeItemBase a, string[] d)
	 	{
	  		DateParser f;
	  		foreach (string b in d)
	  		{
	   			if (!StringUtil2.LC(a.GetAttr(b + "DateTime")))
	   			{
	    			f = DateParser.x(a.GetAttr(b + "DateTime"),false,true);
	    			a.SetAttr(b + "DateTime",f.x(""));
	   			}
	   			else
	   			{
	    			if (!StringUtil2.LC(a.GetAttr(b + "Date")))
	    			{
	     				f = DateParser.x(a.GetAttr(b + "Date"),false,true);
	     				a.SetAttr(b + "Date",f.x("yyyy-MM-dd"));
	    			}
	  			}
	  		}
	 	}

	 	/// <summary>
	 	/// e starts true and is replaced by Nx of AllDayEvent when that attribute is given. Any
	 	/// non-empty DateTime without "T00:00:00" forces e to false. With no DateTime values and no
	 	/// AllDayEvent, e stays true but nothing is converted.
	 	/// </summary>
	 	private void ConvertAllDayDates(AttributeItemBase a, string[] d)
	 	{
	  		bool e;
	  		e = true;
	  		if (!StringUtil2.LC(a.GetAttr("AllDayEvent")))
	  		{
	   			e = StringUtil2.Nx(a.GetAttr("AllDayEvent"),false);
	  		}
	  		foreach (string f in d)
	  		{
	   			if (!(StringUtil2.LC(a.GetAttr(f + "DateTime")) || a.GetAttr(f + "DateTime").Contains("T00:00:00")))
	   			{
	    			e = false;
	   			}
	  		}
	  		
	  		if (e)
	  		{
	   			foreach (string f in d)
	   			{
	    			if (!StringUtil2.LC(a.GetAttr(f + "DateTime")))
	    			{
	     				string h;
	     				h = a.GetAttr(f + "DateTime");
	     				// The text before the first "T" becomes the Date value, and DateTime is
	     				// cleared so that only the date form remains.
	     				a.SetAttr(f + "Date", h.Substring(0, h.IndexOf("T")));
	     				a.SetAttr(f + "DateTime", (string) null);
	    			}
	   			}
	  		}
	 	}
	 }
}
