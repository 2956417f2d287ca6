/*
 * Decides whether a user belongs to a group by searching under the group's DN for a member value
 * equal to the user's DN. When authdn is given it binds first. Each DN the search returns is
 * collected in the shared results list by LDOnSearchResults, and any hit counts as membership.
 */
using System;

namespace ODBCm.LDAP
{
	internal class LdapAuthorize:LdapConnector, IConnectorOperation
	{
        /// <returns>to get List of supported inputs for this operation.</returns>
		public String GetOperationInput()
		{
			String inputs = "<rsb:info desc='Authorize the user against membership in a group.'>" +
				input +
				"<input name=groupdn       desc='Distinguished Name (dn) of the group. You must provide either groupdn or groupcn.' required='true'/>" +
				"<input name=userdn        desc='The Distinguished Name used to specify the user in the directory.' required=true />" +
				"<input name=authdn        desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn />" +
				"<input name=password      desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password />" +
				"<input name=memberattr    desc='LDAP attribute containing the list of group members.' source=ldap_memberattr default='members'/>" +
				"<output name=success      desc='Boolean type response on whether or not the user is a member of the group.'/>" +
				"</rsb:info>";
			return inputs;
		}

		public void receive(ConnectorItem gets)
		{
			connectorValues = gets;
			ldapObject = new LdapClient(this);

			What = "authorize";
			initialize(What);
			// The bind is made only when authdn is given; otherwise check runs without ldapBind
			// being called here.
			if (!Util.isEmpty(gets.param("authdn")))
			{
				ldapBind();

				//only continue to authorize if authenticate succeeded.
                if (ldapObject.get_LdapResultCode() != 0)
                {
                    gets.put("success", ("" + success).ToUpper());
                    gets.put("resultcode", "" + ldapObject.get_LdapResultCode());
                    gets.put("result", ldapObject.get_LdapErrorString());
                    gets.put_Value("The authorization was " + (success ? "successful" : "unsuccessful") + ".", null);
                    ldapUnbind();
                    return;
                }
			}
            check(gets.param("groupdn"), gets.param("userdn"));
			gets.put("success", ("" + success).ToUpper());
			gets.put("resultcode", "" + ldapObject.get_LdapResultCode());
			gets.put("result", ldapObject.get_LdapErrorString());
			ldapUnbind();
			gets.put_Value("The authorization was " + (success ? "successful" : "unsuccessful") + ".", null);
		}

		private void check(String dn, String userdn)
		{
            ldapObject.put_SearchScope(0);
            ldapObject.put_DN(dn);
			// The filter is escaped, so a user DN containing '*' or parentheses cannot widen the
			// match.
			ldapObject.Search("member=" + escapeFilterValue(userdn));
			if (ldapObject.get_LdapResultCode() != 0)
			{
			    success = false;
			    return;
			}
            // results is filled by LDOnSearchResults while What is "authorize"; with no entries
            // returned, the user counts as not a member.
            if (results.size() <= 0)
            {
                success = false;
                return;
            }
            success = true;
		}
	}
}
