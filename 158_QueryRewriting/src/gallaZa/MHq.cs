/*
 * Deletes the entry named by dn after binding with authdn and password, then reports resultcode,
 * result and success. The order d, x, S.gf, m, Q matters: m throws on a failing result before any
 * output is written, and T is set only for code 0.
 */
namespace gallaZa
{
	internal class MHq : MHH, dw
	{
		#region dw Members

		public string qs()
		{
			string btD = "<rsb:info desc='Delete an entry specified by DN from the directory server.'>"
				+ cew
				+ "<input name=authdn      desc='The DN with which to bind to the server.  This DN should have permissions to delete.' source=ldap_admindn required=true/>"
				+ "<input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true />"
				+ "<input name=dn          desc='The DN of the entry to be deleted from the server (ex: cn=SomeEntry,ou=Employees,dc=Server).'   required=true />"
				+ "<output name=success    desc='Indicates whether the dn was deleted successfully or not.'/>"
				+ "</rsb:info>";
			return btD;
		}

		public void OW(MKF context)
		{
			a = context;

			S = new dN(this);
			cen = "delete";

			d(cen);
			x();

			// x has already bound with the DN set in d, and S.C is now set again to the entry to
			// delete.
			S.C(context.yX("dn"));
			S.gf();
			m();

			//result code == 0 means allright
			if (S.Y() == 0)
			{
				T = true;
			}

			context.qB("resultcode", S.Y() + "");
			context.qB("result", S.l());
			context.qB("success", T + "");
			Q();

			context.qf(!T ? ("Error " + S.Y() + ": " + S.l()) : "Entry deleted successfully.", null);
		}

		#endregion	
	}
}
