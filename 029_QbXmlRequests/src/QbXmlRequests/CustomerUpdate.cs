/*
 * Fills a QuickBooks customer-update request from the request context and describes that request's
 * inputs as an rsb:info XML block. FillRequest creates an AddressBuilder and passes it first to ap
 * and then to ApplyCustomerChanges. ApplyCustomerChanges requires an id, sets the id and the
 * optional IncludeRetElements value on the builder, and then runs a fixed sequence of inherited
 * steps. The billing and shipping addresses are rebuilt through G from the values already on the
 * builder. An exception raised inside ApplyCustomerChanges is wrapped in a HandlerException there
 * and then wrapped again by FillRequest. GetInfoXml does not depend on FillRequest; it only joins
 * fixed strings and inherited fragments.
 */
using System;
namespace QbXmlRequests
{
    class CustomerUpdate : DeleteCustomerBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            AddressBuilder input = new AddressBuilder();
            try
            {
                // ap runs first on the same builder, so whatever it sets is already in place
                // before the id and the field changes are applied.
                ap(context, input);
                ApplyCustomerChanges(context, input);
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            // MP appends strings in call order, so the opening rsb:info tag must come first and
            // the closing tag last; the inherited fragments I, U(), dmq and dmy are placed between
            // the explicit input lines.
            info.MP("<rsb:info                   desc='Updates a Customer in QuickBooks.'>");
            info.MP(I);
            info.MP("<input name=id              desc='The customer ID. The customer must exist in QuickBooks Customer list.' required=true/>");
            info.MP("<input name='includejobs'   desc='Whether or not to include jobs among the results.' values='FALSE,TRUE' />");
            info.MP("<input name=editsequence    desc='Quickbooks assigned value used for versioning. If set, the request will only be accepted if the editsequence is current, preventing the op from overwriting data entered by another user since the editsequence was last obtained. If not set, changes entered here will overwrite any conflicting data.' required=false/>");
            info.MP("<input name=name            desc='The name of the customer.' />");
            info.MP("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CustomerShippingAddresses.' />");
            info.MP("<input name='outputitem'    desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,shipto,note,contact'/>");
            info.MP(U());
            info.MP(dmq);
            info.MP(dmy);
            info.MP("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        void ApplyCustomerChanges(RequestContext context, AddressBuilder input)
        {
            try
            {
                string id = context.TF("id");
                // When FlagHelper.rW is true for TF("id"), the update stops with a 500 error that
                // names Customer, and nothing after this point touches the builder.
                if (FlagHelper.rW(id))
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "Customer");
                // IncludeRetElements is added as a single "name=value" string only when rW is
                // false for that input. For example, includeretelements=X gives
                // "IncludeRetElements=X".
                if (!FlagHelper.rW(context.TF("includeretelements")))
                {
                    input.JD("IncludeRetElements=" + context.TF("includeretelements"));
                }
                input.JP(context.TF("id"));
                c(context, input);
                t(context, input);
                N(context, input);
                S(context, input);
                // Each address is read from the builder (R for billing, lG for shipping), passed
                // through G with its "billing" or "shipping" key, and written back (b and JY), so
                // G always starts from the builder's current value.
                input.b(G(context, "billing", input.R()));
                input.JY(G(context, "shipping", input.lG()));
                k(context, input);
                // dQ is the only builder call without arguments; k runs before it and m and o run
                // after it, so moving a step across it changes which state that step sees.
                input.dQ();
                m(context, input);
                o(context, input);
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        /// <summary>
        /// This handler overrides the inherited priority with the constant 1.
        /// </summary>
        protected override internal int ProcessingPriority()
        {
            return 1;
        }
    }
}
