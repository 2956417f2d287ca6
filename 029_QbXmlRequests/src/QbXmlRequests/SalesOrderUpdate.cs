/*
 * Fills a sales-order-update request and describes its inputs. FillRequest runs xQ on a
 * SalesOrderDeleter and hands it to ApplySalesOrderChanges. That method requires an id and chooses
 * starting billing and shipping addresses either from a fresh AddressBuilder (when a customer name
 * or id is given) or from the deleter's own D() and Qk() values. Both addresses are then rewritten
 * through G, followed by a fixed sequence of steps around the builder call Qv. Exceptions are
 * wrapped in a HandlerException in ApplySalesOrderChanges and wrapped again in FillRequest.
 */
using System;
namespace QbXmlRequests
{
    class SalesOrderUpdate : DeleteSalesOrderBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            SalesOrderDeleter input = new SalesOrderDeleter();
            try
            {
                xQ(context, input);
                this.ApplySalesOrderChanges(context, input);
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                 desc='Updates a Sales Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            info.MP(I);
            info.MP("<input name=id            desc='The sales order ID. The sales order must exist in QuickBooks.' required=true/>");
            info.MP("<input name=customername  desc='New customer name this Sales Order is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            info.MP("<input name=customerid    desc='New customer id this Sales Order is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            info.MP("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: SalesOrderLineItems.' />");
            info.MP(m());
            info.MP(dmq);
            info.MP(w);
            info.MP("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        private void ApplySalesOrderChanges(RequestContext context, SalesOrderDeleter input)
        {
            AddressBuilder address = new AddressBuilder();
            try
            {
                // ap fills the separate AddressBuilder. Only its R and lG values are used, and
                // only when a customer is named.
                ap(context, address);
                if (!FlagHelper.rW(context.TF("includeretelements")))
                {
                    input.aq("IncludeRetElements=" + context.TF("includeretelements"));
                }
                // When rW is true for TF("id"), the 500 error naming SalesOrder is thrown and then
                // wrapped twice.
                if (!FlagHelper.rW(context.TF("id")))
                {
                    input.aJ(context.TF("id"));
                }
                else
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "SalesOrder");

                string billAddress;
                string shipAddress;
                var customerName = context.TF("customername");
                var custId = context.TF("customerid");
                // Both customer inputs are read once. The name takes priority: with customername=A
                // and customerid=B, only Jz("A") and X("A") run, and B is ignored.
                if (!FlagHelper.rW(customerName) || !FlagHelper.rW(custId))
                {
                    if (!FlagHelper.rW(customerName))
                    {
                        address.Jz(customerName);
                        input.X(customerName);
                    }
                    else
                    {
                        address.JP(custId);
                        input.L(custId);
                    }
                    billAddress = address.R();
                    shipAddress = address.lG();
                }
                else
                {
                    // When no customer input is given, the deleter's D() and Qk() supply the
                    // starting addresses.
                    billAddress = input.D();
                    shipAddress = input.Qk();
                }
                // Both addresses are always written back. Billing goes through f and shipping
                // through ab, each after G with its "billing" or "shipping" key.
                input.f(G(context, "billing", billAddress));
                input.ab(G(context, "shipping", shipAddress));
                N(context, input);
                j(context, input);
                i(context, input);
                // Qv separates N, j and i from L and the final base.q call.
                input.Qv();
                L(context, input);
                // The base. qualifier makes this call use the inherited q.
                base.q(context, input);
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        protected override internal int ProcessingPriority()
        {
            return 1;
        }
    }
}
