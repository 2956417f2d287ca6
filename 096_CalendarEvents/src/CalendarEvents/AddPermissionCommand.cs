/*
 * Adds a sharing permission to a Google Drive resource. GetDescription declares the inputs and
 * outputs. Execute first runs the base Configure, which creates the Connection that every later
 * call uses. It then turns the Role and Type option names into numeric codes, makes one call
 * inside logging brackets, and writes the outcome.
 */
using System;

namespace CalendarEvents
{
    internal class AddPermissionCommand : DriveCommandBase , ICommand
    		{
    /// <summary>
    /// The text embeds InputSchema, so the shared token, timeout, proxy, firewall and logging
    /// inputs appear beside the ones listed here.
    /// </summary>
    public string GetDescription() 
    { 
    	XmlBuilder info = new XmlBuilder ();
        info.XG ("<rsb:info desc='Adds a permission to a resource on a user&apos;s Google Drive.' >");
        info.XG(this.InputSchema);

	info.XG ("<input  name=ResourceId     desc='The Id of the resource.' required='true' />");
	info.XG ("<input  name=Role           desc='The role specified for the permission.' values='READER,WRITER,OWNER' default='READER' required='true' />");
	info.XG ("<input  name=Type           desc='Defines a user, group, or domain that the permission role will apply to.' values='USER,GROUP,DOMAIN,ANYONE' default='USER' required='true' />");
	info.XG ("<input  name=Value          desc='The email address or domain that the permission will apply to. If the Type is ANYONE, leave empty.' required='true' />");
	info.XG ("<input  name=AdditionalRole desc='Defines additional roles that will apply to the user, group, or domain.  Currently, only COMMENTER is available.' values='COMMENTER' />");
	
	info.XG ("<output name=Success        desc='Whether the operation was successful or not.' />");
	info.XG ("<output name=PermissionId   desc='The Id of the newly created folder.' />");
	
	string k3;
	k3 = info.ToString();
return k3;    }

    public void Execute( ContactWriter a ) 
    { 
    	// Must come first, because Configure replaces Connection with a new instance; settings
    	// made before it would be lost.
    	this.Configure ( a );
    	
    	Connection.aX ( a.kJ ( "ResourceId" ) ); // ResourceId
    	
    	// Role names are tried in order: READER gives 0, WRITER 1, OWNER 2; a value matching none
    	// passes no code to ah at all.
    	String value = a.kJ ( "Role" );
    	if ( OptionMatcher.g ( value, "READER" ) ){
    		Connection.ah ( 0 );
    	} else if ( OptionMatcher.g ( value, "WRITER" ) ){
    		Connection.ah ( 1 ); 
    	} else if ( OptionMatcher.g ( value, "OWNER" ) ){
    		Connection.ah ( 2 ); 
    	}

    	// Type uses the same scheme over four names: USER 0, GROUP 1, DOMAIN 2, ANYONE 3.
    	value = a.kJ ( "Type" );
    	if ( OptionMatcher.g ( value, "USER" ) ){
    		Connection.al ( 0 ); 
    	} else if ( OptionMatcher.g ( value, "GROUP" ) ){
    		Connection.al ( 1 ); 
    	} else if ( OptionMatcher.g ( value, "DOMAIN" ) ){
    		Connection.al ( 2 );
    	} else if ( OptionMatcher.g ( value, "ANYONE" ) ){
    		Connection.al ( 3 );
    	}
		
    	Connection.at ( StringUtil2.Nl ( a.kJ ( "Value" ) , "" ) ); // Value
    	Connection.Sw ( StringUtil2.Nl ( a.kJ ( "AdditionalRole" ) , "" ) ); // AdditionalRole
    	
   		String permissionId = "";
    	// LogResponse sits in finally, so the exchange is logged even when up throws; the
    	// exception still propagates and no Success output is written.
    	try {
			this.LogRequest( "AddPermission" );
			
    		permissionId = Connection.up();
    		
    	} finally {
    		this.LogResponse();
    	}
    	
    	// When LC reports nothing for the returned id, only Success FALSE is written and
    	// PermissionId is left out.
    	if ( !StringUtil2.LC ( permissionId ) ) {
    		a.tD ( "Success", "TRUE" );
    		a.tD ( "PermissionId", permissionId );
    	} else {
    		a.tD ( "Success", "FALSE" );
    	}
    	
    	a.ka();
    }
        		}
}
