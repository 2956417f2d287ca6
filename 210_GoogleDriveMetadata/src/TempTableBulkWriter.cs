/*
 * Loads rows into a staging table whose name is derived from the target, merges that table into
 * the target, and then drops it. TransferRows holds the lock object from s.hO() while it names,
 * creates, fills and merges the staging table, and it takes the lock again in its finally block to
 * drop the table. Filling is delegated to the inherited j; this class overrides BuildStatement,
 * UpdateTable and AddRow. When s.hS returns an object m, each UpdateTable call sends its rows to
 * m; otherwise the base adapter is used. MergeIntoTarget is virtual, and its version here calls
 * s.cv, optionally bracketed by s.vP and s.vO.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.VisualBasic.CompilerServices;

namespace GoogleDrive.Metadata
{
    internal class TempTableBulkWriter : BulkTransferBase
    {
        public TempTableBulkWriter(DatabaseSession session, TransferLogger logger, int mode) : base(session, logger, mode)
        {
        }

        /// <summary>
        /// The steps run in a fixed order: name the staging table, build and fill it, merge it,
        /// then drop it in finally whether or not an earlier step failed. Any failure is logged
        /// through dgm and rethrown. A failure while dropping is only logged, so it never replaces
        /// the original exception. A null result from j becomes an empty TransferResult.
        /// </summary>
        public override TransferResult TransferRows(ConnectionContext context, QualifiedName target, ColumnInfo[] columns, int[] mapping, TransferOptions options)
        {
            TransferResult result = null;
            DbCommand command = null;
            QualifiedName tempTable = null;
            try
            {
                if (dgm != null)
                {
                    dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[]
                    {
                        target.W('[', ']'),
                        "SQL ",
                        "Bulk  "
                    }, "SQL ", "Bulk  ");
                }

                // Entering with lockTaken lets the finally release the monitor only if it was
                // acquired. The lock covers everything up to and including the merge, but not the
                // final row-count log.
                object syncRoot = this.s.hO();
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    // When ConnectionStringUtil.BU(options.t) is true, the suffix is replaced by
                    // the literal "evdefen_d_temp".
                    string text = options.t;
                    if (ConnectionStringUtil.BU(text))
                    {
                        text = "evdefen_d_temp";
                    }
                    // The staging name joins its parts with underscores. When BU(target.A()) is
                    // true, the name is N() + "_" + suffix; otherwise it is A() + "_" + N() + "_"
                    // + suffix. For example, A() = "dbo", N() = "Files" and suffix "tmp" give
                    // "dbo_Files_tmp". The first two parts of the new QualifiedName come from m()
                    // and A() in both branches.
                    if (ConnectionStringUtil.BU(target.A()))
                    {
                        tempTable = new QualifiedName(target.m(), target.A(), target.N() + "_" + text);
                    }
                    else
                    {
                        string catalog = target.m();
                        string schema = target.A();
                        string[] array = new string[5];
                        array[0] = target.A();
                        array[1] = "_";
                        array[2] = target.N();
                        array[3] = "_";
                        array[4] = text;
                        tempTable = new QualifiedName(catalog, schema, string.Concat(array));
                    }
                    // The name is passed through s.C and reassigned. Because tempTable is non-null
                    // from here on, the finally block tries to drop it even if creation below
                    // fails.
                    tempTable = this.s.C(tempTable);
                    DataTable dataTable;
                    // When options.q is set, the staging table is built from the source columns
                    // context.BO() and filled with an identity mapping. Otherwise s.wL builds it
                    // from the target, and the caller's columns and mapping are used.
                    if (options.q)
                    {
                        // RecreateTempTable drops any existing table of this name first, so that
                        // table does not block creation.
                        tempTable = this.RecreateTempTable(tempTable, context.BO(), options.y);
                        if (dgm != null)
                        {
                            dgm.I(DatabaseSession.ded, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by source metadata. ", new string[]
                            {
                                tempTable.W('[', ']'),
                                "SQL ",
                                "Bulk  "
                            }, "SQL ", "Bulk  ");
                        }
                        // A fresh identity mapping is built here and again for j, so both keep
                        // every source column in its own position.
                        command = CreateCommand(tempTable, context.BO(), this.CreateIdentityMapping(context.BO()), out dataTable, options);
                        TransferOptions batchOptions = options.l();
                        // A negative eld becomes elc * 500 for the staging load; for example, elc
                        // = 4 gives 2000. BulkInsertWriter and UpsertWriter set it to 0 instead.
                        if (batchOptions.eld < 0)
                        {
                            batchOptions.eld = batchOptions.elc * 500;
                        }
                        // m is reassigned on every call from s.hS(options); when it is null,
                        // UpdateTable falls back to the base implementation.
                        m = this.s.hS(options);
                        if (m != null)
                        {
                            // m gets the staging table and the same source columns the table was
                            // created with.
                            m.BU(tempTable);
                            m.Bv(context.BO());
                            if (dgm != null)
                            {
                                dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[]
                                {
                                    m.BL(),
                                    "SQL ",
                                    "Bulk  "
                                }, "SQL ", "Bulk  ");
                            }
                        }
                        try
                        {
                            // s.ht runs in finally, so it follows s.hf on the staging table even
                            // when j throws.
                            this.s.hf(tempTable);
                            result = this.j(command, dataTable, context, context.BO(), this.CreateIdentityMapping(context.BO()), batchOptions);
                        }
                        finally
                        {
                            this.s.ht(tempTable);
                        }
                    }
                    else
                    {
                        // s.wL receives the target, the staging name, true and options. Its return
                        // value replaces tempTable, so the load, merge and drop all use that
                        // returned name.
                        tempTable = this.s.wL(target, tempTable, true, options);
                        if (dgm != null)
                        {
                            dgm.I(DatabaseSession.ded, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by destination metadata. ", new string[]
                            {
                                tempTable.W('[', ']'),
                                "SQL ",
                                "Bulk  "
                            }, "SQL ", "Bulk  ");
                        }
                        command = CreateCommand(tempTable, columns, mapping, out dataTable, options);
                        TransferOptions batchOptions = options.l();
                        if (batchOptions.eld < 0)
                        {
                            batchOptions.eld = batchOptions.elc * 500;
                        }
                        m = this.s.hS(options);
                        if (m != null)
                        {
                            m.BU(tempTable);
                            // m receives only the columns kept by the caller's mapping, matching
                            // what j is given below.
                            m.Bv(SqlCommandHelper.SelectColumns(columns, mapping));
                            if (dgm != null)
                            {
                                dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[]
                                {
                                    m.BL(),
                                    "SQL ",
                                    "Bulk  "
                                }, "SQL ", "Bulk  ");
                            }
                        }
                        try
                        {
                            this.s.hf(tempTable);
                            result = this.j(command, dataTable, context, columns, mapping, batchOptions);
                        }
                        finally
                        {
                            this.s.ht(tempTable);
                        }
                    }
                    // A null result is reported as 0 rows.
                    if (dgm != null)
                    {
                        dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[]
                        {
                            (result == null) ? "0" : Conversions.ToString(result.ela),
                            tempTable.W('[', ']'),
                            "SQL ",
                            "Bulk  "
                        }, "SQL ", "Bulk  ");
                    }
                    // The merge runs while the lock is still held, so filling and merging happen
                    // under one continuous lock.
                    this.MergeIntoTarget(tempTable, target, options);
                    if (dgm != null)
                    {
                        dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Merge rows from table {0} to {1}", new string[]
                        {
                            tempTable.W('[', ']'),
                            target.W('[', ']'),
                            "SQL ",
                            "Bulk  "
                        }, "SQL ", "Bulk  ");
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }

                // The count reported here is the staging load count from j; MergeIntoTarget
                // returns nothing, so merged rows are not counted separately.
                if (dgm != null)
                {
                    dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted/updated into the table {1}.", new string[]
                    {
                        (result == null) ? "0" : Conversions.ToString(result.ela),
                        target.W('[', ']'),
                        "SQL ",
                        "Bulk  "
                    }, "SQL ", "Bulk  ");
                }
            }
            catch (Exception ex)
            {
                if (dgm != null)
                {
                    dgm.ww(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[SQL |Bulk  ] [Temporary Table Mode] ", "Unable to transfer rows. " + ConnectionStringUtil.nL(ex), "SQL ", "Bulk  ");
                }
                // Rethrowing with throw; keeps the original stack trace, and the finally still
                // drops the staging table and disposes the command.
                throw;
            }
            finally
            {
                if (tempTable != null)
                {
                    // The lock is taken again because it was released after the merge. This also
                    // runs after a failure, when the first lock has already been left.
                    lock (this.s.hO())
                    try
                    {
                        SqlCommandHelper.DropTable(this.s, tempTable);
                        if (dgm != null)
                        {
                            dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[]
                            {
                                tempTable.W('[', ']'),
                                "SQL ",
                                "Bulk  "
                            }, "SQL ", "Bulk  ");
                        }
                    }
                    catch (Exception ex2)
                    {
                        if (dgm != null)
                        {
                            dgm.I(DatabaseSession.ded, "[" + this.s.hw() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[]
                            {
                                tempTable.W('[', ']'),
                                ConnectionStringUtil.nL(ex2),
                                "SQL ",
                                "Bulk  "
                            }, "SQL ", "Bulk  ");
                        }
                    }
                }
                // The command is disposed last, after the drop attempt.
                if (command != null)
                {
                    command.Dispose();
                }
            }
            if (result == null)
            {
                result = new TransferResult();
            }
            return result;
        }
        protected internal override string BuildStatement(QualifiedName table, ColumnInfo[] columns, int[] mapping, TransferOptions options)
        {
            ColumnCollection<BulkParameter> parameters = new ColumnCollection<BulkParameter>();
            for (int j = 0; j < columns.Length; j++)
            {
                if (mapping[j] != -1)
                {
                    parameters.Add(new IndexColumn(columns[mapping[j]].j(), new ParameterPlaceholder("@p" + Conversions.ToString(j + 1))));
                }
            }
            CreateIndexStatement statement = new CreateIndexStatement(null);
            statement.tw(table);
            statement.yO(parameters);
            return this.s.hJ(statement);
        }
        /// <summary>
        /// With m set, the rows go to m.Br(transaction) and then m.Bh(table), and ela is read
        /// before the finally clears them. Clearing happens even if m throws, so the DataTable is
        /// empty after every call.
        /// </summary>
        protected internal override TransferResult UpdateTable(DbDataAdapter adapter, DbTransaction transaction, DataTable table)
        {
            TransferResult result;
            if (m == null)
            {
                result = base.UpdateTable(adapter, transaction, table);
            }
            else
            {
                try
                {
                    TransferResult transferResult = new TransferResult();
                    m.Br(transaction);
                    m.Bh(table);
                    transferResult.ela = table.Rows.Count;
                    result = transferResult;
                }
                finally
                {
                    table.Rows.Clear();
                }
            }
            return result;
        }
        /// <summary>
        /// Values are appended in the DataTable's column order; an array longer than the column
        /// count makes Rows.Add throw.
        /// </summary>
        protected internal override void AddRow(DataTable table, object[] values)
        {
            table.Rows.Add(values);
        }
        /// <summary>
        /// With options.elh set, s.cv is bracketed by s.vP before it and s.vO after it. On any
        /// exception, s.va runs; if s.va itself fails, that failure is logged as a failed rollback
        /// and swallowed, and the original exception is rethrown. With elh clear, s.cv runs alone
        /// and its exceptions pass through unchanged.
        /// </summary>
        protected internal virtual void MergeIntoTarget(QualifiedName source, QualifiedName target, TransferOptions options)
        {
            bool flag = options.elh;
            if (flag)
            {
                this.s.vP();
            }

            try
            {
                this.s.cv(source, target);
                if (flag)
                {
                    this.s.vO();
                }
            }
            catch (Exception)
            {
                if (flag)
                {
                    try
                    {
                        this.s.va();
                    }
                    catch (Exception ex)
                    {
                        if (dgm != null)
                        {
                            dgm.ww(DatabaseSession.dec, "[" + this.s.hw() + "|Q-Id]\t[SQL |Bulk  ] ", "Unable to rollback transaction. Error: " + ConnectionStringUtil.nL(ex), "SQL ", "Bulk  ");
                        }
                    }
                }
                throw;
            }
        }
        /// <summary>
        /// Errors from TableExists or DropTable are logged and ignored, but a CreateTable failure
        /// propagates to TransferRows, whose finally then tries to drop the table. The method
        /// returns the same name it received.
        /// </summary>
        private QualifiedName RecreateTempTable(QualifiedName table, ColumnInfo[] columns, int option)
        {
            QualifiedName result;
            try
            {
                if (SqlCommandHelper.TableExists(this.s, table))
                {
                    SqlCommandHelper.DropTable(this.s, table);
                }
                if (dgm != null)
                {
                    dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[]
                    {
                        table.W('[', ']'),
                        "SQL ",
                        "Bulk  "
                    }, "SQL ", "Bulk  ");
                }
            }
            catch (Exception)
            {
                if (dgm != null)
                {
                    dgm.I(DatabaseSession.ded, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[]
                    {
                        table.W('[', ']'),
                        "SQL ",
                        "Bulk  "
                    }, "SQL ", "Bulk  ");
                }
            }
            // The table is created with exactly the columns given, which TransferRows supplies as
            // context.BO().
            SqlCommandHelper.CreateTable(this.s, table, columns, this.s.hL(false), null);
            if (dgm != null)
            {
                dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created.", new string[]
                {
                    table.W('[', ']'),
                    "SQL ",
                    "Bulk  "
                }, "SQL ", "Bulk  ");
            }
            result = table;
            return result;
        }
        /// <summary>
        /// Maps each position to itself, so every column stays in place. For example, 3 columns
        /// give [0, 1, 2], and zero columns give an empty array.
        /// </summary>
        private int[] CreateIdentityMapping(ColumnInfo[] columns)
        {
            int[] array = new int[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                array[i] = i;
            }
            return array;
        }
    }
}
