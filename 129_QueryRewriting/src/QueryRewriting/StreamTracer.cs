/*
 * Writes a readable trace of nested operations to the process's standard output. Every Begin
 * method funnels into StartOperation, which opens the stream on first use, numbers the operation
 * and nests it under the current one. EndOperation writes an end line and moves current to
 * current.c(). Messages, parameters and evaluation reports are written under the open operation,
 * and dropped when none is open. For the operation whose number equals tracedOperationId, the
 * result schema and rows are written too. One static lock serializes all writes.
 */
using System;
namespace QueryRewriting
{
    internal class StreamTracer : ITracer
    {
        /// <summary>
        /// Innermost open operation. A non-null value implies StartOperation has opened output,
        /// which Write relies on.
        /// </summary>
        private TraceOperation current;
        /// <summary>
        /// Numbers operations from 1 by pre-increment. Reset leaves it untouched, so numbers keep
        /// rising across resets.
        /// </summary>
        private int operationCounter;
        private int tracedOperationId;
        private System.IO.Stream output;

        /// <summary>
        /// The flag and value are not recorded.
        /// </summary>
        public void BeginOperationWithFlags(ContextHost host, string description, bool flag, int value)
        {
            StartOperation(host, null, description);
        }

        public void BeginOperation(ContextHost host, string description)
        {
            StartOperation(host, null, description);
        }

        public void BeginSliceOperation(ContextHost host, string description, int slice)
        {
            // Appends the slice number, formatted by Compare.yD, after '#' in parentheses.
            StartOperation(host, null, description + " (#" + Compare.yD(slice) + ")");
        }

        public void BeginDataOperation(TableStatement statement, string description)
        {
            StartOperation(null, statement, description);
        }

        public void BeginNamedOperation(string description)
        {
            StartOperation(null, null, description);
        }

        public void EndOperation(Exception error, Result result)
        {
            // A call with no open operation is ignored.
            lock (SyncRoot)
            {
                if (current == null)
                {
                    return;
                }
                if (result != null && error == null)
                {
                    if (error == null)
                    {
                        int operationId = current.d();
                        // Schema and rows are written only on success with a result, and only for
                        // the operation selected by tracedOperationId.
                        if (operationId == tracedOperationId)
                        {
                            Column[] columns = result.Sw();
                            // WriteSchema and WriteResultSet take SyncRoot again. Monitor locks
                            // are reentrant, so this thread does not block on the nested
                            // acquisition.
                            WriteSchema(columns);
                            this.WriteResultSet(result);
                        }
                    }
                }
                WriteEnd(error);
                // Moving to current.c() closes this level. When it yields null, the next
                // StartOperation starts a top-level operation.
                current = current.c();
            }
        }
        public void WriteMessage(string message, TraceLevel level)
        {
            // Ordinary messages carry slice -1, which only the Slice level would print.
            Log(message, level, -1);
        }

        public void WriteSlice(int slice, string message)
        {
            Log(message, TraceLevel.Slice, slice);
        }

        /// <summary>
        /// When Nj() returns no per-kind map, all elements from NK() go under one generic
        /// Unsupported heading; otherwise each kind gets its own heading.
        /// </summary>
        public void WriteEvaluationResult(ErrorReport report, ErrorKind kind)
        {
            lock (SyncRoot)
            {
                if (current == null)
                {
                    return;
                }
                Write(Compare.Os("Current operation {0}:\r\n\t{1}", new string[] { current.H(), "~ Evaluation result\r\nPushing level: " + kind }));
                KeyedMap<ErrorKind, CacheList<object>> unsupported = report.Nj();
                if (unsupported == null)
                {
                    Write("\r\nUnsupported");
                    WriteElements(report.NK());
                }
                else
                {
                    this.WriteUnsupported(unsupported);
                }
                Write("\r\n\r\n");
            }
        }

        public void WriteParameters(ContextHost host)
        {
            object syncRoot;
            ParameterList parameters = host.qR();
            // Without parameters the lock is never taken and nothing is written. The early return
            // inside try still releases the monitor through finally.
            if (parameters != null && parameters.V() != 0)
            {
                System.Threading.Monitor.Enter(syncRoot = SyncRoot);
                try
                {
                    if (current == null)
                    {
                        return;
                    }
                    Write(Compare.Os("Current operation {0}:\r\n\t{1}", new string[] { current.H(), "~ Pushed parameters: " }));
                    for (int index = 0; index < parameters.V(); index++)
                    {
                        QueryParameter parameter = parameters.d(index);
                        // Commas separate the entries, so a null parameter leaves an empty slot,
                        // as in 'x = 1,,y = 2'.
                        if (index > 0)
                        {
                            Write(",");
                        }
                        if (parameter != null)
                        {
                            Write(parameter.d() + " = " + parameter.n());
                        }
                    }
                    Write("\r\n\r\n");
                }
                finally
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }
        public void Flush()
        {
        }
        public string GetIdentifier()
        {
            string identifier = "";
            return identifier;
        }
        /// <summary>
        /// Clears the stream and the open operation; the next StartOperation is top-level and
        /// opens a new stream.
        /// </summary>
        public void Reset()
        {
            object syncRoot;
            System.Threading.Monitor.Enter(syncRoot = SyncRoot);
            try
            {
                output = null;
                current = null;
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Static, so every StreamTracer instance shares one lock, though each keeps its own stream
        /// and operation chain.
        /// </summary>
        private static readonly object SyncRoot = new object();

        private void StartOperation(ContextHost host, TableStatement statement, string description)
        {
            // A statement passed in is used as is. Otherwise it is looked up through the host's
            // qq().m().H(), with null at any step giving no statement.
            if (statement == null && host != null)
            {
                ExecutionScope scope = host.qq();
                CommandText command = scope == null ? null : scope.m();
                statement = command == null ? null : command.H();
            }
            lock (SyncRoot)
            {
                if (current == null)
                {
                    // The stream is opened lazily, and opened again after Reset has cleared it.
                    if (output == null)
                    {
                        output = Console.OpenStandardOutput();
                    }
                    current = new TraceOperation(statement, description, ++operationCounter);
                }
                else
                {
                    current = current.Q(statement, description, ++operationCounter);
                }
                Write("\r\nNew operation " + current + "\r\n");
            }
        }
        /// <summary>
        /// Neither locks nor checks output. Callers hold SyncRoot and have already seen a non-null
        /// current.
        /// </summary>
        private void Write(string text)
        {
            byte[] bytes = Compare.lf(text);
            output.Write(bytes, 0, bytes.Length);
        }

        private void Log(string message, TraceLevel level, int slice)
        {
            // Messages for which Compare.yO is true are skipped before locking.
            if (!Compare.yO(message))
            {
                lock (SyncRoot)
                {
                    if (current == null)
                    {
                        return;
                    }
                    if (message != null)
                    {
                        string prefix = "";
                        // Prefix by level: Info and Debug get '~', Notice '*', Warning '(!!!)' and
                        // Slice '(Slice n)'; any other level gets an empty prefix. For example,
                        // WriteSlice(3, "done") yields '(Slice 3) done'.
                        if (level.Equals(TraceLevel.Info) || level.Equals(TraceLevel.Debug))
                        {
                            prefix = "~";
                        }
                        else
                        {
                            if (level.Equals(TraceLevel.Notice))
                            {
                                prefix = "*";
                            }
                            else
                            {
                                if (level.Equals(TraceLevel.Warning))
                                {
                                    prefix = "(!!!)";
                                }
                                else
                                {
                                    if (level.Equals(TraceLevel.Slice))
                                    {
                                        prefix = "(Slice " + slice + ")";
                                    }
                                }
                            }
                        }
                        string line = Compare.Os("{0} {1}", new string[] { prefix, message });
                        Write(Compare.Os("Current operation {0}:\r\n\t{1}", new string[] { current.H(), line }) + "\r\n");
                    }
                }
            }
        }
        /// <summary>
        /// Writes each distinct element once, using HashSet equality, with a label chosen from its
        /// runtime type. The two clause markers are matched by reference, and anything unrecognized
        /// falls back to its ToString text.
        /// </summary>
        private void WriteElements(CacheList<object> elements)
        {
            if (elements == null || elements.Yq() == 0)
            {
                return;
            }
            ExpressionFactory factory = ExpressionFactory.c();
            Write("\telements:\r\n");
            System.Collections.Generic.HashSet<object> written = new System.Collections.Generic.HashSet<object>();
            foreach (object element in elements.H())
            {
                if (written.Contains(element))
                {
                    continue;
                }
                written.Add(element);
                if (element is Binary)
                {
                    Write("\t\tSqlCriteria: " + factory.J((Binary)element));
                }
                else
                {
                    if (element is Pair)
                    {
                        Write("\t\tSqlCondition: " + factory.J((Pair)element));
                    }
                    else
                    {
                        if (element is ColumnReference2)
                        {
                            Write("\t\tSqlColumn: " + factory.J((ColumnReference2)element));
                        }
                        else
                        {
                            if (element is SqlTable)
                            {
                                Write("\t\tSqlTable: " + factory.z((SqlTable)element));
                            }
                            else
                            {
                                if (element == ClauseMarkers.bxk)
                                {
                                    Write("\t\tWHERE (partial only)");
                                }
                                else
                                {
                                    if (element == ClauseMarkers.S)
                                    {
                                        Write("\t\tGROUP BY (partial)");
                                    }
                                    else
                                    {
                                        if (element is SqlJoin)
                                        {
                                            Write("\t\tSqlJoin: " + factory.J(((SqlJoin)element).A()));
                                        }
                                        else
                                        {
                                            Write("\t\t " + element);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                Write("\r\n");
            }
        }

        private void WriteUnsupported(KeyedMap<ErrorKind, CacheList<object>> unsupported)
        {
            DictionaryCursor cursor;
            if (unsupported == null || unsupported.s() == 0)
            {
                return;
            }
            // Walks the map with its cursor, writing a heading for each error kind followed by
            // that kind's elements.
            for (cursor = unsupported.x(); cursor.KD(); )
            {
                ErrorKind kind = (ErrorKind)cursor.gZ();
                Write("\r\nUnsupported '" + kind + "'");
                WriteElements(unsupported.c(kind));
            }
        }

        private void WriteSchema(Column[] columns)
        {
            lock (SyncRoot)
            {
                if (current == null)
                {
                    return;
                }
                // The header row is numbered 0, giving '#00000 ', and lists each column as
                // A(fS).c(fE) between '|' separators, inside a <!-- --> block.
                Write(Compare.Os("Current operation {0}:\r\n\t{1}", new string[] { current.H(), "~ Intermediate schema\r\n<!--\r\n(header)" }));
                string line = string.Format("#{0:d5} ", 0);
                for (int index = 0; index < columns.Length; index++)
                {
                    line = string.Format("{0}| {1}.{2} ", line, columns[index].A() + "(" + columns[index].fS() + ")", columns[index].c() + "(" + columns[index].fE() + ")");
                }
                Write("\r\n" + line);
                Write("\r\n-->\r\n\r\n");
            }
        }

        private void WriteResultSet(Result result)
        {
            object syncRoot;
            System.Threading.Monitor.Enter(syncRoot = SyncRoot);
            try
            {
                if (current == null)
                {
                    return;
                }
                Column[] columns = result.Sw();
                Write(Compare.Os("Current operation {0}:\r\n\t{1}", new string[] { current.H(), "~ Intermediate result set\r\n<!--" }));
                try
                {
                    // Rows are numbered from 1, so the first prints as '#00001 |v1|v2', with nulls
                    // shown as <NULL>.
                    int rowNumber = 0;
                    while (result.SK())
                    {
                        string line = string.Format("#{0:d5} ", ++rowNumber);
                        for (int index = 0; index < columns.Length; index++)
                        {
                            object value = result.ED(index);
                            line = string.Format("{0}|{1}", line, value == null ? "<NULL>" : value);
                        }
                        Write("\r\n" + line);
                    }
                }
                catch (Exception ex)
                {
                    // A read failure is rethrown with only its message kept. The inner finally
                    // still closes the block, and the outer finally releases the lock.
                    throw new Exception("[Tracing info] Getting result set while tracing has been interrupted by exception: " + ex.Message);
                }
                finally
                {
                    Write("\r\n-->\r\n\r\n");
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        private void WriteEnd(Exception error)
        {
            if (current == null)
            {
                return;
            }
            // Falls back to the literal 'parent IDataAccess' when current.A() is null, and to the
            // exception's ToString when it has no message.
            TraceOperation parent = current.A();
            string parentName = parent == null ? "parent IDataAccess" : parent.H();
            if (error == null)
            {
                Write(Compare.Os("Ended operation {0} (return to {1}): {2}", new string[] { current.H(), parentName, current.V() }));
            }
            else
            {
                Write(Compare.Os("Exception {0} while ending operation {1} (return to {2}): {3}", new string[] { error.Message == null ? error.ToString() : error.Message, current.H(), parentName, current.V() }));
            }
            Write("\r\n");
        }
    }
}
