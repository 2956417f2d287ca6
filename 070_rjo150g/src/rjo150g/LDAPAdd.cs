/*
 * Adds one directory entry built from the numbered attrType#, attrValue# and attrEncoding# inputs.
 * run follows the sequence every LDAPBase operation uses: set appData, create the LDAP object with
 * this class as its listener, load the connection inputs, bind, act, then call checkResult. Result
 * callbacks in the base class set isBindSuccessful, which is reported as success.
 */
using System;
using evdefen.api;
using LdapTest;
using rjo150g;
using evdefen.util;

namespace rjo150g
{
	class LDAPAdd : LDAPBase, CRunnable
	{
		public string descriptor()
		{
			string descAdd =
				"<rsb:info desc='Add an entry to the directory server.'>"+descRoot +
						"<input name=authdn        desc='The DN with which to bind to the server." + 
							"  This DN should have permissions to add.' source='ldap_admindn' required=true/>"+
						"<input name=password      desc='The password used to authenticate to the LDAP server, if any.' source='ldap_adminpwd' required=true/>"+
						"<input name=dn            desc='The DN of the new entry to be added to the server (ex: cn=NewEntry,ou=Employees,dc=Server).' required=true/>"+
						"<input name=attrType#     desc='Attribute type for the entry.' required=true />"+
						"<input name=attrValue#    desc='Attribute value for the entry.' required=true />"+
						"<input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true />"+
						"<output name=success      desc='Indicates whether the dn and its attributes were added successfully or not.'/>"+
					"</rsb:info>";
			return descAdd;
		}
		public void run(CPairs pairs)
		{
			appData = pairs;
			LDP = new LDAP(this);
			IN_Method = "add";
			loadInputs(IN_Method);
			LDAPBindAttempt();
			int count = 0;
			int attIndex = 0;
			// Reads attrType#1, attrType#2 and so on until a type is missing, so a gap in the
			// numbering ends the loop early.
			while (true)
			{
				String attName = pairs.getInput("attrType#"+(count + 1));
				String attEnc = pairs.getInput("attrEncoding#"+(count + 1));
				if (attName == null)
				{
					break;
				}
				// Values are split on commas and trimmed, so a single value cannot itself contain
				// a comma.
				String[] attListStr = pairs.getInput("attrValue#" + (count + 1)).Split(',');
	
				// attIndex counts values across all groups and must equal the index that the
				// addAttribute call just created. Only the first value carries the name and later
				// ones get an empty name. Example: mail='a, b' then cn='c' gives 0 (mail,a), 1
				// ('',b), 2 (cn,c).
				for (int j = 0; j < attListStr.Length; j++, attIndex++)
				{
					if (j == 0)
					{
						// BASE64 values are decoded to bytes and set by index with mod op 0,
						// rather than through the name/value overload.
						if(attEnc.Equals("BASE64"))
						{
							LDP.addAttribute(attName);
							LDP.setAttributeValue(attIndex,CUt.fromBase64(attListStr[j].Trim()));
							LDP.setAttributeModOp(attIndex,0);
						}
						else
						{
							LDP.addAttribute(attName,attListStr[j].Trim());
						}
					}
					else if(attEnc.Equals("BASE64"))
					{
						LDP.addAttribute("");
						LDP.setAttributeValue(attIndex,CUt.fromBase64(attListStr[j].Trim()));
						LDP.setAttributeModOp(attIndex,0);
					}
					else
					{
						LDP.addAttribute("",attListStr[j].Trim());
					}
				}
				count+=1;
			}
			LDP.setDN(pairs.getInput("dn"));
			LDP.add();
			// checkResult throws for any failing status except 9, so the outputs below are written
			// only after status 0 or 9.
			checkResult();
			
			pairs.addValue("resultcode",""+LDP.getResultStatus());
			pairs.addValue("result",LDP.getResultDescription());
			pairs.addValue("success",""+isBindSuccessful);

			LDAPUnbindAttempt();
			pairs.setMessage((isBindSuccessful ? "Entry added successfully." : "Error " + LDP.getResultStatus() + ": " + LDP.getResultDescription()),null);
		}
	}
}
