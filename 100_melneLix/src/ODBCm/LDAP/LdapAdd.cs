/*
 * Adds one directory entry built from numbered request parameters. receive binds, turns each
 * attrType#n/attrValue#n/attrEncoding#n triple into values in the client's flat attribute list,
 * sets the DN and issues Add. The result code, error text and the success flag set by the
 * connector's event handlers are then copied into the request item.
 */
using System;

namespace ODBCm.LDAP
{
    internal class LdapAdd : LdapConnector, IConnectorOperation
    {
        /// <summary>Get the list of inputs supported for this operation.</summary>
        /// <returns>The list of inputs supported for this operation.</returns>
        public String GetOperationInput()
        {
            String inputs = "<rsb:info desc='Add an entry to the directory server.'>" + input + "<input name=authdn        desc='The DN with which to bind to the server.  This DN should have permissions to add.' source='ldap_admindn' required=true/>" + "<input name=password      desc='The password used to authenticate to the LDAP server, if any.' source='ldap_adminpwd' required=true/>" + "<input name=dn            desc='The DN of the new entry to be added to the server (ex: cn=NewEntry,ou=Employees,dc=Server).' required=true/>" + "<input name=attrType#     desc='Attribute type for the entry.' required=true />" + "<input name=attrValue#    desc='Attribute value for the entry.' required=true />" + "<input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true />" + "<output name=success      desc='Indicates whether the dn and its attributes were added successfully or not.'/>" + "</rsb:info>";
            return inputs;
        }

        public void receive(ConnectorItem gets)
        {
            connectorValues = gets;
            ldapObject = new LdapClient(this);

            What = "add";
            initialize(What);
            ldapBind();

            // Index of the next value in the flat list, counted across all attributes. It must
            // equal the number of values already added, so that put_AttrValueB and put_AttrModOp
            // address the value just appended.
            int attrIndex = 0;
            // Reads triples from #1 upward and stops at the first missing attrType#n, so any
            // triple after a gap in the numbering is ignored.
            for (int ii = 0; true; ii++)
            {
                String attrType = gets.param("attrType#" + (ii + 1));
                String attrEncoding = gets.param("attrEncoding#" + (ii + 1));
                if (attrType == null)
                {
                    break;
                }
                // attrValue#n must be present whenever attrType#n is, because Split is called on
                // it directly. Example: cn='Ann, Bo' and sn='Lee' fill index 0 (cn, Ann), index 1
                // (empty type, Bo) and index 2 (sn, Lee). A single value can therefore never
                // contain a comma.
                String[] attrValue = gets.param("attrValue#" + (ii + 1)).Split(',');// "," lets multiple values per field
                for (int mv = 0; mv < attrValue.Length; mv++, attrIndex++)
                {
                    if (mv == 0)
                    {
                        // The check is exact, so only 'BASE64' is decoded and any other text is
                        // sent as given. A missing attrEncoding#n throws here.
                        if (attrEncoding.Equals("BASE64"))
                        // attributes option to allow binary values
                        {
                            ldapObject.AddAttributeType(attrType);
                            ldapObject.put_AttrValueB(attrIndex, Util.fromBase64(attrValue[mv].Trim()));
                            ldapObject.put_AttrModOp(attrIndex, 0);
                        }
                        else
                        {
                            ldapObject.AddAttribute(attrType, attrValue[mv].Trim());
                        }
                    }
                    else if (attrEncoding.Equals("BASE64"))
                    {
                        // An empty type marks the value as one more value of the attribute named
                        // at an earlier index, the same grouping rule LDOnSearchResults applies.
                        ldapObject.AddAttributeType("");
                        ldapObject.put_AttrValueB(attrIndex, Util.fromBase64(attrValue[mv].Trim()));
                        ldapObject.put_AttrModOp(attrIndex, 0);
                    }
                    else
                    {
                        ldapObject.AddAttribute("", attrValue[mv].Trim());
                    }
                }
            }
            ldapObject.put_DN(gets.param("dn"));
            ldapObject.Add();
            // Throws for any result code other than 0 or 9, so the outputs below are written only
            // for those two codes.
            throwLdapException();
            
            //Set the data to be output.
            gets.put("resultcode", "" + ldapObject.get_LdapResultCode());
            gets.put("result", ldapObject.get_LdapErrorString());
            gets.put("success", "" + success);
            ldapUnbind();
            gets.put_Value(!success ? ("Error " + ldapObject.get_LdapResultCode() + ": " + ldapObject.get_LdapErrorString()) : "Entry added successfully.", null);
        }
	}
}
