/*
 * Deletes the entry named by the dn input. fi configures and binds through LdapBase, passes dn to
 * ldap.E, calls A(), and lets CheckResult throw on a recorded error or a K() other than 0 and 9.
 * It then sets succeeded when K() is 0, writes resultcode, result and success, unbinds and reports
 * through em.
 */
using System;
using zenbeRia;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.Remoting;


namespace zenbeRia
{
	internal class LdapDelete: LdapBase, pO
	{
		public string ed()
		{
			String info =  ("<rsb:info desc='Delete an entry specified by DN from the directory server.'>") + this.commonInfo + ("<input name=authdn      desc='The DN with which to bind to the server.  This DN should have permissions to delete.' source=ldap_admindn required=true/><input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true /><input name=dn          desc='The DN of the entry to be deleted from the server (ex: cn=SomeEntry,ou=Employees,dc=Server).'   required=true /><output name=success    desc='Indicates whether the dn was deleted successfully or not.'/></rsb:info>");
            return info;
		}
		
		public void fi(Lfa message)
		{
			((Lew)this).m = message;  /* msg */
			
			ldap = new pf((pc)this);
			operation =  ("delete");
			
			Configure(operation);
            this.Bind();
            
            ldap.E( message.TU( "dn" ) );
            ldap.A();
            CheckResult();
            
            // A K() of 9 gets past CheckResult but leaves succeeded to HandleResult.
            bool failed =  ! ( ldap.K() == 0 );
			if( !failed )
			{
				this.succeeded = true;
			}
           
            message.ec( ("resultcode"), ""+ldap.K()); 
            message.ec( ("result"), ldap.t());
            message.ec( ("success"), ""+this.succeeded); 
            Unbind();

            message.em( 	this.succeeded? ("Entry deleted successfully."):
            			("Error "+ldap.K()+": "+ldap.t())  , 	null);
		}
	}
}
