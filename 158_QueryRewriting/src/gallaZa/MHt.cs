/*
 * Adds a directory entry built from numbered inputs attrType#N, attrValue#N and attrEncoding#N,
 * read from N=1 until attrType#N is missing. Each attrValue#N is split on commas into values of
 * one attribute. All values go into a single add request on dn, and m throws on a failing result.
 */
using System;

namespace gallaZa
{
	internal class MHt : MHH, dw
	{
		#region dw Members

		public string qs()
		{
			string btD = "<rsb:info desc='Add an entry to the directory server.'>"
				+ cew
				+ "<input name=authdn        desc='The DN with which to bind to the server.  This DN should have permissions to add.' source='ldap_admindn' required=true/>"
				+ "<input name=password      desc='The password used to authenticate to the LDAP server, if any.' source='ldap_adminpwd' required=true/>"
				+ "<input name=dn            desc='The DN of the new entry to be added to the server (ex: cn=NewEntry,ou=Employees,dc=Server).' required=true/>"
				+ "<input name=attrType#     desc='Attribute type for the entry.' required=true />"
				+ "<input name=attrValue#    desc='Attribute value for the entry.' required=true />"
				+ "<input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true />"
				+ "<output name=success      desc='Indicates whether the dn and its attributes were added successfully or not.'/>"
				+ "</rsb:info>";
			return btD;
		}

		public void OW(MKF context)
		{
			a = context;

			S = new dN(this);
			cen = "add";
			d(cen);
			x();

			// attrIndex counts values across all attributes and is the index used by S.d and S.e.
			// Example: attrType#1=mail with attrValue#1 "a,b" uses 0 and 1, and the next attribute
			// starts at 2.
			int attrIndex = 0;
			for (int index = 0; ; index++)
			{
				string attrType = context.yX("attrType#" + (index + 1));
				string attrEncoding = context.yX("attrEncoding#" + (index + 1));

				bool check = !(attrType == null);
				if (!check) break;
				string[] attrValue = context.yX("attrValue#" + (index + 1)).Split(",".ToCharArray());
				for (int valueIndex = 0; valueIndex < attrValue.Length; valueIndex++, attrIndex++)
				{
					// Only the first value names the attribute, and later values are passed with
					// an empty name, the same continuation rule ag reads. BASE64 values go through
					// MaN.lt and are set by index; the encoding test is case-sensitive.
					check = !(valueIndex == 0);
					if (!check)
					{
						check = !(attrEncoding.Equals("BASE64"));
						if (!check)
						{
							S.G(attrType);
							S.d(attrIndex, MaN.lt(attrValue[valueIndex].Trim()));
							S.e(attrIndex, 0);
						}
						else
						{
							// Values are trimmed, so "a, b" gives a and b.
							S.G(attrType, attrValue[valueIndex].Trim());
						}
					}
					else if (attrEncoding.Equals("BASE64"))
					{
						S.G("");
						S.d(attrIndex, MaN.lt(attrValue[valueIndex].Trim()));
						S.e(attrIndex, 0);
					}
					else
					{
						S.G("", attrValue[valueIndex].Trim());
					}
				}
			}

			S.C(context.yX("dn"));
			S.I();
			m();

			if (S.Y() == 0) T = true;
			context.qB("resultcode", S.Y() + "");
			context.qB("result", S.l());
			context.qB("success", T + "");
			Q();

			context.qf(
				!T ? ("Error " + S.Y() + ": " + S.l()) : "Entry added successfully.", 
				null
			);
		}
		#endregion
	}
}
