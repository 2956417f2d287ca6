/*
 * Loads rows straight into the target table, with no staging step. Under the lock from H.s(), S
 * builds the command for the target, raises a negative B on options.g() to 0, sets up X when H.Xr
 * returns one, and runs N between H.tM and H.tD. The insert phase is bracketed by md.Y, md.d, md.i
 * and md.Q with false as the flag. pH, tX and tW work as in HB: parameter names follow column
 * positions, X receives whole buffered tables when set, and the buffer is cleared after each tX
 * call.
 */
using System;
using System.Data;
using System.Data.Common;
using evdefen;
using evdefen.alfa;

namespace dds240O
{
    internal sealed class HV : HC
    {
        public HV(HO owner, kX logger, int mode)
            : base(owner, logger, mode)
        {
        }

        /// <summary>
        /// Returns the gCO from N, or an empty gCO when N yields null. Exceptions propagate after
        /// the lock is released and the command is disposed.
        /// </summary>
        public override gCO S(Xy source, gtt table, ggg[] columns, int[] indexes, UR options)
        {
            gCO result = null;
            DbCommand command = null;
            DataTable dataTable;
            try
            {
                object syncRoot = H.s();
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    command = c(table, columns, indexes, out dataTable, options);
                    UR insertOptions = options.g();
                    if (insertOptions.B < 0)
                    {
                        insertOptions.B = 0;
                    }
                    // X is reassigned per call, so a null from H.Xr makes tX use base.tX for this
                    // load.
                    X = H.Xr(options);
                    if (X != null)
                    {
                        X.DH(table);
                        X.Dp(md.P(columns, indexes));
                        if (this.C != null)
                        {
                            this.C.j(HO.axn, FR.j.tG(H.ty()).tf("[Insert Mode]"), "Use the BulkCopy mode to insert data to table {0}", new object[]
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
                            H.tM(table, options);
                            result = N(command, dataTable, source, columns, indexes, insertOptions);
                        }
                        finally
                        {
                            H.tD(table, options);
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
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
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
        /// The row buffer is cleared in finally, success or failure, so each call starts from an
        /// empty DataTable. The count is the number of rows handed to X.Dt.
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
                data.Rows.Clear();
            }
        }

        protected internal override void tW(DataTable data, object[] values)
        {
            data.Rows.Add(values);
        }
    }
}
