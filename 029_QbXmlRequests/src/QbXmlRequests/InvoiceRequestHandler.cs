/*
 * Builds a QuickBooks invoice-add request from a request context, and describes the handler's
 * inputs as an rsb:info spec. Process creates one RequestBuilder and passes it to xa first and
 * then to BuildInvoiceRequest. BuildInvoiceRequest needs a customer name or id, fills in billing,
 * shipping and template details, and then takes one of two output paths depending on the
 * writetofile value.
 */
namespace QbXmlRequests
{
    using System;
    using System.Globalization;

    internal class InvoiceRequestHandler : RequestHandlerBase, IRequestProcessor
    {
        /// <summary>
        /// Any exception from either step, including the missing-customer error, reaches the caller
        /// wrapped in a HandlerException.
        /// </summary>
        public void Process(RequestContext context)
        {
            RequestBuilder request = new RequestBuilder();
            try
            {
                this.xa(context, request);
                this.BuildInvoiceRequest(context, request);
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }

        /// <summary>
        /// The fragments are appended in a fixed order between the opening and closing rsb:info
        /// tags, so the resulting spec keeps that order.
        /// </summary>
        public string BuildSpecXml()
        {
            InfoBuilder builder = new InfoBuilder();
            builder.MP("<rsb:info               desc='Adds an Invoice in QuickBooks.'>");
            builder.MP(InfoSections.I);
            builder.MP(InfoSections.O);
            builder.MP("<input name=customername  desc='Customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list). Either customer or customerid must be specified.'/>");
            builder.MP("<input name=customerid  desc='Customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list). Either customer or customerid must be specified.'/>");
            builder.MP("<input name=referencenumber   desc='Reference number.'/>");
            builder.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            builder.MP("<input name='rcculture'          desc='The remote connector culture to use for converting strings to doubles. This may not match the current machine (which will change how values come back from QB).' />");
            builder.MP(this.G());
            builder.MP(InfoSections.dmq);
            builder.MP(RequestHandlerBase.t);
            builder.MP("</rsb:info>");
            string result = builder.ToString();
            return result;
        }

        private void BuildInvoiceRequest(RequestContext context, RequestBuilder request)
        {
            AddressBuilder addressBuilder = new AddressBuilder();
            this.ap(context, addressBuilder);
            string customerName = context.TF("customername");
            string customerId = context.TF("customerid");
            // The 500 error is thrown only when this.i accepts neither value.
            if (!this.i(customerName) && !this.i(customerId))
            {
                throw ErrorFactory.b("500", "Customer name or id is missing.", new object[0]);
            }
            // The name takes precedence: with customername=A and customerid=7, only A is passed to
            // the address builder and the request.
            if (this.i(customerName))
            {
                addressBuilder.Jz(customerName);
                request.j(customerName);
            }
            else
            {
                addressBuilder.JP(customerId);
                request.t(customerId);
            }
            // Billing and shipping are read from the same addressBuilder, after ap and the
            // customer step have filled it.
            request.G(this.G(context, "billing", addressBuilder.R()));
            request.Us(this.G(context, "shipping", addressBuilder.lG()));
            if (!FlagHelper.rW(context.TF("template")))
            {
                request.UM(context.TF("template"));
            }
            this.U(context, request);
            this.b(context, request);
            base.c(context, request);
            // The current culture is the default, and a non-flagged rcculture replaces it. The
            // resulting culture reaches only p on the first branch.
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;
            if (!FlagHelper.rW(context.TF("rcculture")))
            {
                cultureInfo = InfoSections.D(context.TF("rcculture"));
            }
            if (FlagHelper.rW(context.TF("writetofile")))
            {
                request.Wd();
                this.q(context, request);
                this.p(context, request, cultureInfo);
            }
            else
            {
                // This branch ignores rcculture and hands request.OF() to SQ after marking the
                // request with FullRequest=True.
                request.UG("FullRequest=True");
                this.SQ(context, request.OF());
            }
        }

        /// <summary>
        /// The mode is fixed at 0 for every invoice request.
        /// </summary>
        protected internal override int GetRequestMode()
        {
            int mode = 0;
            return mode;
        }
    }
}
