/*
 * Changes a user's password in one Modify request on the unicodePwd attribute. Both the old and
 * the new password are wrapped in double quotes and encoded as UTF-16LE bytes. They are sent as
 * two values with different mod ops after binding as the user with the old password.
 */
using System;
using System.Text;

namespace ODBCm.LDAP
{
	internal class LdapChangePassword:LdapConnector, IConnectorOperation
	{
		public String GetOperationInput()
		{
			String inputs = "<rsb:info desc='Changes the password of a specific user specified by DN, provided the current password is known.  To set the password without a current password, use ResetPassword.'>" +
				input + 
				"<input name=authdn           desc='The DN of the account to be modified on the server (ex: Domain\\BobF or cn=Bob F,ou=Employees,dc=Domain)." +
				"'" +
				" required=true " +
				"/>" +
				"<input name=password         desc='The current (old) password of the user specified by dn." +
				"'" +
				" required=true " +
				"/>" +
				"<input name=newpassword      desc='The new password for the user specified by dn.'" +
				" required=true " +
				"/>" +
				"<output name=success         desc='Indicates whether the attributes were modified successfully or not.'/></rsb:info>";
			return inputs;
		}

		public void receive(ConnectorItem gets)
		{
			connectorValues = gets;
			ldapObject = new LdapClient(this);

			What = "changepassword";
			initialize(What);
			ldapBind();
			
			// The surrounding double quotes are part of the value that gets encoded, as unicodePwd
			// expects.
			string newpassword = "\""+gets.param("newpassword")+"\"";
		    string password = "\""+gets.param("password")+"\"";
			byte[] newpasswordbytes = null;
		    byte[] passwordbytes = null;
			try
			{
				newpasswordbytes = Encoding.Unicode.GetBytes(newpassword);
			    passwordbytes = Encoding.Unicode.GetBytes(password);
			}
            catch (Exception)
			{
				throw CoreExceptions.create("Change Password Exception", "The password text can't be encoded to UTF-16LE bytes.", new object[0]);
			}
            // Old value at index 0 with mod op 1 and new value at index 1 with mod op 0. Both go
            // in the same request, so the server receives them as a single change.
            ldapObject.AddAttributeType("unicodePwd");
			ldapObject.SetAttrValueBytes(0, passwordbytes);
			ldapObject.put_AttrModOp(0, 1);
            ldapObject.AddAttributeType("unicodePwd");
			ldapObject.SetAttrValueBytes(1, newpasswordbytes);
			ldapObject.put_AttrModOp(1, 0);
			ldapObject.Modify();
			throwLdapException();

			// throwLdapException has already thrown for any code other than 0 or 9, so this leaves
			// success as the handlers set it only for code 9.
			if (ldapObject.get_LdapResultCode() == 0)
			{
				success = true; //setting for parent
			}
			//Set the data to be output.

			gets.put("resultcode", "" + ldapObject.get_LdapResultCode());
			gets.put("result", ldapObject.get_LdapErrorString());
			gets.put("success", "" + success);
			
			ldapUnbind();
			gets.put_Value(!success ? ("Error " + ldapObject.get_LdapResultCode() + ": " + ldapObject.get_LdapErrorString()) : "Password modified successfully.", null);
		}
	}
}
