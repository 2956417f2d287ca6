/*
 * Adds one directory entry built from numbered attribute inputs. fi stores the message, creates
 * the pf object with itself as pc, configures and binds through LdapBase, then reads attrType#1,
 * attrType#2 and so on until one is null, queuing each of its comma-separated values on ldap. It
 * then passes the dn input to ldap.E, calls I(), lets CheckResult throw on an error, writes
 * resultcode, result and success through ec, unbinds and reports a line through em. succeeded is
 * never assigned in this class, so it carries whatever HandleResult in LdapBase left.
 */
using System;
using zenbeRia;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.Remoting;


namespace zenbeRia
{
	internal class LdapAdd: LdapBase, pO
	{
        internal static int[] attributeIndexes;
		public string ed()
		{
			String info = ("<rsb:info desc='Add an entry to the directory server.'>") + this.commonInfo + ("<input name=authdn        desc='The DN with which to bind to the server.  This DN should have permissions to add.' source='ldap_admindn' required=true/>")
			+ ("<input name=password      desc='The password used to authenticate to the LDAP server, if any.' source='ldap_adminpwd' required=true/>")
			+ ("<input name=dn            desc='The DN of the new entry to be added to the server (ex: cn=NewEntry,ou=Employees,dc=Server).' required=true/>")
			+ ("<input name=attrType#     desc='Attribute type for the entry.' required=true />")+ ("<input name=attrValue#    desc='Attribute value for the entry.' required=true />")
			+ ("<input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true />")
			+ ("<output name=success      desc='Indicates whether the dn and its attributes were added successfully or not.'/></rsb:info>");
            return info;
		}
		
		public void fi(Lfa message)
		{
			((Lew)this).m = message;  /* msg */
			
			ldap = new pf((pc)this);
			operation = ("add");
			
			// Order matters here: Configure reads inputs from base.m and writes settings to ldap,
			// so both assignments above must come first.
			Configure(operation);
            this.Bind();
            
            // Index q is the input suffix minus one; attrIndex is the attribute index used for
            // the BASE64 calls.
            int attrIndex = 0;
            for( int q=0; true; q++ )
		    {
        		String type = message.TU( "attrType#" + (q+1) );
				String encoding = message.TU( "attrEncoding#" + (q+1) );
				if( type == null )
					break;
				
				char[] separators = ",".ToCharArray();
				// Splitting is on every comma and each piece is trimmed below, so a value of "top,
				// person" queues two values, top and person.
				String [] values = message.TU("attrValue#" + (q+1)).Split( separators );
		
		        // attrIndex advances for every value, BASE64 or not, so the n and u indexes count
		        // all values queued so far. Example: attrType#1=objectClass with UTF8 values
		        // top,person uses indexes 0 and 1, and a BASE64 attrType#2 value then goes to
		        // index 2.
		        for( int r=0; r<values.Length; r++, attrIndex++ )
				{
					// For the first value the same flag is reused to hold whether the encoding is
					// BASE64.
					bool notFirst =  ! ( r == 0 );
					if( !notFirst )
	                {
	                    notFirst =  encoding.Equals( ("BASE64") );
	                    if( notFirst )
	                    {
	                    	ldap.I( type );
	                        // BASE64 values pass through Lic.aW before n and get u(index, 0);
	                        // other values go to v as trimmed text.
	                        ldap.n( attrIndex, Lic.aW( (values[r].Trim()) ) );
	                        ldap.u( attrIndex, 0 );
	                    }
	                    else
	                    {
	                        ldap.v( type, values[r].Trim() );
	                    }
	                }
	                else if( encoding.Equals( ("BASE64") ) )
	                {
	                    ldap.I( "" );
	                    ldap.n( attrIndex, Lic.aW( (values[r].Trim()) ) );
	                    ldap.u( attrIndex, 0 );
	                }
	                else
	                {
	                    ldap.v( "", values[r].Trim() ); // NO ATTR TYPE AFTER THE FIRST VALUE
	                }
				}
		    }
		  
		    ldap.E( message.TU( "dn" ) );
            ldap.I();
            // CheckResult throws on a stored lastError or on a K() other than 0 and 9, so the
            // outputs below are written only when it returns.
            CheckResult();//status
            message.ec( ("resultcode"), ""+ldap.K()); 
            message.ec( ("result"), ldap.t());
            message.ec( ("success"), ""+this.succeeded); 
            Unbind();

            message.em( 	this.succeeded? ("Entry added successfully."):
            			("Error "+ldap.K()+": "+ldap.t())  , 	null);
		} 
	}
}
