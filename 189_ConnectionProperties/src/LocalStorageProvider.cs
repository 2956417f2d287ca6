/*
 * A provider for local storage. It creates the three node lists once, hands out plain CopyRequest,
 * CopyResponse and CopyResult objects, and forwards flag arrays and report records to the session
 * when that session implements ILocalSession.
 */
namespace ConnectionProperties {

    internal sealed partial class LocalStorageProvider : ProviderBase<CopyRequest, CopyResponse, CopyResult> {


        public LocalStorageProvider(object session, object settings) : base(session, settings, 0) {
            this.pendingQueue = new NodeList();
            this.activeList = new NodeList();
            this.finishedList = new NodeList();
            this.localSession = null;
            // A session of any other type, or null, leaves localSession null, and SetFlags and
            // Report then do nothing.
            var flag = session is ILocalSession;
            if (!flag) {
                return;
            }
            this.localSession = (ILocalSession)session;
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

        /// <summary>
        /// The same list instances built in the constructor are returned on every call.
        /// </summary>
        protected internal override NodeList GetFinishedList() {
            var c = this.finishedList;
            return c;
        }

        public override void SetFlags(int index, int count, bool[] flags) {
            var me = this.localSession == null;
            if (!me) {
                this.localSession.WriteBooleanArray(index, count, flags);
            }
        }

        public override void Report(int code, string name, string path, long size, string date, string type, string detail) {
            var me = this.localSession == null;
            if (!me) {
                this.localSession.WriteRecord(code, name, path, size, date, type, detail);
            }
        }
    }
}
