/*
 * Tracks the state of every batch in a bulk query job by parsing the batchInfo XML returned from
 * the batch URL. xyV drives the parse through callbacks: sN clears the per-batch fields, XA keeps
 * the latest text, and sd stores child values and commits them into maps keyed by batch id. xVy
 * polls with t and asks O for completed batches whose results still need fetching. It records
 * result counts with L, lowers them with x as files finish, and stops once q holds. D then writes
 * one status row per batch.
 */
using rfo230H;
using System;
using System.Linq;


namespace rfo230H
{
    internal sealed class xVH : IPI
    {
        private readonly bool failOnFailedRows;
        private AVM context;
        /// <summary>
        /// Every map is keyed by batch id and filled by sd, apart from the pending counts that L
        /// and x adjust.
        /// </summary>
        private AcR<string, string> batchStates = new AcR<string, string>();
        private AcR<string, string> stateMessages = new AcR<string, string>();
        /// <summary>
        /// -1 means the batch's results have not been enqueued yet; after that it holds the number
        /// of result files still to process. Example: a completed batch with 3 results goes -1, 3,
        /// 2, 1, 0.
        /// </summary>
        private AcR<string, int> pendingResults = new AcR<string, int>();
        private AcR<string, int> processedCounts = new AcR<string, int>();
        private AcR<string, int> failedCounts = new AcR<string, int>();
        private xVu requestFactory;
        private string batchUrl;
        private xyV xmlReader;
        private readonly object waitLock;
        private string currentText;
        private string batchId;
        private string state;
        private string stateMessage;
        private string failedText;
        private string processedText;
        /// <summary>
        /// Set during parsing when a batch reports failed rows and failOnFailedRows is on; t throws
        /// it once the request has been released.
        /// </summary>
        private os batchError;
        internal xVH(AVM context, xVu requestFactory, string batchUrl, bool failOnFailedRows)
        {
            this.waitLock = new object();
            this.context = context;
            this.requestFactory = requestFactory;
            this.batchUrl = batchUrl;
            this.xmlReader = new xyV(this, this);
            this.failOnFailedRows = failOnFailedRows;
        }

        /// <summary>
        /// Returns the first Completed batch still marked -1, or null when there is none. xVy calls
        /// this in a loop and sets each returned batch's count with L, so each such batch comes
        /// back once.
        /// </summary>
        public string O()
        {
            xxy enumerator = Ec.tF<string, string>(this.batchStates);
            while (enumerator.QH())
            {
                string text = (string)enumerator.Qg();
                string value = this.batchStates.W(text);
                if (value.Equals("Completed"))
                {
                    int value2 = this.pendingResults.W(text);
                    if (value2 == -1)
                    {
                        return text;
                    }
                }
            }
            return null;
        }

        public void L(string a, int d)
        {
            this.pendingResults.Pi(a, d);
        }

        /// <summary>
        /// Called once per processed result file; starting from the count set by L, it reaches 0
        /// when all files of the batch are done.
        /// </summary>
        public void x(string a)
        {
            this.pendingResults.Pi(a, this.pendingResults.W(a) - 1);
        }

        /// <summary>
        /// Polls batch a until it reaches NotProcessed, which is the state the original batch takes
        /// under PK chunking. d is the timeout, with -1 meaning no limit, and f is the pause
        /// between polls. A Failed state aborts at once with its stored message.
        /// </summary>
        public void M(string a, int d, int f, ot g)
        {
            long num = xAL.C() + (long)d;
            this.xmlReader.h();
            this.xmlReader.C(false);
            string text = this.batchUrl + a;
            bool flag = false;
            while (!flag && (d == -1 || xAL.C() <= num))
            {
                xE request = this.requestFactory.u(text, null, this.context.iX(), g);
                try
                {
                    xL reader = new xL();
                    this.xmlReader.I(reader.Y(request));
                    if (this.batchStates.ContainsKey(a))
                    {
                        if (this.batchStates.W(a).Equals("NotProcessed"))
                        {
                            flag = true;
                        }
                        else
                        {
                            if (this.batchStates.W(a).Equals("Failed"))
                            {
                                throw new os("Salesforce", "Batch has failed: " + this.stateMessages.W(a));
                            }
                            Ec.I(this.waitLock, f);
                        }
                    }
                }
                finally
                {
                    request.G();
                }
            }
            // flag is still false here only when the deadline passed without the batch reaching
            // NotProcessed.
            if (!flag)
            {
                throw new os("Salesforce", "Timed out waiting PK chunking to initialize.");
            }
        }

        /// <summary>
        /// Fetches and parses the batch list once; parsing refreshes the maps through sd, and any
        /// batchError recorded along the way is thrown after request.G().
        /// </summary>
        public void t(ot a)
        {
            this.xmlReader.h();
            this.xmlReader.C(false);
            xE request = this.requestFactory.u(this.batchUrl, null, this.context.iX(), a);
            try
            {
                xL reader = new xL();
                this.xmlReader.I(reader.Y(request));
            }
            finally
            {
                request.G();
                if (this.batchError != null)
                {
                    throw this.batchError;
                }
            }
        }

        /// <summary>
        /// True when every known batch is Completed, Failed or NotProcessed and each Completed one
        /// has 0 pending results. A Completed batch still at -1 counts as unfinished, and with no
        /// batches known the result is true.
        /// </summary>
        public bool q()
        {
            xxy enumerator = Ec.tF<string, string>(this.batchStates);
            while (enumerator.QH())
            {
                string text = (string)enumerator.Qg();
                string value = this.batchStates.W(text);
                if (!value.Equals("Completed") && !value.Equals("Failed") && !value.Equals("NotProcessed"))
                {
                    return false;
                }
                if (value.Equals("Completed"))
                {
                    int value2 = this.pendingResults.W(text);
                    if (value2 != 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes one nine-field row per batch to the writer from a.h(). The fields are success
        /// flag, code, message, action, processed count and batch id, then f and d (xVy passes the
        /// job id and table name), then an empty field. Completed and NotProcessed batches count as
        /// successes; if none does, an os is thrown after all rows are written.
        /// </summary>
        public void D(gW a, string d, string f)
        {
            IHR statusWriter = a.h();
            int num = 0;
            xxy enumerator = Ec.tF<string, string>(this.batchStates);
            while (enumerator.QH())
            {
                string text = (string)enumerator.Qg();
                string text2 = this.batchStates.W(text);
                string text3 = this.stateMessages.ContainsKey(text) ? this.stateMessages.W(text) : null;
                int num2 = this.processedCounts.ContainsKey(text) ? this.processedCounts.W(text) : 0;
                int num3 = this.failedCounts.ContainsKey(text) ? this.failedCounts.W(text) : 0;
                xxR row = new xxR(9);
                if (text2.Equals("Completed"))
                {
                    num++;
                    // Example: Completed with 0 failed and 120 processed gives true, 0, empty,
                    // READ, 120.
                    if (num3 == 0)
                    {
                        row.Add("true");
                        row.Add("0");
                        row.Add("");
                        row.Add("READ");
                        row.Add(string.Concat(num2));
                        row.Add(text);
                        row.Add(f);
                        row.Add(d);
                        row.Add("");
                    }
                    else
                    {
                        string arg = !Ec.DA(text3) ? ": " + text3 : "";
                        row.Add("false");
                        row.Add("1");
                        row.Add(num3 + " failed rows" + arg);
                        row.Add("DROPPED");
                        row.Add(string.Concat(num2));
                        row.Add(text);
                        row.Add(f);
                        row.Add(d);
                        row.Add("");
                    }
                }
                else
                {
                    if (text2.Equals("NotProcessed"))
                    {
                        num++;
                        row.Add("true");
                        row.Add("0");
                        row.Add("Batch was canceled by Salesforce");
                        row.Add("CANCELED");
                        row.Add("0");
                        row.Add(text);
                        row.Add(f);
                        row.Add(d);
                        row.Add("");
                    }
                    else
                    {
                        row.Add("false");
                        row.Add("2");
                        row.Add(text3);
                        row.Add("FAILED");
                        row.Add("0");
                        row.Add(text);
                        row.Add(f);
                        row.Add(d);
                        row.Add("");
                    }
                }
                try
                {
                    statusWriter.R(row);
                }
                catch (os)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    throw new os("Salesforce", "Could not report status of bulk query: " + Ec.tt(ex), ex);
                }
            }
            if (num == 0)
            {
                throw new os("Salesforce", "Could not execute bulk query, all batches were unsuccessful. Check LastResultInfo#TEMP for more information.");
            }
        }

        public void Xf(string a)
        {
        }

        public void XP(string a)
        {
        }

        public void ff(int a, string d)
        {
        }

        public void fP(string a, string[] d)
        {
        }

        public void Xg(string a)
        {
        }

        public void XH(string a)
        {
        }

        public void Xl(string a)
        {
        }

        public void fg(string a, string d)
        {
        }

        public void fH(string a, string d)
        {
        }

        /// <summary>
        /// Keeps the latest text so the end-element callback can assign it to the field that the
        /// element name selects.
        /// </summary>
        public void XA(string a)
        {
            this.currentText = a;
        }

        /// <summary>
        /// Clearing at each batchInfo start stops values of one batch from carrying into the next
        /// when a child element is missing.
        /// </summary>
        public void sN(string a, string d, string f, bool g)
        {
            if (d.Equals("batchInfo"))
            {
                this.batchId = "";
                this.state = "";
                this.stateMessage = "";
                this.processedText = "";
                this.failedText = "";
            }
        }

        public void sd(string a, string d, string f, bool g)
        {
            if (d.Equals("batchInfo"))
            {
                // The -1 marker is set only for a new batch id, so repeated polls do not reset a
                // count already set by L or lowered by x.
                if (!this.pendingResults.ContainsKey(this.batchId))
                {
                    this.pendingResults.Pi(this.batchId, -1);
                }
                this.batchStates.Pi(this.batchId, this.state);
                this.stateMessages.Pi(this.batchId, Ec.IV(this.stateMessage, ""));
                // A count that cannot be read is stored as 0 instead of aborting the parse.
                try
                {
                    this.processedCounts.Pi(this.batchId, Ec.Ik(this.processedText, 0));
                }
                catch (System.Exception)
                {
                    this.processedCounts.Pi(this.batchId, 0);
                }
                try
                {
                    int num = Ec.Ik(this.failedText, 0);
                    if (num > 0 && this.failOnFailedRows)
                    {
                        this.batchError = new os("500", Ec.eZ("The batch with id = '{0}' has failed with state = '{1}'.", new string[]
                        {
                            this.batchId,
                            this.state
                        }));
                    }
                    this.failedCounts.Pi(this.batchId, num);
                }
                catch (System.Exception)
                {
                    this.failedCounts.Pi(this.batchId, 0);
                }
            }
            else
            {
                // Child elements are matched by name alone; their text waits in these fields until
                // the enclosing batchInfo ends.
                if (d.Equals("id"))
                {
                    this.batchId = this.currentText;
                    return;
                }
                if (d.Equals("state"))
                {
                    this.state = this.currentText;
                    return;
                }
                if (d.Equals("stateMessage"))
                {
                    this.stateMessage = this.currentText;
                    return;
                }
                if (d.Equals("numberRecordsProcessed"))
                {
                    this.processedText = this.currentText;
                    return;
                }
                if (d.Equals("numberRecordsFailed"))
                {
                    this.failedText = this.currentText;
                }
            }
        }
    }
}
