/*
 * Polls and records the outcome of BigQuery load jobs, and writes source rows as newline-delimited
 * JSON for the concrete insert managers built elsewhere. Subclasses implement qw; the setters
 * X(bool), c, v and E are applied after construction and before qw runs. The polling routine reads
 * job status through the shared provider A and settings U, then writes one result row per job to
 * k. X() can clear k before that, so later result writes are skipped and a failed job throws
 * instead.
 */
using System;
namespace dbo230h
{
    internal abstract class EER
    {
        protected internal hmx A;
        protected internal Kqf U;
        protected internal ba k;
        protected internal bool a;
        protected internal bool ekh;
        /// <summary>
        /// y is the polling interval and i the job timeout, both in milliseconds. The constructor
        /// sets 1000 and 60000, and v and E convert from seconds, so E(2) gives 2000.
        /// </summary>
        protected internal int y;
        protected internal int i;
        /// <summary>
        /// The row writer Y below indexes fields by the position in columnIndexes, so
        /// implementations must pass columnIndexes and columns as parallel arrays of equal length.
        /// </summary>
        public abstract void qw(bW rows, int[] columnIndexes, SZu[] columns);
        public EER(hmx provider, Kqf settings, ba results)
        {
            A = provider;
            U = settings;
            k = results;
            a = true;
            ekh = false;
            y = 1000;
            i = 60000;
        }
        public void X(bool reportResults)
        {
            a = reportResults;
        }
        public void c(bool waitForResults)
        {
            ekh = waitForResults;
        }
        public void v(int seconds)
        {
            y = seconds * 1000;
        }
        public void E(int seconds)
        {
            i = seconds * 1000;
        }
        /// <summary>
        /// Repeats status requests for jobId until the state matches DONE. It then picks the error
        /// reason and message with the highest error index, reports the outcome and returns whether
        /// no reason was found.
        /// </summary>
        protected internal bool X(string jobId, string region, int rowCount)
        {
            int remaining = i;
            // When i is zero or less, the loop has no bound and ends only on a DONE status.
            bool hasTimeout = i > 0;
            bool done = false;
            string reason = null;
            string message = null;
            while (!hasTimeout || remaining > 0)
            {
                Exu.I(this, y);
                // The budget counts poll intervals, not measured time: with i 60000 and y 1000, at
                // most 60 status requests are made.
                remaining -= y;
                // JobId and Region are written into the shared settings U on every pass, so they
                // stay set on U after this method returns.
                U.nD("JobId", jobId);
                U.nD("Region", region);
                Kqf[] status = A.Dp(new EKt(), U);
                string state = status[0].Ca("status_state");
                if (aa.PV(state, "DONE"))
                {
                    // -1 stays when no key starts with status_errors_, which leaves reason null.
                    int lastError = -1;
                    foreach (string key in status[0].CL("*"))
                    {
                        if (key.StartsWith("status_errors_"))
                        {
                            int start = "status_errors_".Length;
                            // For status_errors_2_reason, start is 14 and end is 15, so index 2 is
                            // read. For status_errors_reason, no underscore follows, end is -1 and
                            // the key counts as index 0.
                            int end = key.IndexOf('_', start);
                            if (end == -1)
                            {
                                lastError = System.Math.Max(lastError, 0);
                            }
                            else
                            {
                                string number = KKa.I(key, start, end);
                                lastError = System.Math.Max(lastError, aa.PP(number, -1));
                            }
                        }
                    }
                    // Index 0 means only unnumbered keys exist, so the plain status_errors_reason
                    // and status_errors_message keys are read.
                    if (lastError == 0)
                    {
                        reason = status[0].Ca("status_errors_reason");
                        message = status[0].Ca("status_errors_message");
                    }
                    else if (lastError > 0)
                    {
                        reason = status[0].Ca("status_errors_" + lastError + "_reason");
                        message = status[0].Ca("status_errors_" + lastError + "_message");
                    }
                    done = true;
                    break;
                }
            }
            // done is checked because a DONE status can arrive on the same pass that uses up the
            // budget; that case must not count as a timeout.
            if (hasTimeout && remaining <= 0 && !done)
            {
                throw new PP("BigQuery", "Timeout. Could not fetch information for job " + jobId + " within the allowed time");
            }
            bool succeeded = aa.SZ(reason);
            // With a result sink, a failed job becomes an error row carrying jobId and region.
            // Without one, only failure throws, so a successful job is silent.
            if (k != null)
            {
                KhD result = succeeded ? Exu.J("CREATED", rowCount + "") : Exu.s(reason, message);
                result.Add(jobId);
                result.Add(region);
                try
                {
                    k.X(ba.r, result);
                }
                catch (System.Exception ex)
                {
                    throw new PP("BigQuery", aa.KD(ex), ex);
                }
            }
            else if (!succeeded)
            {
                throw new PP("GoogleBigQuery", "Could not process bulk insert request: " + reason);
            }
            return succeeded;
        }
        /// <summary>
        /// Records a CREATED row for a job without polling it; it does nothing when the result sink
        /// was cleared or never given.
        /// </summary>
        protected internal void c(string jobId, string region, int rowCount)
        {
            if (k == null)
            {
                return;
            }
            KhD result = Exu.J("CREATED", rowCount + "");
            result.Add(jobId);
            result.Add(region);
            try
            {
                k.X(ba.r, result);
            }
            catch (System.Exception ex)
            {
                throw new PP("BigQuery", aa.KD(ex), ex);
            }
        }
        /// <summary>
        /// Clears k unless k.O("LastResultInfo") returns true. After that, X(jobId, ...) throws on
        /// failure instead of writing a row, and c writes nothing.
        /// </summary>
        protected internal void X()
        {
            try
            {
                bool keep = k == null || k.O("LastResultInfo");
                if (!keep)
                {
                    k = null;
                }
            }
            catch (PP)
            {
                // PP is rethrown as is, so only other exceptions get wrapped.
                throw;
            }
            catch (System.Exception ex)
            {
                throw new PP("BigQuery", aa.KD(ex), ex);
            }
        }
        protected internal EEm[] X(SZu[] columns, bool jsonAsRepeated)
        {
            EEm[] fields = new EEm[columns.Length];
            for (int index = 0; index < columns.Length; index++)
            {
                SZu column = columns[index];
                string dataType = column.xn("other:dataType");
                bool isTimestamp = jD.X(column.xn("other:timestamp"));
                // && binds tighter than ||, so a json column counts as repeated only when
                // jsonAsRepeated is set, while mode repeated always counts.
                bool isRepeated = aa.PV(column.xn("other:mode"), "repeated") || jsonAsRepeated && aa.PV(column.xn("other:dataType"), "json");
                fields[index] = new EEm(column.O(), column.I(), dataType, isTimestamp, isRepeated);
            }
            return fields;
        }
        /// <summary>
        /// Writes each remaining row as one JSON object followed by a newline and returns how many
        /// rows were written. Column names and values come from the EEm built with jsonAsRepeated
        /// true.
        /// </summary>
        protected internal int Y(bW rows, int[] columnIndexes, SZu[] columns, KKl output)
        {
            EEZ nested = new EEZ();
            KKl value = new KKl();
            EEm[] fields = X(columns, true);
            int count = 0;
            while (rows.rM())
            {
                output.at("{");
                bool first = true;
                for (int index = 0; index < columnIndexes.Length; index++)
                {
                    value.Y(0);
                    EEm field = fields[index];
                    string text;
                    try
                    {
                        // Columns whose EEm has i equal to 1 are read through the chunked reader
                        // c; all others are read through rows.rt.
                        if (field.i == 1)
                        {
                            text = c(rows, columnIndexes[index]);
                        }
                        else
                        {
                            text = rows.rt(columnIndexes[index]);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw new PP("BigQuery", aa.KD(ex), ex);
                    }
                    field.I(text, value);
                    // Names that nested claims are held back and emitted by nested.P after the
                    // plain columns. first is passed along so P knows whether a comma is needed,
                    // and nested.Y runs before the next row.
                    if (nested.H(field.g))
                    {
                        nested.I(field.g, value.ToString());
                    }
                    else
                    {
                        if (!first)
                        {
                            output.at(",");
                        }
                        first = false;
                        output.at("\"").at(field.g).at("\":");
                        output.at(value.ToString());
                    }
                }
                nested.P(output, first);
                nested.Y();
                output.at("}\n");
                count++;
            }
            return count;
        }
        /// <summary>
        /// Gathers a column's content in 8192-byte chunks until rows.wD returns -1, then converts
        /// the gathered bytes with aa.hb.
        /// </summary>
        public static string c(bW rows, int column)
        {
            KKv buffer = new KKv();
            byte[] chunk = new byte[8192];
            int read = rows.wD(column, chunk, 0, chunk.Length);
            while (read != -1)
            {
                buffer.B(chunk, 0, read);
                read = rows.wD(column, chunk, 0, chunk.Length);
            }
            string text;
            // When no bytes were gathered, rows.rt decides between returning null and returning an
            // empty string. An exception from rt is ignored and also yields an empty string.
            if (buffer.T() == 0L)
            {
                try
                {
                    string value = rows.rt(column);
                    if (aa.SZ(value))
                    {
                        return null;
                    }
                }
                catch (System.Exception)
                {
                }
                text = "";
            }
            else
            {
                text = aa.hb(buffer.E());
            }
            return text;
        }
    }
}
