/*
 * Loads rows into a target through a staging table and then merges them in. Under the lock from
 * H.s(), S derives the staging name and recreates the staging table, either from source metadata
 * (options.w) or from destination metadata via H.G. It fills that table through N and, if any rows
 * were staged, calls tO to merge them into the target. The staging table is dropped in the outer
 * finally whether the load succeeded or failed, before the command is disposed and the lock
 * released. Subclasses change the merge through the virtual tO and the phase flag through OK, as
 * HH does.
 */
using System;
using System.Data;
using System.Data.Common;
using evdefen;
using evdefen.alfa;

namespace dds240O
{
    internal class Hj : HC
    {
        public Hj(HO owner, kX logger, int mode)
            : base(owner, logger, mode)
        {
        }

        /// <summary>
        /// Returns the gCO from the staging insert. Its v counts staged rows, not rows changed by
        /// the merge, and an empty gCO replaces null.
        /// </summary>
        public override gCO S(Xy source, gtt table, ggg[] columns, int[] indexes, UR options)
        {
            gCO result = null;
            DbCommand command = null;
            gtt tempTable = null;
            // syncRoot and lockTaken live at method scope because the lock is released in the
            // outermost finally, after the staging table is dropped.
            object syncRoot = null;
            bool lockTaken = false;
            try
            {
                try
                {
                    if (this.C != null)
                    {
                        this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", new object[]
                        {
                            table.n('[', ']')
                        });
                    }
                    syncRoot = H.s();
                    try
                    {
                        System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                        // The staging name is the target name plus a suffix, prefixed with the
                        // schema when one is set. For example, schema "s", table "t" and no suffix
                        // give "s_t_evdefen_d_temp". Two targets with the same name therefore
                        // share one staging table.
                        string suffix = options.Q;
                        if (jd.tP(suffix))
                        {
                            suffix = "evdefen_d_temp";
                        }
                        string tempName;
                        if (jd.tP(table.Y()))
                        {
                            tempName = table.m() + "_" + suffix;
                        }
                        else
                        {
                            tempName = table.Y() + "_" + table.m() + "_" + suffix;
                        }
                        tempTable = gtt.F(table.P(), table.Y(), tempName).d();
                        // H.tK may return a different gtt. The rest of the method, including the
                        // final drop, uses the returned one.
                        tempTable = H.tK(tempTable, true);
                        DataTable dataTable;
                        // options.w chooses the staging layout. One branch uses source metadata
                        // with an identity index map; the other uses the destination layout with
                        // the caller's columns and indexes.
                        if (options.w)
                        {
                            // The same sourceColumns array goes to RecreateTemporaryTable, c, X.Dp
                            // and N, so all four agree on column order.
                            ggg[] sourceColumns = md.Y(source.OV(), H);
                            try
                            {
                                md.Y(H, true, options.bdh, this.C);
                                tempTable = RecreateTemporaryTable(tempTable, sourceColumns, options);
                                md.d(H, true, options.bdh, this.C);
                            }
                            catch (Exception error)
                            {
                                md.i(H, true, options.bdh, this.C, error);
                                throw;
                            }
                            finally
                            {
                                md.Q(H, true);
                            }
                            if (this.C != null)
                            {
                                this.C.j(HO.axm, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "The temporary table {0} was created by source metadata. ", new object[]
                                {
                                    tempTable.n('[', ']')
                                });
                            }
                            // The identity map is used because sourceColumns is already in staging
                            // order. CreateIndexMap is called again for N and produces an equal
                            // array.
                            command = c(tempTable, sourceColumns, CreateIndexMap(sourceColumns), out dataTable, options);
                            UR insertOptions = options.g();
                            // A negative B becomes S * 500 on the object from options.g(); for
                            // example S = 4 gives 2000. A nonnegative B is kept, which differs
                            // from HB and HV, where a negative B becomes 0.
                            if (insertOptions.B < 0)
                            {
                                insertOptions.B = insertOptions.S * 500;
                            }
                            // As in HB, X is reassigned per call, and a null from H.Xr makes tX
                            // fall back to base.tX.
                            X = H.Xr(options);
                            if (X != null)
                            {
                                X.DH(tempTable);
                                X.Dp(sourceColumns);
                                if (this.C != null)
                                {
                                    this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", new object[]
                                    {
                                        X.Du()
                                    });
                                }
                            }
                            try
                            {
                                md.Y(H, false, options.bdh, this.C);
                                try
                                {
                                    H.tM(tempTable, options);
                                    result = N(command, dataTable, source, sourceColumns, CreateIndexMap(sourceColumns), insertOptions);
                                }
                                finally
                                {
                                    H.tD(tempTable, options);
                                }
                                md.d(H, false, options.bdh, this.C);
                            }
                            catch (Exception error)
                            {
                                md.i(H, false, options.bdh, this.C, error);
                                throw;
                            }
                            finally
                            {
                                md.Q(H, true);
                            }
                        }
                        else
                        {
                            try
                            {
                                md.Y(H, true, options.bdh, this.C);
                                // H.G builds the staging table from the target and may return a
                                // new gtt, which replaces tempTable and is the one dropped at the
                                // end.
                                tempTable = H.G(table, tempTable, true, options);
                                md.d(H, true, options.bdh, this.C);
                            }
                            catch (Exception error)
                            {
                                md.i(H, true, options.bdh, this.C, error);
                                throw;
                            }
                            finally
                            {
                                md.Q(H, true);
                            }
                            if (this.C != null)
                            {
                                this.C.j(HO.axm, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "The temporary table {0} was created by destination metadata. ", new object[]
                                {
                                    tempTable.n('[', ']')
                                });
                            }
                            // In this branch the command keeps the caller's columns and index map,
                            // and X gets md.P(columns, indexes) to match.
                            command = c(tempTable, columns, indexes, out dataTable, options);
                            UR insertOptions = options.g();
                            if (insertOptions.B < 0)
                            {
                                // The same S * 500 clamp applies as in the source-metadata branch.
                                insertOptions.B = insertOptions.S * 500;
                            }
                            X = H.Xr(options);
                            if (X != null)
                            {
                                X.DH(tempTable);
                                X.Dp(md.P(columns, indexes));
                                if (this.C != null)
                                {
                                    this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", new object[]
                                    {
                                        X.Du()
                                    });
                                }
                            }
                            try
                            {
                                md.Y(H, false, options.bdh, this.C);
                                try
                                {
                                    H.tM(tempTable, options);
                                    result = N(command, dataTable, source, columns, indexes, insertOptions);
                                }
                                finally
                                {
                                    H.tD(tempTable, options);
                                }
                                md.d(H, false, options.bdh, this.C);
                            }
                            catch (Exception error)
                            {
                                md.i(H, false, options.bdh, this.C, error);
                                throw;
                            }
                            finally
                            {
                                md.Q(H, true);
                            }
                        }
                        if (this.C != null)
                        {
                            this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", new object[]
                            {
                                result == null ? "0" : result.v.ToString(),
                                tempTable.n('[', ']')
                            });
                        }
                        // The merge runs only when at least one row was staged. A null result or a
                        // v of 0 skips tO and logs that no changes were found, and the staging
                        // table is still dropped below.
                        if (result != null && result.v > 0)
                        {
                            // OK(options) picks the flag for the merge bracket: false here, true
                            // in HH.
                            bool schemaMode = OK(options);
                            try
                            {
                                md.Y(H, schemaMode, options.bdh, this.C);
                                tO(tempTable, table, options);
                                md.d(H, schemaMode, options.bdh, this.C);
                            }
                            catch (Exception error)
                            {
                                md.i(H, schemaMode, options.bdh, this.C, error);
                                throw;
                            }
                            finally
                            {
                                md.Q(H, true);
                            }
                            if (this.C != null)
                            {
                                this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "Merge rows from table {0} to {1}", new object[]
                                {
                                    tempTable.n('[', ']'),
                                    table.n('[', ']')
                                });
                            }
                        }
                        else
                        {
                            if (this.C != null)
                            {
                                this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "No changes found in source table. Skip merging rows.", new object[0]);
                            }
                        }
                    }
                    finally
                    {
                        // The lock is held until the staging table has been dropped in the outer
                        // finally.
                    }
                    // The logged target count is the staged count, because tO returns nothing.
                    if (this.C != null)
                    {
                        this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "{0} row(s) is inserted/updated into the table {1}.", new object[]
                        {
                            result == null ? "0" : result.v.ToString(),
                            table.n('[', ']')
                        });
                    }
                }
                catch (Exception error)
                {
                    // The error is logged and rethrown. The outer finally still drops the staging
                    // table and releases the lock.
                    if (this.C != null)
                    {
                        this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "Unable to transfer rows. " + jd.wi(error), new object[0]);
                    }
                    throw;
                }
            }
            finally
            {
                // The drop runs on success and on failure. Its own bracket rethrows into the
                // surrounding catch, which only logs, so a failed drop never replaces the load's
                // result or its original exception.
                if (tempTable != null)
                {
                    try
                    {
                        try
                        {
                            md.Y(H, true, options.bdh, this.C);
                            md.C((jz)H, tempTable);
                            md.d(H, true, options.bdh, this.C);
                        }
                        catch (Exception dropError)
                        {
                            md.i(H, true, options.bdh, this.C, dropError);
                            throw;
                        }
                        finally
                        {
                            md.Q(H, true);
                        }
                        if (this.C != null)
                        {
                            this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "The temporary table {0} is deleted.", new object[]
                            {
                                tempTable.n('[', ']')
                            });
                        }
                    }
                    catch (Exception deleteError)
                    {
                        if (this.C != null)
                        {
                            this.C.j(HO.axm, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", new object[]
                            {
                                tempTable.n('[', ']'),
                                jd.wi(deleteError)
                            });
                        }
                    }
                }
                // Order on exit: the staging table is dropped, the command disposed, then the lock
                // released. Callers sharing the lock therefore cannot recreate the same staging
                // name before the drop finishes.
                if (command != null)
                {
                    command.Dispose();
                }
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            if (result == null)
            {
                result = new gCO();
            }
            return result;
        }

        protected internal override string pH(gtt table, ggg[] columns, int[] indexes, UR options)
        {
            Lyk<LAP> assignments = new Lyk<LAP>();
            for (int i = 0; i < columns.Length; i++)
            {
                if (indexes[i] != -1)
                {
                    assignments.Add(new LPF(columns[indexes[i]].d(), (LAy)new gtV("@p" + (i + 1))));
                }
            }
            LPH statement = new LPH((XC)null);
            statement.ut(table);
            statement.jI(assignments);
            return H.Xf(statement);
        }

        /// <summary>
        /// With X set, the buffered DataTable goes to X.Dt under the given transaction, and the
        /// count is the number of rows handed over.
        /// </summary>
        protected internal override gCO tX(DbDataAdapter adapter, DbTransaction transaction, DataTable data)
        {
            if (X == null)
            {
                return base.tX(adapter, transaction, data);
            }
            try
            {
                gCO result = new gCO();
                X.Lz(transaction);
                X.Dt(data);
                result.v = data.Rows.Count;
                return result;
            }
            finally
            {
                // Cleared on success and failure alike, so each batch starts from an empty buffer.
                data.Rows.Clear();
            }
        }

        /// <summary>
        /// Rows accumulate here until tX sends and clears them.
        /// </summary>
        protected internal override void tW(DataTable data, object[] values)
        {
            data.Rows.Add(values);
        }

        /// <summary>
        /// This is the flag S passes to the md bracket around tO. It is false by default, and HH
        /// overrides it to true.
        /// </summary>
        protected internal virtual bool OK(UR options)
        {
            return false;
        }

        /// <summary>
        /// Default merge: options.X chooses H.py, otherwise H.pG. HH replaces this with its own
        /// choice of merge calls.
        /// </summary>
        protected internal virtual void tO(gtt tempTable, gtt table, UR options)
        {
            if (options.X)
            {
                H.py(tempTable, table, options);
            }
            else
            {
                H.pG(tempTable, table, options);
            }
        }

        /// <summary>
        /// Drops the staging table when md.d reports it, and logs but swallows any drop error so
        /// creation is still attempted. It returns the same gtt it was given, unlike the H.G
        /// branch.
        /// </summary>
        private gtt RecreateTemporaryTable(gtt tempTable, ggg[] columns, UR options)
        {
            try
            {
                if (md.d((jz)H, tempTable))
                {
                    md.C((jz)H, tempTable);
                }
                if (this.C != null)
                {
                    this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "The temporary table {0} was dropped.", new object[]
                    {
                        tempTable.n('[', ']')
                    });
                }
            }
            catch (Exception)
            {
                if (this.C != null)
                {
                    this.C.j(HO.axm, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "Unable to drop the temporary table {0}.", new object[]
                    {
                        tempTable.n('[', ']')
                    });
                }
            }
            // The third argument is H.XV(false) when options.H is set and an empty string
            // otherwise.
            md.n((HL)H, tempTable, columns, options.H ? H.XV(false) : "", (string)null, options);
            if (this.C != null)
            {
                this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Temporary Table Mode]"), "The temporary table {0} was created.", new object[]
                {
                    tempTable.n('[', ']')
                });
            }
            return tempTable;
        }

        /// <summary>
        /// Identity map: for 3 columns it returns {0, 1, 2}, and for no columns an empty array.
        /// </summary>
        private int[] CreateIndexMap(ggg[] columns)
        {
            int[] map = new int[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                map[i] = i;
            }
            return map;
        }
    }
}
