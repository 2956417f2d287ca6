/*
 * Modifies attributes of one LDAP entry from numbered inputs attrType#n, attrValue#n,
 * attrEncoding#n and attrModOp#n, starting at 1. Each item is added to a fresh dN either as
 * decoded BASE64 bytes or as text, together with its operation code. After that the DN is set, gg
 * and m are called, and T records a zero result code from Y. The code, result text and success
 * flag are stored on input before Q runs and the closing message is emitted.
 */
using System;
namespace gallaZa
{
	internal class Mtb : MHH, dw
	{
		public string qs()
		{
			string result = "<rsb:info desc='Perform an LDAP modify operation on the entry specified by DN.'>" + this.cew + "<input name=authdn        desc='The DN with which to bind to the server.  This DN should have permissions to modify attributes.' source=ldap_admindn required=true/><input name=password      desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true /><input name=dn            desc='The DN of the entry to be modified on the server (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true /><input name=attrType#     desc='The attribute type to be modified.' required=true /><input name=attrValue#    desc='The new attribute value for the attribute specified in attribute type.'  required=true /><input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true /><input name=attrModOp#    desc='The modification to perform on the attribute specified in attrtype.  Accepted values are ADD, DELETE, or REPLACE.' values='ADD,DELETE,REPLACE' required=true  default='ADD'/><output name=success      desc='Indicates whether the attributes were modified successfully or not.'/></rsb:info>";
			return result;
		}

		public void OW(MKF input)
		{
			this.a = input;
			this.S = new dN(this);
			this.cen = "modify";
			this.d(this.cen);
			this.x();
			// Item 1 is always handled, and the loop continues while the next numbered attrType
			// exists. Example: with attrType#1 and attrType#2 set and attrType#3 absent, items 1
			// and 2 are added and the loop stops once i becomes 3.
			int i = 1;
			for (;;)
			{
				// After upper-casing, ADD maps to 0, DELETE to 1 and REPLACE to 2. Any other text
				// keeps the default 0 and so acts like ADD.
				int modOp = 0;
				string modOpText = input.yX("attrModOp#" + i).ToUpper();
				bool flag = modOpText.Equals("ADD");
				if (flag)
				{
					modOp = 0;
				}
				else
				{
					flag = modOpText.Equals("DELETE");
					if (flag)
					{
						modOp = 1;
					}
					else
					{
						flag = modOpText.Equals("REPLACE");
						if (flag)
						{
							modOp = 2;
						}
					}
				}
				// BASE64 is matched without regard to case. The decoded value and the operation
				// code go to position i - 1, so item 1 fills position 0.
				flag = string.Equals(input.yX("attrEncoding#" + i), "BASE64", StringComparison.OrdinalIgnoreCase);
				if (flag)
				{
					this.S.G(input.yX("attrType#" + i));
					this.S.d(i - 1, MaN.lt(input.yX("attrValue#" + i)));
					this.S.e(i - 1, modOp);
				}
				else
				{
					// Any encoding other than BASE64, UTF8 included, passes the value text and its
					// operation code in a single call.
					this.S.R(input.yX("attrType#" + i), input.yX("attrValue#" + i), modOp);
				}
				i++;
				flag = (input.yX("attrType#" + i) == null);
				if (flag)
				{
					break;
				}
			}
			this.S.C(input.yX("dn"));
			this.S.gg();
			this.m();
			bool flag2 = this.S.Y() == 0;
			if (flag2)
			{
				this.T = true;
			}
			input.qB("resultcode", string.Concat(this.S.Y()));
			input.qB("result", this.S.l());
			input.qB("success", string.Concat(this.T));
			this.Q();
			// The error text reuses the resultcode and result attributes just stored on input.
			input.qf(this.T ? "Entry modified successfully." : ("Error " + input.ya().GetAttr("resultcode") + ": " + input.ya().GetAttr("result")), null);
		}
	}
}
