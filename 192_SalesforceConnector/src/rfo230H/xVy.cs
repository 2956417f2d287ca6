/*
 * Runs a bulk query from start to finish. Pc creates the job and its first batch, starts one xVB
 * download worker per thread slot on a shared xVo queue, and under parallel PK chunking waits for
 * the initial batch. ProcessFiles then loops until xVH reports every batch settled. Each pass
 * polls batch states, enqueues result URLs and streams each downloaded CSV file into Nd. Parsed
 * cells reach either si and NE here, which fill pages of a page buffer, or the nested RowWriter.
 * Errors sit in one field and are rethrown as os after each file.
 */
using rfo230H;
using System;
using System.Linq;


namespace rfo230H
{
    internal class xVy : xJP, VI, Ek, yM
    {
        private readonly object waitLock = new object();
        private string jobBaseUrl;
        private xVu requestFactory;
        private xyV xmlReader;
        private xVo resultQueue;
        private string jobId;
        private string firstBatchId;
        private string currentBatchId;
        private IcB<string> columnNames = new IcB<string>();
        private xVH batchTracker;
        private int queryTimeout;
        private int pollingInterval;
        private ot logger;
        private System.Exception error;
        /// <summary>
        /// Created in ProcessFiles; its handler is this instance or a RowWriter, depending on
        /// useRowWriter.
        /// </summary>
        private EL rowParser;
        private int pageSize;
        private IDs pageBuffer;
        private IBB currentPage;
        private int columnIndex;
        /// <summary>
        /// Column positions from the bulkquerydummyfields setting; NE marks these positions and
        /// columnMap skips them.
        /// </summary>
        private int[] dummyFieldPositions;
        private xxu aliasMapping = new xxu();
        /// <summary>
        /// Maps the index of each incoming cell to its position in the page's column list, with
        /// dummy columns skipped.
        /// </summary>
        private int[] columnMap;
        private int jobIdColumn = -1;
        private int batchIdColumn = -1;
        /// <summary>
        /// Set at the start of each file and cleared when its first row ends; header cells take a
        /// separate path while it is true.
        /// </summary>
        private bool readingHeader;
        private bool sanitizeChars;
        /// <summary>
        /// Reset to 0 in ProcessFiles so the throttle in PollBatches does not carry over from an
        /// earlier run.
        /// </summary>
        private long lastPollTime;
        private readonly bool includeIds;
        private readonly bool useRowWriter;
        private readonly xVE options;
        public xVy(xVE options)
        {
            this.options = options;
            // Without a page buffer in the options, rows are set straight on the context by
            // RowWriter.
            this.useRowWriter = !options.p();
            if (!this.useRowWriter)
            {
                this.pageBuffer = options.n();
            }
            this.includeIds = options.k();
        }

        public string gy()
        {
            string b = null;
            return b;
        }

        private void Log(string message)
        {
            if (this.logger != null)
            {
                this.logger.Nf(2, "[Salesforce|Batch] ", message);
            }
        }

        /// <summary>
        /// Builds a lowercase-keyed lookup from the aliasmapping setting: Ec.Mp is applied with ';'
        /// and then with '=', parts[0] lowercased becomes the key and parts[1] the alias. si
        /// lowercases header names before looking them up.
        /// </summary>
        private xxu ParseAliasMapping(string mapping)
        {
            xxu result = new xxu();
            if (!Ec.DA(mapping))
            {
                string[] pairs = Ec.Mp(mapping, true, ";");
                for (int j = 0; j < pairs.Length; j++)
                {
                    string pair = pairs[j];
                    string[] parts = Ec.Mp(pair, true, "=");
                    result.a(parts[0].ToLower(), parts[1]);
                }
            }
            return result;
        }

        /// <summary>
        /// Sends jobInfo XML naming query or queryAll, the lowercased object name, Parallel or
        /// Serial, and CSV, then reads /jobInfo/id. It then sends the query text as the job's first
        /// batch and reads /batchInfo/id. Both ids are needed before Pc builds the tracker URL and
        /// the worker state keys.
        /// </summary>
        private void CreateJob(bool parallel)
        {
            string objectName = this.options.O().ToLower();
            xE request = this.requestFactory.u(this.jobBaseUrl, "application/xml; charset=UTF-8", this.agw.iX(), this.logger);
            xL reader = new xL();
            try
            {
                this.xmlReader.h();
                this.xmlReader.Y(true);
                string operation = this.options.D() ? "queryAll" : "query";
                request.I(Ec.eZ("<jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\">\r\n  <operation>{0}</operation>\r\n  <object>{1}</object>\r\n  <concurrencyMode>{2}</concurrencyMode>\r\n  <contentType>CSV</contentType>\r\n</jobInfo>", new string[]
                {
                    operation,
                    objectName,
                    parallel ? "Parallel" : "Serial"
                }));
                this.xmlReader.I(reader.D(request));
                this.xmlReader.u("/jobInfo/id");
                this.jobId = this.xmlReader.F();
            }
            catch (System.Exception ex)
            {
                // The error body is parsed for /error/exceptionMessage. The os thrown here is
                // caught by the handler below as well, so the final message joins Ec.tt(ex) with
                // this text, as it also does when the body cannot be parsed.
                try
                {
                    this.xmlReader.h();
                    this.xmlReader.I(reader.R());
                    this.xmlReader.u("/error/exceptionMessage");
                    throw new os("QueryBulk", "Failed to create job: " + this.xmlReader.F());
                }
                catch (System.Exception ex2)
                {
                    throw new os("QueryBulk", "Failed to create job: " + Ec.tt(ex) + ": " + Ec.tt(ex2));
                }
            }
            finally
            {
                request.G();
            }
            request = this.requestFactory.u(this.jobBaseUrl + this.jobId + "/batch/", "text/csv; charset=UTF-8", this.agw.iX(), this.logger);
            try
            {
                reader.p();
                request.I(this.options.C());
                this.xmlReader.h();
                this.xmlReader.I(reader.D(request));
                this.xmlReader.u("/batchInfo/id");
                this.firstBatchId = this.xmlReader.F();
            }
            catch (System.Exception ex)
            {
                throw new os("QueryBulk", "Failed to create batch: " + Ec.tt(ex));
            }
            finally
            {
                request.G();
            }
        }

        /// <summary>
        /// Fetches the result list of a completed batch. Each result element pushes one
        /// 'batchId|resultId|url' item, where url is the result URL plus '/' and the result id. The
        /// return value is the number queued, which xVH records as that batch's pending count.
        /// Example: two result elements give two items and a return of 2.
        /// </summary>
        private int EnqueueResults(string batchId)
        {
            string resultUrl = string.Concat(new string[]
            {
                this.jobBaseUrl,
                this.jobId,
                "/batch/",
                batchId,
                "/result"
            });
            this.Log("Fetching results of batch " + batchId);
            xE request = this.requestFactory.u(resultUrl, null, this.agw.iX(), this.logger);
            string response = new xL().Y(request);
            request.G();
            this.xmlReader.h();
            this.xmlReader.Y(true);
            this.xmlReader.I(response);
            this.xmlReader.u("/result-list");
            int num = 0;
            for (int i = 0; i < this.xmlReader.u(); i++)
            {
                this.xmlReader.u("/result-list/[" + (i + 1) + "]");
                // Child elements not named result are neither queued nor counted.
                if (Ec.IC("result", this.xmlReader.j()))
                {
                    string resultId = this.xmlReader.F();
                    this.Log("Enqueuing result " + resultId + " for batch " + batchId);
                    this.resultQueue.k(string.Concat(new string[]
                    {
                        batchId,
                        "|",
                        resultId,
                        "|",
                        resultUrl,
                        "/",
                        resultId
                    }));
                    num++;
                }
                this.xmlReader.u("/result-list");
            }
            this.Log(string.Concat(new object[]
            {
                "Batch ",
                batchId,
                " had ",
                num,
                " results"
            }));
            return num;
        }

        /// <summary>
        /// Polls only when at least pollingInterval has passed since the last poll. Example: with
        /// interval 500 and the last poll at 10,000, a call at 10,400 is skipped and one at 10,500
        /// polls. Each poll refreshes batch states and enqueues results for every newly completed
        /// batch, looping on O until it returns null.
        /// </summary>
        private void PollBatches()
        {
            long num = xAL.C();
            if (num - this.lastPollTime >= (long)this.pollingInterval)
            {
                this.lastPollTime = num;
                this.batchTracker.t(this.logger);
                while (true)
                {
                    string text = this.batchTracker.O();
                    if (text == null)
                    {
                        break;
                    }
                    int value = this.EnqueueResults(text);
                    this.batchTracker.L(text, value);
                }
            }
        }

        /// <summary>
        /// Sends a jobInfo with state Closed to the job URL and returns the response text;
        /// ProcessFiles calls it at the end of its finally block, after cleanup steps that swallow
        /// their own failures.
        /// </summary>
        public string n()
        {
            xE request = this.requestFactory.u(this.jobBaseUrl + this.jobId, "application/xml; charset=UTF-8", this.agw.iX(), this.logger);
            string result = null;
            try
            {
                request.I("<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Closed</state></jobInfo>");
                result = new xL().D(request);
            }
            finally
            {
                request.G();
            }
            return result;
        }

        /// <summary>
        /// Consumes the workers' output until the tracker reports every batch settled. Each
        /// finished file is streamed through xJP.B into the row parser, and any partly filled page
        /// is flushed. The file is then closed, Ec.ig is called on its name, and the batch's
        /// pending count is lowered. When no worker has output, it waits pollingInterval on
        /// waitLock.
        /// </summary>
        private void ProcessFiles(xIR[] workers)
        {
            this.lastPollTime = 0L;
            int num = 0;
            ALW file = null;
            byte[] buffer = new byte[8192];
            this.rowParser = new EL(this.CreateRowHandler());
            Et stream = null;
            try
            {
                this.PollBatches();
                while (!this.batchTracker.q())
                {
                    this.PollBatches();
                    xRV next = null;
                    // The scan starts one past the worker used last, so workers are served in
                    // turn. Example: with 3 workers and num at 1, it checks 2, 0, then 1.
                    for (int i = 0; i < workers.Length; i++)
                    {
                        num = (num + 1) % workers.Length;
                        xIR worker = workers[num];
                        if (worker.wT(0))
                        {
                            next = worker.iE();
                            break;
                        }
                    }
                    if (next == null)
                    {
                        Ec.I(this.waitLock, this.pollingInterval);
                    }
                    else
                    {
                        string text = next.wK("filename");
                        file = (ALW)IAA.B(this.agw, text, 0);
                        // Each file is parsed starting in header mode, with a fresh stream and the
                        // error slot cleared.
                        this.readingHeader = true;
                        this.currentBatchId = next.wK("batchid");
                        stream = xJP.B(this, this.agw);
                        this.error = null;
                        this.Log("Got next file from download worker, reading file " + text);
                        // Reads 8192-byte chunks until u returns 0 or less or an error is held;
                        // the stream calls back into Nd, which feeds the row parser.
                        while (this.error == null)
                        {
                            try
                            {
                                int count = file.u(buffer);
                                if (count <= 0)
                                {
                                    break;
                                }
                                stream.x(buffer, 0, count);
                            }
                            catch (System.Exception ex)
                            {
                                if (this.error == null)
                                {
                                    this.error = ex;
                                }
                            }
                        }
                        // A page still holding content is handed to the buffer now, so this file's
                        // rows are emitted before its batch is counted down.
                        if (this.currentPage != null && this.currentPage.Xm() > 0)
                        {
                            this.pageBuffer.Hv(this.currentPage);
                            this.agw.iU();
                            this.currentPage = null;
                        }
                        try
                        {
                            stream.x(false);
                        }
                        catch (System.Exception)
                        {
                        }
                        stream = null;
                        this.rowParser.Z();
                        this.Log("Current file completed, deleting " + text);
                        try
                        {
                            file.iH();
                        }
                        catch (System.Exception)
                        {
                        }
                        Ec.ig(text);
                        // The pending count is lowered even when an error was recorded; the error
                        // is rethrown right after.
                        this.batchTracker.x(next.wK("batchid"));
                        if (this.error != null)
                        {
                            if (this.error is os)
                            {
                                throw (os)this.error;
                            }
                            throw new os("Salesforce", "Could not process data in batch file (" + text + "): " + Ec.tt(this.error), this.error);
                        }
                    }
                }
            }
            finally
            {
                // Each cleanup step swallows its own failure so the job close in n() still runs.
                try
                {
                    this.rowParser.Nd();
                }
                catch (System.Exception)
                {
                }
                try
                {
                    if (stream != null)
                    {
                        stream.x(true);
                    }
                }
                catch (System.Exception)
                {
                }
                try
                {
                    if (file != null)
                    {
                        file.iH();
                    }
                }
                catch (System.Exception)
                {
                }
                this.n();
            }
        }

        private Ek CreateRowHandler()
        {
            Ek result;
            if (this.useRowWriter)
            {
                result = new xVy.RowWriter(this, this.agw);
            }
            else
            {
                result = this;
            }
            return result;
        }

        /// <summary>
        /// Reads settings from the context and connection, creates the job, and starts the download
        /// workers, registering each in the state store under jobId-worker-i. It then processes
        /// files. The finally block closes the queue so workers leave their loop, calls Qd on each
        /// worker and reports batch statuses; that report throws when no batch succeeded.
        /// </summary>
        public void Pc(AVM b)
        {
            this.agw = b;
            this.h(b);
            string tempDirectory = this.options.W();
            string tableName = this.options.O().ToLower();
            bool createTempTable = Ec.IA(this.agw.yE(""), false);
            bool parallel = this.options.Y();
            bool dummy = this.options.S();
            int dummyFieldCount = this.agw.yv("bulkquerydummyfields");
            this.sanitizeChars = xJP.I(this.agw);
            // Each configured position is read as a number; a count of 0 or less leaves
            // dummyFieldPositions null, so no column is marked.
            if (dummyFieldCount > 0)
            {
                this.dummyFieldPositions = new int[dummyFieldCount];
                for (int i = 0; i < dummyFieldCount; i++)
                {
                    this.dummyFieldPositions[i] = Ec.Ik(this.agw.Hr("bulkquerydummyfields", i), 0);
                }
            }
            this.requestFactory = new xVu(this.dla, createTempTable, dummy, Ec.Di(this.options.x()));
            this.xmlReader = new xyV(null, this);
            this.aliasMapping = this.ParseAliasMapping(this.agw.yE("aliasmapping"));
            Po po = (Po)b.wA("connection");
            this.logger = po.Ai();
            IBc stateStore = (IBc)b.wA("statestore");
            gW gw = ((ft)po).fK();
            this.pageSize = Ec.Ik(this.agw.yE("BulkPageSize"), 2000);
            // The setting is multiplied by 60000; 20 gives 1,200,000, and the workers receive that
            // divided by 1000, i.e. 1200.
            this.queryTimeout = Ec.Ik(this.agw.yE("BulkQueryTimeout"), 20) * 60000;
            int threadCount = Ec.Ik(po.AH("MaxThreads"), 5);
            // A serial job uses a single download worker.
            if (!parallel)
            {
                threadCount = 1;
            }
            this.pollingInterval = Ec.Ik(this.agw.yE("BulkPollingInterval"), 500);
            xIR[] workers = new xIR[threadCount];
            this.pageBuffer = this.options.n();
            this.jobBaseUrl = xJP.j(base.y);
            this.CreateJob(parallel);
            try
            {
                this.resultQueue = new xVo();
                for (int i = 0; i < workers.Length; i++)
                {
                    xVB downloader = new xVB(i, this.resultQueue, tempDirectory, this.requestFactory);
                    xIR worker = b.HT(downloader, b.iX());
                    worker.wv(5);
                    worker.wZ(this.queryTimeout / 1000);
                    worker.wE(1);
                    IMs workerState = new IMs();
                    workerState.e = worker;
                    stateStore.AQ(this.jobId + "-worker-" + i, workerState);
                    worker.wT(0);
                    workers[i] = worker;
                }
                // With PK chunking the tracker polls the job's whole batch list, because further
                // batches appear there; otherwise it watches only the first batch.
                string batchUrl = this.jobBaseUrl + this.jobId + "/batch/";
                if (!this.requestFactory.u())
                {
                    batchUrl += this.firstBatchId;
                }
                this.batchTracker = new xVH(this.agw, this.requestFactory, batchUrl, !this.options.G());
                // Under PK chunking in parallel mode the original batch moves to NotProcessed once
                // chunk batches exist, so processing waits for that state or the query timeout.
                if (parallel && this.requestFactory.u())
                {
                    this.Log("Waiting for dummy batch " + this.firstBatchId + " to initialize");
                    this.batchTracker.M(this.firstBatchId, this.queryTimeout, this.pollingInterval, this.logger);
                }
                this.ProcessFiles(workers);
            }
            finally
            {
                if (this.resultQueue != null)
                {
                    this.resultQueue.k();
                }
                for (int i = 0; i < workers.Length; i++)
                {
                    workers[i].Qd();
                }
                this.batchTracker.D(gw, tableName, this.jobId);
            }
        }

        /// <summary>
        /// Passes decoded characters to the row parser and drops them while the parser does not
        /// exist. When sanitizing, xJP.p may return the same array, in which case the original
        /// offset and length still apply, or a new array, which is passed whole.
        /// </summary>
        public void Nd(char[] b, int d, int g)
        {
            if (this.rowParser != null)
            {
                if (this.sanitizeChars)
                {
                    char[] array = xJP.p(b, d, g);
                    if (array == b)
                    {
                        this.rowParser.Ns(b, d, g);
                    }
                    else
                    {
                        this.rowParser.Ns(array, 0, array.Length);
                    }
                }
                else
                {
                    this.rowParser.Ns(b, d, g);
                }
            }
        }

        /// <summary>
        /// Cell callback when pages are used. In header mode it records column names, swapping in
        /// the alias when the lowercased name is mapped, unless pageBuffer.W() is true; columnNames
        /// is null after the first setup, so later headers depend on that check. For data, the
        /// first cell of a row calls Xf and, with includeIds, writes the job and batch ids. Each
        /// cell then goes to columnMap[columnIndex], stored as null where Ec.DA(b) holds.
        /// </summary>
        public void si(string b)
        {
            if (this.error == null)
            {
                if (this.readingHeader)
                {
                    if (!this.pageBuffer.W())
                    {
                        string text = b;
                        if (this.aliasMapping.ContainsKey(b.ToLower()))
                        {
                            text = (string)this.aliasMapping.R(b.ToLower());
                        }
                        this.columnNames.Add(text);
                    }
                }
                else
                {
                    try
                    {
                        if (this.columnIndex == 0)
                        {
                            this.currentPage.Xf();
                            if (this.includeIds)
                            {
                                this.currentPage.Ar(this.columnMap[this.jobIdColumn], this.jobId);
                                this.currentPage.Ar(this.columnMap[this.batchIdColumn], this.currentBatchId);
                            }
                        }
                        this.currentPage.Ar(this.columnMap[this.columnIndex], Ec.DA(b) ? null : b);
                        this.columnIndex++;
                    }
                    catch (os ex)
                    {
                        this.error = ex;
                    }
                }
            }
        }

        /// <summary>
        /// Row-end callback when pages are used. A header row end, unless pageBuffer.W() is true,
        /// sets up the buffer: id columns go after the data columns, dummy positions get the
        /// evdefen$dummy marker, and columnMap is built. The buffer is sized at pageSize times the
        /// column count, e.g. 2000 × 10 = 20000. Every row end then resets columnIndex. When there
        /// is no page or XP() is true, it polls, hands the page over with agw.iU() and takes a new
        /// one from XK().
        /// </summary>
        public void NE()
        {
            if (this.error == null)
            {
                if (this.readingHeader)
                {
                    if (!this.pageBuffer.W())
                    {
                        if (this.includeIds)
                        {
                            this.jobIdColumn = this.columnNames.Kw();
                            this.batchIdColumn = this.jobIdColumn + 1;
                            this.columnNames.Add("QueryJobId");
                            this.columnNames.Add("QueryBatchId");
                        }
                        int num = this.columnNames.Kw();
                        if (this.dummyFieldPositions != null)
                        {
                            for (int i = 0; i < this.dummyFieldPositions.Length; i++)
                            {
                                this.columnNames.W(this.dummyFieldPositions[i], "evdefen$dummy");
                            }
                        }
                        // columnMap[k] is the position in the full column list of the k-th name
                        // that is not the marker; e.g. [A, marker, C] gives a columnMap starting
                        // [0, 2].
                        int num2 = 0;
                        int num3 = 0;
                        this.columnMap = new int[num];
                        using (xxt<string> iterator = this.columnNames.a())
                        {
                            while (iterator.MoveNext())
                            {
                                string current = iterator.get_Current();
                                if (!current.Equals("evdefen$dummy"))
                                {
                                    this.columnMap[num2] = num3;
                                    num2++;
                                }
                                num3++;
                            }
                        }
                        string[] columns = this.columnNames.q();
                        try
                        {
                            this.pageBuffer.Ay(this.pageSize * this.columnNames.Kw(), columns);
                        }
                        catch (System.Exception ex)
                        {
                            this.error = ex;
                            return;
                        }
                        this.columnNames = null;
                    }
                    this.readingHeader = false;
                }
                this.columnIndex = 0;
                // The header row also falls through to here, so the first page is taken before any
                // data cell arrives.
                if (this.currentPage == null || this.currentPage.XP())
                {
                    try
                    {
                        this.PollBatches();
                        if (this.currentPage != null)
                        {
                            this.pageBuffer.Hv(this.currentPage);
                            this.agw.iU();
                        }
                        this.currentPage = this.pageBuffer.XK();
                    }
                    catch (os ex)
                    {
                        this.error = ex;
                    }
                }
            }
        }
        /// <summary>
        /// Cell handler used when no page buffer is configured: each data cell is set on the
        /// context with HU under its column name, and each row end calls iU. Column names come from
        /// the first file's header as read, with no alias mapping.
        /// </summary>
        internal sealed class RowWriter : Ek
        {
            private readonly AVM context;
            private readonly xVy owner;
            private int columnIndex = 0;
            private bool collectingHeader = true;
            public RowWriter(xVy owner, AVM context)
            {
                this.context = context;
                this.owner = owner;
                this.context.iK().wy(true);
            }

            public void si(string d)
            {
                if (this.owner.error == null)
                {
                    if (this.owner.readingHeader)
                    {
                        // Names are collected only from the first file's header; later files
                        // re-enter header mode, but their names are not added again.
                        if (this.collectingHeader)
                        {
                            this.owner.columnNames.Add(d);
                        }
                        try
                        {
                            this.context.iK().wU("*");
                            return;
                        }
                        catch (os)
                        {
                            return;
                        }
                    }
                    try
                    {
                        // The field name is the header name at the same index, so every file's
                        // columns have to follow the first file's order.
                        this.context.HU(this.owner.columnNames.lZ(this.columnIndex), d);
                    }
                    catch (os ex)
                    {
                        this.owner.error = ex;
                    }
                    this.columnIndex++;
                }
            }

            public void NE()
            {
                if (this.owner.error == null)
                {
                    // The header row end only leaves header mode and polls batches; iU is not
                    // called for it.
                    if (this.owner.readingHeader)
                    {
                        this.owner.readingHeader = false;
                        this.collectingHeader = false;
                        try
                        {
                            this.owner.PollBatches();
                            return;
                        }
                        catch (os ex)
                        {
                            this.owner.error = ex;
                            return;
                        }
                    }
                    this.columnIndex = 0;
                    try
                    {
                        // The id fields are set just before iU, after the row's data fields.
                        if (this.owner.includeIds)
                        {
                            this.context.HU("QueryJobId", this.owner.jobId);
                            this.context.HU("QueryBatchId", this.owner.currentBatchId);
                        }
                        this.context.iU();
                    }
                    catch (os ex)
                    {
                        this.owner.error = ex;
                    }
                }
            }
        }
    }
}
