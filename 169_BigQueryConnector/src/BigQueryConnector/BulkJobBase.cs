/*
 * Holds the state shared by the bulk insert jobs: the context, the settings, an optional result
 * reporter, and the wait, poll and timeout values. Subclasses implement Execute, and
 * BigQueryWriter calls the setters before Execute. WaitForJob polls a job until its state is DONE
 * or the timeout runs out. It then writes a result row when a reporter is present, or throws on
 * failure when none is. WriteJsonRows turns reader rows into newline-delimited JSON, using
 * formatters from BuildFieldInfos and ReadColumnText for column type 1.
 */
using System;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Timers;
using System.Transactions;
using System.Web;
using System.CodeDom;
using System.ComponentModel.Design;
using System.Data.SqlTypes;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Management;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

namespace BigQueryConnector
{
    internal abstract class BulkJobBase
    {
        #region " Fields "
        
        /// <summary>
        /// Runs job-status requests through dP in WaitForJob.
        /// </summary>
        protected internal ConnectionContext Client;
        
        /// <summary>
        /// Also used as a scratch record: WaitForJob writes JobId and Region into it before each
        /// status request.
        /// </summary>
        protected internal ConfigRecord Settings;
        
        /// <summary>
        /// Null means job failures throw instead of being written as rows, and ReportCreated does
        /// nothing.
        /// </summary>
        protected internal BigQueryService Reporter;
        
        protected internal bool ReportEnabled;
        
        protected internal bool WaitForResults;
        
        protected internal int PollIntervalMs;
        
        /// <summary>
        /// A value at or below zero makes WaitForJob poll with no time limit.
        /// </summary>
        protected internal int TimeoutMs;
        
        #endregion
        #region " Constructors "
        
        /// <summary>
        /// Starts with 1000 ms polling and a 60000 ms timeout, no waiting, and reporting on.
        /// </summary>
        public BulkJobBase(ConnectionContext client, ConfigRecord settings, BigQueryService reporter)
        {
            this.Client = client;
            this.Settings = settings;
            this.Reporter = reporter;
            this.ReportEnabled = true;
            this.WaitForResults = false;
            this.PollIntervalMs = (1000);
            this.TimeoutMs = (60000);
        }
        
        #endregion
        #region " Methods "
        
        public abstract void Execute(global::DataReader reader, int[] columnIndexes, ColumnRecord[] columns);
        
        public void SetReportEnabled(bool enabled)
        {
            this.ReportEnabled = enabled;
        }
        
        public void SetWaitForResults(bool wait)
        {
            this.WaitForResults = wait;
        }
        
        /// <summary>
        /// Takes seconds and stores milliseconds: 5 becomes 5000.
        /// </summary>
        public void SetPollInterval(int seconds)
        {
            this.PollIntervalMs = (seconds * 1000);
        }
        
        public void SetTimeout(int seconds)
        {
            this.TimeoutMs = (seconds * 1000);
        }
        
        /// <summary>
        /// Polls the job until "status_state" is DONE, pausing PollIntervalMs before each request.
        /// Once done, it finds the error entry with the highest number and returns true when no
        /// reason is found.
        /// </summary>
        protected internal bool WaitForJob(string jobId, string region, int rowCount)
        {
            int remaining = this.TimeoutMs;
            bool hasTimeout = (this.TimeoutMs > 0);
            string reason = null;
            string message = null;
            bool done = false;
            // TimeoutMs 2000 with polls of 1000 allows two requests; if neither reports DONE, the
            // loop ends and the timeout exception is thrown. With PollIntervalMs 0 and a positive
            // timeout, remaining never drops, so only DONE ends the loop.
            while (!hasTimeout || remaining > 0)
            {
                BigQueryCommand.Pause(this, PollIntervalMs);
                remaining -= PollIntervalMs;
                Settings.dV("JobId", jobId);
                Settings.dV("Region", region);
                ConfigRecord[] results = this.Client.dP(new BigQueryGetJob(), Settings);
                string state = results[0].qV("status_state");
                if (StringUtils.BY(state, "DONE"))
                {
                    done = true;
                    int lastError = -(1);
                    string[] keys = results[0].qx("*");
                    for (int p = 0; p < keys.Length; p++)
                    {
                        string key = keys[p];
                        // For "status_errors_2_message", start is 14 and the next '_' is at 15, so
                        // the segment at 14 is parsed with -1 as fallback. A key such as
                        // "status_errors_reason", with no later '_', counts as index 0.
                        if (key.StartsWith("status_errors_"))
                        {
                            int start = "status_errors_".Length;
                            int end = key.IndexOf('_', start);
                            if ((end == -(1)))
                            {
                                lastError = System.Math.Max(lastError, (0));
                            }
                            else
                            {
                                string number = StringHelper.m(key, start, end);
                                lastError = System.Math.Max(lastError, StringUtils.Bs(number, -(1)));
                            }
                        }
                    }
                    // Index 0 reads the unnumbered reason and message keys, a positive index reads
                    // the numbered ones, and -1 (no error keys) leaves reason null.
                    if ((lastError == 0))
                    {
                        reason = results[0].qV("status_errors_reason");
                        message = results[0].qV("status_errors_message");
                    }
                    else
                    {
                        if ((lastError > 0))
                        {
                            reason = results[0].qV(("status_errors_" + (lastError + "_reason")));
                            message = results[0].qV(("status_errors_" + (lastError + "_message")));
                        }
                    }
                    break;
                }
            }
            if ((!done && hasTimeout && remaining <= 0))
            {
                throw new BigQueryException("BigQuery", "Timeout. Could not fetch information for job " + jobId + " within the allowed time");
            }
            bool success = StringUtils.bJ(reason);
            // With a reporter, failure becomes an error row and the method still returns false;
            // without one, failure throws.
            if ((this.Reporter != null))
            {
                RowValues row = (success ? BigQueryCommand.CreateSuccessRow("CREATED", "" + rowCount) : BigQueryCommand.CreateErrorRow(reason, message));
                row.Add(jobId);
                row.Add(region);
                try
                {
                    Reporter.E(BigQueryService.d, row);
                }
                catch (System.Exception ex)
                {
                    throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
                }
            }
            else
            {
                if (!(success))
                {
                    throw new BigQueryException("GoogleBigQuery", "Could not process bulk insert request: " + reason + " : " + message);
                }
            }
            bool result = success;
            return result;
        }
        
        protected internal void ReportCreated(string jobId, string region, int rowCount)
        {
            if ((this.Reporter == null))
            {
                return;
            }
            RowValues row = BigQueryCommand.CreateSuccessRow("CREATED", "" + rowCount);
            row.Add(jobId);
            row.Add(region);
            try
            {
                Reporter.E(BigQueryService.d, row);
                return;
            }
            catch (System.Exception ex)
            {
                throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
            }
        }
        
        /// <summary>
        /// Sets Reporter to null when it is present and its Q("LastResultInfo") is false; otherwise
        /// it is kept.
        /// </summary>
        protected internal void ClearReporter()
        {
            try
            {
                if (!(this.Reporter == null || this.Reporter.Q("LastResultInfo")))
                {
                    this.Reporter = null;
                }
            }
            catch (BigQueryException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
            }
        }
        
        /// <summary>
        /// Builds one formatter per column, in column order. A column counts as repeated when
        /// "other:mode" is "repeated", or when jsonAsRepeated is set and its data type is "json".
        /// </summary>
        protected internal ColumnFormatter[] BuildFieldInfos(ColumnRecord[] columns, bool jsonAsRepeated)
        {
            ColumnFormatter[] formatters = new ColumnFormatter[columns.Length];
            for (int g = 0; g < columns.Length; g++)
            {
                ColumnRecord column = columns[g];
                string dataType = column.iK("other:dataType");
                bool isTimestamp = StringUtils.Bj(column.iK("other:timestamp"), false);
                bool isRepeated = (StringUtils.BY(column.iK("other:mode"), "repeated") || (jsonAsRepeated && StringUtils.BY(column.iK("other:dataType"), "json")));
                formatters[g] = new ColumnFormatter(column.Q(), column.U(), dataType, isTimestamp, isRepeated);
            }
            ColumnFormatter[] result = formatters;
            return result;
        }
        
        /// <summary>
        /// Writes one JSON object per reader row, each followed by "\n", and returns the number of
        /// rows written. formatters[n] must match columnIndexes[n], so columns and columnIndexes
        /// need the same length and order.
        /// </summary>
        protected internal int WriteJsonRows(global::DataReader reader, int[] columnIndexes, ColumnRecord[] columns, IndentBuilder output)
        {
            NestedRecordMap nested = new NestedRecordMap();
            IndentBuilder value = new IndentBuilder();
            ColumnFormatter[] formatters = this.BuildFieldInfos(columns, true);
            int rowCount = 0;
            for (; reader.Tj(); rowCount++)
            {
                output.YH("{");
                bool first = true;
                for (int n = 0; n < columnIndexes.Length; n++)
                {
                    value.m(0);
                    ColumnFormatter formatter = formatters[n];
                    string text;
                    try
                    {
                        // Column type 1 is read in chunks through ReadColumnText; other types are
                        // read with Tw.
                        if ((formatter.ColumnType == 1))
                        {
                            text = BulkJobBase.ReadColumnText(reader, columnIndexes[n]);
                        }
                        else
                        {
                            text = reader.Tw(columnIndexes[n]);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
                    }
                    formatter.WriteValue(text, value);
                    // Columns with a nested path are collected and written after the flat fields.
                    // WriteJson receives first so it knows whether a leading comma is needed, and
                    // FlushEntries clears the map for the next row.
                    if (nested.HasNestedPath(formatter.ColumnName))
                    {
                        nested.AddValue(formatter.ColumnName, value.ToString());
                    }
                    else
                    {
                        if (!(first))
                        {
                            output.YH(",");
                        }
                        first = false;
                        output.YH("\"").YH(formatter.ColumnName).YH("\":");
                        output.YH(value.ToString());
                    }
                }
                nested.WriteJson(output, first);
                nested.FlushEntries();
                output.YH("}\n");
            }
            int result = rowCount;
            return result;
        }
        
        /// <summary>
        /// Reads the column in 8192-byte chunks until jn returns -1: a 20000-byte value arrives as
        /// 8192, 8192 and 3616 bytes.
        /// </summary>
        public static string ReadColumnText(global::DataReader reader, int column)
        {
            ByteBuffer buffer = new ByteBuffer();
            byte[] chunk = new byte[8192];
            int read = reader.jn(column, chunk, 0, chunk.Length);
            while ((read != -(1)))
            {
                buffer.I(chunk, 0, read);
                read = reader.jn(column, chunk, 0, chunk.Length);
            }
            // With no bytes, it returns null when StringUtils.bJ holds for the Tw text; otherwise,
            // including when Tw throws, it returns "".
            if ((buffer.t() == 0L))
            {
                try
                {
                    string text = reader.Tw(column);
                    if ((StringUtils.bJ(text)))
                    {
                        return null;
                    }
                }
                catch (System.Exception)
                {
                }
                return "";
            }
            string result = StringUtils.bz(buffer.p());
            return result;
        }
        
        #endregion
    }
}
