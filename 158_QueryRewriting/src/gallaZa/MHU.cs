/*
 * Checks whether a user DN is a member of a group DN and reports success, resultcode and result.
 * OW configures the connection with d, binds only when authdn is given, and returns early with the
 * code if that bind did not end with 0. CheckMembership searches the group entry for a member
 * value equal to the user DN, and ag adds each matching DN to ceo, which decides T.
 */
using System;

namespace gallaZa
{
	internal class MHU : MHH, dw
	{
		#region dw Members

		public string qs()
		{
			string btD = "<rsb:info desc='Authorize the user against membership in a group.'>"
				+ cew
				+ "<input name=groupdn       desc='Distinguished Name (dn) of the group. You must provide either groupdn or groupcn.' required='true'/>"
				+ "<input name=userdn        desc='The Distinguished Name used to specify the user in the directory.' required=true />"
				+ "<input name=authdn        desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn />"
				+ "<input name=password      desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password />"
				+ "<input name=memberattr    desc='LDAP attribute containing the list of group members.' source=ldap_memberattr default='members'/>"
				+ "<output name=success      desc='Boolean type response on whether or not the user is a member of the group.'/>"
				+ "</rsb:info>";
			return btD;
		}

		public void OW(MKF context)
		{
			a = context;
			S = new dN(this);
			cen = "authorize";
			d(cen);

			// Without authdn, x is not called here before the search.
			if (!MaN.lj(context.yX("authdn")))
			{
				x();
				if (S.Y() != 0)
				{
					context.qB("success", (T + "").ToUpper());
					context.qB("resultcode", S.Y() + "");
					context.qB("result", this.S.l());
					context.qf("The authorization was " + (T ? "successful" : "unsuccessful") + ".", null);
					Q();
					return;
				}
			}

			CheckMembership(context.yX("groupdn"), context.yX("userdn"));
			context.qB("success", (T + "").ToUpper());
			context.qB("resultcode", S.Y() + "");
			context.qB("result", this.S.l());
			Q();
			context.qf("The authorization was " + (T ? "successful" : "unsuccessful") + ".", null);
		}

		private void CheckMembership(string groupdn,string userdn) 
		{
			// With base scope on the group DN, only the group entry itself can match, and only
			// when its member attribute holds the escaped user DN.
			S.m(0);		//search scope as base
			S.C(groupdn);//groupdn as base dn
			S.Kd("member=" + EscapeFilterValue(userdn));		//search filter as member=

			// After a non-zero search result, T stays as R set it.
			if (S.Y() != 0) return;

			// ceo holds every DN matched so far in this run, so any match makes T true.
			if (ceo.Y() <= 0)
			{
				T = false;
			}
			else
			{
				T = true;
				for (int i = 0; i < ceo.Y() && !T; i++)
				{
					string tmp = (string)ceo.J(i);
					CheckMembership(tmp, userdn);
					if (T)
					{
						break;
					}
				}
			}
			return;
		}	
		
		#endregion
	}
}
