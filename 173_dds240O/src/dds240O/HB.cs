/*
 * Loads rows into a target table by way of a staging table, all under the lock object returned by
 * H.s(). S builds a staging name from the target, drops and recreates that staging table, and
 * fills it through the inherited N. It then either copies the staged rows into an existing target
 * or renames the staging table onto the target, and drops the staging table afterwards. When H.Xr
 * returns an object, X is set up for the staging table and tX hands each buffered batch to it
 * instead of calling base.tX. pH and tW are the overrides that build the parameterised statement
 * and add rows to the buffer.
 */
using System;
using System.Data;
using System.Data.Common;
using evdefen;
using evdefen.alfa;

namespace dds240O
{
    internal sealed class HB : HC
    {
        public HB(HO owner, kX logger, int mode)
            : base(owner, logger, mode)
        {
        }

        /// <summary>
        /// Returns the gCO produced by N for the staging insert, so its v counts rows written to
        /// the staging table. An empty gCO replaces a null result, so the caller never gets null.
        /// Any exception is logged as "Unable to transfer rows" and rethrown after the lock is
        /// released, and the command is disposed last, outside the lock.
        /// </summary>
        public override gCO S(Xy source, gtt table, ggg[] columns, int[] indexes, UR options)
        {
            gCO result = null;
            DbCommand command = null;
            // When jd.tP holds for options.Q, the fixed suffix "evdefen_d_temp" is used instead.
            string suffix = options.Q;
            if (jd.tP(suffix))
            {
                suffix = "evdefen_d_temp";
            }
            gtt tempTable = null;
            string tempName;
            // Example: with no schema part (table.Y() blank), table "orders" and the default
            // suffix, the name is "orders_evdefen_d_temp". With schema "s" it is
            // "s_orders_evdefen_d_temp".
            if (jd.tP(table.Y()))
            {
                tempName = table.m() + "_" + suffix;
            }
            else
            {
                tempName = table.Y() + "_" + table.m() + "_" + suffix;
            }
            // The staging gtt keeps the target's P() and Y() parts and only swaps in the new name.
            // CreateTemporaryTable may replace it with the gtt returned by H.G.
            tempTable = gtt.F(table.P(), table.Y(), tempName).d();
            try
            {
                try
                {
                    if (this.C != null)
                    {
                        this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", new object[]
                        {
                            table.n('[', ']')
                        });
                    }
                    // Staging creation, insert, move and drop all run inside this one lock, so
                    // calls that get the same object from H.s() cannot interleave on the same
                    // staging name.
                    object syncRoot = H.s();
                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                        try
                        {
                            // Each phase is bracketed the same way: md.Y before, md.d on success,
                            // md.i with the error on failure (then rethrown) and md.Q always.
                            // Staging creation and the move pass true as the flag, and the row
                            // insert passes false.
                            md.Y(H, true, options.bdh, this.C);
                            tempTable = CreateTemporaryTable(table, tempTable, columns, true, options);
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
                        DataTable dataTable;
                        // The command and the buffer DataTable are built against the staging
                        // table, not the target, using the caller's column order and index map.
                        command = c(tempTable, columns, indexes, out dataTable, options);
                        UR insertOptions = options.g();
                        // B is clamped on the object returned by options.g(): for example -1
                        // becomes 0, while 0 and positive values pass through. The later move
                        // still reads the original options.
                        if (insertOptions.B < 0)
                        {
                            insertOptions.B = 0;
                        }
                        // X is reassigned on every call. When H.Xr returns null the field stays
                        // null for this load, and tX falls back to base.tX.
                        X = H.Xr(options);
                        if (X != null)
                        {
                            X.DH(tempTable);
                            // X receives md.P(columns, indexes), built from the same columns and
                            // index map that built the command.
                            X.Dp(md.P(columns, indexes));
                            if (this.C != null)
                            {
                                this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", new object[]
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
                                // H.tM and H.tD wrap the insert into the staging table, and tD
                                // runs even when N throws.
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
                        // The logged count is result.v, or "0" when N returned null.
                        if (this.C != null)
                        {
                            this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", new object[]
                            {
                                result == null ? "0" : result.v.ToString(),
                                tempTable.n('[', ']')
                            });
                        }
                        // The move runs only after the staging insert has succeeded.
                        // MoveRowsToTable decides between copying into the target and renaming the
                        // staging table onto it.
                        try
                        {
                            md.Y(H, true, options.bdh, this.C);
                            // source.OV() supplies the source columns that MoveRowsToTable passes
                            // to I.d when it adjusts an existing target's schema.
                            MoveRowsToTable(tempTable, table, source.OV(), options);
                            if (this.C != null)
                            {
                                this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "{0} row(s) is inserted into the table {1}.", new object[]
                                {
                                    result == null ? "0" : result.v.ToString(),
                                    table.n('[', ']')
                                });
                            }
                            if (tempTable != null)
                            {
                                try
                                {
                                    // The md.d check before md.C matters after the rename branch,
                                    // where the staging name has been renamed to the target. An
                                    // error while dropping is logged with HO.axm and swallowed, so
                                    // cleanup does not fail a load whose rows are already moved.
                                    if (md.d((jz)H, tempTable))
                                    {
                                        md.C((jz)H, tempTable);
                                    }
                                    if (this.C != null)
                                    {
                                        this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "The temporary table {0} is deleted.", new object[]
                                        {
                                            tempTable.n('[', ']')
                                        });
                                    }
                                }
                                catch (Exception deleteError)
                                {
                                    if (this.C != null)
                                    {
                                        this.C.j(HO.axm, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", new object[]
                                        {
                                            tempTable.n('[', ']'),
                                            jd.wi(deleteError)
                                        });
                                    }
                                }
                            }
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
                    }
                    finally
                    {
                        // lockTaken guards Exit, so a failed Enter never releases a lock this
                        // thread does not hold.
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(syncRoot);
                        }
                    }
                }
                catch (Exception error)
                {
                    // Failures from any phase arrive here, are logged once with jd.wi(error) and
                    // are rethrown unchanged.
                    if (this.C != null)
                    {
                        this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Unable to transfer rows. " + jd.wi(error), new object[0]);
                    }
                    throw;
                }
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            // A null from N, or a path where N was never reached, still yields an empty gCO.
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
        /// With X set, the whole buffered DataTable goes to X.Dt under the given transaction, and
        /// the reported count is the number of rows handed over.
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
                // The buffer is cleared on success and on failure, so the next batch starts empty.
                data.Rows.Clear();
            }
        }

        /// <summary>
        /// Rows accumulate in the DataTable until tX sends and clears them.
        /// </summary>
        protected internal override void tW(DataTable data, object[] values)
        {
            data.Rows.Add(values);
        }

        /// <summary>
        /// S always passes true for dropExisting, so a staging table left from an earlier call is
        /// removed first. Drop errors are only logged, and creation is still attempted. The
        /// returned gtt must be used from then on, because the H.G branch can return a different
        /// object than the one passed in.
        /// </summary>
        private gtt CreateTemporaryTable(gtt table, gtt tempTable, ggg[] columns, bool dropExisting, UR options)
        {
            if (dropExisting)
            {
                try
                {
                    if (md.d((jz)H, tempTable))
                    {
                        md.C((jz)H, tempTable);
                    }
                    if (this.C != null)
                    {
                        this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "The temporary table {0} was dropped.", new object[]
                        {
                            tempTable.n('[', ']')
                        });
                    }
                }
                catch (Exception)
                {
                    if (this.C != null)
                    {
                        this.C.j(HO.axm, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Unable to drop the temporary table {0}.", new object[]
                        {
                            tempTable.n('[', ']')
                        });
                    }
                }
            }
            // When I.H.v holds and options.T(1) and options.F(1) are not both set, H.G derives the
            // staging table from the target. Otherwise, including when both flags are set (the
            // case where MoveRowsToTable drops the target), I.m creates it from the given columns.
            if (this.I.H.v && (!options.T(1) || !options.F(1)))
            {
                tempTable = H.G(table, tempTable, true, options);
            }
            else
            {
                this.I.m(tempTable, columns, options);
            }
            if (this.C != null)
            {
                this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "The temporary table {0} was created.", new object[]
                {
                    tempTable.n('[', ']')
                });
            }
            return tempTable;
        }

        /// <summary>
        /// If H.S throws while reading the target's columns, that is treated the same as a missing
        /// table.
        /// </summary>
        private void MoveRowsToTable(gtt tempTable, gtt table, ggg[] sourceColumns, UR options)
        {
            ggg[] existingColumns;
            try
            {
                existingColumns = H.S(table.P(), table.Y(), table.m(), null);
            }
            catch (Exception)
            {
                existingColumns = null;
            }
            // Example: if H.S throws or returns an empty array, tableExists is false and the
            // staging table is renamed to the target name.
            bool tableExists = existingColumns != null && existingColumns.Length > 0;
            if (tableExists)
            {
                // With T(1) and F(1), the existing target is dropped and then replaced by the
                // rename below. Otherwise, with T(2) and a(1), it is emptied through md.s(H,
                // table) and then receives the copied rows. Only the first matching branch runs.
                if (options.T(1) && options.F(1))
                {
                    md.C((jz)H, table);
                    tableExists = false;
                    if (this.C != null)
                    {
                        this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Drop table {0}", new object[]
                        {
                            table.n('[', ']')
                        });
                    }
                }
                else if (options.T(2) && options.a(1))
                {
                    md.s(H, table);
                    if (this.C != null)
                    {
                        this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Truncate table {0}", new object[]
                        {
                            table.n('[', ']')
                        });
                    }
                }
            }
            if (tableExists)
            {
                // With T(1), I.d gets both the source columns and the target's existing columns
                // before rows are copied. The schema log line after it is written in either case.
                if (options.T(1))
                {
                    this.I.d(table, sourceColumns, existingColumns, options);
                }
                if (this.C != null)
                {
                    this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Ensure the schema for the table {0}", new object[]
                    {
                        table.n('[', ']')
                    });
                }
                // The staged rows are copied into the target. The staging table remains and is
                // dropped afterwards in S.
                md.P(H, tempTable, table);
                if (this.C != null)
                {
                    this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Copy table rows from table {0} to {1}", new object[]
                    {
                        tempTable.n('[', ']'),
                        table.n('[', ']')
                    });
                }
            }
            else
            {
                // No target remains at this point, so the staging table is renamed to the target
                // name instead of copied.
                md.s(H, tempTable, table);
                if (this.C != null)
                {
                    this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Temporary Table Mode]"), "Rename table {0} to {1}", new object[]
                    {
                        tempTable.n('[', ']'),
                        table.n('[', ']')
                    });
                }
            }
        }
    }
}
