/*
 * Renames an LDAP entry. OW sets the DN and the new RDN on a fresh dN, calls m, and sets T when
 * the result code from Y is zero. The code, the result text from l and the T flag are stored on
 * input as resultcode, result and modified before Q runs. The closing message then reads the first
 * two back through input.ya().
 */
using System;
namespace gallaZa
{
	internal class MtM : MHH, dw
	{
		public string qs()
		{
			string result = "<rsb:info desc='Perform an LDAP modify RDN operation on the entry specified by DN.'>" + this.cew + "<input name=authdn      desc='The DN with which to bind to the server.  This DN should have permissions to modify.' source=ldap_admindn required=true/><input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true/><input name=dn          desc='The DN of the entry to perform an LDAP ModifyRDN operation on (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true/><input name=newRDN      desc='The new RDN for the entry specified by DN (ex: cn=RenamedEntry).' required=true/><output name=modified   desc='Boolean type response on whether or not the RDN was modified successfully.'/></rsb:info>";
			return result;
		}

		public void OW(MKF input)
		{
			this.a = input;
			this.S = new dN(this);
			this.cen = "modifyrdn";
			this.d(this.cen);
			this.x();
			this.S.C(input.yX("dn"));
			this.S.KI(input.yX("newRDN"));
			this.m();
			bool flag = this.S.Y() == 0;
			if (flag)
			{
				this.T = true;
			}
			input.qB("resultcode", string.Concat(this.S.Y()));
			input.qB("result", this.S.l());
			input.qB("modified", string.Concat(this.T));
			this.Q();
			// Example: with a zero code the text is "The modification was successful."; otherwise
			// it is "unsuccessful with code " followed by the stored resultcode, a colon and the
			// stored result.
			input.qf("The modification was " + (this.T ? "successful" : ("unsuccessful with code " + input.ya().GetAttr("resultcode") + ": " + input.ya().GetAttr("result"))) + ".", null);
		}
	}
}
