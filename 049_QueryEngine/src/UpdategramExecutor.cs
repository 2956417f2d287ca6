/*
 * Runs the sync blocks read from the statement's event table and returns the total affected count.
 * A block with one command is rendered with FormulaPrinter and executed at once. A block with
 * several commands adds each one to a batch created on first use from j.xE and kept for the rest
 * of the run. Each command's parameters are converted into epo before use. Errors from all blocks
 * are collected as Sync[n] lines and, if any exist at the end, thrown together instead of
 * returning a count.
 */
using System;

namespace QueryEngine
{
    internal sealed class UpdategramExecutor : StatementBase
    {
        protected internal override void Initialize()
        {
        }
        protected internal override DbConnection2 TransformResult(DbConnection2 result)
        {
            return result;
        }
        protected internal override DbConnection2 Execute()
        {
            BatchBase batch = null;
            FiF eventTable = this.F.ce();
            SyncScriptReader reader = new SyncScriptReader(eventTable.M());
            TextBuilder errors = new TextBuilder();
            int blockNumber = 1;
            SyncBlock[] blocks = reader.ReadBlocks();
            // More than one block is allowed only when IsMultipleSyncsEnabled returns true, which
            // is its result when the setting is absent.
            bool flag = blocks.Length <= 1 || this.IsMultipleSyncsEnabled();
            if (!flag)
            {
                throw ErrorFactory.q("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", new object[0]);
            }
            // Running total. For example, a single-command block reporting 3 through Hm, then a
            // batch whose rw returns [1, 1] with Pr null at each index, gives 5.
            int affected = 0;
            DataValueConverter converter = this.j.KT();
            for (int i = 0; i < blocks.Length; i++)
            {
                SyncBlock block = blocks[i];
                try
                {
                    // Exactly one command runs through ExecuteQuery right away. Zero or several
                    // commands take the batch branch, where zero commands add nothing.
                    flag = (block.GetCount() == 1);
                    if (flag)
                    {
                        SyncCommand command = block.GetCommand(0);
                        FormulaPrinter printer = FormulaPrinter.M(this.k().k());
                        string sql = command.Render(printer);
                        TypedList<NameValueEntry> parameters = command.parameters;
                        // Cleared first so values from the previous command do not carry into this
                        // one.
                        this.epo.Clear();
                        Cursor2<NameValueEntry> cursor = parameters.CreateEnumerator();
                        try
                        {
                            while (cursor.MoveNext())
                            {
                                NameValueEntry entry = cursor.Current;
                                int typeCode = SchemaHelper.GetTypeCode(entry.DataType);
                                object value = converter.ConvertValue(entry.Value, typeCode, 0);
                                this.epo.Add(new DataValue(entry.Name, value));
                            }
                        }
                        finally
                        {
                            flag = (cursor != null);
                            if (flag)
                            {
                                cursor.Dispose();
                            }
                        }
                        DbConnection2 result = null;
                        try
                        {
                            result = this.ExecuteQuery(sql, this.epo);
                            // Only positive counts are added, so a negative Hm value does not
                            // reduce the total.
                            flag = (result.Hm() > 0);
                            if (flag)
                            {
                                affected += result.Hm();
                            }
                        }
                        finally
                        {
                            flag = (result != null);
                            if (flag)
                            {
                                // Called in finally so the result is released even if Hm throws.
                                result.HH();
                            }
                        }
                    }
                    else
                    {
                        for (int n = 0; n < block.GetCount(); n++)
                        {
                            string text = block.GetCommand(n).BuildSql();
                            SqlText statement = SqlText.g(text);
                            flag = (batch == null);
                            if (flag)
                            {
                                // Created once, from the first batched statement, and reused by
                                // every later block.
                                batch = this.j.xE(statement.B());
                            }
                            TypedList<NameValueEntry> parameters = block.GetCommand(n).parameters;
                            this.epo.Clear();
                            Cursor2<NameValueEntry> cursor = parameters.CreateEnumerator();
                            try
                            {
                                while (cursor.MoveNext())
                                {
                                    NameValueEntry entry = cursor.Current;
                                    int typeCode = SchemaHelper.GetTypeCode(entry.DataType);
                                    object value = converter.ConvertValue(entry.Value, typeCode, 0);
                                    this.epo.Add(new DataValue(entry.Name, value));
                                }
                            }
                            finally
                            {
                                flag = (cursor != null);
                                if (flag)
                                {
                                    cursor.Dispose();
                                }
                            }
                            batch.VT(statement, this.epo);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is recorded with the block's 1-based number, and the loop
                    // moves on, so one failing block does not stop the rest.
                    flag = (errors.k() > 0);
                    if (flag)
                    {
                        errors.NV(Environment.NewLine);
                    }
                    object[] parts = new object[4];
                    parts[0] = "Sync[";
                    parts[1] = blockNumber;
                    parts[2] = "]: ";
                    parts[3] = StringUtil.vb(ex);
                    errors.NV(string.Concat(parts));
                }
                // Once a batch exists, this check runs after every block. It adds counts[n] for
                // each index whose Pr(n) is null and records an error line for the others.
                flag = (batch != null);
                if (flag)
                {
                    int[] counts = batch.rw();
                    flag = (counts != null);
                    if (flag)
                    {
                        for (int n = 0; n < counts.Length; n++)
                        {
                            Exception exception = batch.Pr(n);
                            flag = (exception == null);
                            if (flag)
                            {
                                affected += counts[n];
                            }
                            else
                            {
                                flag = (errors.k() > 0);
                                if (flag)
                                {
                                    errors.NV(Environment.NewLine);
                                }
                                object[] parts = new object[4];
                                parts[0] = "Sync[";
                                parts[1] = blockNumber;
                                parts[2] = "]: ";
                                parts[3] = StringUtil.vb(exception);
                                errors.NV(string.Concat(parts));
                            }
                        }
                    }
                }
                // Incremented on every pass, including failed ones, so it equals i + 1.
                blockNumber++;
            }
            flag = (errors.k() > 0);
            // Any recorded error discards the accumulated count: all lines are thrown in one
            // ExecutionException, separated by newlines.
            if (flag)
            {
                string category = "ExecutionException";
                string format = "Updategrams error: {0}";
                object[] args = new object[1];
                args[0] = errors.ToString();
                throw ErrorFactory.q(category, format, args);
            }
            return new ResultSetBuilder(this.j, null).ApplyLimit(affected).GetResultSet();
        }
        /// <summary>
        /// Builds a command through CommandFactory.VV with j, 1 and the rendered SQL, then passes
        /// values to oF.
        /// </summary>
        private DbConnection2 ExecuteQuery(string sql, DataValueCollection values)
        {
            return new CommandFactory().VV(this.j, 1, sql).oF(values);
        }
        /// <summary>
        /// An absent or empty enablemultiplesyncs value yields true. Otherwise the text goes to
        /// StringUtil.QX with false as its second argument.
        /// </summary>
        private bool IsMultipleSyncsEnabled()
        {
            string text = this.j.Hb("enablemultiplesyncs");
            bool result = true;
            bool flag = text != null && text.Length > 0;
            if (flag)
            {
                result = StringUtil.QX(text, false);
            }
            return result;
        }
    }
}
