/*
 * Search command handler: Execute calls c on the context, then t.
 */
using System.Net.Security;

namespace cos160P {
    class SearchOperation : SearchOperationBase, ICommandHandler {
        public void Execute(RequestContext context) {
            this.c(context);
            this.t(context);
        }

    }
}
