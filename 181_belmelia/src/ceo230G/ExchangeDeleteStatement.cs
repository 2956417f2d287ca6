/*
 * Deletes one Exchange item identified by the statement's itemid and itemchangekey values. EY
 * prepares the request through Initialize and fills url, foldername, itemid and the change key. It
 * then hands the request to the context's ro with this object as the callback. SJ later receives
 * the result and publishes the response fields and an affected-row count through the context.
 */
using ceo230G;

using System;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using System.Transactions;

namespace ceo230G
{
    internal class ExchangeDeleteStatement : ExchangeStatementBase, Sw, JJq
    {
        private dSv deleteContext;
        public void EY(dSv c)
        {
            deleteContext = c;
            Initialize(c, true);

            this.parser.j(this.query.l().dq());
            string c2 = (string)this.parser.I().v("itemchangekey");
            string c3 = (string)this.parser.I().v("itemid");
            this.request.gg("url", this.deleteContext.oJ("server"));
            this.request.gg("foldername", this.tableName.ToLower());
            this.request.gg("itemid", c3);
            // When qd.Ft is true for the supplied change key, O makes a separate round trip to
            // fetch the item's current change key before the delete is sent.
            bool c4 = !qd.Ft(c2);
            if (!c4)
            {
                this.request.gg("itemchangekey", this.O(this.tableName, c3));
            }
            else
            {
                this.request.gg("itemchangekey", c2);
            }

            this.rowBuffer.Clear();
            this.ApplyPseudoColumns();
            this.deleteContext.ro(new leO(), this.request, this);
        }
        public string SU()
        {
            string c = "";
            return c;
        }
        public void SJ(lJY dictionary_Result)
        {
            bool j = qd.Ft(dictionary_Result.Fb("ResponseCode"));
            if (!j)
            {
                this.deleteContext.PV("ResponseCode", dictionary_Result.Fb("ResponseCode"));
            }
            j = qd.Ft(dictionary_Result.Fb("ResponseClass"));
            if (!j)
            {
                this.deleteContext.PV("ResponseClass", dictionary_Result.Fb("ResponseClass"));
            }
            j = qd.Ft(dictionary_Result.Fb("MessageText"));
            if (!j)
            {
                this.deleteContext.PV("MessageText", dictionary_Result.Fb("MessageText"));
            }
            // The affected-row count is always reported as 1, whichever response fields were
            // copied above.
            this.deleteContext.PV("@affectedrows", "1");
            this.deleteContext.Ji();
        }
    }
}
