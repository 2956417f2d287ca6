/*
 * Builds the parameters for an item operation from a connection context and copies the response
 * fields back onto that context. oP must run first: it stores the context, reads "_connection" and
 * "_query" from the context's "language.service" entry, fills base.o with url, folder name, item
 * id and change key, then passes base.o and this to context.fI with a new Pjs. oz uses
 * this.context, so it depends on oP having set it. JP returns a fixed text describing the
 * operation's inputs and outputs.
 */
namespace brarenex {
    using System;
    using System.Runtime.CompilerServices;

    internal class PjM : brarenex.Pjf, brarenex.Ob, brarenex.CY {
        // Methods
        public void oP(brarenex.PVI connectioncontext) {
            this.context = connectioncontext;
            base.d(this.context);
            brarenex.PLr conex = ((brarenex.PLr)(this.context.vX("language.service")));
            this.connectionData = conex.vf("_connection");
            brarenex.PUQ querydatavi = conex.vf("_query");
            string strTable = querydatavi.IU("table");
            string text1 = querydatavi.IU("EXCHANGE_ItemChangeKey");
            base.o.of("url", this.context.vt("server"));
            // The folder name is the query's table name lowercased, e.g. "Inbox" becomes "inbox".
            base.o.of("foldername", strTable.ToLower());
            base.o.of("itemid", this.context.vt("ItemId"));
            // A change key supplied in the query is used as it is. Only when PgY.rj returns true
            // for it is a key obtained from q with the table and item id.
            if (brarenex.PgY.rj(text1)) {
                base.o.of("itemchangekey", this.q(strTable, this.context.vt("ItemId")));
            } else {
                base.o.of("itemchangekey", text1);
            }
            // base.U is emptied before fI is called, so fI starts with no entries in it.
            base.U.Clear();
            this.context.fI(new brarenex.Pjs(), base.o, this);
        }

        public string JP() {
            brarenex.PHQ builder = new brarenex.PHQ();
            builder.yf("<rsb:info                     desc='Deletes for an entity from Exchange.'>");
            builder.yf("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.yf("<output name='id'             desc='Id of the returned entity.' />");
            builder.yf("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.yf("</rsb:info>");
            string text1 = builder.ToString();
            return text1;
        }

        public void oz(brarenex.PUQ e) {
            // Only response fields that pass the check are copied. vJ runs afterwards in every
            // case, even when no field was copied.
            if (!brarenex.PgY.rj(e.IU("ResponseCode"))) {
                this.context.JJ("ResponseCode", e.IU("ResponseCode"));
            }

            if (!brarenex.PgY.rj(e.IU("ResponseClass"))) {
                this.context.JJ("ResponseClass", e.IU("ResponseClass"));
            }

            if (!brarenex.PgY.rj(e.IU("MessageText"))) {
                this.context.JJ("MessageText", e.IU("MessageText"));
            }
            
            this.context.vJ();
        }

        // Fields
        private brarenex.PUQ connectionData;
        private brarenex.PVI context;
    }
}
