/*
 * Lists the service's tables: the LIST_TABLES text from o is stored as data in cfw, and cfw is
 * passed with a new EntityListCommand to U.RO.
 */
using System;

namespace App.Labels {
    internal class ListTablesOperation : OperationBase, IHandler {

        public String GetDescriptor() {
            String _injectableClass = "";
            return _injectableClass;
        }

        public void Execute(IRequestContext context) {
            U = context;
            V(U);
            String rMetadata =  o("LIST_TABLES");
            cfw.RD("data", rMetadata);
            U.RO(new EntityListCommand(), cfw);
        }
    }
}
