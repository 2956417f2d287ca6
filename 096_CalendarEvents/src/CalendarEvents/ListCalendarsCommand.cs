/*
 * Lists the calendars on the user's calendar list. Execute stores the context and gets a token. It
 * appends the optional paging and filter inputs to CalendarListUrl as a query string and sends a
 * GET. It then walks the items array in the JSON response, writing one row per item through tY.
 * Default reminders nested in an item are flattened into repeated remindersmethod# and
 * remindersminutes# outputs. GetDescription combines the shared XML fragments with this command's
 * own inputs and outputs.
 */
using System;

namespace CalendarEvents
{
    internal class ListCalendarsCommand : GoogleCalendarApiBase , ICommand
    		{
    public void Execute( ContactWriter c ) 
    { 
    	this.Context = c;
        if ( StringUtil2.V() ) 
		{
		StringUtil2.xx(c, null);
    	} 
    	string p = this.GetAuthToken( c, CalendarServiceName );
    	
    	string q = CalendarListUrl;

    	ConnectionStringReader query = new ConnectionStringReader();

    	// maxresults, minaccessrole and pagetoken are added only when they pass the LC check;
    	// showhidden, below, is always added.
    	string maxResults = c.kJ("maxresults");
    	if ( !StringUtil2.LC(maxResults) ) {
    		query.B("maxResults", maxResults);
    	}

    	string minAccessRole = c.kJ("minaccessrole");
    	if ( !StringUtil2.LC(minAccessRole) ) {
    		query.B("minAccessRole", minAccessRole);
    	}

    	string pageToken = c.kJ("pagetoken");
    	if ( !StringUtil2.LC(pageToken) ) {
    		query.B("pageToken", pageToken);
    	}

    	string showHidden = c.kJ("showhidden");
    	// With no showhidden input, Nx falls back to false, so a showHidden pair is still sent,
    	// lowercased.
    	query.B("showHidden", StringUtil2.kZ(StringUtil2.Nx(showHidden, false)).ToLower());

    	XmlBuilder queryString = new XmlBuilder();
    	// The first pair gets "?" and later ones "&", decided by whether queryString.L() is still
    	// 0. With keys maxResults=10 then showHidden=false, the URL gains
    	// "?maxResults=10&showHidden=false".
    	KeyEnumerator keys = query.d();
    	while ( keys.kM() ) {
    		string key = (string)keys.kU();
    		string value = (string)query.L(key);
    		if ( queryString.L() == 0 ) {
    			queryString.XG("?");
    		} else {
    			queryString.XG("&");
    		}
    		queryString.XG(key).XG("=").XG(value);
    	}

    	q += queryString.ToString();

    	string response = "";
    	// If SendRequest throws, the assignment never happens, so response is still empty inside
    	// the catch and HandleError(x) handles the failure.
    	try 
    	{
    		response = this.SendRequest ( MethodGet, null, p, q);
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

		// Read before the reader moves into items; the same token is then written on every row,
		// not once.
		string nextPageToken = this.ReadJsonPath("/json/nextPageToken/");

		jsonReader.Q("/json/items");

        int count = jsonReader.u();
        // Item paths are 1-based ([1]..[count]), while fields inside an item are read by 0-based
        // position through i and y.
        for(int i = 1; i <= count; i ++){
			jsonReader.Q("/json/items/[" + i + "]");
		   for(int j=0; j < jsonReader.u(); j++){
		   	   String value = jsonReader.i(j);
		   	   String name = jsonReader.y(j);
		   	   // For defaultReminders, the reader steps into each reminder and writes its fields,
		   	   // with a ".." after each one. The final ".." returns to the item, so the outer j
		   	   // loop, which re-reads u() on every pass, carries on over that item's remaining
		   	   // fields. For example, a reminder {"method":"popup","minutes":10} gives
		   	   // remindersmethod# popup and remindersminutes# 10.
		   	   if(name.Equals("defaultReminders")){
				   	 jsonReader.Q("/json/items/[" + i + "]/defaultReminders"); 
				   	for ( int b=1; b <= jsonReader.u(); b++){
				   		 jsonReader.Q("/json/items/[" + i + "]/defaultReminders/[" + b + "]");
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
		   c.tD("nextpagetoken", nextPageToken);
		   // One row per item, labelled with its 1-based index, e.g. "Calendar List 2".
		   c.tY( "Calendar List " + i, null ); 
	}
   }

    public String GetDescription() { 
    	XmlBuilder info = new XmlBuilder ();
        info.XG ("<rsb:info desc='List calendars on the user&apos;s calendar list.'>");
        info.XG(NamespaceXml); 
        info.XG(AuthTokenXml);
        info.XG(EmailXml);
        info.XG(PasswordXml); 
        info.XG(CommonOptionsXml); 
        info.XG(ShareAuthTokenXml); 
        info.XG(ApiKeyXml); 
        
        info.XG ("<input name=maxresults         desc='Maximum number of entries returned on one result page.'/>");
        info.XG ("<input name=minaccessrole      desc='The minimum access role for the user in the returned entires. Optional. The default is no restriction.' values='freeBusyReader,owner,reader,writer' />");
        info.XG ("<input name=pagetoken          desc='Token specifying which result page to return.'/>");
        info.XG ("<input name=showhidden         desc='Whether to show hidden entries. Optional. The default is False.' default='false'/>");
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
		info.XG ("<output name=nextpagetoken     desc='The token that can be used to request the next page of this result.'/>");
		info.XG ("</rsb:info>"); 
    	return info.ToString();
    }
        		}
}
