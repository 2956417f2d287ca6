/*
 * Updates the user's entry for one calendar in the calendar list. Execute checks that an id is
 * present. It then pairs the repeated remindersmethod and remindersminutes inputs by index and
 * validates each pair. Next it builds a JSON body from the reminders and any supplied colour,
 * visibility and summary-override inputs, and sends a PATCH to CalendarListUrl followed by the id.
 * The reply is written as one row, with default reminders flattened into repeated outputs.
 * GetDescription declares those inputs and outputs.
 */
using System;

namespace CalendarEvents
{
    internal class UpdateCalendarListCommand : GoogleCalendarApiBase , ICommand
    		{
    public void Execute( ContactWriter c ) 
    { 
    	this.Context = c;
        if ( StringUtil2.V() ) 
		{
		StringUtil2.xx(c, null);
    	}
    	
    	String calendarId = c.kJ("id");
    	
    	if(StringUtil2.LC(calendarId)){
    		throw ErrorFactory.y("ListUpdateException", "The Id must be specified.", new object[0]);
    	}

    	// The two lists are paired by index, so their counts must match; for example, two methods
    	// with one minutes value throws before any request.
    	int methodCount = c.kf("remindersmethod");
    	int minutesCount = c.kf("remindersminutes");
    	if ( methodCount != minutesCount ) {
    		throw new ConnectorException("The remindersmethod and remindersminutes must be equal.");
    	}

    	String p = this.GetAuthToken( c, CalendarServiceName );
    	
    	String q = CalendarListUrl + "/" + StringUtil2.Lu(calendarId);

    	ItemList2 reminders = new ItemList2();
    	Boolean stopped = false;
    	for ( int i=0; i < methodCount; i++ ) {
    		ConnectionStringReader reminder = new ConnectionStringReader();
    		// Lowercasing makes the check case-insensitive, so "Popup" passes. The method is
    		// checked before its minutes, so an invalid method throws even in the pair that would
    		// stop the loop.
    		String method = c.lz("remindersmethod", i).ToLower();
    		if ( !( method.Equals("email") || method.Equals("popup") || method.Equals("sms") ) ) {
    			throw ErrorFactory.y("ListUpdateException", "Only Email, Popup, or SMS are valid inputs for the RemindersMethod.", new object[0]);
    		}
    		String minutes = c.lz("remindersminutes", i);
    		int minutesValue = ValueParser.ParseInt(minutes);
    		// A negative minutes value ends collection: with minutes 10, -1, 30 only the first
    		// reminder is sent, and the stopping pair and everything after it are dropped.
    		if ( minutesValue < 0 ) {
    			stopped = true;
    			break;
    		}
    		reminder.B("method", method);
    		// The original minutes text goes into the body, not the parsed number.
    		reminder.B("minutes", minutes);
    		reminders.Add(reminder);
    	}

    	ConnectionStringReader body = new ConnectionStringReader();
    	body.B("id", calendarId);
    	// defaultReminders is sent when any reminder was kept or the loop stopped. A first minutes
    	// of -1 therefore sends an empty list, while giving no reminder inputs leaves the key out
    	// entirely.
    	if ( reminders.i() > 0 || stopped ) {
    		body.B("defaultReminders", reminders);
    	}

    	String colorId = c.kJ("colorid");
    	if ( !StringUtil2.LC(colorId) ) {
    		body.B("colorId", colorId);
    	}

    	String hidden = c.kJ("hidden");
    	if ( !StringUtil2.LC(hidden) ) {
    		// hidden and selected are sent only when given; each goes through Nx with false as the
    		// fallback and is lowercased.
    		body.B("hidden", StringUtil2.kZ(StringUtil2.Nx(hidden, false)).ToLower());
    	}

    	String selected = c.kJ("selected");
    	if ( !StringUtil2.LC(selected) ) {
    		body.B("selected", StringUtil2.kZ(StringUtil2.Nx(selected, false)).ToLower());
    	}

    	String summaryOverride = c.kJ("summaryoverride");
    	if ( !StringUtil2.LC(summaryOverride) ) {
    		body.B("summaryOverride", summaryOverride);
    	}

    	String json = this.SerializeJsonObject(body);
    	String response = "";
    	try 
    	{
    		// A throw from SendJsonRequest leaves response empty, so HandleError(x) handles the
    		// failure.
    		response = this.SendJsonRequest ( MethodPatch, json, p, q, "application/json");
    	} 
    	catch( ServiceException x ){
    		if ( !String.IsNullOrEmpty(response) ){ throw new ConnectorException(response);}
        	HandleError(x);
    	}
    	
    	jsonReader = new JsonReader();
    	jsonReader.L(true);
		jsonReader.u("CacheContent=true");
		jsonReader.u("ReturnRawString=false");
		jsonReader.H(response);

		jsonReader.Q("/json/");

        int count = jsonReader.u();
        for(int i=0; i < count; i ++){
		   String value = jsonReader.i(i);
		   String name = jsonReader.y(i);
		   	  // The reader steps into each reminder with a 1-based path, writing names such as
		   	  // remindersmethod# and remindersminutes#. The closing ".." returns it to /json, so
		   	  // the i loop continues over the remaining top-level fields.
		   	  if(name.Equals("defaultReminders")){
				   	 jsonReader.Q("/json/defaultReminders"); 
				   	for ( int h=1; h <= jsonReader.u(); h++){
				   		 jsonReader.Q("/json/defaultReminders/[" + h + "]");
				   		 for ( int k=0; k < jsonReader.u(); k++){
				   		 	 String reminderValue = jsonReader.i(k);
				   		 	 String reminderName = jsonReader.y(k);
				   	   	     c.tD("reminders" + reminderName + "#", reminderValue);
				   		 }
				   		 jsonReader.Q("..");
				   	 }
				   	 jsonReader.Q("..");
		   	   }else{
		   	   	   c.tD(name, value);
		   	   }
}
        // The row is labelled with the input id, e.g. "Update Calendar List abc".
        c.tY( "Update Calendar List " + calendarId, null ); 				
   }

    /// <summary>
    /// The output names mirror what Execute writes, including the repeated reminder outputs built
    /// from each defaultReminders entry.
    /// </summary>
    public String GetDescription() { 
    	XmlBuilder info = new XmlBuilder ();
        info.XG ("<rsb:info desc='Updates a calendar on the user&apos;s calendar list.'>");
        info.XG(NamespaceXml); 
        info.XG(AuthTokenXml); 
        info.XG(EmailXml); 
        info.XG(PasswordXml); 
        info.XG(CommonOptionsXml); 
        info.XG(ShareAuthTokenXml); 
        info.XG(ApiKeyXml); 

        info.XG ("<input name=id                 desc='The calendar identifier.' required=true />");
        info.XG ("<input name=remindersmethod#   desc='The method used by this reminder. \"email\" - Reminders are sent via email. \"sms\" - Reminders are sent via SMS. \"popup\" - Reminders are sent via a UI popup.' values='Email,SMS,Popup' />");
        info.XG ("<input name=remindersminutes#  desc='The number of minutes before the start of the event when the reminder should trigger.' />");
        info.XG ("<input name=colorid            desc='The color of the calendar. This is an ID referring to an entry in the \"calendar\" section of the colors definition (see the \"colors\" endpoint).'/>");
        info.XG ("<input name=hidden             desc='Whether the calendar has been hidden from the list. The default is False.' default='false'/>");
        info.XG ("<input name=selected           desc='Whether the calendar content shows up in the calendar UI. The default is False.' default='false'/>");
        info.XG ("<input name=summaryoverride    desc='The summary that the authenticated user has set for this calendar.'/>");
		info.XG ("<output name=kind              desc='The type of the resource.'/>");
		info.XG ("<output name=id                desc='The identifier of the calendar.'/>");
		info.XG ("<output name=etag              desc='The ETag of the resource.'/>");
		info.XG ("<output name=summary           desc='Title of the calendar. Read-only.'/>");
		info.XG ("<output name=description       desc='Description of the calendar. Optional. Read-only.'/>");
		info.XG ("<output name=location          desc='Geographic location of the calendar as free-form text. Optional. Read-only.'/>");
		info.XG ("<output name=timezone          desc='The time zone of the calendar. Optional. Read-only.'/>");
		info.XG ("<output name=summaryoverride   desc='The summary that the authenticated user has set for this calendar.'/>");
		info.XG ("<output name=colorid           desc='The color of the calendar. This is an ID referring to an entry in the \"calendar\" section of the colors definition (see the \"colors\" endpoint).'/>");
		info.XG ("<output name=hidden            desc='Whether the calendar has been hidden from the list.'/>");
		info.XG ("<output name=selected          desc='Whether the calendar content shows up in the calendar UI.'/>");
		info.XG ("<output name=accessrole        desc='The effective access role that the authenticated user has on the calendar.'/>");
		info.XG ("<output name=remindersmethod#  desc='The method used by this reminder.'/>");
		info.XG ("<output name=remindersminutes# desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
		info.XG ("</rsb:info>"); 
    	return info.ToString();
    }
        		}
}
