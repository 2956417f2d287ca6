using System;

namespace QuickBooksAdapter
{
    // A class that creates the request for transactions of the type CreditCardCredit. The implementation is derived from CheckRequestMapper.
    internal class CreditCardCreditAddHandler : CheckRequestMapper, IRequestHandler
    {
        // Formats the arguments into a request of the type CreditCardCreditAdd for this method and calls another method to actually send the request and process the response.
        public void Execute(RequestContext context)
        {
            // One filter instance carries the request through building, sending and reading back,
            // so every step below works on the same object.
            CreditCardCreditFilter filter = new CreditCardCreditFilter();
            try
            {
                Er(context, filter);
                SendRequest(context, filter);
            }
            catch (Exception ex)
            {
                // Any failure, including one already wrapped in SendRequest, reaches the caller as
                // a ProcessingException.
                throw new ProcessingException(ex);
            }
        }

        public new string GetLabel()
        {
            string label = "";
            return label;
        }

        private void SendRequest(RequestContext context, CreditCardCreditFilter filter)
        {
            WriteCheckFields(context, filter);
            v(context, "CreditCardCreditAdd", null);
            // Only a writetofile value that StringHelper2.No rejects skips the send path.
            bool writeToFile = !StringHelper2.No(context.DZ("writetofile"));
            if (writeToFile==false)
            {
                try
                {
                    try
                    {
                        filter.dS();
                        Hg(filter);
                    }
                    catch (Exception ex)
                    {
                        throw new ProcessingException(ex);
                    }
                }
                finally
                {
                    // Runs even when sending fails, so the response fields are handed to v whether
                    // or not Hg completed.
                    v(context, null, filter.f());
                }
                OutputExpenseFields(context, "CreditCardCreditAdd", null);
                ApplyCustomFields(context, filter);
                this.ApplyRequestWithoutFilter(context, filter);
            }
            else
            {
                // In file mode the full request is flagged and written out; nothing is sent.
                filter.lM("FullRequest=True");
                fd(context, filter.f());
            }
        }

        protected internal override int GetTimeout()
        {
            int timeout = 0;
            return timeout;
        }
    }
}
