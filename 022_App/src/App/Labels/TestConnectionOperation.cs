/*
 * Checks the connection by sending the LIST_TABLES request through EntityListCommand via U.xO,
 * with itself as the record sink; HandleRecord is empty, so the returned records are not kept.
 */
using System;

namespace App.Labels {
    internal class TestConnectionOperation : OperationBase, IHandler, IRecordSink {

        public String GetDescriptor() {
            String _injectableClass = "";
            return _injectableClass;
        }

        public void Execute(IRequestContext context) {
            U = context;
            V(U);

            String rMetadata =  o("LIST_TABLES");
            cfw.RD("data", rMetadata);

            U.xO(new EntityListCommand(), cfw, this);
        }

        public void HandleRecord(IRecordReader rule) {
        }
    }
}
