/*
 * Deletes the entry named by dn after binding as authdn, then reports the status, description and
 * success flag.
 */
using evdefen.api;
using LdapTest;
using rjo150g;
using evdefen.util;

namespace rjo150g
{
	class LDAPDelete : LDAPBase, CRunnable
	{
		public string descriptor()
		{
			string descDelete = 
				"<rsb:info desc='Delete an entry specified by DN from the directory server.'>"+descRoot +
						"<input name=authdn      desc='The DN with which to bind to the server." +
							"  This DN should have permissions to delete.' source=ldap_admindn required=true/>"+
						"<input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true />"+
						"<input name=dn          desc='The DN of the entry to be deleted from the server (ex: cn=SomeEntry,ou=Employees,dc=Server).'   required=true />"+
						"<output name=success    desc='Indicates whether the dn was deleted successfully or not.'/>"+
					"</rsb:info>";
			return descDelete;
		}
		public void run(CPairs pairs)
		{
			appData = pairs;
			LDP = new LDAP(this);
			IN_Method = "delete";
			loadInputs(IN_Method);
			LDAPBindAttempt();
			// Called after the bind, so LDP's DN switches from the bind identity authdn to the
			// entry being deleted.
			LDP.setDN(pairs.getInput("dn"));
			LDP.delete();
			checkResult();
			// checkResult has already thrown for failing statuses other than 9. Status 0 sets
			// success explicitly, while status 9 leaves whatever the result callbacks set.
			if(LDP.getResultStatus()== 0)
			{
				isBindSuccessful=true;
			}
			pairs.addValue("resultcode",""+LDP.getResultStatus());
			pairs.addValue("result",LDP.getResultDescription());
			pairs.addValue("success",""+isBindSuccessful);
			LDAPUnbindAttempt();
			pairs.setMessage((isBindSuccessful ? "Entry deleted successfully." : "Error " + LDP.getResultStatus() + ": " + LDP.getResultDescription()),null);
		}
	}
}
