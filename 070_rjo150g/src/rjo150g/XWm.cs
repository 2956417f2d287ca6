/*
 * Applies one or more attribute changes to a directory entry. After the shared XWX setup order, xe
 * reads numbered attribute groups starting at 1. Each group supplies a type, a value, an encoding
 * and an operation code, and the group is queued on K by one of two paths depending on its
 * encoding. Once every group is queued, xe sets the target dn and calls T and b. It then writes
 * resultcode, result and success onto item and reports a status message.
 */
using System;
using EvdeFen.ODBC.MelmeTro;

namespace rjo150g
{
    ///<summary>
    ///Modifies an LDAP server with the given attributes.
    ///</summary>
    internal class XWm : XWX, Bl {
        ///<summary>
        ///Provides the inputs and outputs for this stored procedure.
        ///</summary>
        public string Dc() {
            string info = "<rsb:info desc='Perform an LDAP modify operation on the entry specified by DN.'>" +
                        T +
                        "<input name=authdn        desc='The DN with which to bind to the server.  This DN should have permissions to modify attributes.' source=ldap_admindn required=true/>" +
                        "<input name=password      desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true />" +
                        "<input name=dn            desc='The DN of the entry to be modified on the server (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true />" +
                        "<input name=attrType#     desc='The attribute type to be modified.' required=true />" +
                        "<input name=attrValue#    desc='The new attribute value for the attribute specified in attribute type.'  required=true />" +
                        "<input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true />" +
                        "<input name=attrModOp#    desc='The modification to perform on the attribute specified in attrtype.  Accepted values are ADD, DELETE, or REPLACE.' values='ADD,DELETE,REPLACE' required=true  default='ADD'/>" +
                        "<output name=success      desc='Indicates whether the attributes were modified successfully or not.'/>" +
                        "</rsb:info>";
            return info;
        }

        ///<summary>
        ///Performs the operation based off the inputs of this stored procedure.
        ///</summary>
        public void xe(XHy item) {
            V = item;
            K = new BG(this);
            B = "modify";
            q(B);
            X();

            // Get the attributes needed to do the modification.
            int index = 1;
            // The operation text maps ADD to 0, DELETE to 1 and REPLACE to 2; any other text,
            // including lower-case input made upper-case first, is matched after ToUpper, and
            // unknown values stay 0 because modOp is reset at the start of each pass.
            int modOp;
            string modOpName;
            do {
                modOp = 0;
                modOpName = item.iA("attrModOp#" + index).ToUpper();
                if (modOpName.Equals("ADD")) {
                    modOp=0;
                } else if (modOpName.Equals("DELETE")) {
                    modOp=1;
                } else if (modOpName.Equals("REPLACE")) {
                    modOp=2;
                }    
                
                // Only the exact text BASE64 chooses the indexed path; UTF8 and every other value
                // go through K.f with the raw text.
                if ("BASE64".Equals(item.iA("attrEncoding#" + index))) {
                    K.I(item.iA("attrType#" + index));
                    // Group numbers start at 1 but the slots passed to K.w and K.b start at 0, so
                    // attrType#1 uses slot 0 and attrType#2 uses slot 1.
                    K.w(index-1, Xor.ED(item.iA("attrValue#" + index)));
                    K.b(index-1, modOp);
                } else {
                    // The loop runs at least once even when attrType#1 is absent, and it stops at
                    // the first missing attrType#. With attrType#1 and attrType#2 set, for
                    // example, it handles both and stops when attrType#3 is null.
                    K.f(item.iA("attrType#" + index), item.iA("attrValue#" + index), modOp);
                }
                index = index + 1;
            } while(item.iA("attrType#" + index) != null);
   
            // The dn is set only after all attribute changes are queued.
            K.q(item.iA("dn"));
            K.T();
            b();

            if (K.P() == 0) {
                l = true;
            }

            item.Do("resultcode", "" + K.P());
            item.Do("result", K.l());
            item.Do("success", "" + l);
            E();
            // The failure message reads resultcode and result back through item.iY(); for example
            // code 5 with text x gives "Error 5: x".
            item.DM(l ? "Entry modified successfully." : ("Error "+ item.iY().Qh("resultcode") + ": " + item.iY().Qh("result")), null);
        }
    }
}
