/*
 * Changes a user's password when the current one is known. fi configures with the password input
 * as the bind password, binds, and queues two unicodePwd entries on ldap, the old value at index 0
 * and the new at index 1. It then calls P() and CheckResult, writes resultcode, result and
 * success, unbinds and reports through em.
 */
using System;
using zenbeRia;
using System.Security.Cryptography;
using System.Data;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Text;


namespace zenbeRia
{
	internal class LdapChangePassword: LdapBase, pO
	{
		internal static byte[] passwordBytes;
		public string ed()
		{
			String info = ("<rsb:info desc='Changes the password of a specific user specified by DN, provided the current password is known.  To set the password without a current password, use ResetPassword.'>") + this.commonInfo + ("<input name=authdn           desc='The DN of the account to be modified on the server (ex: Domain\\BobF or cn=Bob F,ou=Employees,dc=Domain).' required=true /><input name=password         desc='The current (old) password of the user specified by dn.' required=true /><input name=newpassword      desc='The new password for the user specified by dn.' required=true /><output name=success         desc='Indicates whether the attributes were modified successfully or not.'/></rsb:info>");

            return info;
		}
		
		
		public void fi(Lfa message)
		{
			((Lew)this).m = message;  /* msg */
			
			ldap = new pf((pc)this);
			operation = ("changepassword");
			
			Configure(operation);
            this.Bind();

			// Each password is wrapped in double quotes before encoding, so with Encoding.Unicode
			// (UTF-16LE) the text abc becomes the 5 characters "abc" and 10 bytes.
			String newPassword = "\"" + message.TU( "newpassword" ) + "\"";
			String oldPassword = "\"" + message.TU( "password" ) + "\"";
			
            byte [] newBytes = null;
			byte [] oldBytes = null;
			
			try
            {
				newBytes = Encoding.Unicode.GetBytes(newPassword);
				oldBytes = Encoding.Unicode.GetBytes(oldPassword);
			}
			catch( System.Exception )
			{  
				throw Lek.S( ("Change Password Exception"),   ("The password text can't be encoded to UTF-16LE bytes."), new Object[]{} );
			}
       
            ldap.I( ("unicodePwd") );
            ldap.x( 0, oldBytes );//remove
            ldap.u( 0, 1 );//REMOVE
            
            ldap.I( ("unicodePwd") );
            ldap.x( 1, newBytes ); // ADD
            ldap.u( 1, 0 );//ADD
            

            ldap.P();//destructive.  must use with replace (2), delete (1), or add (0).
            
            CheckResult();
            
            // succeeded is also set true here when K() is 0, in addition to whatever HandleResult
            // set.
            bool failed =  ! ( ldap.K() == 0 );
			if( !failed )
			{
				this.succeeded = true;
			}
            
            // CheckResult has already thrown for any K() other than 0 and 9, so resultcode is 0 or
            // 9 here.
            message.ec( ("resultcode"), ""+ldap.K()); 
            message.ec( ("result"), ldap.t());
            message.ec( ("success"), ""+this.succeeded); 
            Unbind(); 

            message.em( 	this.succeeded? ("Password modified successfully."):
            			("Error "+ldap.K()+": "+ldap.t())  , 	null);
		}
	}
}
