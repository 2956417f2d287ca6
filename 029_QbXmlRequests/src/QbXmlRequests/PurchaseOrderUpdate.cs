/*
 * Fills a purchase-order-update request and describes its inputs. FillRequest runs xN on a
 * PurchaseOrderDeleter and hands it to ApplyPurchaseOrderChanges. That method adds
 * IncludeRetElements, requires an id, and drops every entry whose h(index) contains "%". It then
 * records a vendor by name or by id, rewrites the vendor address through G, and runs a fixed
 * sequence of inherited steps around the builder call Ne. Exceptions are wrapped in a
 * HandlerException in ApplyPurchaseOrderChanges and wrapped again in FillRequest.
 */
using System;
namespace QbXmlRequests
{
    class PurchaseOrderUpdate : DeletePurchaseOrderBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            PurchaseOrderDeleter input = new PurchaseOrderDeleter();
            try
            {
                this.xN(context, input);
                this.ApplyPurchaseOrderChanges(context, input);
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                 desc='Updates a Purchase Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            info.MP(I);
            info.MP("<input name=id            desc='The purchase order ID. The purchase order must exist in QuickBooks.' required=true/>");
            info.MP("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: PurchaseOrderLineItems.' />");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            info.MP(this.V());
            info.MP(dmq);
            info.MP(n);
            info.MP("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        private void ApplyPurchaseOrderChanges(RequestContext context, PurchaseOrderDeleter input)
        {
            VendorSelection vendor = new VendorSelection();
            try
            {
                if (!FlagHelper.rW(context.TF("includeretelements")))
                {
                    input.dR("IncludeRetElements=" + context.TF("includeretelements"));
                }
                // When rW is true for TF("id"), the 500 error naming PurchaseOrder is thrown and
                // then wrapped twice: once here and once in FillRequest.
                if (!FlagHelper.rW(context.TF("id")))
                {
                    input.da(context.TF("id"));
                }
                else
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "PurchaseOrder");
                // k() is re-read on every pass, so the bound follows any change that w makes.
                int index = 0;
                while (index < input.k())
                {
                    // When h(index) contains "%", w(index) is called and index is stepped back by
                    // one. The index++ below then brings it to the same position, so that position
                    // is examined again instead of being skipped.
                    if (input.h(index).Contains("%"))
                    {
                        input.w(index);
                        index--;
                    }
                    index++;
                }
                // The vendor block runs when either vendor or vendorid is given. xm prepares the
                // VendorSelection first, and the name takes priority: with vendor=A and
                // vendorid=B, only rS("A") and dk("A") run.
                if (!FlagHelper.rW(context.TF("vendor")) || !FlagHelper.rW(context.TF("vendorid")))
                {
                    this.xm(context, vendor);
                    if (!FlagHelper.rW(context.TF("vendor")))
                    {
                        vendor.rS(context.TF("vendor"));
                        input.dk(context.TF("vendor"));
                    }
                    else
                    {
                        // The id branch repeats the rW test on vendorid. Reaching it already means
                        // the name was empty, so vendorid is the input that let the outer block
                        // run.
                        if (!FlagHelper.rW(context.TF("vendorid")))
                        {
                            vendor.rk(context.TF("vendorid"));
                            input.dw(context.TF("vendorid"));
                        }
                    }
                }
                // The vendor address goes through G with the "vendor" key and an empty starting
                // value, not one read from the builder.
                input.dG(G(context, "vendor", ""));
                // p receives the mode string "update" as its third argument.
                p(context, input, "update");
                this.gH(context, input);
                this.gs(context, input);
                gl(context, input);
                // Ne separates gH, gs and gl from gE and gg.
                input.Ne();
                this.gE(context, input);
                this.gg(context, input);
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
