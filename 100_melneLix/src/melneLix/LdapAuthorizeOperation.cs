using System;



namespace melneLix
{
	/// <summary>
	/// Reports whether userdn is a member of groupdn. When no authdn is given, the search runs
	/// without an explicit bind.
	/// </summary>
	internal class LdapAuthorizeOperation : LdapOperation, Hy
	{
		public string mb()
		{
			string info = "<rsb:info desc='Authorize the user against membership in a group.'>" + commonInfo + "<input name=groupdn       desc='Distinguished Name (dn) of the group. You must provide either groupdn or groupcn.' required='true'/><input name=userdn        desc='The Distinguished Name used to specify the user in the directory.' required=true /><input name=authdn        desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn /><input name=password      desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password /><input name=memberattr    desc='LDAP attribute containing the list of group members.' source=ldap_memberattr default='members'/><output name=success      desc='Boolean type response on whether or not the user is a member of the group.'/></rsb:info>";
			return info;
		}

		public void WJ(LTv input)
		{
			base.e = input;
			m = new Hn(this);
			operationName = "authorize";
			Configure(operationName);
			if (!Lfg.YB(input.Ol("authdn")))
			{
				Bind();
				// A failed bind is reported as an unsuccessful authorization instead of being
				// thrown.
				if (m.t() != 0)
				{
					input.mS("success", succeeded.ToString().ToUpper());
					input.mS("resultcode", string.Concat(m.t()));
					input.mS("result", m.j());
					input.mx("The authorization was " + (succeeded ? "successful" : "unsuccessful") + ".", null);
					Unbind();
					return;
				}
			}

			CheckMembership(input.Ol("groupdn"), input.Ol("userdn"));
			input.mS("success", succeeded.ToString().ToUpper());
			input.mS("resultcode", string.Concat(m.t()));
			input.mS("result", m.j());
			Unbind();
			input.mx("The authorization was " + (succeeded ? "successful" : "unsuccessful") + ".", null);
		}

		/// <summary>
		/// Searches groupDn for a member value equal to userDn. Matches are collected into
		/// foundGroups, so any hit counts as success, and no hit counts as failure.
		/// </summary>
		private void CheckMembership(string groupDn, string userDn)
		{
			m.N(0);
			m.K(groupDn);
			m.EB("member=" + EscapeFilterValue(userDn));

			if (m.t() != 0)
			{
				return;
			}

			// An empty result means no match. The recursion below walks foundGroups, the same
			// shared list the search appends to, so it stops once a match is found.
			if (foundGroups.X() <= 0)
			{
				succeeded = false;
				return;
			}

			succeeded = true;
			for (int i = 0; i < foundGroups.X() && !succeeded; i++)
			{
				string nestedGroupDn = (string)foundGroups.c(i);
				CheckMembership(nestedGroupDn, userDn);
				if (succeeded)
				{
					break;
				}
			}
		}
	}
}
