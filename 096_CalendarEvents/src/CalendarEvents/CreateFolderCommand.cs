/*
 * Creates a folder on Google Drive. Execute runs Configure, sets IncludeFolderProperties, then
 * copies the optional description, the three flags and any parent ids onto the Connection. It
 * makes one call with the Title, bracketed by request and response logging, and writes Success and
 * Id from the returned folder id.
 */
using System;

namespace CalendarEvents
{
    internal class CreateFolderCommand : DriveCommandBase , ICommand
    		{
    		
    public string GetDescription() 
    { 
    	XmlBuilder info = new XmlBuilder ();
        info.XG ("<rsb:info desc='Creates a folder on a user&apos;s Google Drive.' >");
        info.XG(this.InputSchema);

        info.XG ("<input  name=Title         desc='The name of the folder to be created. required='true' />");
	info.XG ("<input  name=Description   desc='A short description of the file or folder.' />");
	info.XG ("<input  name=Starred       desc='Whether or not the resource is starred.' default='FALSE' values='TRUE,FALSE' />");
	info.XG ("<input  name=Restricted    desc='Whether or not the resource is restricted.' default='FALSE' values='TRUE,FALSE' />");
	info.XG ("<input  name=Hidden        desc='Whether or not the resource is hidden.' default='FALSE' values='TRUE,FALSE' />");
	info.XG ("<input  name=Parents#      desc='A list of the parent Ids for the newly created folder.' />");

	info.XG ("<output name=Success       desc='Whether the operation was successful or not.' />");
	info.XG ("<output name=Id            desc='The Id of the newly created folder.' />");

	string k3;
	k3 = info.ToString();
	return k3;    
	}

    public void Execute( ContactWriter a ) 
    { 
    	this.Configure ( a );
    	// Sent after Configure, so it lands on the freshly created Connection rather than one
    	// about to be replaced.
    	Connection.ae ( "IncludeFolderProperties=true" );

    	if ( !StringUtil2.LC ( a.kJ ( "Description" ) ) ) {
    		Connection.aa ( a.kJ ( "Description" ) );
    	}

    	// Starred, Restricted and Hidden each go through Nx with false as the fallback before
    	// reaching the Connection.
    	Connection.aJ ( StringUtil2.Nx ( a.kJ ( "Starred" ), false ) );
    	Connection.af ( StringUtil2.Nx ( a.kJ ( "Restricted" ), false ) );
    	Connection.ak ( StringUtil2.Nx ( a.kJ ( "Hidden" ), false ) );

    	if ( !StringUtil2.LC ( a.kJ ( "Parents" ) ) ) {
    		// Parents is declared as a repeated input (Parents#); the loop hands each indexed
    		// entry to aR in order, from 0 up to the count kf reports.
    		for ( int i=0; i < a.kf ( "parents" ); i++ ) {
          		Connection.aR ( a.lz ( "parents", i ) );
          	}
    	}
    	
   		String folderId = "";
    	// The finally block logs the exchange whether or not aq throws.
    	try {
			this.LogRequest( "CreateFolder" );
			
    		folderId = Connection.aq( a.kJ( "Title" ) );
    		
    	} finally {
    		this.LogResponse();
    	}
    	
    	// Only when the folder id passes the LC check are Success TRUE and Id written; otherwise
    	// just Success FALSE.
    	if ( !StringUtil2.LC ( folderId ) ) {
    		a.tD ( "Success", "TRUE" );
    		a.tD ( "Id", folderId );
    	} else {
    		a.tD ( "Success", "FALSE" );
    	}
    	
    	a.ka();
    }
        		}
}
