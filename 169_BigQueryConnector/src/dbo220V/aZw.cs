/*
 * Provides the shared base for bulk insert managers. Subclasses implement Qi, which writes rows
 * through the JSON line builder here, and then either poll a job with o or record it directly with
 * D. Configuration setters run before Qi: w decides whether results are reported, and l and U set
 * the poll interval and timeout in seconds. Result rows go to the W sink, and while it is kept a
 * failed job is recorded rather than thrown. The poller also writes JobId and Region into the
 * shared L settings.
 */
using System;

namespace dbo220V
{
    internal abstract class aZw
    {
        protected internal kqR S;
        protected internal kdZ L;
        /// <summary>
        /// Result sink, and it may be null. When null, o throws on a failed job instead of
        /// recording it, and D does nothing.
        /// </summary>
        protected internal Mo W;
        protected internal bool c;
        protected internal bool N;
        /// <summary>
        /// Poll interval in milliseconds, 1000 by default.
        /// </summary>
        protected internal int m;
        /// <summary>
        /// Job timeout in milliseconds, 60000 by default. A value of 0 or below removes the limit
        /// in o.
        /// </summary>
        protected internal int eeu;
        public abstract void Qi(Md p0, int[] p1, wxa[] p2);
        public aZw(kqR connector, kdZ settings, Mo results)
        {
            S = connector;
            L = settings;
            W = results;
            c = true;
            N = false;
            m = 1000;
            eeu = 60000;
        }

        public void w(bool value)
        {
            c = value;
        }

        public void k(bool value)
        {
            N = value;
        }

        /// <summary>
        /// Takes seconds, so l(1) sets a 1000 ms poll interval.
        /// </summary>
        public void l(int seconds)
        {
            m = seconds * 1000;
        }

        /// <summary>
        /// Takes seconds. U(0) makes o poll with no limit until the job reports DONE.
        /// </summary>
        public void U(int seconds)
        {
            eeu = seconds * 1000;
        }

        /// <summary>
        /// Waits for a job to reach DONE and reports its outcome. Each pass sleeps m first, then
        /// queries the job. With the default 60000 timeout and 1000 interval that allows at most 60
        /// queries. It returns true when no error reason was found.
        /// </summary>
        protected internal bool o(string jobId, string region, int rowCount)
        {
            int remaining = eeu;
            bool limited = eeu > 0;
            bool done = false;
            string reason = null;
            string message = null;
            while (!limited || remaining > 0)
            {
                aZj.t(this, m);
                remaining -= m;
                L.RV("JobId", jobId);
                L.RV("Region", region);
                kdZ[] response = S.Wi((dl)new aoZ(), L);
                string state = response[0].nB("status_state");
                if (Uv.CF(state, "DONE"))
                {
                    int lastError = -1;
                    string[] names = response[0].nQ("*");
                    // Looks for the highest-numbered error. "status_errors_reason" has no further
                    // underscore and counts as index 0, while "status_errors_3_reason" yields 3.
                    // Only the highest index's reason and message are reported.
                    foreach (string name in names)
                    {
                        if (name.StartsWith("status_errors_"))
                        {
                            int start = ("status_errors_").Length;
                            int end = name.IndexOf('_', start);
                            if (end == -1)
                            {
                                lastError = Math.Max(lastError, 0);
                            }
                            else
                            {

                                string number = koq.r(name, start, end);
                                lastError = Math.Max(lastError, Uv.Ct(number, -1));
                            }
                        }
                    }
                    if (lastError == 0)
                    {
                        reason = response[0].nB("status_errors_reason");
                        message = response[0].nB("status_errors_message");
                    }
                    else if (lastError > 0)
                    {
                        reason = response[0].nB("status_errors_" + lastError + "_reason");
                        message = response[0].nB("status_errors_" + lastError + "_message");

                    }
                    done = true;
                    break;
                }
            }
            if (!done)
            {
                throw new lj("BigQuery", "Timeout. Could not fetch information for job " + jobId + " within the allowed time");
            }
            // The job counts as successful when Uv.QK holds for the reason, and the reason stays
            // null when no error fields exist.
            bool succeeded = Uv.QK(reason);
            if (W != null)
            {
                kow row = succeeded ?
                aZj.l("CREATED", "" + rowCount)
                : aZj.w(reason, message);
                row.Add(jobId);
                row.Add(region);
                try
                {
                    W.r(Mo.u, row);
                }
                catch (Exception ex)
                {
                    throw new lj("BigQuery", Uv.Rx(ex), ex);
                }
            }
            else
            {
                if (!succeeded)
                {
                    throw new lj("GoogleBigQuery", "Could not process bulk insert request: " + reason);
                }
            }
            bool result = succeeded;
            return result;
        }


        /// <summary>
        /// Records a job as CREATED with the given row count without polling, for jobs that are not
        /// waited on.
        /// </summary>
        protected internal void D(string jobId, string region, int rowCount)
        {
            if (W == null)
            {
                return;
            }
            kow row = aZj.l("CREATED", "" + rowCount);
            row.Add(jobId);
            row.Add(region);
            try
            {
                W.r(Mo.u, row);
            }
            catch (Exception ex)
            {
                throw new lj("BigQuery", Uv.Rx(ex), ex);
            }
        }

        /// <summary>
        /// Keeps the sink only when W.li("LastResultInfo") is true. Otherwise W is cleared, so
        /// later reports are skipped and a failed o throws instead.
        /// </summary>
        protected internal void w()
        {
            try
            {
                bool keep = W == null || W.li("LastResultInfo");
                if (!keep)
                {
                    W = null;
                }
            }
            catch (lj)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new lj("BigQuery", Uv.Rx(ex), ex);
            }
        }

        /// <summary>
        /// Builds one aZk descriptor per column from its name, o(), the "other:timestamp" flag and
        /// whether "other:mode" equals "repeated".
        /// </summary>
        protected internal aZk[] H(wxa[] columns)
        {
            aZk[] fields = new aZk[columns.Length];
            for (int index = 0; index < columns.Length; index++)
            {
                wxa column = columns[index];
                bool isTimestamp = MF.U(column.hh("other:timestamp"));
                bool isRepeated = Uv.CF(column.hh("other:mode"), "repeated");
                fields[index] = new aZk(column.x(), column.o(), isTimestamp, isRepeated);
            }
            aZk[] result = fields;
            return result;
        }

        /// <summary>
        /// Writes each remaining row as one JSON object on its own line and returns the number of
        /// rows written. indexes[i] selects the source column for field i, so columns must have at
        /// least as many entries as indexes. Fields that nestedFields claims are held back and
        /// written after the plain fields. The shared value buffer is reset before each field.
        /// </summary>
        protected internal int w(Md rows, int[] indexes, wxa[] columns, kop output)
        {
            aZa nestedFields = new aZa();
            kop value = new kop();
            aZk[] fields = H(columns);
            int count = 0;
            while (rows.uV())
            {
                output.nC("{");
                bool first = true;
                for (int index = 0; index < indexes.Length; index++)
                {
                    value.S(0);
                    aZk field = fields[index];
                    string text;
                    try
                    {
                        // Fields whose r is 1 are read through the chunked byte reader below
                        // instead of VO.
                        if (field.r == 1)
                        {
                            text = w(rows, indexes[index]);
                        }
                        else
                        {
                            text = rows.VO(indexes[index]);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new lj("BigQuery", Uv.Rx(ex), ex);
                    }
                    field.w(text, value);
                    if (nestedFields.E(field.d))
                    {
                        nestedFields.x(field.d, value.ToString());
                    }
                    else
                    {
                        if (!first)
                        {
                            output.nC(",");
                        }
                        first = false;
                        output.nC("\"").nC(field.d).nC("\":");
                        output.nC(value.ToString());
                    }
                }
                // The first flag tells the nested writer whether a comma is needed before its
                // output, and p() then clears the collected values for the next row.
                nestedFields.H(output, first);
                nestedFields.p();
                output.nC("}\n");
                count++;
            }
            int result = count;
            return result;
        }

        /// <summary>
        /// Reads a column's bytes in 8192-byte chunks until the reader returns -1, then decodes
        /// them with Uv.od. If no bytes arrive, it returns null when Uv.QK is false for the
        /// column's text value. In every other case it returns an empty string, including when
        /// reading that text throws.
        /// </summary>
        public static string w(Md rows, int index)
        {
            koo buffer = new koo();
            byte[] chunk = new byte[8192];
            int read = rows.z(index, chunk, 0, chunk.Length);
            while (read != -1)
            {
                buffer.k(chunk, 0, read);
                read = rows.z(index, chunk, 0, chunk.Length);
            }
            if (buffer.o() == 0)
            {
                try
                {
                    string text = rows.VO(index);
                    if (!Uv.QK(text))
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                }
                return "";
            }
            else
            {
                return Uv.od(buffer.y());
            }
        }
    }

}
