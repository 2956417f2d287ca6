/*
 * Lists and fetches schemas by invoking two methods bound by index on first use, slot 0 to
 * listSchemas and slot 1 to getSchema, under a double-checked lock. Both public calls catch every
 * exception and, when a logger exists, log it as a warning at level 3. They then return an empty
 * list or null instead of failing.
 */
namespace ConnectionProperties {

    internal partial class SchemaCatalog : CatalogBase, IStringListSource {


        public ElementList<string> GetList() {
            ElementList<string> result;
            
            try {
                this.EnsureInitialized();
                var obj = this.InvokeMethod(0, new object[0]);
                // A result that is not a List<string>, including null, yields an empty list rather
                // than an error.
                var me = !(obj is System.Collections.Generic.List<string>);
                if (!me) {
                    var list = (System.Collections.Generic.List<string>)obj;
                    result = new ElementList<string>(list);
                } else {
                    result = new ElementList<string>();
                }
            } catch (System.Exception ex) {
                // Initialization and invocation failures are handled alike; without a logger the
                // failure leaves no trace.
                var me = this.logger == null;
                if (!me) {
                    var op = this.logger;
                    var p = 3;
                    var tr = LogCategory.Catalog.CreateEntry("ListSchemas");
                    var message = "Warning: {0}";
                    var args = new object[] { StringUtil2.GetMessage(ex) };
                    op.WriteLog(p, tr, Formatter.Format(message, args), new object[0]);
                }
                result = new ElementList<string>();
            }
            return result;
        }

        public string Get(string schemaName) {
            string @string;
            
            try {
                this.EnsureInitialized();
                // A non-string result makes the cast throw, which is caught below, so the caller
                // gets null. A null from the method also comes back as null, and the two cases
                // can't be told apart.
                @string = (string)this.InvokeMethod(1, new object[] { schemaName });
            } catch (System.Exception ex) {
                var me = this.logger == null;
                if (!me) {
                    var op = this.logger;
                    var p = 3;
                    var tr = LogCategory.Catalog.CreateEntry("GetSchema");
                    var message = "Warning: {0}";
                    var args = new object[] { StringUtil2.GetMessage(ex) };
                    op.WriteLog(p, tr, Formatter.Format(message, args), new object[0]);
                }
                @string = null;
            }
            return @string;
        }

        void EnsureInitialized() {
            
            // The unlocked check skips locking after initialization; the second check inside the
            // lock stops two threads from binding twice.
            var flag = !this.initialized;
            System.Object lockObject = default;
            if (!flag) {
                return;
            }
            var flag2 = false;
            try {
                // Monitor.Enter with the ref flag records whether the lock was taken, so finally
                // releases it only in that case.
                System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref flag2);
                var me = !this.initialized;
                if (!me) {
                    return;
                }
                this.initialized = true;
                this.BindMethod(0, "listSchemas", new System.Type[0]);
                this.BindMethod(1, "getSchema", new System.Type[] { typeof(string) });
            } finally {
                var me = !flag2;
                if (!me) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
    }
}
