/*
 * Checks a user's credentials by binding with them. WJ first runs the Lfg.YB checks below on
 * authdn, authuid, password and userbasedn, each throwing an Authenticate Exception on failure. On
 * the authuid path, a binds with an empty DN and password and searches userbasedn for uid=<escaped
 * id>. eg stores the matching DN in foundDn, and Configure then uses it in place of authdn for the
 * final Bind. The dn, result code, text and upper-cased success flag are written back through mS.
 */
using System;



namespace melneLix
{
	internal class LdapAuthenticateOperation : LdapOperation, Hy
	{
		public string mb()
		{
			string info = "<rsb:info desc='Authenticate the user against the ldap server.'>" + commonInfo + "<input name=authdn          desc='The Distinguished Name used to specify the user in the directory. You must provide authuid or authdn.' /><input name=authuid         desc='The user name used to specify the user in the directory. You must provide authuid or authdn.' /><input name=password        desc='The password used to authenticate to the LDAP server.' /><output name=success        desc='Boolean type response on whether or not the user exists and the password specified authenticates.'/></rsb:info>";
			return info;
		}

		public void WJ(LTv input)
		{
			base.e = input;
			m = new Hn(this);
			operationName = "authenticate";
			string authDn = Lfg.u(input.Ol("authdn"), "");
			string authUid = Lfg.u(input.Ol("authuid"), "");
			// When nothing is supplied the request is rejected. Exactly one of authuid and authdn
			// is allowed, and authuid also requires userbasedn.
			if (Lfg.YB(authUid) && Lfg.YB(authDn) && Lfg.YB(input.Ol("password")))
			{
				throw Lxr.B("Authenticate Exception", "Either AuthUID or AuthDN must be specified.", new object[0]);
			}
			if (Lfg.YB(input.Ol("password")))
			{
				throw Lxr.B("Authenticate Exception", "Password must be specified.", new object[0]);
			}
			if (!Lfg.YB(authUid) || !Lfg.YB(authDn) || !Lfg.YB(input.Ol("password")))
			{
				if (Lfg.YB(authUid) && Lfg.YB(authDn))
				{
					throw Lxr.B("Authenticate Exception", "Either AuthUID or AuthDN must be specified.", new object[0]);
				}

				if (!Lfg.YB(authUid) && !Lfg.YB(authDn))
				{
					throw Lxr.B("Authenticate Exception", "Either AuthUID or AuthDN must be specified.", new object[0]);
				}

				if (!Lfg.YB(authUid) && Lfg.YB(input.Ol("userbasedn")))
				{
					throw Lxr.B("Authenticate Exception", "You must provide UserBaseDN when providing AuthUID.", new object[0]);
				}

				if (!Lfg.YB(authUid) && Lfg.YB(authDn))
				{
					a(input, authUid);
				}
			}

			Configure(operationName);
			Bind();
			input.mS("dn", m.G());
			input.mS("resultcode", string.Concat(m.t()));
			input.mS("result", m.j());
			input.mS("success", succeeded.ToString().ToUpper());
			Unbind();
			// The message uses authDn as read from the input, not the dn that a looked up.
			input.mx("The authentication for " + authDn + " was " + (succeeded ? "successful" : "unsuccessful") + ".", null);
		}

		public void a(LTv input, string userId)
		{
			Configure(operationName);
			m.K("");
			m.X("");
			Bind();
			m.N(2);
			m.K(input.Ol("userbasedn"));
			// Escaping keeps the id literal in the filter: a*b becomes uid=a\2ab.
			m.EB("uid=" + EscapeFilterValue(userId));

			if (Lfg.YB(foundDn))
			{
				throw Lxr.B("Authenticate Exception", "Could not find user {0}.", new object[] { userId });
			}

			// This is the same call Unbind makes; the second Configure and Bind in WJ then run
			// with foundDn set.
			m.BQ();
		}
	}
}
