namespace QuickBooksAdapter {
    using System;
    
    
    /// <summary>
    /// Handles a credit-memo request by finding the customer first, then either sending a
    /// credit-memo add request or writing it to a file.
    /// </summary>
    internal class CreditMemoProcessor : CreditMemoMapper, IRequestHandler {
        
        /// <summary>
        /// Any failure during setup or processing is wrapped in a new ProcessingException,
        /// including a ProcessingException thrown further in.
        /// </summary>
        public void Execute(RequestContext context) {
            CreditMemoRequest request = new CreditMemoRequest();
            try {
                this.InitializeRequest(context, request);
                this.ProcessCreditMemo(context, request);
            }
            catch (System.Exception ex) {
                throw new ProcessingException(ex);
            }
        }
        
        public string GetEmptyText() {
            string text = "";
            return text;
        }
        
        private void ProcessCreditMemo(RequestContext context, CreditMemoRequest request) {
            CustomerQueryBuilder customerQuery = new CustomerQueryBuilder();
            this.InitializeQuery(context, customerQuery);
            string customerName = context.GetInput("customername");
            string customerId = context.GetInput("customerid");
            // The request is rejected only when both the name and the id inputs are null or empty.
            if ((StringHelper2.IsNullOrEmpty(customerName) && StringHelper2.IsNullOrEmpty(customerId))) {
                throw QueryErrorFactory.CreateBadRequest("500", "Customer name or id is missing.", new object[0]);
            }
            TraceRequest(context, "CustomerQuery", null);
            try {
                // When both inputs are given, the name wins and the id is ignored.
                if ((StringHelper2.IsNullOrEmpty(customerName) == false)) {
                    customerQuery.SetNameFilter(customerName);
                    request.SetCustomerName(customerName);
                }
                else {
                    customerQuery.SetListIdFilter(customerId);
                    request.SetCustomerId(customerId);
                }
                ExecuteQuery(customerQuery);
            }
            catch (System.Exception ex) {
                throw new ProcessingException(ex);
            }
            finally {
                // This runs in the finally block, so the customer query XML is traced even when
                // the query throws.
                TraceRequest(context, null, customerQuery.GetRequestXml());
            }
            // The response is traced only after the query succeeds.
            TraceResponse(context, "CustomerQuery", customerQuery.GetResponseXml());
            // The billing and shipping addresses start from the customer record found above and
            // pass through ResolveAddress with their own key.
            request.SetBillingAddress(this.ResolveAddress(context, "billing", customerQuery.GetBillingAddress()));
            request.SetShippingAddress(this.ResolveAddress(context, "shipping", customerQuery.GetShippingAddress()));
            AddHeaderFields(context, request);
            this.AddLineItems(context, request);
            TraceRequest(context, "CreditMemoAdd", null);
            // With any non-empty writetofile input, the memo is only written out, and
            // AddCustomFields and ProcessTransaction are skipped.
            if (StringHelper2.IsNullOrEmpty(context.GetInput("writetofile"))) {
                try {
                    request.BuildRequest();
                    SendRequest(request);
                }
                catch (System.Exception ex) {
                    throw new ProcessingException(ex);
                }
                finally {
                    // This traces the built request XML whether or not sending succeeded.
                    TraceRequest(context, null, request.GetRequestXml());
                }
                TraceResponse(context, "CreditMemoAdd", null);
                AddCustomFields(context, request);
                ProcessTransaction(context, request);
            }
            else {
                // The config is added before the XML is read for writing.
                request.AddConfig("FullRequest=True");
                WriteRequestToFile(context, request.GetRequestXml());
            }
        }
        
        /// <summary>
        /// Overrides the base-class hook with zero.
        /// </summary>
        protected internal override int GetMaxAttempts() {
            int attempts = 0;
            return attempts;
        }
    }
}
