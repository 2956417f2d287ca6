/*
 * Fills an invoice-update request and describes its inputs. Unlike the other handlers, it derives
 * from RequestHandlerBase and fills a RequestBuilder. FillRequest runs xa and then
 * ApplyInvoiceChanges, which requires an id and picks starting addresses either from a fresh
 * AddressBuilder (when a customer is named) or from the builder. It also applies an optional
 * template and resolves a culture used by the final step p. An exception whose message contains
 * the IsTaxIncluded text ends FillRequest quietly; every other exception is wrapped in a
 * HandlerException. GetInfoXml documents the inputs, including rcculture.
 */
using System;
namespace QbXmlRequests
{
    class InvoiceUpdate : RequestHandlerBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            RequestBuilder input = new RequestBuilder();
            try
            {
                xa(context, input);
                ApplyInvoiceChanges(context, input);
            }
            catch (Exception ex)
            {
                // This catch matches only on the message text. An exception whose message contains
                // the "IsTaxIncluded ... not supported" sentence makes FillRequest return
                // normally, with the builder left in whatever state it reached before the throw.
                var message = ex.Message;
                if (message.Contains(
                        "The field \"IsTaxIncluded\" is not supported by this implementation."))
                {
                    return;
                }
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info               desc='Updates an Invoice in QuickBooks.'>");
            info.MP(I);
            info.MP("<input name=id          desc='The invoice ID. The invoice must exist in QuickBooks.' required=true/>");
            info.MP("<input name=customername  desc='New customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            info.MP("<input name=customerid  desc='New customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            info.MP("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: InvoiceLineItems.' />");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            info.MP("<input name='rcculture'            desc='The remote connector culture to use for converting strings to doubles. This may not match the current machine (which will change how values come back from QB).' />");
            info.MP(G());
            info.MP(dmq);
            info.MP(t);
            info.MP("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        void ApplyInvoiceChanges(RequestContext context, RequestBuilder input)
        {
            AddressBuilder address = new AddressBuilder();
            // ap fills the separate AddressBuilder. Its R and lG values are used only when
            // customername or customerid is given.
            ap(context, address);
            if (!FlagHelper.rW(context.TF("includeretelements")))
            {
                input.UG("IncludeRetElements=" + context.TF("includeretelements"));
            }
            // The 500 error naming Invoice is thrown after IncludeRetElements has been set. It
            // reaches the catch above and is wrapped, because its message does not contain the
            // IsTaxIncluded text.
            if (!FlagHelper.rW(context.TF("id")))
            {
                input.Ut(context.TF("id"));
            }
            else
                throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "Invoice");
            string billAddress;
            string shipAddress;
            if (!FlagHelper.rW(context.TF("customername")) || !FlagHelper.rW(context.TF("customerid")))
            {
                // customername takes priority; customerid is used only when rW is true for the
                // name. Jz/j set the name, and JP/t set the id.
                if (!FlagHelper.rW(context.TF("customername")))
                {
                    address.Jz(context.TF("customername"));
                    input.j(context.TF("customername"));
                }
                else
                {
                    address.JP(context.TF("customerid"));
                    input.t(context.TF("customerid"));
                }
                billAddress = address.R();
                shipAddress = address.lG();
            }
            else
            {
                // When neither customer input is given, the builder's own G() and OK() values are
                // the starting billing and shipping addresses.
                billAddress = input.G();
                shipAddress = input.OK();
            }
            if (!FlagHelper.rW(context.TF("template")))
            {
                input.UM(context.TF("template"));
            }
            // The culture defaults to the machine's current culture. It is replaced only when
            // rcculture is given, by InfoSections.D of that value, and it is passed only to the
            // last step p.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            if (!FlagHelper.rW(context.TF("rcculture")))
            {
                culture = InfoSections.D(context.TF("rcculture"));
            }
            // Here G(...) is the inherited method taking the context, while input.G is the
            // builder's method; the result of the first is written through the second.
            input.G(G(context, "billing", billAddress));
            input.Us(G(context, "shipping", shipAddress));
            U(context, input);
            this.b(context, input);
            c(context, input);
            // Wt separates U, b and c from q and p; p runs last so that it receives the resolved
            // culture.
            input.Wt();
            this.q(context, input);
            p(context, input, culture);
        }
        protected override internal int ProcessingPriority()
        {
            return 1;
        }
    }
}
