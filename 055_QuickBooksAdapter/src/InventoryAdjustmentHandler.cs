/*
 * Adds an inventory adjustment. Execute fills an InvoiceRequestEnvelope through Ey and
 * AddInventoryAdjustment and rewraps any failure as a ProcessingException. AddInventoryAdjustment
 * runs an account query by name or id, then calls the inherited MapHeaderFields and MapLineItems.
 * It either runs Sb and Hm and hands the envelope to WriteAllItems, or passes the request text to
 * fd with FullRequest=True.
 */
namespace QuickBooksAdapter
{
    using System;

    internal class InventoryAdjustmentHandler : TransactionRequestMapper, IRequestHandler
    {
        public void Execute(RequestContext context)
        {
            InvoiceRequestEnvelope input = new InvoiceRequestEnvelope();
            try
            {
                this.Ey(context, input);
                this.AddInventoryAdjustment(context, input);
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
        private void AddInventoryAdjustment(RequestContext context, InvoiceRequestEnvelope input)
        {
            AccountRecord accountQuery = new AccountRecord();
            this.EH(context, accountQuery);
            string str = context.DZ("account");
            string str2 = context.DZ("accountid");
            // The request fails only when d holds for neither the account name nor the account id.
            if (((!d(str) && !d(str2))))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "Account name or id is missing.", new object[0]);
            }
            v(context, "AccountQuery", null);
            try
            {
                // A name that passes d wins over any id, which is then not used.
                if (d(str))
                {
                    accountQuery.wA(str);
                    input.A(str);
                }
                else
                {
                    accountQuery.we(str2);
                    input.l(str2);
                }
                q(accountQuery);
            }
            catch (Exception exception)
            {
                throw new ProcessingException(exception);
            }
            finally
            {
                // Because this call is in finally, it runs even when q throws.
                v(context, null, accountQuery.q());
            }
            this.Y(context, "AccountQuery", accountQuery.s());
            MapHeaderFields(context, input);
            this.MapLineItems(context, input);
            v(context, "InventoryAdjustmentAdd", null);
            if (StringHelper2.No(context.DZ("writetofile")))
            {
                try
                {
                    input.Sb();
                    Hm(input);
                }
                catch (Exception exception2)
                {
                    throw new ProcessingException(exception2);
                }
                finally
                {
                    v(context, null, input.q());
                }
                this.Y(context, "InventoryAdjustmentAdd", null);
                WriteAllItems(context, input);
            }
            else
            {
                input.wO("FullRequest=True");
                fd(context, input.q());
            }
        }

        /// <summary>
        /// Returning 0 sends MapLineItems down its version-0 branches. The loop count comes from
        /// the "item*" keys, and the item_behavior, line-id lookup and delete-absent steps are
        /// skipped.
        /// </summary>
        protected internal override int GetApiVersion()
        {
            int num = 0;
            return num;
        }
    }
}
