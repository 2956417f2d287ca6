/*
 * Checks a user's password by binding to the directory, either with a DN given directly or with
 * one found from a uid. receive first validates that exactly one of authuid and authdn is present.
 * For authuid, searchuserdn binds with an empty DN and searches, and LDOnSearchResults stores the
 * matching DN in UserDN. initialize then prefers that DN for the real bind.
 */
using System;

namespace ODBCm.LDAP
{
    internal class LdapAuthenticate : LdapConnector, IConnectorOperation
    {
        /// <returns>to specify what MUST be passed in for this connector.</returns>
        public String GetOperationInput()
        {
            String inputs = "<rsb:info desc='Authenticate the user against the ldap server.'>" + input + "<input name=authdn          desc='The Distinguished Name used to specify the user in the directory. You must provide authuid or authdn.' />" + "<input name=authuid         desc='The user name used to specify the user in the directory. You must provide authuid or authdn.' />" + "<input name=password        desc='The password used to authenticate to the LDAP server.' />" + "<output name=success        desc='Boolean type response on whether or not the user exists and the password specified authenticates.'/>" + "</rsb:info>";
            return inputs;
        }

        public void receive(ConnectorItem gets)
        {
            connectorValues = gets;
            ldapObject = new LdapClient(this);

            //security validation params are authuid || authdn, userbasedn, password
            What = "authenticate";
            String authdn = Util.defaultString(gets.param("authdn"), "");
            String authuid = Util.defaultString(gets.param("authuid"), "");
            // Only the case where all three values are empty is rejected here; every other
            // combination falls through to the checks below.
            if (Util.isEmpty(authuid) && Util.isEmpty(authdn) && Util.isEmpty(gets.param("password")))
            {
                throw CoreExceptions.create("Authenticate Exception", "Either AuthUID or AuthDN must be specified.", new object[0]);
            }
            if (!(Util.isEmpty(authuid) && Util.isEmpty(authdn) && Util.isEmpty(gets.param("password"))))
            {
                // if !authuid && !authdn
                if (Util.isEmpty(authuid) && Util.isEmpty(authdn))
                {
                    throw CoreExceptions.create("Authenticate Exception", "Either AuthUID or AuthDN must be specified.", new object[0]);
                }

                // if authuid && authdn
                if (Util.isEmpty(authuid) == false && Util.isEmpty(authdn) == false)
                {
                    throw CoreExceptions.create("Authenticate Exception", "Either AuthUID or AuthDN must be specified.", new object[0]);
                }
                // if authuid && !userbasedn
                if (Util.isEmpty(authuid) == false && Util.isEmpty(gets.param("userbasedn")))
                {
                    throw CoreExceptions.create("Authenticate Exception", "You must provide UserBaseDN when providing AuthUID.", new object[0]);
                }
                // if authuid && !authdn => lookup user dn 
                if (Util.isEmpty(authuid) == false && Util.isEmpty(authdn))
                {
                    // Must run before initialize below, because initialize picks UserDN, once it
                    // is set, as the bind DN in place of authdn.
                    searchuserdn(gets, authuid);
                }
            }

            initialize(What);
            // A bind ending in a nonzero result code other than 9 throws out of ldapBind, so the
            // outputs below follow only an accepted bind.
            ldapBind();

            //Set the data to be output.
            gets.put("dn", ldapObject.get_DN());
            gets.put("resultcode", "" + ldapObject.get_LdapResultCode());
            gets.put("result", ldapObject.get_LdapErrorString());
            gets.put("success", ("" + success).ToUpper());
            ldapUnbind();
            gets.put_Value("The authentication for " + authdn + " was "
                           + (success ? "successful" : "unsuccessful") + ".", null);
        }

        /// <summary>Looks up the DN of the user with the given uid.</summary>
        public void searchuserdn(ConnectorItem gets, String authuid)
        {
            // initialize fills in the configured DN and password. The two calls after it blank
            // them, so the lookup bind is made with empty credentials.
            initialize(What);
            ldapObject.put_DN("");
            ldapObject.put_Password("");
            ldapBind();

            ldapObject.put_SearchScope(2); //base_subtree
            // The uid is escaped, so wildcard or parenthesis characters in it match literally.
            // Each result passes through LDOnSearchResults, which overwrites UserDN, so with
            // several matches the last DN returned is kept.
            ldapObject.Search("uid=" + escapeFilterValue(authuid));
            if (Util.isEmpty(UserDN))
            {
                String str = "Authenticate Exception";
                String text = "Could not find user {0}.";
                object[] messageArgs = {authuid};
                throw CoreExceptions.create(str, text, messageArgs);
            }
            // Calls the client directly rather than ldapUnbind, so this unbind is neither logged
            // nor checked for a result code.
            ldapObject.Unbind();
        }
    }
}
