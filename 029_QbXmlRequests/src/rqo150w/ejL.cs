/*
 * Implements a generic QuickBooks add operation. MX runs an input through a fixed sequence of
 * calls that build an NN request, and Sk returns the rsb:info text describing the inputs and
 * output it accepts. After NC prepares the request, MX goes on only when H returns false. The
 * request is then either passed to LY with FullRequest=True or finished with K and reported as
 * added, depending on the writetofile input.
 */
namespace rqo150w {
    using System;
    using System.Runtime.CompilerServices;

    internal class  ejL : ejy, DuD {
        public  void  MX(DXr  input) {
            this.P(input);
            NN request = new NN();
            this.NC(this.M, request);
            // When H returns true, nothing more happens: the request is neither passed to LY nor
            // reported.
            if (this.H(request) == false) {
                this.B(request);
                this.t(this.M, request);
                // The writetofile value from M is tested by DBQ.QX; a false result takes the LY
                // path and a true result takes the K path.
                if (DBQ.QX(this.M.Ib("writetofile")) == false) {
                    // This entry is added only on the LY path, just before r() is read from the
                    // request.
                    request.s(("FullRequest=True"));
                    this.LY(this.M, request.r());
                }
                else {
                    request.K();
                    this.gu("Object added successfully.", request, false);
                }
            }
        }
        public string Sk() {
            DVG builder = new DVG();
            builder.TQ(("<rsb:info                          desc='Generic add, applicable to all objects in your Quickbooks account.'>"));
            builder.TQ(ejk.k);
            builder.TQ(ejk.dhy);
            builder.TQ(ejk.dhx);
            // objecttype accepts List or Txn and defaults to List; per its own text, the name of
            // the object's Id property decides which applies.
            builder.TQ(("<rsb:input name=objectname    desc='The name of the object being added. It must be exactly as found in the QuickBooks SDK documentation. For instance: Customer, ItemService etc.'/><rsb:input name=objecttype    desc='The type of the object being added. List for list items, or Txn for transaction items. Note that the name of the object" + "'s Id property determines the object type: List items have a ListID property, and transaction items have a TxnID property.' Values='List, Txn' def='List'/>"));
            // The property#, propertyvalue# and propertytype# inputs form matching entries, with
            // propertytype defaulting to string.
            builder.TQ("<rsb:input  name=property#         desc='The name of the property to be added.' />");
            builder.TQ("<rsb:input  name=propertyvalue#    desc='The value of the property to be added.' />");
            builder.TQ("<rsb:input  name=propertytype#     desc='The type of the property to update.' values='string,date,datetime,double,integer,boolean,aggregate' default='string'/>");
            builder.TQ("<rsb:input  name=rawxml            desc='The raw xml to send to Quickbooks processor. If the rawxml is set, the other properties will be ignored and the output will be the unparsed response xml. ' />");
            builder.TQ("<rsb:output name=output:*          desc='The output properties.'/>");
            builder.TQ("</rsb:info>");
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Always returns 0.
        /// </summary>
        protected internal override int TI() {
            int result = 0;
            return result;
        }
    }
}
