/*
 * Removes the entry named by the dn parameter after binding as authdn. It copies the result code,
 * error text and success flag into the request item before unbinding.
 */
using System;

namespace ODBCm.LDAP
{
	internal class LdapDelete:LdapConnector, IConnectorOperation
	{
		public String GetOperationInput()
		{
			String inputs = "<rsb:info desc='Delete an entry specified by DN from the directory server.'>" +
				input + 
				"<input name=authdn      desc='The DN with which to bind to the server.  This DN should have permissions to delete.' source=ldap_admindn required=true/>" +
				"<input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true />" +
				"<input name=dn          desc='The DN of the entry to be deleted from the server (ex: cn=SomeEntry,ou=Employees,dc=Server).'   required=true />" +
				"<output name=success    desc='Indicates whether the dn was deleted successfully or not.'/>" +
				"</rsb:info>";
			return inputs;
		}

		public void receive(ConnectorItem gets)
		{
			connectorValues = gets;
			ldapObject = new LdapClient(this);

			What = "delete";
			initialize(What);
			ldapBind();

			ldapObject.put_DN((gets.param("dn")));
			ldapObject.Delete();
			// Throws for any code other than 0 or 9, so the outputs below follow only those two
			// codes.
			throwLdapException();

			// success is also set to true here for code 0, in addition to whatever the result
			// handlers recorded.
			if (ldapObject.get_LdapResultCode() == 0)
			{
				success = true; //setting for parent
			}

			//Set the data to be output.

			gets.put("resultcode", "" + ldapObject.get_LdapResultCode());
			gets.put("result", ldapObject.get_LdapErrorString());
			gets.put("success", "" + success);
            ldapUnbind();
            gets.put_Value(!success ? ("Error " + ldapObject.get_LdapResultCode() + ": " + ldapObject.get_LdapErrorString()) : "Entry deleted successfully.", null);
		}
	}
}
