/*
 * Sends an update. Unless J() returns true, the UPDATE text from J is stored as data and run
 * through InsertOperation; otherwise cfv is passed to B. bulkMode is static, so it is shared
 * across instances.
 */
using System;

namespace App.Labels {
    internal class UpdateOperation : OperationBase, IHandler {

        public String GetDescriptor() {
            String _injectableClass = "";
            return _injectableClass;
        }

        public void Execute(IRequestContext context) {
            U = context;
            V(U);
            bulkMode = J();
            if (!bulkMode) {
                String rMetadata =  J("UPDATE", null);
                cfw.RD("data", rMetadata);
                U.RO(new InsertOperation(), cfw);

            }
            else {
                B(cfv);
            }
        }

        private static bool bulkMode = false;

    }
}
