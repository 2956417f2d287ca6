/*
 * Adds an estimate for a customer. Execute creates a RequestEnvelopeItem, passes it to Eu and then
 * AddEstimate, and rewraps any exception as a ProcessingException. AddEstimate runs a customer
 * query keyed by name or id and sets the estimate's billing value from s over the query result.
 * For some wX() values it also sets a shipping value. It then applies request fields and line
 * items, and either runs wu and HK and reads the response, or marks the envelope FullRequest=True
 * and passes we() to fd.
 */
namespace QuickBooksAdapter
{
    using System;

    internal class EstimateRequestHandler : EstimateAdapter, IRequestHandler
    {
        public void Execute(RequestContext context)
        {
            RequestEnvelopeItem input = new RequestEnvelopeItem();
            try
            {
                this.Eu(context, input);
                this.AddEstimate(context, input);
            }
            catch (Exception exception)
            {
                throw new ProcessingException(exception);
            }
        }
        public string Description()
        {
            string str = "";

            return str;
        }
        private void AddEstimate(RequestContext context, RequestEnvelopeItem estimate)
        {
            CustomerQueryBuilder customerQuery = new CustomerQueryBuilder();
            this.En(context, customerQuery);
            string str = context.DZ("customername");
            string str2 = context.DZ("customerid");
            // Either value is enough; the request fails before any query only when
            // StringHelper2.No holds for both.
            if ((StringHelper2.No(str) && StringHelper2.No(str2)))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "Customer name or id is missing.", new object[0]);
            }
            this.v(context, "CustomerQuery", null);
            try
            {
                // The name takes precedence: when both a name and an id are given, only the name
                // reaches the query and the estimate.
                if (!StringHelper2.No(str))
                {
                    customerQuery.Ym(str);
                    estimate.ae(str);
                }
                else
                {
                    customerQuery.Yt(str2);
                    estimate.aS(str2);
                }
                this.f(customerQuery);
            }
            catch (Exception exception)
            {
                throw new ProcessingException(exception);
            }
            finally
            {
                // Because this call is in finally, the second v call with customerQuery.wt() runs
                // even when f throws, so it follows the "CustomerQuery" call on every path.
                this.v(context, null, customerQuery.wt());
            }
            this.Y(context, "CustomerQuery", customerQuery.wp());
            estimate.aU(this.s(context, "billing", customerQuery.f()));
            // Shipping is set only when wX() matches none of the six listed strings and
            // StringHelper2.A of it, called with 8.0 and the invariant culture, is at least 7.0.
            // For example, "CA3.0" is excluded by the list whatever A returns.
            if ((!customerQuery.wX().Equals("CA2.0") && !customerQuery.wX().Equals("CA3.0") && !customerQuery.wX().Equals("UK2.0") && !customerQuery.wX().Equals("UK3.0") && !customerQuery.wX().Equals("OZ2.0") && !customerQuery.wX().Equals("AU3.0") && (StringHelper2.A(customerQuery.wX(), 8.0, System.Globalization.CultureInfo.InvariantCulture) >= 7.0)))
            {
                estimate.QI("ShippingAddress=" + this.s(context, "shipping", customerQuery.wd()));
            }
            this.ApplyRequestFields(context, estimate);
            this.ApplyLineItems(context, estimate);
            this.v(context, "EstimateAdd", null);
            // When StringHelper2.No holds for "writetofile", the estimate goes through wu and HK,
            // and ApplyCustomFields and ReadEstimateResponse follow. Otherwise HK is skipped,
            // FullRequest=True is set, and we() goes to fd.
            if (StringHelper2.No(context.DZ("writetofile")))
            {
                try
                {
                    estimate.wu();
                    this.HK(estimate);
                }
                catch (Exception exception2)
                {
                    throw new ProcessingException(exception2);
                }
                finally
                {
                    this.v(context, null, estimate.we());
                }
                this.Y(context, "EstimateAdd", null);
                this.ApplyCustomFields(context, estimate);
                this.ReadEstimateResponse(context, estimate);
            }
            else
            {
                estimate.QI("FullRequest=True");
                this.fd(context, estimate.we());
            }
        }

        protected internal override int GetApiVersion()
        {
            int num = 0;
            return num;
        }
    }
}
