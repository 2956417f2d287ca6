/*
 * A provider base for a Linode session. It supplies fresh CopyRequest, CopyResponse and CopyResult
 * objects and three node lists built once in the constructor. Flag arrays and report records are
 * forwarded to the session only when it implements ILinodeSession, and are dropped otherwise.
 * Configuration goes to the base after five property names are refused.
 */
namespace ConnectionProperties {
    internal partial class ObjectStorageProvider : ProviderBase<CopyRequest, CopyResponse, CopyResult> {
        public ObjectStorageProvider(object session, object settings) : base(session, settings, 9) {
            this.pendingQueue = new NodeList();
            this.activeList = new NodeList();
            this.finishedList = new NodeList();
            this.linodeSession = null;
            // False for null as well, so a null or foreign session leaves linodeSession null and
            // turns forwarding off.
            var flag = session is ILinodeSession;
            if (!flag) {
                return;
            }
            this.linodeSession = (ILinodeSession)session;
        }

        protected internal override CopyRequest CreateItemInfo() {
            var result = new CopyRequest();
            return result;
        }

        protected internal override CopyResponse CreateDirInfo() {
            var result = new CopyResponse();
            return result;
        }

        protected internal override CopyResult CreateFileInfo() {
            var result = new CopyResult();
            return result;
        }

        protected internal override NodeList GetPendingQueue() {
            var result = this.pendingQueue;
            return result;
        }

        protected internal override NodeList GetActiveList() {
            var result = this.activeList;
            return result;
        }

        protected internal override NodeList GetFinishedList() {
            var c = this.finishedList;
            return c;
        }

        protected internal override string ResolveConfig(ChannelRequest request) {
            string result;
            
            // These names raise EdiException 202 for gets and sets alike, and never reach the
            // base.
            var flag = request.IsProperty("EnableTransferAcceleration") || request.IsProperty("UseTransferAcceleration") || request.IsProperty("ProductToken") || request.IsProperty("UserToken") || request.IsProperty("UseServerSideEncryption");
            if (flag) {
                throw new EdiException(202, "Unknown config property name \"" + request.GetName() + "\".");
            }
            result = base.ResolveConfig(request);
            return result;
        }

        public override void SetFlags(int index, int count, bool[] flags) {
            // Silently skipped when the session was not an ILinodeSession.
            var me = this.linodeSession == null;
            if (!me) {
                this.linodeSession.WriteBooleanArray(index, count, flags);
            }
        }

        public override void Report(int code, string name, string path, long size, string date, string type, string detail) {
            var me = this.linodeSession == null;
            if (!me) {
                this.linodeSession.WriteRecord(code, name, path, size, date, type, detail);
            }
        }
    }
}
