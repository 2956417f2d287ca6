/*
 * Adds one entry to the directory. mb returns the rsb:info text that lists its inputs. WJ sets
 * operationName to add, configures and binds, then reads the numbered attrType#N, attrEncoding#N
 * and attrValue#N inputs starting at N = 1. It hands each comma-separated value to m, then passes
 * the dn and calls m.M. After CheckResult, the result code, text and success flag are written back
 * through mS, the connection is unbound and a one-line message goes to mx.
 */
using System;



namespace melneLix
{
	internal class LdapAddOperation : LdapOperation, Hy
	{
		public string mb()
		{
			string info = "<rsb:info desc='Add an entry to the directory server.'>" + commonInfo + "<input name=authdn        desc='The DN with which to bind to the server.  This DN should have permissions to add.' source='ldap_admindn' required=true/><input name=password      desc='The password used to authenticate to the LDAP server, if any.' source='ldap_adminpwd' required=true/><input name=dn            desc='The DN of the new entry to be added to the server (ex: cn=NewEntry,ou=Employees,dc=Server).' required=true/><input name=attrType#     desc='Attribute type for the entry.' required=true /><input name=attrValue#    desc='Attribute value for the entry.' required=true /><input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true /><output name=success      desc='Indicates whether the dn and its attributes were added successfully or not.'/></rsb:info>";
			return info;
		}

		public void WJ(LTv input)
		{
			base.e = input;
			m = new Hn(this);
			operationName = "add";
			Configure(operationName);
			Bind();
			int attrIndex = 0;
			// The loop stops at the first N whose attrType#N is null, so numbering must run
			// unbroken from 1; with only attrType#1 and attrType#3 present, just the first is
			// read.
			for (int index = 0; ; index++)
			{
				string type = input.Ol("attrType#" + (index + 1));
				string encoding = input.Ol("attrEncoding#" + (index + 1));
				if (type == null)
				{
					break;
				}

				string[] values = input.Ol("attrValue#" + (index + 1)).Split(',');
				for (int i = 0; i < values.Length; i++, attrIndex++)
				{
					if (i == 0)
					{
						// Only the exact string BASE64 selects decoding; UTF8 or any other value
						// takes the plain-text branch.
						if (encoding.Equals("BASE64"))
						{
							m.u(type);
							// Base64 values are decoded to bytes and stored at the slot of this
							// value, counting every value added so far.
							m.B(attrIndex, Lfg.YO(values[i].Trim()));
							m.E(attrIndex, 0);
						}
						else
						{
							m.u(type, values[i].Trim());
						}
					}
					else if (encoding.Equals("BASE64"))
					{
						m.u("");
						m.B(attrIndex, Lfg.YO(values[i].Trim()));
						m.E(attrIndex, 0);
					}
					else
					{
						m.u("", values[i].Trim());
					}
				}
			}

			m.K(input.Ol("dn"));
			m.M();
			CheckResult();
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
				message = "Entry added successfully.";
			}

			input.mx(message, null);
		}
	}
}
