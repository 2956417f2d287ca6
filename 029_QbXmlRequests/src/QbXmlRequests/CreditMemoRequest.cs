/*
 * Builds a QuickBooks credit-memo request on a fresh CreditMemoDeleter and describes its inputs.
 * Execute runs the shared step ad and then AddCreditMemo on that same request object, and wraps
 * any failure in a HandlerException. AddCreditMemo picks the customer, fills the request from
 * context values, and ends on one of two branches chosen by the "writetofile" input.
 */
using System;

namespace QbXmlRequests
{
    internal class CreditMemoRequest : DeleteCreditMemoBase, IRequestProcessor
    {
        public void Execute(RequestContext context)
        {
            CreditMemoDeleter request = new CreditMemoDeleter();
            try {
                // The base-class step ad runs first on the same request that AddCreditMemo then
                // fills.
                ad(context, request);
                AddCreditMemo(context, request);
            } catch (Exception ex) {
                // Every exception, including the customer error raised in AddCreditMemo, leaves
                // Execute wrapped this way.
                throw new HandlerException(ex);
            }
        }

        public string BuildXml()
        {
            InfoBuilder builder = new InfoBuilder();
            builder.MP("<rsb:info                   desc='Adds a Credit Memo in QuickBooks.'>");
            builder.MP(InfoSections.I);
            builder.MP(InfoSections.O);
            builder.MP("<input name=customername    desc='Customer name this Credit Memo is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            builder.MP("<input name=customerid      desc='Customer id this Credit Memo is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            builder.MP("<input name=referencenumber       desc='Reference number.'/>");
            builder.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            builder.MP(y());
            builder.MP(InfoSections.dmq);
            builder.MP(DeleteCreditMemoBase.U);
            builder.MP("</rsb:info>");
            string result = builder.ToString();
            return result;
        }

        private void AddCreditMemo(RequestContext context, CreditMemoDeleter request)
        {
            AddressBuilder addresses = new AddressBuilder();
            ap(context, addresses);
            string customerName = context.TF("customername");
            string customerId = context.TF("customerid");
            // The error below is raised only when FlagHelper.rW is true for both customername and
            // customerid.
            bool flag = !FlagHelper.rW(customerName) || !FlagHelper.rW(customerId);
            if (!flag)
            {
                throw ErrorFactory.b("500", "Customer name or id is missing.");
            }
            // The name is used whenever rW is false for it, so the id is ignored even if both were
            // given.
            flag = FlagHelper.rW(customerName);
            if (!flag)
            {
                addresses.Jz(customerName);
                request.c(customerName);
            }
            else
            {
                addresses.JP(customerId);
                request.m(customerId);
            }
            // Billing and shipping are taken from the address builder only after the customer has
            // been set on it.
            request.h(G(context, "billing", addresses.R()));
            request.qt(G(context, "shipping", addresses.lG()));
            m(context, request);
            this.k(context, request);
            y(context, request);
            // rW true for "writetofile" leads to the else branch, which sets "FullRequest=True"
            // and hands request.yW() to SQ.
            flag = !FlagHelper.rW(context.TF("writetofile"));
            if (!flag)
            {
                request.yI();
                this.q(context, request);
                A(context, request);
            }
            else
            {
                request.qY("FullRequest=True");
                SQ(context, request.yW());
            }
        }

        protected internal override int GetSortOrder()
        {
            // Always returns 0.
            int order = 0;
            return order;
        }
    }
}
