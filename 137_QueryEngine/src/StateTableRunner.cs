/*
 * Runs a parallel segmented scan of a table, split over as many workers as the connection's
 * maximum thread setting. Run keeps one worker group in the execution context's state store under
 * "mti", so the group created on the first call is reused by later calls. Each Run call steps that
 * group at most 2000 times. The group's task, BatchQueryTask, builds the key-type map and column
 * slots and reads a first page of segment 0. It then creates one TableScanTask worker per segment
 * still to scan and steps the workers in turn until all of them have finished.
 */
using System;

using QueryEngine;

namespace QueryEngine {
    internal class StateTableRunner {
        #region Internal Methods
        internal sealed class BatchQueryTask : IReportWriter {
            public string GetReport() {
                return null;
            }
            public void WriteReport(IDocumentEditor vwVar) {
                int numberOfTWs = DynamoDbHelper.GetMaxThreads(context.GetConnection());
                // One slot per segment. A null slot means that segment needs no worker or its
                // worker has finished.
                INodeCollection[] worker = new INodeCollection[numberOfTWs];

                // Maps each primary key attribute path to a one-element list holding its stored
                // data type. TableScanTask uses this map to read the LastEvaluatedKey fields of
                // each page.
                SyncHashtable<string, JsonColumnList<string>> pvt = new SyncHashtable<string, JsonColumnList<string>>();
                for (int i = 0; i < columns.g(); ++i) {
                    if (columns.IsPrimaryKey(i)) {
                        string ddbKey = columns.GetProperty(i, "other:fullpath");
                        string ddbType = columns.GetProperty(i, "other:dynamodatatype");
                        JsonColumnList<string> keyMapping = new JsonColumnList<string>();
                        keyMapping.Add(ddbType);
                        pvt.Put(ddbKey, keyMapping);
                    }
                }

                int ordinal = 0;
                vwVar.NE().Gc(true);
                // The lower-cased output names and their ordinals go into the NE().Nq() table,
                // which each worker later receives through SetExpressionValues. One null is added
                // to Nu() per name, in the same order.
                KeyEnumerator entries = nameMap.e();
                while (entries.NN()) {
                    vwVar.NE().Nq().Add(((string)nameMap.U(entries.NP())).ToLower(), ordinal);
                    vwVar.NE().Nu().Add(null);
                    ++ordinal;
                }

                // The first task keeps the default segment 0 and has continueScan set, so it reads
                // a single page. Its last key afterwards decides whether segment 0 still needs a
                // worker.
                TableScanTask sourceLevel = new TableScanTask(context.GetConnection(), pvt, nameMap, table);
                sourceLevel.SetTableName(key);
                sourceLevel.SetContinueScan(true);
                vwVar.GE(sourceLevel);
                int availableThreads = 0;
                // Round 1: create a worker for each segment that is left
                for (int i = 0; i < numberOfTWs; ++i) {
                    // When the wF check on the first page's last key holds, segment 0 gets no
                    // worker and counts as already done through availableThreads. Otherwise the
                    // segment 0 worker resumes from that last key.
                    if (i == 0 && StringUtil.wF(sourceLevel.GetLastKey())) {
                        ++availableThreads;
                    } else {
                        TableScanTask newLevel = new TableScanTask(context.GetConnection(), pvt, nameMap, table);
                        newLevel.SetTableName(key);
                        newLevel.SetExpressionValues(vwVar.NE().Nq());
                        newLevel.SetSegment(i);
                        if (i == 0 && !StringUtil.wF(sourceLevel.GetLastKey())) {
                            newLevel.SetLastKey(sourceLevel.GetLastKey());
                        }
                        worker[i] = vwVar.bN(newLevel, vwVar.Na());
                        // Each worker takes the connection's timeout option, or 60 when the option
                        // is unset.
                        worker[i].GZ(context.GetConnection().GetIntOption("timeout", 60));
                        worker[i].GP(2000);
                    }
                }

                // Round 2: run the workers
                try {
                    // Any failure while running the workers is rethrown as a CdcException with
                    // code "500".
                    Int(vwVar, worker, availableThreads);
                } catch (Exception e) {
                    throw new CdcException("500", StringUtil.jE(e));
                }
            }
            /// <summary>
            /// Visits the slots in turn until usedThreads reaches the slot count, skipping null
            /// slots. Each live worker is stepped with Gv while Gr(0) holds, capped at 500 steps
            /// per visit, so one worker does not keep the loop on its slot. A worker that passes
            /// the Nm check has Nc called, is counted, and has its slot cleared. With 4 slots and
            /// segment 0 already done, the count starts at 1 and the loop ends once the other 3
            /// finish.
            /// </summary>
            private void Int(IDocumentEditor db, INodeCollection[] jobs, int usedThreads) {
                int maxAttempts;

                for (int i = 0; usedThreads != jobs.Length; ++i) {
                    if (jobs[i] == null) {
                        if (i == jobs.Length - 1) {
                            // Setting i to -1 lets the loop's ++i wrap back to slot 0.
                            i = -1;
                        }
                        continue;
                    }

                    maxAttempts = 0;
                    while (jobs[i].Gr(0) && maxAttempts < 500) {
                        jobs[i].Gv(db);
                        ++maxAttempts;
                    }

                    if (jobs[i].Nm()) {
                        jobs[i].Nc();
                        ++usedThreads;
                        jobs[i] = null;
                    }

                    if (i == jobs.Length - 1) {
                        i = -1;
                    }
                }
            }

            private String key = null;
            public void SetKey(String value) { key = value; }
            public BatchQueryTask(QueryContext queryContext, ColumnMetadataCollection columnList, ConnectionContext3 names, NestedTableName tableName) {
                context = queryContext;
                columns = columnList;
                nameMap = names;
                table = tableName;
            }

            private readonly QueryContext context;
            private readonly ColumnMetadataCollection columns;
            private readonly ConnectionContext3 nameMap;
            private readonly NestedTableName table;
        }
        #endregion

        #region Public Methods
        public void SetTableName(String name) { task.SetKey(name); }
        public StateTableRunner(QueryContext queryContext, ColumnMetadataCollection columns, ConnectionContext3 nameMap, NestedTableName table) { context = queryContext; task = new StateTableRunner.BatchQueryTask(queryContext, columns, nameMap, table); }
        public void Run() {
            IDocumentEditor cx = context.GetExecutionContext();
            SyncedEntryCache cache = (SyncedEntryCache)cx.Gi("statestore");
            DataConnection connection = (DataConnection)cx.Gi("connection");
            PendingRequestSlot WorkerGroup = (PendingRequestSlot)cache.Fetch("mti");
            if (WorkerGroup == null) {
                WorkerGroup = new PendingRequestSlot();
                WorkerGroup.Handle = cx.bN(task, cx.Na());
                WorkerGroup.Handle.GZ( connection.GetIntOption( "timeout", 60 ) );
                WorkerGroup.Handle.GP( 10000 );
                cache.Store("mti", WorkerGroup);
            }

            RunWorkerGroup(WorkerGroup.Handle, cx);
        }
        private void RunWorkerGroup(INodeCollection WorkerThreadGroup, IDocumentEditor cx) {
            int i = 0;
            // Steps the group at most 2000 times per Run call. On the 2000th step a new GUID is
            // passed to the page provider's of, the same call StatementExecutor3 uses for its
            // next-page link.
            while (WorkerThreadGroup.NJ() && i < 2000) {
                ++i;
                WorkerThreadGroup.Gv(cx);

                if (i == 2000) {
                    context.GetPageProvider().of(System.Guid.NewGuid().ToString());
                }
            }
        }
        #endregion
        private readonly QueryContext context;
        private readonly StateTableRunner.BatchQueryTask task;
    }
}
