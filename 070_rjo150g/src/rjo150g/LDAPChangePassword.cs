/*
 * Changes a user's password by binding as authdn with the current password. It then sends one
 * modify request carrying both the old and the new unicodePwd values, and reports status,
 * description and success.
 */
using System;
using evdefen.api;
using rjo150g;
using LdapTest;
using evdefen.util;

namespace rjo150g
{
	class LDAPChangePassword : LDAPBase, CRunnable
	{

		public string descriptor()
		{
			string descChangePassword =
				"<rsb:info desc='Changes the password of a specific user specified by DN, provided the current password is known.  To set the password without a current password, use ResetPassword.'>"+descRoot+
						"<input name=authdn           desc='The DN of the account to be modified on the server (ex: Domain\\BobF or cn=Bob F,ou=Employees,dc=Domain).' required=true />"+
						"<input name=password         desc='The current (old) password of the user specified by dn.' required=true />"+
						"<input name=newpassword      desc='The new password for the user specified by dn.' required=true />"+
						"<output name=success         desc='Indicates whether the attributes were modified successfully or not.'/>"+
					"</rsb:info>";
			return descChangePassword;
		}

		public void run(CPairs pairs)
		{
			appData = pairs;
			LDP = new LDAP(this);
            IN_Method = "changepassword";
			loadInputs(IN_Method);
			LDAPBindAttempt();
			// Each password is wrapped in double quotes and encoded as UTF-16 little-endian. For
			// example, 'abc' becomes the 5 characters "abc", which is 10 bytes.
			String newUnicodePwd = "\"" + pairs.getInput("newpassword") + "\"";
			String oldUnicodePwd = "\"" + pairs.getInput("password") + "\"";
			byte[] encodedoutput = null;
			byte[] encodedoutputOld = null;
			try
			{
				encodedoutput = System.Text.Encoding.Unicode.GetBytes(newUnicodePwd);
				encodedoutputOld = System.Text.Encoding.Unicode.GetBytes(oldUnicodePwd);
			}
			catch (Exception e)
			{
				throw CExpt.create("Change Password Exception",
				"The password text can't be encoded to UTF-16LE bytes.");
			}
			// Indexes 0 and 1 must match the order of the addAttribute calls: the old value goes
			// first with mod op 1, the new value second with mod op 0. No setDN follows
			// loadInputs, so the entry changed is the authdn entry.
			LDP.addAttribute("unicodePwd");
			LDP.setAttributeValueBytes(0,encodedoutputOld);
			LDP.setAttributeModOp(0,1);
			LDP.addAttribute("unicodePwd");
			LDP.setAttributeValueBytes(1,encodedoutput);
			LDP.setAttributeModOp(1,0);
			LDP.modify();
			checkResult();
			// Reached only with status 0 or 9, since checkResult throws otherwise.
			if(LDP.getResultStatus()== 0)
			{
				isBindSuccessful=true;
			}
			pairs.addValue("resultcode",""+LDP.getResultStatus());
			pairs.addValue("result",LDP.getResultDescription());
			pairs.addValue("success",""+isBindSuccessful);
			LDAPUnbindAttempt();
			pairs.setMessage((isBindSuccessful ? "Password modified successfully." : "Error " + LDP.getResultStatus() + ": " + LDP.getResultDescription()),null);
		}
	}
}
