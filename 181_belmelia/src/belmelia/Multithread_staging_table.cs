/*
 * Loads rows from a source into a database table through three loaders that share the base class
 * MI. MO, and MT which changes only its merge step, first build a staging table from either source
 * metadata or the destination table. They load rows into it, merge them into the target only when
 * at least one row was loaded, and then try to drop the staging table even if a step failed. MB
 * and Mr load straight into the target, with Mr optionally going through the helper returned by
 * h.TU. Each loader holds the lock object from h.M() while it works and wraps each database step
 * in the same Sv.h / Sv.c / Sv.b / Sv.A bracket.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;

namespace belmelia
{
    /// <summary>
    /// Staging-table loader. d drives the whole sequence, fC renders the statement text, and JT and
    /// JQ handle batches and rows. UseTransactionForMerge and MergeStagingTable are the two hooks a
    /// subclass such as MT overrides to change how staged rows reach the target.
    /// </summary>
    internal class MO : MI
    {
        public MO(MU owner, OB logger, int index) : base(owner, logger, index)
        {
        }

        /// <summary>
        /// Returns the vBH produced by X for the staging load, or a new empty vBH when none was
        /// produced. Its i field is the loaded row count, and that count decides whether the merge
        /// runs. Any exception is logged and rethrown, and the finally block still drops the
        /// staging table and disposes the command.
        /// </summary>
        public override vBH d(We source, HzG table, vvU[] columns, int[] ordinals, JN options)
        {
            vBH result = null;
            DbCommand command = null;
            HzG stagingTable = null;
            object syncRoot;
            string suffix;
            string stagingName;
            vvU[] sourceColumns;
            bool endTransaction;
            DataTable dataTable;
            JN batchOptions;
            bool mergeInTransaction;
            bool lockTaken;

            try
            {
                if (bbf != null)
                {
                    bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", table.h('[', ']'));
                }

                // Every step up to the merge runs under the lock from h.M(). Monitor.Enter sets
                // lockTaken only once the lock is held, so the finally releases only a lock this
                // call owns.
                syncRoot = h.M();
                lockTaken = false;

                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);

                    suffix = options.bfw;

                    // When rH.Le reports true for the configured suffix, the fixed default suffix
                    // is used instead.
                    if (rH.Le(suffix))
                    {
                        suffix = "evdefen_d_temp";
                    }

                    if (rH.Le(table.j()))
                    {
                        stagingName = table.M() + "_" + suffix;
                    }
                    else
                    {
                        stagingName = table.j() + "_" + table.M() + "_" + suffix;
                    }

                    // The staging name is built from the target's name, an optional prefix and the
                    // suffix. For table "Orders" with prefix "dbo" and the default suffix, the
                    // name is "dbo_Orders_evdefen_d_temp".
                    stagingTable = HzG.k(table.s(), table.j(), stagingName).q();
                    // From this assignment on, the outer finally tries to drop whatever
                    // stagingTable holds whenever it is not null, even if a later step throws.
                    stagingTable = h.JU(stagingTable, true);

                    // options.F chooses how the staging table is shaped. When it is set, the
                    // columns come from the source's own metadata and RecreateStagingTable builds
                    // the table. Otherwise h.y derives the table from the destination, and the
                    // caller's columns and ordinals are used.
                    if (options.F)
                    {
                        // sourceColumns replaces the caller's columns in this branch, so the
                        // ordinals passed in are not used; CreateIdentityOrdinals maps each source
                        // column to its own position instead.
                        sourceColumns = Sv.h(source.IK(), h);
                        endTransaction = true;

                        // Each database step sits in the same bracket: Sv.h before the work, Sv.c
                        // after it succeeds, Sv.b with the exception before it is rethrown, and
                        // Sv.A in every case. The second argument is true for the table-creation
                        // and drop steps and false for the row load.
                        try
                        {
                            Sv.h(h, true, options.m, bbf);
                            stagingTable = RecreateStagingTable(stagingTable, sourceColumns, options);
                            Sv.c(h, true, options.m, bbf);
                        }
                        catch (Exception ex)
                        {
                            Sv.b(h, true, options.m, bbf, ex);
                            throw;
                        }
                        finally
                        {
                            Sv.A(h, endTransaction);
                        }

                        if (bbf != null)
                        {
                            bbf.S(MU.ayu, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "The temporary table {0} was created by source metadata. ", stagingTable.h('[', ']'));
                        }

                        command = P(stagingTable, sourceColumns, CreateIdentityOrdinals(sourceColumns), out dataTable, options);
                        batchOptions = options.n();

                        // A negative u in the batch options is replaced by g times 500; for
                        // example g = 4 gives u = 2000.
                        if (batchOptions.u < 0)
                        {
                            batchOptions.u = batchOptions.g * 500;
                        }

                        // bbg is stored on the instance because JT reads it: when h.TU returns an
                        // object, JT sends batches through it instead of base.JT. Before loading
                        // starts, it is pointed at the staging table and given the column list.
                        bbg = h.TU(options);

                        if (bbg != null)
                        {
                            bbg.ax(stagingTable);
                            bbg.aH(sourceColumns);

                            if (bbf != null)
                            {
                                bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", bbg.Ud());
                            }
                        }

                        endTransaction = true;

                        try
                        {
                            Sv.h(h, false, options.m, bbf);

                            try
                            {
                                // h.Ja and h.JI are paired around X on the staging table, and the
                                // finally makes JI run even when X throws.
                                h.Ja(stagingTable, options);
                                // CreateIdentityOrdinals is called again here, producing a fresh
                                // array with the same contents as the one passed to P.
                                result = X(command, dataTable, source, sourceColumns, CreateIdentityOrdinals(sourceColumns), batchOptions);
                            }
                            finally
                            {
                                h.JI(stagingTable, options);
                            }

                            Sv.c(h, false, options.m, bbf);
                        }
                        catch (Exception ex)
                        {
                            Sv.b(h, false, options.m, bbf, ex);
                            throw;
                        }
                        finally
                        {
                            Sv.A(h, endTransaction);
                        }
                    }
                    else
                    {
                        endTransaction = true;

                        try
                        {
                            Sv.h(h, true, options.m, bbf);
                            // h.y derives the staging table from the destination table, and its
                            // result replaces stagingTable, so later steps and the final drop use
                            // what it returns.
                            stagingTable = h.y(table, stagingTable, true, options);
                            Sv.c(h, true, options.m, bbf);
                        }
                        catch (Exception ex)
                        {
                            Sv.b(h, true, options.m, bbf, ex);
                            throw;
                        }
                        finally
                        {
                            Sv.A(h, endTransaction);
                        }

                        if (bbf != null)
                        {
                            bbf.S(MU.ayu, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "The temporary table {0} was created by destination metadata. ", stagingTable.h('[', ']'));
                        }

                        command = P(stagingTable, columns, ordinals, out dataTable, options);
                        batchOptions = options.n();

                        if (batchOptions.u < 0)
                        {
                            batchOptions.u = batchOptions.g * 500;
                        }

                        bbg = h.TU(options);

                        if (bbg != null)
                        {
                            bbg.ax(stagingTable);
                            // Sv.w receives the caller's columns and ordinals here, whereas the
                            // other branch passes sourceColumns directly.
                            bbg.aH(Sv.w(columns, ordinals));

                            if (bbf != null)
                            {
                                bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", bbg.Ud());
                            }
                        }

                        endTransaction = true;

                        try
                        {
                            Sv.h(h, false, options.m, bbf);

                            try
                            {
                                h.Ja(stagingTable, options);
                                result = X(command, dataTable, source, columns, ordinals, batchOptions);
                            }
                            finally
                            {
                                h.JI(stagingTable, options);
                            }

                            Sv.c(h, false, options.m, bbf);
                        }
                        catch (Exception ex)
                        {
                            Sv.b(h, false, options.m, bbf, ex);
                            throw;
                        }
                        finally
                        {
                            Sv.A(h, endTransaction);
                        }
                    }

                    if (bbf != null)
                    {
                        bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", result == null ? "0" : result.i + "", stagingTable.h('[', ']'));
                    }

                    // The merge is skipped when X produced no result or reported zero rows, so
                    // MergeStagingTable is not called for an empty load.
                    if (result != null && result.i > 0)
                    {
                        // UseTransactionForMerge supplies the bracket's second argument for the
                        // merge step: MO passes false and MT passes true.
                        mergeInTransaction = UseTransactionForMerge(options);
                        endTransaction = true;

                        try
                        {
                            Sv.h(h, mergeInTransaction, options.m, bbf);
                            MergeStagingTable(stagingTable, table, options);
                            Sv.c(h, mergeInTransaction, options.m, bbf);
                        }
                        catch (Exception ex)
                        {
                            Sv.b(h, mergeInTransaction, options.m, bbf, ex);
                            throw;
                        }
                        finally
                        {
                            Sv.A(h, endTransaction);
                        }

                        if (bbf != null)
                        {
                            bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "Merge rows from table {0} to {1}", stagingTable.h('[', ']'), table.h('[', ']'));
                        }
                    }
                    else if (bbf != null)
                    {
                        bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "No changes found in source table. Skip merging rows.");
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }

                // This log runs after the lock is released and reuses the staging load count, so
                // it reports rows staged rather than a count from the merge.
                if (bbf != null)
                {
                    bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "{0} row(s) is inserted/updated into the table {1}.", result == null ? "0" : result.i + "", table.h('[', ']'));
                }
            }
            catch (Exception ex)
            {
                // The failure is logged using rH.sF's rendering of the exception and rethrown
                // unchanged, and the finally below still runs its cleanup.
                if (bbf != null)
                {
                    bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "Unable to transfer rows. " + rH.sF(ex));
                }

                throw;
            }
            finally
            {
                // The drop takes the lock again because the lock taken above was already released.
                // A failed drop is logged and swallowed by the inner catch. That way it never
                // replaces an exception already propagating from the load or merge, and never
                // fails a run that otherwise succeeded.
                if (stagingTable != null)
                {
                    lock (h.M())
                    try
                    {
                        endTransaction = true;

                        try
                        {
                            Sv.h(h, true, options.m, bbf);
                            Sv.F((rY)h, stagingTable);
                            Sv.c(h, true, options.m, bbf);
                        }
                        catch (Exception ex)
                        {
                            Sv.b(h, true, options.m, bbf, ex);
                            throw;
                        }
                        finally
                        {
                            Sv.A(h, endTransaction);
                        }

                        if (bbf != null)
                        {
                            bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "The temporary table {0} is deleted.", stagingTable.h('[', ']'));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (bbf != null)
                        {
                            bbf.S(MU.ayu, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", stagingTable.h('[', ']'), rH.sF(ex));
                        }
                    }
                }

                // command is still null if P was never reached, and it is disposed only after the
                // staging drop has been attempted.
                if (command != null)
                {
                    command.Dispose();
                }
            }

            // Callers never get null: a run that produced no vBH yields a new default one.
            if (result == null)
            {
                result = new vBH();
            }

            return result;
        }

        protected internal override string fC(HzG table, vvU[] columns, int[] ordinals, JN options)
        {
            var assignments = new Hpd<HYY>();
            int index = 0;

            while (index < columns.Length)
            {
                if (ordinals[index] != -1)
                {
                    assignments.Add(new HGI(columns[ordinals[index]].w(), new vUM("@p" + (index + 1))));
                }

                index++;
            }

            var statement = new HGB((WI)null);
            statement.dW(table);
            statement.dT(assignments);
            var sql = h.Ty(statement);
            return sql;
        }

        /// <summary>
        /// When d has set bbg, the whole DataTable is handed to bbg under the given transaction.
        /// The returned count is the row count read before the table is emptied. The finally clears
        /// the rows even if the copy fails, so each call leaves the table empty. Without bbg,
        /// base.JT handles the batch.
        /// </summary>
        protected internal override vBH JT(DbDataAdapter adapter, DbTransaction transaction, DataTable table)
        {
            vBH counts, result;

            if (bbg != null)
            {
                try
                {
                    counts = new vBH();
                    bbg.aK(transaction);
                    bbg.az(table);
                    counts.i = table.Rows.Count;
                    result = counts;
                }
                finally
                {
                    table.Rows.Clear();
                }

                return result;
            }

            result = base.JT(adapter, transaction, table);
            return result;
        }

        /// <summary>
        /// The values are placed by position into the table's columns as a new row.
        /// </summary>
        protected internal override void JQ(DataTable table, object[] values)
        {
            table.Rows.Add(values);
        }

        /// <summary>
        /// Default merge flag: MO merges with false, and MT overrides this to return true.
        /// </summary>
        protected internal virtual bool UseTransactionForMerge(JN options)
        {
            bool useTransaction = false;
            return useTransaction;
        }

        /// <summary>
        /// options.R chooses whether h.fl or h.fy performs the merge as a single call; MT replaces
        /// this whole method.
        /// </summary>
        protected internal virtual void MergeStagingTable(HzG stagingTable, HzG table, JN options)
        {
            if (options.R)
            {
                h.fl(stagingTable, table, options);
            }
            else
            {
                h.fy(stagingTable, table, options);
            }
        }

        /// <summary>
        /// A drop failure is logged and swallowed, so creation is still attempted; the drop itself
        /// runs only when Sv.p returns true for the table. Creation uses the given columns and also
        /// passes h.Tm(false) when options.N is set. The same stagingTable object is returned.
        /// </summary>
        private HzG RecreateStagingTable(HzG stagingTable, vvU[] columns, JN options)
        {
            HzG created;

            try
            {
                if (Sv.p((rY)h, stagingTable))
                {
                    Sv.F((rY)h, stagingTable);
                }

                if (bbf != null)
                {
                    bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "The temporary table {0} was dropped.", stagingTable.h('[', ']'));
                }
            }
            catch (Exception)
            {
                if (bbf != null)
                {
                    bbf.S(MU.ayu, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "Unable to drop the temporary table {0}.", stagingTable.h('[', ']'));
                }
            }

            Sv.h((rG)h, stagingTable, columns, options.N ? h.Tm(false) : "", null, options);

            if (bbf != null)
            {
                bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Temporary Table Mode]"), "The temporary table {0} was created.", stagingTable.h('[', ']'));
            }

            created = stagingTable;
            return created;
        }

        /// <summary>
        /// Returns {0, 1, ..., n-1}, so each column maps to its own position; three columns give
        /// {0, 1, 2}, and no columns give an empty array.
        /// </summary>
        private int[] CreateIdentityOrdinals(vvU[] columns)
        {
            var ordinals = new int[columns.Length];
            int index = 0;

            while (index < columns.Length)
            {
                ordinals[index] = index;
                index++;
            }

            return ordinals;
        }
    }

    /// <summary>
    /// Staging loader that changes only the merge. It always merges with the bracket flag set to
    /// true, and it either picks a key column for key-based calls or runs calls that take no key
    /// column. Either way it makes one call or two calls in a fixed order.
    /// </summary>
    internal sealed class MT : MO
    {
        public MT(MU owner, OB logger, int index) : base(owner, logger, index)
        {
        }

        /// <summary>
        /// When options.bgb is set, the staging table's columns are read back. The key is the first
        /// column whose name rH.Dm matches against options.bgd and for which column.G() holds or
        /// options.c equals 1; if none matches, OW is thrown naming bgd. options.bgc then chooses
        /// h.H alone or h.v followed by h.Q. Without bgb, it chooses h.fy alone or h.j followed by
        /// h.o.
        /// </summary>
        protected internal override void MergeStagingTable(HzG stagingTable, HzG table, JN options)
        {
            if (options.bgb)
            {
                vvU[] stagingColumns = h.P(stagingTable.s(), stagingTable.j(), stagingTable.M(), null);
                string keyColumn = null;
                foreach (var column in stagingColumns)
                {
                    // With options.c equal to 1, any column may match by name; otherwise only
                    // columns whose G() is true are considered.
                    if ((column.G() || options.c == 1) && rH.Dm(column.w(), options.bgd))
                    {
                        keyColumn = column.w();
                        break;
                    }
                }

                if (keyColumn == null)
                {
                    throw new OW("[CDC Destination]", "Cannot find the column: " + options.bgd);
                }

                if (options.bgc)
                {
                    h.H(stagingTable, stagingColumns, keyColumn, table, options);
                }
                else
                {
                    h.v(stagingTable, stagingColumns, keyColumn, table, options);
                    h.Q(stagingTable, stagingColumns, keyColumn, table, options);
                }
            }
            else if (options.bgc)
            {
                h.fy(stagingTable, table, options);
            }
            else
            {
                h.j(stagingTable, table, options);
                h.o(stagingTable, table, options);
            }
        }

        /// <summary>
        /// Returning true makes the merge bracket run with true, so both calls of a two-step merge
        /// sit inside one Sv.h to Sv.c bracket.
        /// </summary>
        protected internal override bool UseTransactionForMerge(JN options)
        {
            return true;
        }
    }

    /// <summary>
    /// Direct loader with no staging table. Its P override builds the command and DataTable through
    /// h.l, fC returns null, and JQ hands each row to h.JN instead of adding it to table.Rows.
    /// </summary>
    internal sealed class MB : MI
    {
        public MB(MU owner, OB logger, int index) : base(owner, logger, index)
        {
        }

        /// <summary>
        /// Loads into the target itself under the h.M() lock, inside one bracket whose flag is
        /// false, with h.Ja and h.JI around X. Unlike MO, a negative u is replaced by 0 rather than
        /// a multiple of g, and this method sets up no bbg.
        /// </summary>
        public override vBH d(We source, HzG table, vvU[] columns, int[] ordinals, JN options)
        {
            vBH result = null;
            DbCommand command = null;
            object syncRoot;
            DataTable dataTable;
            JN batchOptions;
            bool endTransaction;
            bool lockTaken;

            try
            {
                syncRoot = h.M();
                lockTaken = false;

                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);

                    command = P(table, columns, ordinals, out dataTable, options);
                    batchOptions = options.n();

                    if (batchOptions.u < 0)
                    {
                        batchOptions.u = 0;
                    }

                    endTransaction = true;

                    try
                    {
                        Sv.h(h, false, options.m, bbf);

                        try
                        {
                            h.Ja(table, options);
                            result = X(command, dataTable, source, columns, ordinals, batchOptions);
                        }
                        finally
                        {
                            h.JI(table, options);
                        }

                        Sv.c(h, false, options.m, bbf);
                    }
                    catch (Exception ex)
                    {
                        Sv.b(h, false, options.m, bbf, ex);
                        throw;
                    }
                    finally
                    {
                        Sv.A(h, endTransaction);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }

            if (result == null)
            {
                result = new vBH();
            }

            return result;
        }

        /// <summary>
        /// Returns null; the command MB uses comes from h.l in P.
        /// </summary>
        protected internal override string fC(HzG table, vvU[] columns, int[] ordinals, JN options)
        {
            string sql;
            sql = null;
            return sql;
        }

        /// <summary>
        /// Logs at level 4 when bbf is set, then lets h.l build both the command and the DataTable
        /// it hands back through dataTable.
        /// </summary>
        protected internal override DbCommand P(HzG table, vvU[] columns, int[] ordinals, out DataTable dataTable, JN options)
        {
            DbCommand command;

            if (bbf != null)
            {
                bbf.S(4, TW.II.JO(h.Jl()), "Preparing upsert statement.");
            }

            command = h.l(table, columns, ordinals, out dataTable);
            return command;
        }

        protected internal override void JQ(DataTable table, object[] values)
        {
            h.JN(table, values);
        }
    }

    /// <summary>
    /// Direct loader into the target table. Its d follows MB's sequence plus MO's bbg setup, and
    /// its fC, JT and JQ behave as MO's do.
    /// </summary>
    internal sealed class Mr : MI
    {
        public Mr(MU owner, OB logger, int index) : base(owner, logger, index)
        {
        }

        /// <summary>
        /// As in MB.d, a negative u becomes 0. Here, though, bbg is refreshed from h.TU on every
        /// call and, when present, aimed at the target table with the columns from Sv.w, so JT
        /// sends batches through it.
        /// </summary>
        public override vBH d(We source, HzG table, vvU[] columns, int[] ordinals, JN options)
        {
            vBH result = null;
            DbCommand command = null;
            object syncRoot;
            DataTable dataTable;
            JN batchOptions;
            bool endTransaction;
            bool lockTaken;

            try
            {
                syncRoot = h.M();
                lockTaken = false;

                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);
                    command = P(table, columns, ordinals, out dataTable, options);
                    batchOptions = options.n();

                    if (batchOptions.u < 0)
                    {
                        batchOptions.u = 0;
                    }

                    bbg = h.TU(options);

                    if (bbg != null)
                    {
                        bbg.ax(table);
                        bbg.aH(Sv.w(columns, ordinals));

                        if (bbf != null)
                        {
                            bbf.S(MU.ayv, TW.H.JO(h.Jl()).Jy("[Insert Mode]"), "Use the BulkCopy mode to insert data to table {0}", bbg.Ud());
                        }
                    }

                    endTransaction = true;

                    try
                    {
                        Sv.h(h, false, options.m, bbf);

                        try
                        {
                            h.Ja(table, options);
                            result = X(command, dataTable, source, columns, ordinals, batchOptions);
                        }
                        finally
                        {
                            h.JI(table, options);
                        }

                        Sv.c(h, false, options.m, bbf);
                    }
                    catch (Exception ex)
                    {
                        Sv.b(h, false, options.m, bbf, ex);
                        throw;
                    }
                    finally
                    {
                        Sv.A(h, endTransaction);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }

            if (result == null)
            {
                result = new vBH();
            }

            return result;
        }

        protected internal override string fC(HzG table, vvU[] columns, int[] ordinals, JN options)
        {
            Hpd<HYY> assignments = new Hpd<HYY>();
            int index = 0;

            while (index < columns.Length)
            {
                if (ordinals[index] != -1)
                {
                    HGI item = new HGI(columns[ordinals[index]].w(), new vUM("@p" + (index + 1)));
                    assignments.Add(item);
                }

                index++;
            }

            HGB statement = new HGB((WI)null);
            statement.dW(table);
            statement.dT(assignments);
            string sql = h.Ty(statement);
            return sql;
        }

        /// <summary>
        /// Reads the row count before the finally empties the table, and a failed copy still leaves
        /// the table empty.
        /// </summary>
        protected internal override vBH JT(DbDataAdapter adapter, DbTransaction transaction, DataTable table)
        {
            vBH counts, result;

            if (bbg != null)
            {
                try
                {
                    counts = new vBH();
                    bbg.aK(transaction);
                    bbg.az(table);
                    counts.i = table.Rows.Count;
                    result = counts;
                }
                finally
                {
                    table.Rows.Clear();
                }

                return result;
            }

            result = base.JT(adapter, transaction, table);
            return result;
        }

        protected internal override void JQ(DataTable table, object[] values)
        {
            table.Rows.Add(values);
        }
    }
}
