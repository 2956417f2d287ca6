/*
 * Changes a user's password by binding as authdn with the current password and sending one modify
 * request on unicodePwd that carries the old value first and the new value second. After S.gg, m
 * throws on any failing code other than a referral, so success depends on result code 0.
 */
using System;
using System.Data;
using System.Text;

namespace gallaZa
{
	internal class MHY : MHH, dw
	{

		#region dw Members

		public string qs()
		{
			string btD = "<rsb:info desc='Changes the password of a specific user specified by DN, provided the current password is known.  To set the password without a current password, use ResetPassword.'>"
				+ cew
				+ "<input name=authdn           desc='The DN of the account to be modified on the server (ex: Domain\\BobF or cn=Bob F,ou=Employees,dc=Domain).' required=true />"
				+ "<input name=password         desc='The current (old) password of the user specified by dn.' required=true />"
				+ "<input name=newpassword      desc='The new password for the user specified by dn.' required=true />"
				+ "<output name=success         desc='Indicates whether the attributes were modified successfully or not.'/>"
				+ "</rsb:info>";
			return btD;
		}

		public void OW(MKF context)
		{
			a = context;
			S = new dN(this);
			cen = "changepassword";

			d(cen);
			x();

			// Each password is wrapped in double quotes and then encoded as UTF-16LE through
			// Encoding.Unicode.
			string Passwd = "\"" + context.yX("newpassword") + "\"";
			string oldPasswd = "\"" + context.yX("password") + "\"";

			byte[] passwd = null;
			byte[] oldpasswd = null;
			try
			{
				passwd = Encoding.Unicode.GetBytes(Passwd);
				oldpasswd = Encoding.Unicode.GetBytes(oldPasswd);
			}
			catch (System.Exception)
			{
				throw MHz.P("Change Password Exception", 
					"The password text can't be encoded to UTF-16LE bytes.", 
					new object[] {} );
			}

			S.G("unicodePwd");
			S.I(0, oldpasswd);
			S.e(0, 1);
			S.G("unicodePwd");
			S.I(1, passwd);
			S.e(1, 0);

			S.gg();
			m();

			if (S.Y() == 0)
			{
				T = true;
			}

			context.qB("resultcode", S.Y() + "");
			context.qB("result", S.l());
			// Concatenating a bool gives True or False here, not uppercased as in authenticate.
			context.qB("success", "" + T);
			Q();
			context.qf(!T ? ("Error " + S.Y() + ": " + S.l()) : "Password modified successfully.", null);
		}

		#endregion
	}
}
