/*
 * Turns named input values into an invoice object and passes it on for output. LO creates the
 * invoice, lets mm fill it first, then lets AddInvoice set the customer, addresses, template and
 * remaining parts, and wraps any failure in lGW. Am returns the markup that describes the accepted
 * inputs, and SY returns 0.
 */
using System;

namespace rqo150A
{
    internal class WcN : Wcj, lhk
    {
        // Methods
        public void LO(lty input)
        {
            iN invoice = new iN();
            try
            {
                this.mm(input, invoice);
                this.AddInvoice(input, invoice);
            }
            catch (System.Exception ex)
            {
                // Every exception is rewrapped here, including the lGW thrown for a missing
                // customer, so callers of LO only ever see lGW.
                throw new lGW(ex);
            }
        }

        public string Am()
        {
            lNb info = new lNb();
            info.SN("<rsb:info               desc='Adds an Invoice in QuickBooks.'>");
            info.SN(WRU.j);
            info.SN(WRU.dcr);
            info.SN(WRU.dcp);
            info.SN("<input name=customername  desc='Customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list). Either customer or customerid must be specified.'/>");
            info.SN("<input name=customerid  desc='Customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list). Either customer or customerid must be specified.'/>");
            info.SN("<input name=referencenumber   desc='Reference number.'/>");
            info.SN("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            info.SN(s());
            info.SN(WRU.N);
            info.SN(Wcj.ddb);
            info.SN("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        private void AddInvoice(lty input, iN invoice)
        {
            iv customer = new iv();
            @do(input, customer);
            
            string customerName = input.YC("customername");
            
            string customerId = input.YC("customerid");
            // The check passes when n is true for either value; with neither, the throw stops the
            // request before addresses or template are set.
            bool flag = n(customerName) || n(customerId);
            if (!flag)
            {
                throw new lGW("Customer name or id is missing.");
            }
            
            // When both name and id are supplied, flag is false, so the name branch runs and the
            // id is ignored.
            flag = !n(customerName);
            if (!flag)
            {
                customer.Vm(customerName);
                invoice.T(customerName);
            }
            else
            {
                customer.Vj(customerId);
                invoice.D(customerId);
            }
            
            // x reads each address under its own input prefix and gets the matching value from the
            // customer that @do filled.
            invoice.F(x(input, "billing", customer.G()));
            invoice.wB(x(input, "shipping", customer.Rt()));
            
            // The template is set only when lGD.BI is false for the template input.
            flag = lGD.BI(input.YC("template"));
            if (!flag)
            {
                invoice.wS(input.YC("template"));
            }
            
            this.W(input, invoice);
            b(input, invoice);
            D(input, invoice);
            
            // When lGD.BI is false for writetofile, the invoice is marked FullRequest=True and its
            // sd() result goes to ht; otherwise Ms, q and v run in that order.
            flag = !lGD.BI(input.YC("writetofile"));
            if (!flag)
            {
                invoice.Ms();
                q(input, invoice);
                v(input, invoice);
            }
            else
            {
                invoice.wz("FullRequest=True");
                ht(input, invoice.sd());
            }
        }

        protected internal override int SY()
        {
            // This class reports a fixed 0.
            int result = 0;
            return result;
        }
    }
}
