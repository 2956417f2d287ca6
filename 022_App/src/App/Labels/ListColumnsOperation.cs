/*
 * Asks the service for one table's field list. The text that J returns for LIST_COLUMNS and the
 * table name is stored as data in cfw, and cfw is passed with a new GetColumnsOperation to U.RO.
 */
using System;

namespace App.Labels {
    internal class ListColumnsOperation : OperationBase, IHandler {
        private string tableName;

        public String GetDescriptor() {
            String _injectableClass = "";
            return _injectableClass;
        }

        public void Execute(IRequestContext context) {
            U = context;
            V(U);
            IServiceScope d = (IServiceScope) context.bY("language.service");
            IRecordReader tq = d.bx("_query");
            tableName = cfw.bZ("tablename");
            String rMetadata = J("LIST_COLUMNS", tableName);
            cfw.RD("data", rMetadata);
            U.RO(new GetColumnsOperation(), cfw);
        }
    }
}
