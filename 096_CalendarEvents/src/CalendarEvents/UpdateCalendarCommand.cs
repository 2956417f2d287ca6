/*
 * Updates a calendar's metadata. Execute requires an id. It puts only the supplied summary,
 * description, location and timezone into a JSON body and sends a PATCH to CalendarsUrl followed
 * by the id. It then writes every top-level field of the JSON reply as one output row.
 * GetDescription declares those inputs and the matching outputs.
 */
using System;
using System.Data;

namespace CalendarEvents
{
    internal class UpdateCalendarCommand : GoogleCalendarApiBase , ICommand
    		{
    public void Execute( ContactWriter c ) 
    { 
    	this.Context = c;
        if ( StringUtil2.V() ) 
		{
		StringUtil2.xx(c, null);
    	}
    	
    	// The id is checked before GetAuthToken, so a missing id fails without any token work.
    	String calendarId = c.kJ("id");
    	
    	if(StringUtil2.LC(calendarId)){
    		throw ErrorFactory.y("UpdateException", "The Id must be specified.", new object[0]);
    	}

    	String p = this.GetAuthToken( c, CalendarServiceName );
    	
    	// The id is passed through Lu before being appended, e.g. CalendarsUrl + "/" + Lu("abc").
    	String q = CalendarsUrl + "/" + StringUtil2.Lu(calendarId);

    	String summary = c.kJ("summary");
    	String description = c.kJ("description");
    	String location = c.kJ("location");
    	String timeZone = c.kJ("timezone");

    	// Inputs that fail the LC check are left out of the body rather than sent as empty values.
    	ConnectionStringReader body = new ConnectionStringReader();
    	if ( !StringUtil2.LC(summary) ) {
    		body.B("summary", summary);
    	}
    	if ( !StringUtil2.LC(description) ) {
    		body.B("description", description);
    	}
    	if ( !StringUtil2.LC(location) ) {
    		body.B("location", location);
    	}
    	if ( !StringUtil2.LC(timeZone) ) {
    		body.B("timeZone", timeZone);
    	}

    	String json = this.SerializeJsonObject(body);
    	String response = "";
    	// A throw from SendJsonRequest leaves response empty, so HandleError(x) handles the
    	// failure.
    	try 
    	{
    		response = this.SendJsonRequest (MethodPatch, json, p, q, "application/json");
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

		jsonReader.Q("/json");

        // Fields are read by 0-based position directly under /json; nested values are not expanded
        // here.
        int count = jsonReader.u();
        for(int i=0; i < count; i ++){
			String value = jsonReader.i(i);
			String name = jsonReader.y(i);
		    c.tD(name, value);
		}

        // The label uses the summary input, so without it the row is labelled just "Update
        // Calendar ".
        c.tY( "Update Calendar " + summary, null ); 
    }

    public String GetDescription() { 
    	XmlBuilder info = new XmlBuilder ();
        info.XG ("<rsb:info desc='Updates metadata for a calendar.'>");
        info.XG(NamespaceXml); 
        info.XG(AuthTokenXml); 
        info.XG(EmailXml); 
        info.XG(PasswordXml); 
        info.XG(CommonOptionsXml); 
        info.XG(ShareAuthTokenXml); 
        info.XG(ApiKeyXml); 
        info.XG ("<input name=id             desc='The calendar identifier.' required=true />");
        info.XG ("<input name=summary        desc='Title of the calendar.'/>");
        info.XG ("<input name=description    desc='Description of the calendar.'/>");
        info.XG ("<input name=location       desc='Geographic location of the calendar as free-form text.'/>");
        info.XG ("<input name=timezone       desc='The time zone of the calendar.'/>");

info.XG ("<output name=kind          desc='The type of the resource.'/>");
info.XG ("<output name=id            desc='The calendar identifier.'/>");
info.XG ("<output name=etag          desc='The ETag of the resource.'/>");
info.XG ("<output name=summary       desc='Title of the calendar.'/>");
info.XG ("<output name=description   desc='Description of the calendar.'/>");
info.XG ("<output name=location      desc='Geographic location of the calendar as free-form text.'/>");
info.XG ("<output name=timezone      desc='The time zone of the calendar.'/>");

		info.XG ("</rsb:info>"); 
    	return info.ToString();
    	}
        		}
}
