/*
 * Runs one page of a SELECT. It reads the table, the columns and LIMIT from the _query record,
 * resumes from rows@next when that is set, and returns before any request once the limit is
 * reached. Otherwise it stores the request text and paging values in cfw and hands them to
 * ReadItemsOperation, whose AdvancePage sets the next rows@next.
 */
using System;

namespace App.Labels {
    internal class SelectOperation : OperationBase, IHandler {
        private IRecordReader connectionInfo;
        /// <summary>
        /// This is static, so the count is shared by all instances; Execute resets it on every run,
        /// either from rows@next or to 0.
        /// </summary>
        private static int pushedRows = 0;

        public String GetDescriptor() {
            String _injectableClass = "";
            return _injectableClass;
        }

        public void Execute(IRequestContext context) {
            U = context;
            V(U);

            IServiceScope d = (IServiceScope) context.bY("language.service");
            connectionInfo = d.bx("_connection");
            IRecordReader tq = d.bx("_query");
            string tablename = tq.bZ("table");
            string next = "";
            string columnsFromIntacct = tq.bZ("IntacctColumns");
            int limit = ValueParser.r(tq.bZ("LIMIT"), -1);
            if (!ValueParser.lY(U.bP("rows@next"))) {
                next = U.bP("rows@next");
                pushedRows = ValueParser.lN(next);
            } else {
                pushedRows = 0;
            }
            // A limit of 0 or less means no cap. Example: with limit 200 and rows@next yielding
            // pushedRows 200, cond is false and nothing is sent.
            bool cond = (limit <= 0 || pushedRows < limit);
            if (!cond) {
                return;
            }
            string rMetadata =  Y("SELECT", tablename, next, limit);
            cfw.RD("data", rMetadata);            cfw.RD("tablename", tablename);cfw.RD("pushedrows", Convert.ToString(pushedRows));cfw.RD("limit", Convert.ToString(limit));
            
            cfw.RD("columns", columnsFromIntacct);
            
            cfv.Clear();
            U.RO(new ReadItemsOperation(), cfw);
        }
    }
}
