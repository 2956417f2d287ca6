/*
 * Authenticates a user against an LDAP server and writes dn, resultcode, result and success to the
 * context, with T, set by R from the result codes, deciding success. OW validates the inputs. When
 * only authuid is given, it first calls m to bind anonymously and search for an entry with that
 * uid, and the ag callback in MHH stores the matching DN in B. OW then calls d again, which binds
 * with B and the password because B is now set, so m must run before that second d call.
 */
using System;

namespace gallaZa
{
	internal class MHG : MHH, dw
	{
		#region dw Members

		public string qs()
		{
			string btD = "<rsb:info desc='Authenticate the user against the ldap server.'>"
				+ cew
				+ "<input name=authdn          desc='The Distinguished Name used to specify the user in the directory. You must provide authuid or authdn.' />"
				+ "<input name=authuid         desc='The user name used to specify the user in the directory. You must provide authuid or authdn.' />"
				+ "<input name=password        desc='The password used to authenticate to the LDAP server.' />"
				+ "<output name=success        desc='Boolean type response on whether or not the user exists and the password specified authenticates.'/>"
				+ "</rsb:info>";
			return btD;
		}

		public void OW(MKF context)
		{
			a = context;

			S = new dN(this);
			cen = "authenticate";

			//check validness of the parameters.
			bool check = false;
			// Missing inputs fall back to "" through Yl, so the checks below only need MaN.lj.
			string authDn = MaN.Yl(context.yX("authdn"), "");
			string authUid = MaN.Yl(context.yX("authuid"), "");

			check = !MaN.lj(context.yX("password"));
			if (!check)
			{
				throw MHz.P("Authenticate Exception",
					"Password must be specified.",
					new object[] { }
				);
			}

			check = !MaN.lj(authUid) || !MaN.lj(authDn) || !MaN.lj(context.yX("password"));
			if (!check)
			{
			}
			else
			{
				check = !MaN.lj(authUid) || !MaN.lj(authDn);
				if (!check)
				{
					throw MHz.P("Authenticate Exception",
						"Either AuthUID or AuthDN must be specified.",
						new object[] { }
					);
				}
				// Throws when both authuid and authdn are supplied, so past this point exactly one
				// of them is present.
				check = MaN.lj(authUid) || MaN.lj(authDn);
				if (!check)
				{
					throw MHz.P("Authenticate Exception",
						"Either AuthUID or AuthDN must be specified.",
						new object[] { }
					);
				}

				check = MaN.lj(authUid) || !MaN.lj(context.yX("userbasedn"));
				if (!check)
				{
					throw MHz.P("Authenticate Exception",
						"You must provide UserBaseDN when providing AuthUID.",
						new object[] { }
					);
				}
				// Only reached with authuid set and authdn empty, since the case with both was
				// rejected above.
				check = MaN.lj(authUid) || !MaN.lj(authDn);
				if (!check)
				{
					//authenticate user dn us authuid,no use ldap regular search
					//first need to get the user dn from the server with the user uid,because the attriute has no direct relation with the dn in the ldap.
					m(context, authUid);
				}
			}

			d(cen);
			x();

			context.qB("dn", S.b());
			context.qB("resultcode", Convert.ToString(S.Y()));
			context.qB("result", S.l());
			// Convert.ToString of a bool gives "True" or "False", so success is "TRUE" or "FALSE".
			context.qB("success", Convert.ToString(T).ToUpper() + "");
			Q();
			context.qf("The authentication for " + authDn + " was " + (T ? "successful" : "unsuccessful") + ".", null);
		}

		public void m(MKF context, string uid)
		{
			d(cen);//here d(--) is called twice, yes
			//anonymous bind to perform search
			S.C("");
			S.n("");
			x();

			S.m(2);	//search scope as deep
			S.Kd("uid=" + EscapeFilterValue(uid));//search filter as uid=

			// B is filled only by ag when an entry matched, so an empty B means no entry has this
			// uid; with several matches the last DN reported wins.
			bool check = !MaN.lj(B);
			if (!check)
			{
				throw MHz.P("Authenticate Exception", "Could not find user {0}.", new object[] { uid });
			}

			// S.go is the same call Q uses to unbind, so OW can reconnect as the DN it found.
			S.go();
		}

		#endregion

	}
}
