/*
 * Decides whether a user DN is a member of a group by searching the group entry itself for a
 * matching member value. An optional bind with authdn comes first. In authorize mode the base
 * class's searchResult callback appends each returned DN to followedReferrals, and lookForMember
 * reads that list to set isBindSuccessful.
 */
using System;
using LdapTest;
using evdefen.api;
using rjo150g;
using evdefen.util;

namespace rjo150g
{
	class LDAPAuthorize : LDAPBase, CRunnable
	{
		public string descriptor()
		{
			string descAuthorize =
				"<rsb:info desc='Authorize the user against membership in a group.'>"+descRoot +
						"<input name=groupdn       desc='Distinguished Name (dn) of the group. You must provide either groupdn or groupcn.' required='true'/>"+
						"<input name=userdn        desc='The Distinguished Name used to specify the user in the directory.' required=true />"+
						"<input name=authdn        desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn />"+
						"<input name=password      desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password />"+
						"<input name=memberattr    desc='LDAP attribute containing the list of group members.' source=ldap_memberattr default='members'/>"+
						"<output name=success      desc='Boolean type response on whether or not the user is a member of the group.'/>"+
					"</rsb:info>";
			return descAuthorize;
		}
		public void run(CPairs pairs)
		{
			appData = pairs;
			LDP = new LDAP(this);
			IN_Method = "authorize";
			loadInputs(IN_Method);
			// Without authdn, no bind is attempted before the search.
			if(!CUt.isNUF(pairs.getInput("authdn")))
			{
				LDAPBindAttempt();
				// LDAPBindAttempt already throws for other non-zero statuses, so this early return
				// is taken for status 9 and reports the outcome of the bind alone.
				if(LDP.getResultStatus()!=0)
				{
					pairs.addValue("success",(isBindSuccessful+"").ToUpper());
					pairs.addValue("resultcode",""+LDP.getResultStatus());
					pairs.addValue("result",LDP.getResultDescription());
					pairs.setMessage("The authorization was "+((isBindSuccessful)?"successful":"unsuccessful")+".",null);
					LDAPUnbindAttempt();
					return;
				}
			}
			lookForMember(pairs.getInput("groupdn"),pairs.getInput("userdn"));
			pairs.addValue("success",(isBindSuccessful+"").ToUpper());
			pairs.addValue("resultcode",""+LDP.getResultStatus());
			pairs.addValue("result",LDP.getResultDescription());
			LDAPUnbindAttempt();
			pairs.setMessage("The authorization was "+((isBindSuccessful)?"successful":"unsuccessful")+".",null);
		}
		
		/// <summary>
		/// Runs a scope 0 search on bdn with the filter member=&lt;escaped userdn&gt;. Any returned
		/// entry makes isBindSuccessful true and none makes it false. A non-zero status leaves it
		/// as the result callbacks set it.
		/// </summary>
		private void lookForMember(String bdn,String userdn)
		{
			LDP.setSearchScope(0);
			LDP.setDN(bdn);
			LDP.search("member="+escapeFilterValue(userdn));
			if(LDP.getResultStatus()!= 0)
			{
				return;
			}
			if(followedReferrals.size()<=0)
			{
				isBindSuccessful=false;
				return;
			}
			isBindSuccessful=true;
			for(int i = 0;i< followedReferrals.size() && !isBindSuccessful;i++)
			{
				String groupInGroup = (String) followedReferrals.get(i);
				lookForMember(groupInGroup,userdn);
				if(isBindSuccessful==true)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Uses the same escaping as LDAPAuth: backslash, *, (, ) and NUL each become a backslash
		/// plus two hex digits, so 'cn=a(b)' becomes 'cn=a\28b\29'.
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
