/*
 * Lists all calendar settings of the authenticated user. Execute gets a token and sends a GET to
 * SettingsUrl with no query. It then walks the items array of the JSON response, writing every
 * field of each setting and ending one row per item. GetDescription declares the four fixed
 * outputs.
 */
using System;

namespace CalendarEvents
{
    internal class ListSettingsCommand : GoogleCalendarApiBase , ICommand
    		{
    public void Execute( ContactWriter c ) 
    { 
    	this.Context = c;
        if ( StringUtil2.V() ) 
		{
		StringUtil2.xx(c, null);
    	}

    	String p = this.GetAuthToken( c, CalendarServiceName );
    	
    	String q = SettingsUrl;

    	String response = "";
    	try 
    	{
    		response = this.SendRequest ( MethodGet, null, p, q);
    	} 
    	catch( ServiceException x ){
    		// A throw from SendRequest leaves response empty, so HandleError(x) handles the
    		// failure.
    		if ( !String.IsNullOrEmpty(response) ){ throw new ConnectorException(response);}
        	HandleError(x);
    	}
    	
    	jsonReader = new JsonReader();
    	jsonReader.L(true);
		jsonReader.u("CacheContent=true");
		jsonReader.u("ReturnRawString=false");
		jsonReader.H(response);

		jsonReader.Q("/json/items");

        // The bound u() is re-read on each pass, so the ".." at the end must return the reader to
        // items; the relative "./[i]" path depends on that position.
        for(int i=1; i <= jsonReader.u(); i ++){
			
			jsonReader.Q("./[" + i + "]");
		   for(int j=0; j < jsonReader.u(); j++){
		   	      String name = jsonReader.y(j);
		   	      String value = jsonReader.i(j);
				  c.tD(name, value);
		   }

	 	c.tY( "Setting " + i, null ); 	
	 	jsonReader.Q("..");
	 }
   }

    public String GetDescription() { 
    	XmlBuilder info = new XmlBuilder ();
        info.XG ("<rsb:info desc='List all user settings for the authenticated user.'>");
        info.XG(NamespaceXml); 
        info.XG(AuthTokenXml); 
        info.XG(EmailXml); 
        info.XG(PasswordXml); 
        info.XG(CommonOptionsXml); 
        info.XG(ShareAuthTokenXml); 
        info.XG(ApiKeyXml); 

info.XG ("<output name=kind           desc='Type of the resource (\"calendar#setting\").'/>");
info.XG ("<output name=etag           desc='ETag of the resource.'/>");
info.XG ("<output name=id             desc='Name of the user setting.'/>");
info.XG ("<output name=value          desc='Value of the user setting. The format of the value depends on the ID of the setting.'/>");

		info.XG ("</rsb:info>"); 
    	return info.ToString();
    }
        		}
}
