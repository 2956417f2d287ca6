using System;
using EvdeFen.ODBC.MelmeTro;

namespace rjo150g
{
    ///<summary>
    ///Performs the stored procedure for the server.
    ///</summary>
    internal class XWC : Bl, Tm {
        ///<summary>
        ///The XHy representing the result data from a query.
        ///</summary>
        protected internal XHy d;
        ///<summary>
        ///The stored procedure to perform.
        ///</summary>
        protected internal string y;
        ///<summary>
        ///The stored procedure this stored procedure is wrapping.
        ///</summary>
        protected internal Bl P;

        ///<summary>
        ///Provides the inputs and outputs for this stored procedure.
        ///</summary>
        public string Dc() {
            Xra builder = new Xra();
            builder.pW("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>");
            builder.pW(  "<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.pW(  "<output name='id'             desc='Id of the returned entity.' />");
            builder.pW(  "<output name='*'              desc='Entities may be returned with many values.' />");
            builder.pW("</rsb:info>");
            string info = builder.ToString();
            return info;
        }

        ///<summary>
        ///Performs the desired stored procedure operation according to the inputs of this stored procedure.
        ///</summary>
        public void xe(XHy item) {
            y = "";
            d = item;
            Xaa inputs = item.iD();
            inputs.QV(item.ie());
            y= item.iA("Operation");
            if (Xry.K(y, "ldapAuthenticate")) {
                P = new XWG();
            } else if (Xry.K(y, "ldapChangePassword")) {
                P = new XWs();
            } else if (Xry.K(y, "CreateTableFromSchema")) {
                P = new XWn();
            } else if (Xry.K(y, "ldapSearchEntries")) {
                P = new XWF();
            } else if (Xry.K(y, "ldapResetPassword")) {
                P = new XWD();
            } else {
                throw XWe.y("LDAP ADO StoredProcedures", "The operation {0} has not been mapped.", y);
            }
            XWo.a(item, inputs);

            // Alter some inputs for working with the stored procedures
            if (!Xor.Xk(inputs.Qh("AdminUser"))) {
                inputs.Wk("admindn", inputs.Qh("adminuser"));
            }
            if (!Xor.Xk(inputs.Qh("user"))) {
                inputs.Wk("dn", inputs.Qh("user"));
            }
            this.pu(inputs);
            
            if (y.Equals("CreateTableFromSchema")) {
                d.iW();
            } else {
                item.YJ(P, inputs, this);
            }
        }

        ///<summary>
        ///Performs the transform for the desired stored procedure.
        ///</summary>
        public void xL(Xaa inputs) {
            this.pG(inputs);
            d.iW();
        }

        ///<summary>
        ///Hook for handling the outputs of the desired stored procedure.
        ///</summary>
        protected internal virtual void pu(Xaa inputs) {
        }

        ///<summary>
        ///Hook for handling the transform of the desired stored procedure.
        ///</summary>
        protected internal virtual void pG(Xaa inputs) {
        }
    }
}
