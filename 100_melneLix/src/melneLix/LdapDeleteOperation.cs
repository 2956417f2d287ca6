/*
 * Deletes the entry named by the dn input. WJ configures and binds with authdn and password,
 * passes the dn to m and calls m.BO. It then writes the result code, text and success through mS,
 * unbinds and passes a message to mx.
 */
namespace melneLix
{
	internal class LdapDeleteOperation : LdapOperation, Hy
	{
		public string mb()
		{
			string info = "<rsb:info desc='Delete an entry specified by DN from the directory server.'>" + commonInfo + "<input name=authdn      desc='The DN with which to bind to the server.  This DN should have permissions to delete.' source=ldap_admindn required=true/><input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true /><input name=dn          desc='The DN of the entry to be deleted from the server (ex: cn=SomeEntry,ou=Employees,dc=Server).'   required=true /><output name=success    desc='Indicates whether the dn was deleted successfully or not.'/></rsb:info>";
			return info;
		}

		public void WJ(LTv input)
		{
			base.e = input;
			m = new Hn(this);
			operationName = "delete";
			Configure(operationName);
			Bind();
			m.K(input.Ol("dn"));
			m.BO();
			CheckResult();
			// CheckResult has already thrown for any nonzero code other than 9, so past it the
			// code is 0 or 9, and only 0 sets succeeded here.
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
				message = "Entry deleted successfully.";
			}

			input.mx(message, null);
		}
	}
}
