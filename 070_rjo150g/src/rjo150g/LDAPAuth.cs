/*
 * Checks a user's password by binding as that user. The user is given either directly by authdn,
 * or by authuid, which is first resolved to a DN through an anonymous search under userbasedn.
 * searchDNFromUID relies on the base class's searchResult callback to store the found DN in
 * appAuthDN. loadInputs then prefers appAuthDN over authdn for the real bind.
 */
using System;
using evdefen.api;
using LdapTest;
using rjo150g;
using evdefen.util;

namespace rjo150g
{
	class LDAPAuth : LDAPBase, CRunnable
	{

		public string descriptor()
		{
			string descAuthenticate =
				"<rsb:info desc='Authenticate the user against the ldap server.'>"+descRoot +
						"<input name=authdn          desc='The Distinguished Name used to specify the user in the directory. You must provide authuid or authdn.' />"+
						"<input name=authuid         desc='The user name used to specify the user in the directory. You must provide authuid or authdn.' />"+
						"<input name=password        desc='The password used to authenticate to the LDAP server.' />"+
						"<output name=success        desc='Boolean type response on whether or not the user exists and the password specified authenticates.'/>"+
					"</rsb:info>";
			return descAuthenticate;
		}

		public void run(CPairs pairs)
		{
			appData = pairs;
			LDP = new LDAP(this);
			IN_Method = "authenticate";
			String authDN = CUt.ifNull(pairs.getInput("authdn"), "");
			String authUID = CUt.ifNull(pairs.getInput("authuid"), "");
			// Checks run in this order: nothing given, then no password, then both or neither
			// identifier, then authuid without userbasedn. authuid with userbasedn triggers the
			// lookup, and authdn alone skips it.
			if (CUt.isNUF(authUID) && CUt.isNUF(authDN) && CUt.isNUF(pairs.getInput("password")))
			{
				throw CExpt.create("Authenticate Exception", "Either AuthUID or AuthDN must be specified.");
			}
			if (CUt.isNUF(pairs.getInput("password")))
			{
				throw CExpt.create("Authenticate Exception", "You must provide Password.");
			}
			if (!CUt.isNUF(authUID) || !CUt.isNUF(authDN) || !CUt.isNUF(pairs.getInput("password")))
			{
				if (!CUt.isNUF(authUID) && !CUt.isNUF(authDN)) 
				{
					throw CExpt.create("Authenticate Exception", "Either AuthUID or AuthDN must be specified.");
				}
				else if (CUt.isNUF(authUID) && CUt.isNUF(authDN))
				{
					throw CExpt.create("Authenticate Exception", "Either AuthUID or AuthDN must be specified.");
				}
				else if (!CUt.isNUF(authUID) && CUt.isNUF(pairs.getInput("userbasedn")))
				{
					throw CExpt.create("Authenticate Exception", "You must provide UserBaseDN when providing AuthUID.");
				}
				else if (!CUt.isNUF(authUID) && CUt.isNUF(authDN))
				{
					searchDNFromUID(pairs, authUID);
				}
			}
			loadInputs(IN_Method);
			LDAPBindAttempt();
			pairs.addValue("dn",LDP.getDN());
			pairs.addValue("resultcode",""+LDP.getResultStatus());
			pairs.addValue("result",LDP.getResultDescription());
			// success is written as TRUE or FALSE, upper-cased unlike the add, delete and
			// change-password outputs.
			pairs.addValue("success",(isBindSuccessful+"").ToUpper());
			LDAPUnbindAttempt();
			pairs.setMessage("The authentication for "+authDN+" was "+((isBindSuccessful)?"successful":"unsuccessful")+".",null);
		}
	
		/// <summary>
		/// Binds with an empty DN and password, then searches userbasedn at scope 2 for
		/// uid=&lt;escaped authuid&gt;. It throws if no searchResult callback set appAuthDN. With
		/// several matches the last one received wins, because each callback overwrites the value.
		/// </summary>
		public void searchDNFromUID(CPairs pairs,String authUID)
		{
			loadInputs(IN_Method);
			LDP.setDN("");
			LDP.setPassword("");
			LDAPBindAttempt();
			LDP.setDN(pairs.getInput("userbasedn"));
			LDP.setSearchScope(2);
			LDP.search("uid=" + escapeFilterValue(authUID));
			
			if (CUt.isNUF(appAuthDN))
			{
				throw CExpt.create("Authenticate Exception", "Could not find user {0}.", new Object[] { authUID });
			}
			LDP.unbind();
		}

		/// <summary>
		/// Escapes backslash, asterisk, both parentheses and NUL as a backslash plus two hex
		/// digits, as LDAP string filters require. A uid such as 'a*' becomes 'a\2a' and matches
		/// literally. null is returned unchanged.
		/// </summary>
		private static String escapeFilterValue(String value)
		{
			if (value == null) return value;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': sb.Append("\\5c"); break;
					case '*': sb.Append("\\2a"); break;
					case '(': sb.Append("\\28"); break;
					case ')': sb.Append("\\29"); break;
					case '\0': sb.Append("\\00"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}
	}
}
