/*
 * Renames a directory entry by giving it a new relative distinguished name. xe uses the shared XWX
 * setup order, then passes dn and newRDN to K and calls b. Dc only lists the inputs and the
 * modified output.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using EvdeFen.ODBC.MelmeTro;

namespace rjo150g
{
    ///<summary>
    ///Changes the RDN of an entry on an LDAP server.
    ///</summary>
    internal class XWr : XWX, Bl {
        ///<summary>
        ///Provides the inputs and outputs for this stored procedure.
        ///</summary>
        public string Dc() {
            string info = "<rsb:info desc='Perform an LDAP modify RDN operation on the entry specified by DN.'>" +  
                        T +
                        "<input name=authdn      desc='The DN with which to bind to the server.  This DN should have permissions to modify.' source=ldap_admindn required=true/>" +
                        "<input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true/>" +
                        "<input name=dn          desc='The DN of the entry to perform an LDAP ModifyRDN operation on (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true/>" +
                        "<input name=newRDN      desc='The new RDN for the entry specified by DN (ex: cn=RenamedEntry).' required=true/>" +
                        "<output name=modified   desc='Boolean type response on whether or not the RDN was modified successfully.'/>" +
                        "</rsb:info>";
            return info;
        }


        ///<summary>
        ///Performs the operation based off the inputs of this stored procedure.
        ///</summary>
        public void xe(XHy item) {
            // The setup order matches the other XWX procedures; K must exist before the dn and
            // newRDN calls below.
            V = item;
            K = new BG(this);
            B = "modifyrdn";
            q(B);
            X();
            K.q(item.iA("dn"));
            // Unlike XWD and XWm, no K.T() call comes between the inputs and b().
            K.kb(item.iA("newRDN"));
            b();

            // l becomes true only when K.P() returns 0, and it is reported under modified instead
            // of success.
            if (K.P() == 0) {
                l = true;
            }

            item.Do("resultcode", ""+K.P());
            item.Do("result", K.l());
            item.Do("modified", "" + l);
            E();
            // For example code 5 with text x gives "The modification was unsuccessful with code 5:
            // x.", and success gives "The modification was successful.".
            item.DM("The modification was " + (l ? "successful" : "unsuccessful with code " + (item.iY().Qh("resultcode") + ": " + item.iY().Qh("result")))+".", null);
        }
    }
}
