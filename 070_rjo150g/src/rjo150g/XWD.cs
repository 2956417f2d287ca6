/*
 * Resets a directory user's password by queuing a single attribute change and running it through
 * the BG object kept in K. Dc returns the rsb:info block that declares the inputs and outputs,
 * with T spliced in after the opening tag. xe uses the same setup order as the other XWX
 * procedures (V, K, B, q, X). It then encodes the quoted new password, queues it against
 * unicodePwd for the entry named by dn, and calls b. The outcome is read from K.P and K.l and
 * written back onto item.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Security.Policy;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using EvdeFen.ODBC.MelmeTro;

namespace rjo150g
{
    ///<summary>
    ///Resets a user's password on the LDAP server.
    ///</summary>
    internal class XWD : XWX, Bl {
        ///<summary>
        ///Provides the inputs and outputs for this stored procedure.
        ///</summary>
        public string Dc() {
            string info = "<rsb:info desc='Resets the password of a specific user specified by DN.  Use ChangePassword instead if the current password is to be authenticated first.  Note:  AD will require SSL for this to work.'>" + 
                                T + 
                                "<input name=admindn          desc='An Administrator account or DN with which to bind to the server.' source=ldap_admindn required=true/>"+
                                "<input name=adminpassword    desc='An Administrator account password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true />"+
                                "<input name=dn               desc='The DN of the account to be modified on the server (ex: Domain\\BobF or cn=Bob F,ou=Employees,dc=Domain).' required=true />"+
                                "<input name=newpassword      desc='The new password for the user specified by dn.' required=true />"+
                                "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" + 
                                "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" + 
                                "<output name=success         desc='Indicates whether the attributes were modified successfully or not.'/>" + 
                                "</rsb:info>";
            return info;
        }

        ///<summary>
        ///Performs the operation based off the inputs of this stored procedure.
        ///</summary>
        public void xe(XHy item) {
            // The next five assignments and calls have to run in this order before any K call
            // below, because K is built from this object only after V is set.
            V = item;
            K = new BG(this);
            B = "setpassword";
            q(B);
            X();
            // Active Directory's unicodePwd attribute expects the password wrapped in double
            // quotes and encoded as UTF-16 little-endian, which is what Encoding.Unicode produces;
            // for example abc becomes the five characters "abc" and then 10 bytes.
            string quotedPassword = "\""+item.iA("newpassword")+"\"";
            byte[] passwordBytes = null;
            try {
                passwordBytes = System.Text.Encoding.Unicode.GetBytes(quotedPassword);
            }
            catch (System.Exception) {
                // Any encoding failure is replaced by a message that XWe has a translation for.
                throw XWe.y("Ldap Reset Password Exception", "The password text can't be encoded to UTF-16LE bytes.");
            }
            K.I("unicodePwd");
            K.v(0, passwordBytes);
            // Slot 0 is the first and only queued attribute, and 2 is the value XWm assigns for
            // REPLACE, so the stored password is replaced rather than added to.
            K.b(0, 2);
            K.q(item.iA("dn"));
            K.T();
            b();

            // l is set to true only when K.P() returns 0; any other code leaves l as it was, and
            // the code itself is still reported as resultcode.
            if (K.P() == 0) {
                l = true;
            }

            item.Do("resultcode", "" + K.P());
            item.Do("result", K.l());
            item.Do("success", "" + l);
            E();
            // On failure the message is built from the code and description, e.g. code 19 with
            // text x gives "LDAP Code: 19. Description: x".
            item.DM(l ? "Password modified successfully" : Xor.At("LDAP Code: {0}. Description: {1}", new string[] { "" + K.P(), K.l() }), null);
        }
    }
}
