/*
 * Fills a sales-receipt-update request and describes its inputs. FillRequest runs xi on a
 * SalesReceiptDeleter and calls ApplySalesReceiptChanges only when rW is false for TF("id").
 * ApplySalesReceiptChanges tests the id again, sets it, and chooses starting billing and shipping
 * addresses either from a fresh AddressBuilder (when a customer is given) or from the deleter's
 * own y() and ys() values. It then rewrites both addresses through G and runs a fixed sequence of
 * steps around the builder call yI. Exceptions are wrapped in a HandlerException in
 * ApplySalesReceiptChanges and wrapped again in FillRequest.
 */
using System;
using System.Linq;
namespace QbXmlRequests
{
    class SalesReceiptUpdate : DeleteSalesReceiptBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            SalesReceiptDeleter input = new SalesReceiptDeleter();
            try
            {
                xi(context, input);
                // The id is tested here before ApplySalesReceiptChanges runs, so a missing id is
                // rejected before ap or any builder call. The 500 error naming SalesReceipt is
                // wrapped once by the catch below.
                if (!FlagHelper.rW(context.TF("id")))
                {
                    ApplySalesReceiptChanges(context, input);
                }
                else
                {
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "SalesReceipt");
                }
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                       desc='Updates a Sales Receipt in QuickBooks.'>");
            info.MP(I);
            info.MP("<input name=id              desc='The sales receipt ID. The sales receipt must exist in QuickBooks.' required=true/>");
            info.MP("<input name=customername    desc='New customer name this Sales Receipt is to be recorded under.'/>");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
            info.MP("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: SalesReceiptLineItems.' />");
            info.MP(D());
            info.MP(dmq);
            info.MP(U);
            info.MP("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        private void ApplySalesReceiptChanges(RequestContext context, SalesReceiptDeleter input)
        {
            AddressBuilder address = new AddressBuilder();
            try
            {
                // ap fills the separate AddressBuilder. Its R and lG values are used only when
                // customername or customerid is given.
                ap(context, address);
                if (!FlagHelper.rW(context.TF("includeretelements")))
                {
                    input.mp("IncludeRetElements=" + context.TF("includeretelements"));
                }
                // This second id test repeats the one in FillRequest, so the method makes the same
                // check when it is reached by another path.
                if (!FlagHelper.rW(context.TF("id")))
                {
                    input.mN(context.TF("id"));
                }
                else
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "SalesReceipt");

                var customerName = context.TF("customername");
                var custId = context.TF("customerid");
                string billAddress;
                string shipAddress;
                // The name takes priority over the id: with customername=A and customerid=B, only
                // Jz("A") and f("A") run. With neither given, the deleter's y() and ys() supply
                // the starting addresses.
                if (!FlagHelper.rW(customerName) || !FlagHelper.rW(custId))
                {
                    if (!FlagHelper.rW(customerName))
                    {
                        address.Jz(customerName);
                        input.f(customerName);
                    }
                    else
                    {
                        address.JP(custId);
                        input.j(custId);
                    }
                    billAddress = address.R();
                    shipAddress = address.lG();
                }
                else
                {
                    billAddress = input.y();
                    shipAddress = input.ys();
                }
                // Both addresses are always written back. Billing goes through m and shipping
                // through mY, each after G with its "billing" or "shipping" key.
                input.m(G(context, "billing", billAddress));
                input.mY(G(context, "shipping", shipAddress));
                o(context, input);
                R(context, input);
                X(context, input);
                // yI separates o, R and X from f and L.
                input.yI();
                // The this. qualifier names the inherited f step; it takes the context and is
                // different from input.f, which sets the customer name.
                this.f(context, input);
                L(context, input);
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
