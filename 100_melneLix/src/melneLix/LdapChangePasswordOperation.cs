/*
 * Changes a user's password while bound as that user. The old and new passwords are each wrapped
 * in double quotes, encoded as UTF-16LE and given to m as two unicodePwd values, old at index 0
 * and new at index 1, before m.BB is called. The result code, text and success flag are then
 * written back through mS, the connection is unbound and a message goes to mx.
 */
using System;
using System.Data;
using System.Text;



namespace melneLix
{
	internal class LdapChangePasswordOperation : LdapOperation, Hy
	{
		public string mb()
		{
			string info = "<rsb:info desc='Changes the password of a specific user specified by DN, provided the current password is known.  To set the password without a current password, use ResetPassword.'>" + commonInfo + "<input name=authdn           desc='The DN of the account to be modified on the server (ex: Domain\\BobF or cn=Bob F,ou=Employees,dc=Domain).' required=true /><input name=password         desc='The current (old) password of the user specified by dn.' required=true /><input name=newpassword      desc='The new password for the user specified by dn.' required=true /><output name=success         desc='Indicates whether the attributes were modified successfully or not.'/></rsb:info>";
			return info;
		}

		public void WJ(LTv input)
		{
			base.e = input;
			m = new Hn(this);
			operationName = "changepassword";
			Configure(operationName);
			Bind();
			// The quotes are part of the encoded value: abc is sent as the 10 bytes of "abc" in
			// UTF-16LE.
			string newPassword = "\"" + input.Ol("newpassword") + "\"";
			string oldPassword = "\"" + input.Ol("password") + "\"";
			byte[] newPasswordBytes = null;
			byte[] oldPasswordBytes = null;
			try
			{
				newPasswordBytes = System.Text.Encoding.Unicode.GetBytes(newPassword);
				oldPasswordBytes = System.Text.Encoding.Unicode.GetBytes(oldPassword);
			}
			catch (System.Exception)
			{
				throw Lxr.B("Change Password Exception", "The password text can't be encoded to UTF-16LE bytes.", new object[0]);
			}

			m.u("unicodePwd");
			m.t(0, oldPasswordBytes);
			m.E(0, 1);
			m.u("unicodePwd");
			m.t(1, newPasswordBytes);
			m.E(1, 0);
			m.BB();
			CheckResult();
			// succeeded may already be true from HandleResult; this line only ever sets it true,
			// never false.
			if (m.t() == 0)
			{
				succeeded = true;
			}

			input.mS("resultcode", string.Concat(m.t()));
			input.mS("result", m.j());
			input.mS("success", succeeded.ToString());
			Unbind();
			string message;
			if (!succeeded)
			{
				message = "Error " + m.t() + ": " + m.j();
			}
			else
			{
				message = "Password modified successfully.";
			}

			input.mx(message, null);
		}
	}
}
