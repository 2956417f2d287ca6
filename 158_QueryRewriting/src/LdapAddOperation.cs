/*
 * Creates one directory entry from numbered input properties. Execute configures and binds the
 * shared session, then reads attrType#1, attrType#2 and so on until the first missing attrType.
 * Each value is added to the session as plain text, or through o, aQ and C when its encoding is
 * BASE64. The entry's DN is set last, ao sends the add, and HandleServerResult raises any recorded
 * failure before results are written and the session is unbound.
 */
using System;
using System.Security.Permissions;
using System.Configuration.Assemblies;
namespace QueryRewriting
{
internal class LdapAddOperation : LdapOperationBase, IPathProvider
	{
	public String GetDescription(){String description="";return description;}
public void Execute(IFileSystemView input)
	{
		this.H = input;
		Session= new LdapClient(this);
		OperationName= "add";
		this.ConfigureSession(OperationName);
		Bind();
		string delimiter= StringUtil.na(input.Xa("delimiter"), ";");
		// AttrType#, AttrEncoding#, PushDataFormat#, AttrValue#
		// 1 based index
		int attrIndex= 0;
		for(int index= 0; true; index++)
		{
			string attrType= input.Xa("attrType#" + (index + 1));
			string pValValueFormat= input.Xa("attrEncoding#" + (index + 1));
			string pushDatFormat= input.Xa("pushDataFormat#" + (index + 1));
			string attrVal= input.Xa("attrValue#" + (index + 1));
			// Stop trying to get attribute types.
			if (attrType == null)
			{
				break;
			}
            // Handling delimited attribute values.
			if ("DELIMITED".Equals(pushDatFormat))
			{
				// Only the first character of the delimiter is used, so "||" splits on '|'. For
				// example, attrType#1 cn with attrValue#1 "a;b" becomes u("cn","a") then
				// u("","b"), leaving attrIndex at 2.
				string[] values= StringUtil.s(attrVal,false, delimiter[0], true, false);
				for (int i = 0; i < values.Length; i++)
				{
					if (i == 0)
					{
						// The first value is added with the attribute type.
						if (pValValueFormat != null && pValValueFormat.Equals("BASE64"))
						{
							Session.o(attrType);
							Session.aQ(attrIndex, StringUtil.uZ(values[i].Trim()));
							Session.C(attrIndex, 0);
							attrIndex++;
                        }
						else
						{
							Session.u(attrType, values[i].Trim());
							attrIndex++;
						}
                    }
					else if (pValValueFormat != null && pValValueFormat.Equals("BASE64"))
					{
						// An empty type marks this as another value of the attribute before it.
						Session.o("");
						Session.aQ(attrIndex, StringUtil.uZ(values[i].Trim()));
						Session.C(attrIndex, 0);
						attrIndex++;
					}
					else
					{
						// Further values are added with an empty attribute type.
						Session.u("", values[i].Trim());
						attrIndex++;
					}
				}
			}
			else if(attrVal != null)
			{
				// Single value.
				if (pValValueFormat != null && pValValueFormat.Equals("BASE64"))
				{
					Session.o(attrType);
					Session.aQ(attrIndex, StringUtil.uZ(attrVal.Trim()));
					Session.C(attrIndex, 0);
					attrIndex++;
                }
				else
				{
					Session.u(attrType, attrVal.Trim());
					attrIndex++;
				}
			}
		}

		Session.Y(input.Xa("dn"));
		try
	    {
			Session.ao();
		}
		catch (WebRequestException ex)
		{
			ExceptionScope.LogAndRethrow(ex);
		}
		HandleServerResult();
		// HandleResultCode sets IsReferral true for code 0 as well as for referral codes 9 and 10,
		// so this branch reports the add as done.
		if(IsReferral)
		{
			input.lg("@affectedrows", ""+1);
			input.ac();
			input.lg("dn", input.Xa("dn"));
			input.lg("resultcode", ""+Session.HB());
			input.lg("result", Session.HC());
			input.lg("success", ""+IsReferral);
		}
		Unbind();
		if (IsReferral) 
			input.ly("Entry added successfully.", null);
	}
	} // class LdapAddOperation.
}// namespace QueryRewriting.
