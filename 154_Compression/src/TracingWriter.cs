/*
 * Records a nested trace through an iqA writer. Each Begin call pushes a TraceEntry and starts an
 * 'op' entry with writer.l. EndLevel writes any result schema or exception, issues the matching
 * writer.h and pops back to the parent entry. The first Begin call creates the writer and its root
 * 'tracing' start, so logging of messages, parameters and evaluations has a target only after that
 * call. Every instance locks the same static SyncRoot. GetResult returns the text at outputPath
 * when one is set, or else the writer's own text; Close disposes the writer.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace Compression
{
    class TracingWriter : ExecutionTracer
    {
        public void BeginQuery(IStatement statement, string description, bool newQuery, int instance)
        {
            // instance and new_query are written as extra name-value pairs after id, desc and
            // api_context.
            BeginEntry(statement, null, description, new string[]
                {
                    "instance",
                    "new_query",
                },
                new string[]
                {
                    StringUtil.Pk(instance),
                    StringUtil.PF(newQuery),
                });
        }

        public void BeginOperation(IStatement statement, string description)
        {
            BeginEntry(statement, null, description);
        }

        public void BeginSlice(IStatement statement, string description, int slice)
        {
            BeginEntry(statement, null, description, new string[]
                {
                    "slice",
                },
                new string[]
                {
                    StringUtil.Pk(slice),
                });
        }

        public void BeginOperation(IOperation operation, string description)
        {
            BeginEntry(null, operation, description);
        }

        public void BeginNamedOperation(string description)
        {
            BeginEntry(null, null, description);
        }

        public void EndLevel(Exception error, IResultReader reader)
        {
            // With no open entry, EndLevel does nothing, so an extra call cannot unbalance the
            // writer.l and writer.h pairs.
            lock (SyncRoot)
            {
                if (current == null)
                {
                    return;
                }
                if (reader != null && error == null)
                {
                    // A result set is written only at the entry whose ordinal equals resultLevel,
                    // and only when no error came with the reader.
                    if (current.GetOrdinal() == resultLevel)
                    {
                        WriteResultSet(reader);
                    }
                }
                else if (error != null)
                {
                    string message = StringUtil.yF(error);

                    // An exception entry is written only when StringUtil.yF yields text for which
                    // StringUtil.Ts does not hold. Its type attribute holds error.ToString().
                    if (!StringUtil.Ts(message))
                    {
                        writer.l("exception", "");
                        writer.WO("type", "", error.ToString());
                        writer.X(message);
                        writer.h();
                    }
                }

                // This writer.h matches the writer.l('op') issued in BeginEntry. Popping afterward
                // and reaching the root switches api_context to 'reading result' for any later
                // entries.
                writer.h();
                current = current.GetParentCopy();
                if (current == null)
                {
                    readingResult = true;
                }
            }
        }

        public void LogMessage(string message, LogLevel level)
        {
            WriteMessage(message, level, -1);
        }

        public void LogMessage(int ordinal, string message)
        {
            // Messages tagged with an ordinal always go out as slice entries.
            WriteMessage(message, LogLevel.Slice, ordinal);
        }

        public void LogEvaluation(HPu result, DiagnosticKind level)
        {
            // writer is used here without a null check, so a Begin call must already have opened
            // it.
            writer.l("Evaluation_Result", "");
            writer.Wq("Pushing_Level", "", level + "");

            string elementName = "Unsupported_Elements";

            LookupTable<DiagnosticKind, RowList<object>> elementsByLevel = result.UH();

            // Without per-kind groups, the flat US() list is used instead. If that is null as
            // well, only the level is written and the matching writer.h is issued before
            // returning.
            if (elementsByLevel == null)
            {
                RowList<object> elements = result.US();

                if (elements == null)
                {
                    writer.h();

                    return;
                }
                else
                {
                    writer.l(elementName, "");
                    WriteElements(elements);
                    writer.h();
                }
            }
            else
            {
                KeyEnumerator keys = elementsByLevel.B();

                // Each kind gets its own Unsupported_Elements entry, carrying a rank attribute.
                while (keys.SO())
                {
                    DiagnosticKind kind = (DiagnosticKind)keys.MZ();

                    writer.l(elementName, "");
                    writer.WO("rank", "", kind + "");

                    WriteElements(elementsByLevel.X(kind));
                    writer.h();
                }
            }

            writer.h();
        }

        public void LogParameters(IStatement statement)
        {
            SchemaContext parameters = statement.CR();

            // Nothing is written when CR() is null or j() is 0. Like LogEvaluation, this method
            // needs the writer to be open already.
            if (parameters == null || parameters.j() == 0)
            {
                return;
            }

            lock (SyncRoot)
            {
                writer.l("Parameters", "");
                try
                {
                    using (ExpressionEnumerator<PkT> items = parameters.e())
                    {
                        while (items.MoveNext())
                        {
                            PkT parameter = items.Current;

                            writer.l("Parameter", "");
                            // The finally blocks keep every writer.l matched by a writer.h, even
                            // if writing a name or value throws.
                            try
                            {
                                writer.Wq("Name", "", parameter.m());
                                writer.Wq("Value", "", parameter.P());
                            }
                            finally
                            {
                                writer.h();
                            }
                        }
                    }
                }
                finally
                {
                    writer.h();
                }
            }
        }

        public void MarkQueryExecution()
        {
            // Called by the first BeginEntry and by outside callers; later entries are marked
            // 'query execution' until the stack empties again.
            readingResult = false;
        }

        public string GetResult()
        {
            lock (SyncRoot)
            {
                // A writer that was never opened, or has already been closed, gives an empty
                // string.
                if (writer == null)
                {
                    return "";
                }

                // This writer.h is issued before the text is taken, on every call.
                writer.h();

                string result = "";

                if (!StringUtil.Ts(outputPath))
                {
                    // Any exception from StringUtil.G leaves the result as an empty string.
                    try
                    {
                        result = StringUtil.G(outputPath);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    result = writer.Q();
                }

                return result;
            }
        }

        public void Close()
        {
            lock (SyncRoot)
            {
                // Disposing and clearing writer lets the next Begin call open a fresh one. nextId
                // and current are not reset, so numbering carries on from where it was.
                if (writer == null)
                {
                    return;
                }

                writer.Dispose();
                writer = null;
            }
        }

        private void OpenWriter()
        {
            writer = new iqA();

            writer.h("IncludeXMLDeclaration=false");

            // When outputPath is set, CloseStream=true is applied and output goes to a kuD opened
            // with FileShare.ReadWrite. That sharing mode lets other handles open the same file
            // while this one is open.
            if (!StringUtil.Ts(outputPath))
            {
                StringUtil.Py(outputPath);

                writer.h("CloseStream=true");
                writer.P(new kuD(outputPath, true, FileShare.ReadWrite));
            }
        }

        private void PushEntry(IOperation operation, string description)
        {
            // With no current entry, the new entry becomes a root; otherwise it becomes a child of
            // the current one. nextId is incremented before use, so the first entry gets ordinal
            // 1.
            if (current == null)
            {
                current = new TraceEntry(operation, description, nextId = nextId + 1);

                return;
            }

            current = current.AddChild(operation, description, nextId = nextId + 1);
        }

        private static IOperation GetOperation(IStatement statement)
        {
            IStatementOptions options = statement.CC();
            QueryOperation query = options == null ? null : options.G();
            IOperation operation = query == null ? null : query.P();

            return operation;
        }

        private void WriteHeader(string description)
        {
            // PushEntry runs before this call, so the id written equals the ordinal of the entry
            // just pushed.
            writer.WO("id", "", StringUtil.Pk(nextId));
            writer.WO("desc", "", description);
            writer.WO("api_context", "", readingResult ? "reading result" : "query execution");
        }

        private void BeginEntry(IStatement statement, IOperation operation, string description)
        {
            BeginEntry(statement, operation, description, new string[0], new string[0]);
        }

        private void BeginEntry(IStatement statement, IOperation operation, string description, string[] names, string[] values)
        {
            // An explicit operation takes precedence. Otherwise the statement's operation is
            // looked up outside the lock, and GetOperation returns null if any link in the chain
            // is missing.
            if (operation == null && statement != null)
            {
                operation = GetOperation(statement);
            }

            lock (SyncRoot)
            {
                // Only the first entry on a fresh writer opens it, resets api_context to 'query
                // execution' and writes the 'tracing' start.
                if (writer == null)
                {
                    OpenWriter();

                    MarkQueryExecution();

                    writer.l("tracing", "");
                }

                PushEntry(operation, description);

                writer.l("op", "");
                WriteHeader(description);

                // values must be at least as long as names, and each pair is written as one
                // attribute.
                for (int i = 0; i < names.Length; ++i)
                {
                    writer.WO(names[i], "", values[i]);
                }

                if (operation != null)
                {
                    writer.Wq("query", "", operation.ToString());
                }
            }
        }

        private void WriteMessage(string message, LogLevel level, int ordinal)
        {
            // Messages for which StringUtil.Ts holds are dropped, as is every message logged
            // before the writer is opened.
            if (StringUtil.Ts(message))
            {
                return;
            }

            lock (SyncRoot)
            {
                if (writer == null)
                {
                    return;
                }

                if (level == LogLevel.Slice)
                {
                    writer.l("slice", "");
                    writer.WO("ordinal", "", StringUtil.Pk(ordinal));
                    writer.X(message);
                    writer.h();

                    return;
                }

                string elementName = null;

                // Query and ResultBind map to 'info', AppendColumn to 'action' and
                // CustomInterruption to 'warning'. Any other level writes nothing.
                if (Equals(level, LogLevel.Query) || Equals(level, LogLevel.ResultBind))
                {
                    elementName = "info";
                }
                else if (Equals(level, LogLevel.AppendColumn))
                {
                    elementName = "action";
                }
                else if (Equals(level, LogLevel.CustomInterruption))
                {
                    elementName = "warning";
                }

                if (elementName != null)
                {
                    writer.Wq(elementName, "", message);
                }
            }
        }

        private void WriteSchema(ColumnInfo[] columns)
        {
            try
            {
                writer.l("Schema", "");

                for (int i = 0; i < columns.Length; ++i)
                {
                    ColumnInfo column = columns[i];

                    writer.l("Column", "");

                    try
                    {
                        writer.Wq("TableName", "", column.h());
                        writer.Wq("TableAlias", "", column.JI());
                        writer.Wq("ColumnName", "", column.v());
                        writer.Wq("ColumnAlias", "", column.JF());
                    }
                    finally
                    {
                        writer.h();
                    }
                }
            }
            finally
            {
                writer.h();
            }
        }

        private void WriteResultSet(IResultReader reader)
        {
            ColumnInfo[] columns = reader.It();

            // Failures while writing the schema are rethrown with a tracing prefix and the text
            // from StringUtil.yF. The finally block still issues the writer.h for ResultSet.
            try
            {
                writer.l("ResultSet", "");
                WriteSchema(columns);
            }
            catch (Exception error)
            {
                throw new Exception(
                    "[Tracing info] Getting result set while tracing has been interrupted by exception: " +
                    StringUtil.yF(error));
            }
            finally
            {
                writer.h();
            }
        }

        private void WriteElements(RowList<object> elements)
        {
            HgO formatter = HgO.j();

            // seen drops repeated items by Equals and GetHashCode, so each distinct item is
            // written only once.
            HashSet<object> seen = new HashSet<object>();

            using (ItemEnumerator<object> items = elements.i())
            {
                while (items.MoveNext())
                {
                    object item = items.Current;

                    if (seen.Contains(item))
                    {
                        continue;
                    }

                    seen.Add(item);

                    string clause = null;

                    if (item is ExpressionNode2)
                    {
                        clause = formatter.Pc((ExpressionNode2)item);
                    }
                    else if (item is UriResolver)
                    {
                        clause = formatter.PP((UriResolver)item);
                    }
                    else if (item == HPO.bss)
                    {
                        clause = "WHERE (partial only)";
                    }
                    else if (item == HPO.bst)
                    {
                        clause = "GROUP BY (partial)";
                    }
                    else if (item is ClauseNode)
                    {
                        clause = formatter.Pc(((ClauseNode)item).i());
                    }

                    // Items that match no branch leave clause null and are skipped.
                    if (clause != null)
                    {
                        writer.l("element", "");

                        writer.Wq("SQL_Clause", "", clause);
                        writer.Wq("Object", "", item + "");

                        writer.h();
                    }
                }
            }
        }

        private iqA writer;
        /// <summary>
        /// Top of the stack of open entries. Parent links lead back to the root, and null means no
        /// entry is open.
        /// </summary>
        private TraceEntry current;
        /// <summary>
        /// The last ordinal handed out; it is incremented before each new entry.
        /// </summary>
        private int nextId;
        private readonly int resultLevel;
        private readonly string outputPath;
        /// <summary>
        /// Chooses the api_context text in WriteHeader: true after the stack empties, false after
        /// MarkQueryExecution.
        /// </summary>
        private bool readingResult;

        /// <summary>
        /// Static, so every TracingWriter instance shares this one lock.
        /// </summary>
        private static readonly object SyncRoot = new object();
    }
}
