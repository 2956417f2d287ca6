/*
 * Base class for operations run once with no retry: Run calls Perform directly, so any exception
 * Perform throws reaches the worker pool's caller.
 */
namespace DataProviders {
    internal abstract class SingleOperation : RequestHelper, IOperationListener {

        protected internal ConnectionProperties context;

        protected internal SingleOperation(ConnectionProperties a) {
            context = a;
        }

        public abstract void Perform();

        public string GetRequestId() {
            string a = null;
            return a;
        }

        public void Run(IValueHolder a) {
            this.Perform();
        }
    }
}
