/*
 * Base class for operations whose Execute is retried on storage errors. RunWithRetry calls Execute
 * until it returns, catching only NotSupportedException2. It retries only when the caught
 * exception is a StorageException or has one in its inner-exception chain. Between attempts it
 * logs through the context's error handler and sleeps. Once the attempt count exceeds the value
 * from ConfigHelper.j, it throws the last StorageException found.
 */
namespace DataProviders {
    using System;

    internal abstract class RetryingAction : RequestHelper, IOperationListener {

        protected internal ConnectionProperties context;

        protected internal RetryingAction(ConnectionProperties a) {
            context = a;
        }

        protected internal abstract void Execute();

        public string GetRequestId() {
            string a = null;
            return a;
        }

        public void RunWithRetry(IValueHolder a) {
            int b = 0;
            System.Exception c = null;
            int e = KeywordValidator.QR(context.LL("Verbosity"), 2);
            // b counts attempts and the loop stops once b exceeds f, so f = 3 allows four calls to
            // Execute, three of them retries.
            int f = ConfigHelper.j(context);
            // g is the pause in milliseconds passed to Thread.Sleep between attempts.
            int g = ConfigHelper.X(context);
            for (
            ; true; 
            ) {
                try {
                    b += 1;
                    this.Execute();
                    break;
                } catch (NotSupportedException2 h) {
                    StorageException i = null;
                    if ((h is StorageException)) {
                        i = ((StorageException)(h));
                    } else {
                        // When Ea(h, typeof(StorageException)) holds, the first StorageException
                        // in the InnerException chain is used; if the chain has none, i stays
                        // null.
                        if (KeywordValidator.Ea(h, typeof(StorageException))) {
                            System.Exception k = h.InnerException;
                            for (
                            ; (k != null); 
                            ) {
                                if ((k is StorageException)) {
                                    i = ((StorageException)(k));
                                    break;
                                }
                                k = k.InnerException;
                            }
                        }
                    }
                    if ((i == null)) {
                        // Failures without a StorageException are rethrown at once with their
                        // original stack and are never retried.
                        throw;
                    }
                    if ((b > f)) {
                        c = i;
                        break;
                    }
                    // A positive i.Y() replaces the pause for this attempt and all later ones.
                    if ((i.Y() > 0)) {
                        g = i.Y();
                    }
                    if ((context.Ly() != null)) {
                        IErrorHandler p = context.Ly();
                        int r = 2;
                        LogLevel s = LogLevel.rC;
                        string u = "Retrying the request attempt number [{0}] after finding error: {1}";
                        object[] m = new object[] {
                                b,
                                KeywordValidator.hJ(i)};
                        p.ReportError(r, s, Formatter.r(u, m), new object[0]);
                    }
                }
                // Reached only after a failed attempt that will be retried; both success and the
                // final failure leave the loop before sleeping.
                System.Threading.Thread.Sleep(g);
            }
            if ((c != null)) {
                // The exception thrown is the StorageException that was found, not the wrapper
                // that was caught.
                throw c;
            }
        }
    }
}
