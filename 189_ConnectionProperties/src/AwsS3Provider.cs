/*
 * Adapts the generic provider base to an S3 session. It supplies fresh CopyRequest, CopyResponse
 * and CopyResult objects and three node lists, and forwards flag arrays and report records to the
 * session. Forwarding happens only when the session object passed in implements IAwsSession. Any
 * other session, or null, leaves the field null, and those writes are then dropped. Configuration
 * reads and writes go to the base once a short list of property names has been rejected.
 */
namespace ConnectionProperties {
    internal sealed partial class AwsS3Provider : ProviderBase<CopyRequest, CopyResponse, CopyResult> {
        /// <summary>
        /// The three node lists are created once here, and the Get*List overrides return these same
        /// instances on every call.
        /// </summary>
        public AwsS3Provider(object session, object settings) : base(session, settings, 1) {
            this.pendingQueue = new NodeList();
            this.activeList = new NodeList();
            this.finishedList = new NodeList();
            this.awsSession = null;
            // The 'is' test is also false for null, so a null session is accepted and simply turns
            // forwarding off.
            var flag = session is IAwsSession;
            if (!flag) {
                return;
            }
            this.awsSession = (IAwsSession)session;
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
            
            // These names are refused with EdiException 202 before the base sees them, so neither
            // a get nor a set works for them on this provider.
            var flag = request.IsProperty("EnableTransferAcceleration") || request.IsProperty("UseTransferAcceleration") || request.IsProperty("StorageClass") || request.IsProperty("ProductToken") || request.IsProperty("UserToken") || request.IsProperty("UseServerSideEncryption");
            if (flag) {
                throw new EdiException(202, "Unknown config property name \"" + request.GetName() + "\".");
            }
            result = base.ResolveConfig(request);
            return result;
        }

        public override void SetFlags(int index, int count, bool[] flags) {
            var me = this.awsSession == null;
            if (!me) {
                this.awsSession.WriteBooleanArray(index, count, flags);
            }
        }

        public override void Report(int code, string name, string path, long size, string date, string type, string detail) {
            var me = this.awsSession == null;
            if (!me) {
                this.awsSession.WriteRecord(code, name, path, size, date, type, detail);
            }
        }
    }
}
