/*
 * Fills an estimate-update request and describes its inputs. FillRequest runs xU on an
 * EstimateDeleter and hands it to ApplyEstimateChanges. ApplyEstimateChanges uses a separate
 * AddressBuilder: when a new customer is given, the billing and shipping addresses come from that
 * builder; otherwise they come from the values already on the deleter. Billing is always rewritten
 * through G, but shipping is rewritten only when the version string from sc() passes the check
 * described at that line. All exceptions are wrapped in a HandlerException by FillRequest.
 */
using System;
namespace QbXmlRequests
{
    class EstimateUpdate : DeleteEstimateBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            EstimateDeleter input = new EstimateDeleter();
            try
            {
                this.xU(context, input);
                this.ApplyEstimateChanges(context, input);
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                 desc='Updates an Estimate in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            info.MP(I);
            info.MP("<input name=id            desc='The estimate ID. The estimate must exist in QuickBooks.' required=true/>");
            info.MP("<input name=customername  desc='New customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            info.MP("<input name=customerid    desc='New customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            info.MP("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: EstimateLineItems.' />");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            info.MP(m());
            info.MP(dmq);
            info.MP(r);
            info.MP("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        internal void ApplyEstimateChanges(RequestContext context, EstimateDeleter input)
        {
            AddressBuilder address = new AddressBuilder();
            // ap fills a separate AddressBuilder. Only its R and lG values are used, and only in
            // the branch where a customer name or id is supplied.
            ap(context, address);
            if (!FlagHelper.rW(context.TF("includeretelements")))
            {
                input.Qw("IncludeRetElements=" + context.TF("includeretelements"));
            }
            // The id is checked after IncludeRetElements has been set, so that value is already on
            // the builder when a missing id throws the 500 error naming Estimate.
            if (!FlagHelper.rW(context.TF("id")))
            {
                input.Qg(context.TF("id"));
            }
            else
                throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "Estimate");
            var customerName = context.TF("customername");
            var custId = context.TF("customerid");
            string billAddress;
            string shipAddress;
            // The customer name takes priority over the id. With customername=A and customerid=B,
            // only Jz("A") and e("A") run, and B is ignored.
            if (!FlagHelper.rW(customerName) || !FlagHelper.rW(custId))
            {
                if (!FlagHelper.rW(customerName))
                {
                    address.Jz(customerName);
                    input.e(customerName);
                }
                else
                {
                    address.JP(custId);
                    input.S(custId);
                }
                billAddress = address.R();
                shipAddress = address.lG();
            }
            else
            {
                // When no customer input is given, the starting addresses come from the deleter
                // itself: U() for billing and Qw("ShippingAddress") for shipping.
                billAddress = input.U();
                shipAddress = input.Qw("ShippingAddress");
            }
            // Billing is always written back, with G starting from whichever billAddress the
            // branch above chose.
            input.b(G(context, "billing", billAddress));
            // The shipping address is added only when sc() equals none of CA2.0, CA3.0, UK2.0,
            // UK3.0, OZ2.0 and AU3.0, and FlagHelper.O on sc() (with 8.0 and the invariant
            // culture) is not below 7. For example, "UK3.0" skips this step.
            if (!(input.sc().Equals("CA2.0") || input.sc().Equals("CA3.0") || input.sc().Equals(
                        "UK2.0") || input.sc().Equals("UK3.0") || input.sc().Equals("OZ2.0") || input.sc(
                    ).Equals("AU3.0") || FlagHelper.O(input.sc(), 8.0, System.Globalization.CultureInfo.InvariantCulture) <
                    7))
            {
                // Shipping is added as a "ShippingAddress=" name-value string through Qw, not
                // through a dedicated setter.
                input.Qw("ShippingAddress=" + G(context, "shipping", shipAddress));
            }
            f(context, input);
            i(context, input);
            this.U(context, input);
            // dy separates the f, i and U steps from the w and e steps that follow it.
            input.dy();
            w(context, input);
            e(context, input);
        }
        protected override internal int ProcessingPriority()
        {
            return 1;
        }
    }
}
