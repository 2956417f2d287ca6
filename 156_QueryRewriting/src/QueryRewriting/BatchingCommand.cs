/*
 * Forwards commands to a batch writer found behind a connection, validating each distinct command
 * text once and, depending on verbosity, logging queries and parameters and recording a trace
 * entry per command. Callers add commands with WriteBatch or WriteBatchWithOptions and then call
 * GetCounts to execute them. When DisableAutoCommitInBatch holds and a transaction is active,
 * GetCounts turns auto-commit off and then commits or rolls back. After execution it logs a
 * per-table summary, clears the trace and increments batchSequence. Flush drops the validated
 * texts, the writer's pending commands and the trace. Without a writer, adds do nothing and the
 * getters return 0, null or an empty array.
 */
using System;
using System.Data;
using System.Diagnostics;

namespace QueryRewriting {
/// <summary>
/// 接続のバッチ書き込み先へコマンドを渡し、実行結果をトレースする。
/// </summary>
internal class BatchingCommand : IBatchWriter {
    /// <summary>
    ///	接続のバッチ書き込み先。
    /// </summary>
    private IBatchWriter batchWriter;
    /// <summary>
    ///	接続オブジェクト。
    /// </summary>
    private Connection connection;
    /// <summary>
    ///	検証済みのコマンド文字列。
    /// </summary>
    private PropertyDictionary<string, string> validatedCommands;
    /// <summary>
    ///	バッチ実行中に自動コミットを無効にするかどうか。
    /// </summary>
    private bool disableAutoCommit;
    /// <summary>
    ///	ログ出力先。
    /// </summary>
    private IOutputSink logSink;

    /// <summary>
    /// Starts at 1 and is incremented in GetCounts' finally block after every execution, successful
    /// or failed. ValidateOnce passes the current value to the validator.
    /// </summary>
    internal int batchSequence = 1;

    //
    // バッチ情報 for トレース。
    //

    /// <summary>
    ///	トレースレベル。
    /// </summary>
    private int traceLevel;

    /// <summary>
    ///	操作ごとのバッチトレース情報。
    /// </summary>
    private PropertyDictionary<ChangeOperation, ResultList<PendingBatchEntry>> batchTrace = new PropertyDictionary<ChangeOperation, ResultList<PendingBatchEntry>>();

    /// <summary>
    ///	Constructor.
    /// </summary>
    public BatchingCommand(Connection connection) : base() {
        this.connection = connection;
        validatedCommands = new PropertyDictionary<string, string>();

        // A lookup failure is swallowed so construction still succeeds. batchWriter then stays
        // null, and every method takes its no-writer path.
        try {
            batchWriter = FindBatchWriter(connection);
        }
        catch (System.Exception) { }

        // The DisableAutoCommitInBatch setting is read with the option of the same key as its
        // fallback, and that option falls back to true.
        disableAutoCommit = this.connection.GetSettingBool("DisableAutoCommitInBatch", this.connection.GetBoolOptionOr(OptionKey.DisableAutoCommitInBatch, /* defaultValue */ true));

        // Trace Setting.
        this.traceLevel = this.connection.GetVerbosity();
        // The client identity object serves as the log target. Every trace path checks it for null
        // before writing.
        this.logSink = this.connection.GetClientIdentity();
        // Trace entries are only recorded at level 2 or above, so a fresh map is made here. At
        // lower levels the empty map from the field initializer is never filled.
        if (this.logSink != null && this.traceLevel >= 2) {
            this.batchTrace = new PropertyDictionary<ChangeOperation, ResultList<PendingBatchEntry>>();
        }

    }

    /// <summary>
    ///	バッチトレース情報を生成して格納する。
    /// </summary>
    private void RecordBatchTrace(ICommandText command) {
        // Called right after the writer accepted the command, so the writer's status minus one is
        // the new command's zero-based index. For example, a status of 3 after the third add gives
        // index 2. LogBatchTrace later uses that index to read the command's count and error.
        int current = this.batchWriter.GetStatus() - 1;
        // The table name may be null. LogBatchTrace then groups the entry under "UNKNOWN TABLE".
        SelectQuery tableName = command.c() == null ? null : command.c().Tv();

        // Entries are grouped by the command's operation value, and each group's list is created
        // on first use.
        if (!this.batchTrace.ContainsKey(command.Y())) {
            this.batchTrace.W(command.Y(), new ResultList<PendingBatchEntry>());
        }
        this.batchTrace.Y(command.Y()).Add(new PendingBatchEntry(current, tableName));
    }
    /// <summary>
    ///	バッチトレース情報をテーブルごとにログ出力する。
    /// </summary>
    private void LogBatchTrace() {
        Cursor en;
        int total;
        int error;
        int affected;

        en = StringUtil2.NN<ChangeOperation, ResultList<PendingBatchEntry>>(this.batchTrace);
        while (en.xi()) {
            ChangeOperation sessionId;
            sessionId = (ChangeOperation)en.xC();

            ResultList<PendingBatchEntry> entries = this.batchTrace.Y(sessionId);

            bool[] checkUsed;
            // checkUsed marks entries already counted into a table group. This way each entry
            // enters exactly one summary, even though the inner loop rescans from i.
            checkUsed = new bool[entries.ra()];

            string sessionIdStr = sessionId.ToString();
            // For each unused entry i, the inner loop gathers it and every later entry whose
            // rendered table name is equal. For example, tables A, B, A give two summaries: A with
            // entries 0 and 2, and B with entry 1.
            for (int i = 0; i < entries.ra(); ++i) {
                if (checkUsed[i]) {
                    continue;
                }

                total = 0;
                error = 0;
                affected = 0;

                PendingBatchEntry entry;
                entry = entries.LB(i);
                // iStr is just describing for log output.
                string iStr;
                // A null table name is compared as the text "UNKNOWN TABLE", so all unnamed
                // commands of one operation share a group.
                iStr = (entry.tableName == null) ? "UNKNOWN TABLE" : entry.tableName.Render();

                for (int j = i; j < entries.ra(); ++j) {
                    if (checkUsed[j]) {
                        continue;
                    }

                    PendingBatchEntry jEntry;
                    jEntry = entries.LB(j);

                    string jStr;
                    jStr = (jEntry.tableName == null) ? "UNKNOWN TABLE" : jEntry.tableName.Render();
                    if (!jStr.Equals(iStr)) {
                        continue;
                    }

                    checkUsed[j] = true;
                    ++total;

                    // Affected rows and failures are read from the writer by each entry's recorded
                    // index. Each failure is also logged on its own at level 1 before the group
                    // summary.
                    affected = affected + GetCount(jEntry.commandIndex);
                    if (GetError(jEntry.commandIndex) != null) {
                        connection.GetClientIdentity().Log(1, LogCategory.SqlBulk, "Executing batch failed. Error: " + StringUtil2.xq(GetError(jEntry.commandIndex)), new object[0]);
                        ++error;
                    }
                }

                string message;
                message = LogMessages.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[5] { sessionIdStr, iStr, total, affected, error });

                // One summary line per operation and table is logged at level 2, after all of that
                // group's entries are counted.
                connection.LogMessage(2, LogCategory.SqlBulk, message, new object[0]);
            }
        }
    }
    /// <summary>
    ///	指定されたバッチ操作の影響を受けた行数を返す。
    /// </summary>
    public int GetCount(int index) {
        // With no writer this returns 0, and GetError returns null, so a summary can still be
        // produced.
        if (this.batchWriter != null) {
            return this.batchWriter.GetCount(index);
        }
        return 0;
    }
    /// <summary>
    ///	指定されたバッチ操作のエラーを返す。
    /// </summary>
    public System.Exception GetError(int index) {
        if (this.batchWriter != null) {
            return this.batchWriter.GetError(index);
        }
        return null;
    }

    /// <summary>
    ///	登録されたバッチ操作の数を返す。
    /// </summary>
    public int GetStatus() {
        return this.batchWriter == null ? 0 : this.batchWriter.GetStatus();
    }

    /// <summary>
    /// The name and value are handed to the writer only when one exists; otherwise the call is
    /// ignored.
    /// </summary>
    public void SetStatus(string name, string value) {
        if (this.batchWriter != null) {
            this.batchWriter.SetStatus(name, value);
        }
    }

    /// <summary>
    ///	バッチにコマンドを追加する。
    /// </summary>
    public void WriteBatch(CacheRequest request, ICommandText command) {
        if (batchWriter != null) {
            // Validation runs before the writer sees the command. If validation throws, the
            // command is neither queued nor traced.
            this.ValidateOnce(command);

            if (this.logSink != null && this.traceLevel >= 4) {
                TextBuilder entry;
                entry = new TextBuilder();
                entry.Md("Executing general addbatch operation.");
                // The log shows the string form of the command's c() result when present, and the
                // raw text from k() otherwise.
                string queryeStr = command.c() == null ? command.k() : command.c().ToString();
                entry.Md(" Query:");
                entry.Md(queryeStr);
                entry.Md(".");
                connection.GetClientIdentity().Log(4, LogCategory.SqlBulk, entry.ToString(), new object[0]);
            }

            this.batchWriter.WriteBatch(request, command);

            if (this.logSink != null && this.traceLevel >= 2) {
                // Recording must follow the writer call, because RecordBatchTrace derives the
                // index from the writer's updated status.
                this.RecordBatchTrace(command);
            }
        }
    }

    /// <summary>
    ///	バッチにパラメータ付きのコマンドを追加する。
    /// </summary>
    public void WriteBatchWithOptions(CacheRequest request, ICommandText command, BindParameterList takesParams) {
        if (batchWriter != null) {
            this.ValidateOnce(command);

            if (this.logSink != null && this.traceLevel >= 4) {
                TextBuilder entry;
                entry = new TextBuilder();
                entry.Md("Executing general addbatch operation.");
                string queryeStr = command.c() == null ? command.k() : command.c().ToString();
                entry.Md(" Query:");
                entry.Md(queryeStr);
                entry.Md(".");
                connection.GetClientIdentity().Log(4, LogCategory.SqlBulk, entry.ToString(), new object[0]);
            }

            this.batchWriter.WriteBatchWithOptions(request, command, takesParams);

            // Both steps need a log sink: the parameter listing is written at level 4, and the
            // trace entry is recorded at level 2.
            if (this.logSink != null) {
                if (this.traceLevel >= 4) {
                    TextBuilder entry;
                    entry = new TextBuilder();
                    entry.Md("Inserted data. Parameters:");
                    for (int index = 0; index < takesParams.l(); ++index) {
                        if (index != 0) {
                            entry.Md(",");
                        }

                        BindParameter parameter;
                        parameter = takesParams.t(index);

                        object oVal;
                        oVal = parameter.GetValue();

                        // Parameters are joined with commas and closed by a period. A null value
                        // prints as [null], the ArgumentBinder.ecz marker prints as EXPLICIT_NULL,
                        // and any other value uses the parameter's invariant formatting.
                        if (oVal == null) {
                            entry.Md("[null]");
                        }
                        else if (object.ReferenceEquals(oVal, ArgumentBinder.ecz)) {
                            entry.Md("EXPLICIT_NULL");
                        }
                        else {
                            entry.Md(parameter.FormatInvariant());
                        }
                    }
                    entry.Md(".");
                    connection.GetClientIdentity().Log(4, LogCategory.SqlBulk, entry.ToString(), new object[0]);
                }

                if (this.traceLevel >= 2) {
                    this.RecordBatchTrace(command);
                }
            }
        }
    }

    public void Flush() {
        // Clearing the validated set means each command text is validated again in the next batch.
        validatedCommands.Clear();
        if (batchWriter != null) {
            batchWriter.Flush();
        }
        if (this.batchTrace != null) {
            this.batchTrace.Clear();
        }
    }

    public int[] GetCounts() {
        // localAutoCommit is true only when this call switched auto-commit off. It then decides
        // the commit, the rollback and the restore in finally.
        bool localAutoCommit = false;
        try {
            // A failure while switching is only logged at level 2. Execution continues with
            // localAutoCommit still false, so no commit or restore follows.
            if (this.disableAutoCommit && this.IsTransactionActive()) {
                localAutoCommit = this.SetAutoCommit(false);
            }
        }
        catch (System.Exception x) {
            connection.LogMessage(2, LogCategory.SqlBulk, x.Message, new object[0]);
        }

        try {
            // Without a writer the result is an empty array and nothing is committed.
            int[] counts = new int[0];
            if (batchWriter != null) {
                counts = batchWriter.GetCounts();
                // The commit happens only after the writer has returned its counts, so a failing
                // execution is never committed.
                if (localAutoCommit) {
                    connection.CommitTransaction();
                }
            }
            if (this.logSink != null && this.traceLevel >= 2) {
                // This must run before finally clears batchTrace, because the summary reads those
                // entries and their indexes.
                this.LogBatchTrace();
            }
            return counts;
        }
        catch (System.Exception x) {

            try {
                if (localAutoCommit) {
                    // A rollback failure is logged at level 1 and swallowed. The original
                    // exception is then converted and rethrown.
                    connection.RollbackTransaction();
                }
            }
            catch (System.Exception e) {
                if (this.logSink != null) {
                    this.logSink.Log(1, LogCategory.SqlBulk, e.Message, new object[0]);
                }
            }

            throw ExceptionConverter.ConvertWithContext(x, ErrorCode.GeneralError);
        }
        finally {
            // Clear batch trace.
            if (this.batchTrace != null) {
                // The trace is cleared on success and failure alike, so entries never carry into
                // the next batch.
                this.batchTrace.Clear();
            }
            // TO COUNTUP NEXT BATCH.
            ++batchSequence;

            if (localAutoCommit) {
                // Auto-commit is restored only when this call turned it off.
                this.SetAutoCommit(true);
            }
        }
    }

    /// <summary>
    ///	コマンド文字列ごとに一度だけ検証する。
    /// </summary>
    private void ValidateOnce(ICommandText command) {
        // Commands with a null text are never validated. The set is keyed by command text, so
        // repeated texts are validated once until Flush; the stored value is only a marker.
        if (command != null && command.k() != null) {
            if (!validatedCommands.ContainsKey(command.k())) {
                QueryValidator2.ExecuteQuery(command, connection, batchSequence);
                validatedCommands.W(command.k(), "true");
            }
        }
    }

    ///	接続のソースをたどってバッチ書き込み先を探す。
    private static IBatchWriter FindBatchWriter(Connection connection) {
        // Starting from the connection handle, the loop follows Clone results until a source
        // implementing IBatchWriter appears. It returns null if the chain reaches null first.
        IQuerySource source = connection.GetConnectionHandle();
        while (source != null && !(source is IBatchWriter)) {
            source = source.Clone();
        }
        return (source != null) ? (IBatchWriter)source : null;
    }


    private bool IsTransactionActive() {
        bool active = connection.IsTransactionActive();
        return active;
    }


    private bool SetAutoCommit(bool enabled) {
        this.connection.SetAutoCommit(enabled);
        return true;
    }

}

/// <summary>
///	バッチトレース情報
/// </summary>
internal sealed class PendingBatchEntry {
    /// <summary>
    /// tableName may be null. commandIndex is the zero-based position in the writer that GetCount
    /// and GetError are queried with.
    /// </summary>
    public readonly SelectQuery tableName;
    public readonly int commandIndex;

    internal PendingBatchEntry(int commandIndex, SelectQuery tableName) {
        this.commandIndex = commandIndex;
        this.tableName = tableName;
    }
}
}
