/*
 * Loads object and column descriptions for a fixed list of object names and caches both maps in
 * ContextStore for the statement context V. If both maps are already stored, Execute returns at
 * once. Otherwise the names are split into batches of up to ten, and each batch is queued on a KWY
 * instance as a MetadataDescribeTask. The tasks write into the shared maps. Execute loops until
 * every task has reported through OnTaskCompleted or OnTaskFailed, then rethrows the recorded
 * failure, if any. The getters read the maps with lowercased object names.
 */
namespace SalesforceConnector {
using System;
using System.CodeDom.Compiler;
using System.Web;
using System.Security;
    internal class MetadataObjectLoader : SoapRequestBase, IOperation, IRowProvider {
        private LookupMap<string,string> objectDescriptions = new LookupMap<string,string>();
        private LookupMap<string,LookupMap<string,string>> columnDescriptions = new LookupMap<string,LookupMap<string,string>>();
        private Exception lastError = null;
        private int completedCount = 0;
        private readonly ObjectList<string> objectNames;

        public MetadataObjectLoader(ObjectList<string> objectNames) {
            this.objectNames = objectNames;
        }

        public void Execute(IStatementContext context) {
            V = context;
            objectDescriptions = ((LookupMap<string,string>)(ContextStore.m(V, "ObjectDescriptionsMap")));
            this.columnDescriptions = ((LookupMap<string,LookupMap<string,string>>)(ContextStore.m(V, "ColumnDescriptionsMap")));
            // The cache is reused only when both maps are stored; if only one is present, both are
            // rebuilt.
            if (((objectDescriptions != null)
                        && (this.columnDescriptions != null))) {
                return;
            }
            objectDescriptions = new LookupMap<string,string>();
            this.columnDescriptions = new LookupMap<string,LookupMap<string,string>>();
            // The new maps are stored before any task runs, and tasks fill them in place.
            ContextStore.G(V, "ObjectDescriptionsMap", objectDescriptions);
            ContextStore.G(V, "ColumnDescriptionsMap", this.columnDescriptions);
            KWY pool = new KWY(this, DataUtils.Ae(V.Dx("MaxThreads"), 5));
            try {
                int taskCount = 0;
                int start = 0;
                // If NF() is 23, the batches cover indexes 0–9, 10–19 and 20–22, giving three
                // tasks with taskIndex 0, 1 and 2.
                while ((start < objectNames.NF())) {
                    ObjectList<string> batch = new ObjectList<string>();
                    int index = start;
                    while (((index < (start + 10))
                                && (index < objectNames.NF()))) {
                        batch.Add(objectNames.FT(index));
                        index += 1;
                    }
                    // Each task gets its own IResultRow from V.xN() rather than sharing one.
                    IResultRow properties = V.xN();
                    DataUtils.hv(V.xa(), properties, false);
                    pool.B(new MetadataDescribeTask(taskCount++, V, properties, V.Dx("metadataServerUrl"), V.Dx("sessionid"), batch, objectDescriptions, this.columnDescriptions));
                    start = index;
                }
                // The loop ends only after each queued task has incremented completedCount. With
                // no object names, taskCount is 0, so the body runs once and the loop exits.
                do  {
                    DataUtils.A(new Object(), 20);
                }                 while ((this.completedCount < taskCount));
                // Only the error stored last is rethrown, as a fault with an empty code. Earlier
                // task failures are not reported.
                if ((lastError != null)) {
                    throw new SoapFaultException("", DataUtils.vg(lastError));
                }
            } finally {
                pool.B();
            }
        }

        public string GetObjectDescription(string objectName) {
            objectName = objectName.ToLower();
            string description = objectDescriptions.t(objectName);
            return description;
        }

        /// <summary>
        /// The object name is lowercased, but the column name is not, so it must match the case of
        /// the field fullName in the response.
        /// </summary>
        public string GetColumnDescription(string objectName, string columnName) {
            objectName = objectName.ToLower();
            if (this.columnDescriptions.ContainsKey(objectName)) {
                return this.columnDescriptions.t(objectName).t(columnName);
            } else {
                return null;
            }
        }

        public string GetDefaultValue() {
            string defaultValue = null;
            return defaultValue;
        }

        public void OnQueued(ExecutionContext executionContext) {
        }

        public void OnStarted(ExecutionContext executionContext) {
        }

        public void OnFinished(ExecutionContext executionContext) {
        }

        public void OnTaskStarted(ExecutionContext executionContext, IWorkItem task) {
        }

        public void OnTaskCompleted(ExecutionContext executionContext, IWorkItem task) {
            // The increment is atomic, so completions reported at the same time are each counted
            // toward the wait loop in Execute.
            System.Threading.Interlocked.Increment(ref this.completedCount);
        }

        public void OnTaskFailed(ExecutionContext executionContext, IWorkItem task, Exception error) {
            System.Threading.Interlocked.Increment(ref this.completedCount);
            lastError = error;
        }
    }
}
