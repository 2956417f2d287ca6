/*
 * Moves files between the local disk and a stage, and turns columnar temporal values into .NET
 * dates, times and strings. Each transfer sends the command's SQL to the connection's url plus
 * queries/v1/query-request with a fresh requestId, then passes the response to GTN.C to fill the
 * shared stage object before any file is moved. ThreadedStageTransfer queues one task per file on
 * a worker pool and blocks in WaitForCompletion until the pool callbacks have counted as many
 * finished tasks as were queued. SequentialStageTransfer handles each file in turn on the calling
 * thread. Both collect one string row per file into the returned result set.
 * TemporalValueConverter.Create picks a converter from a field's logicalType metadata, and each
 * converter reads raw integers from a vector and offsets them from the Unix epoch.
 */
using System;
using System.Linq;
using System.Text;

namespace owo220a
{
    /// <summary>
    /// Runs uploads, loads and downloads in parallel by queuing tasks on workerPool. This object is
    /// handed to the pool in the constructor and implements its callbacks, so Xi and YS run on
    /// worker threads and update the counters that WaitForCompletion polls.
    /// </summary>
    internal sealed class ThreadedStageTransfer : GTN, XXk
    {
        /// <summary>
        /// Number of tasks the current operation queues. It is set before the first task is queued,
        /// and WaitForCompletion keeps looping while completedCount is below it.
        /// </summary>
        private int expectedCount;
        private XEF workerPool;
        private GTB stage;
        private dG connection;
        /// <summary>
        /// Rows are added from the completion callback, so their order follows the order in which
        /// tasks finish, not the order of the files.
        /// </summary>
        private XEA<string[]> results;
        /// <summary>
        /// Used only by WaitForCompletion. Monitor.Wait with a 20 ms timeout makes each loop pass a
        /// short sleep, and no method of this class pulses it.
        /// </summary>
        private object waitLock = new object();
        /// <summary>
        /// Time of the latest task completion or failure, or the moment waiting began. The timeout
        /// is measured from this value, so it limits idle time between completions, not the total
        /// run time. Worker threads write it with Interlocked.Exchange.
        /// </summary>
        protected internal long lastActivity = 0L;
        /// <summary>
        /// Counts finished tasks, successful and failed alike, so a failure cannot leave the wait
        /// loop short of expectedCount.
        /// </summary>
        protected internal int completedCount = 0;

        public ThreadedStageTransfer(int threads, GTB stage, dG connection)
        {
            this.stage = stage;
            this.connection = connection;
            this.results = new XEA<string[]>();
            this.workerPool = new XEF(this, threads);
            // When stage.b is 3, stage.p is filled from the connection up front. The per-file load
            // in JR is skipped for that stage kind.
            if (this.stage.b == 3)
            {
                this.stage.p = GTN.r(connection);
            }
        }

        /// <summary>
        /// Uploads every file that matches the command's pattern. It requests stage details, then
        /// queues one upload task per file, choosing a compression for each. It waits for all tasks
        /// and rethrows any recorded failure before returning the rows the tasks produced.
        /// </summary>
        public override BT Vc(GLo command)
        {
            string filePattern = command.C();
            if (IF.Uq(filePattern))
            {
                throw new Ad("CoreException", "No files to upload.");
            }
            string directory = IF.Uc(filePattern);
            string pattern = VCm.t(filePattern, directory.Length + 1);
            string[] files = IF.I(directory, pattern, true);
            if (files.Length == 0)
            {
                // An empty pattern and a pattern that matches nothing both fail with the same
                // message.
                throw new Ad("CoreException", "No files to upload.");
            }
            // Set before any task is queued, so a task that finishes early cannot meet a stale
            // target.
            this.expectedCount = files.Length;
            string sql = IF.Ug(command.uY(), false);
            string url = this.connection.XH("url");
            if (url[url.Length - 1] != '/')
            {
                url += "/";
            }
            VCR requestUrl = new VCR();
            requestUrl.AT(url).AT("queries/v1/query-request").AT("?");
            requestUrl.AT("requestId=").AT(System.Guid.NewGuid().ToString());
            string body = GdW.a(GdW.a(sql, null, GdW.I(this.connection)));
            string response = GdW.j(requestUrl.ToString(), body, "application/json", this.connection);
            // Fills the shared stage object from the response. CreateUploadTask reads stage.N and
            // the tasks receive this stage, so the order matters.
            GTN.C(response, this.stage);
            for (int index = 0; index < files.Length; index++)
            {
                string extension = null;
                Um data = null;
                string targetCompression = "NONE";
                long sourceSize = 0L;
                string fileName = IF.D(files[index]);
                bool compress = true;
                // The file is compressed here only when command.L() is true, GTN.v rejects the
                // file, and the source compression is empty or AUTO_DETECT. A named compression
                // such as "GZIP" becomes the target compression, and the bytes are sent as read.
                string sourceCompression = command.y();
                if (!command.L())
                {
                    compress = false;
                }
                else if (GTN.v(files[index]))
                {
                    compress = false;
                }
                else if (!IF.Uq(sourceCompression) && !IF.Uj(sourceCompression, "AUTO_DETECT"))
                {
                    targetCompression = sourceCompression;
                    compress = false;
                }
                // The compressed branch wraps the GTN.D output and marks the target as GZIP with a
                // ".gz" extension. The other branch reads the raw bytes, so sourceSize then equals
                // the data length.
                if (compress)
                {
                    sourceSize = IF.r(files[index]);
                    VFW stream = (VFW)RN.q(RB.O, files[index], 2);
                    data = new Um(GTN.D(fileName, stream));
                    extension = ".gz";
                    targetCompression = "GZIP";
                }
                else
                {
                    // For files that GTN.v accepts, the target compression comes from GTN.w, which
                    // overrides the "NONE" default or a named source compression.
                    if (GTN.v(files[index]))
                    {
                        targetCompression = GTN.w(files[index]);
                    }
                    byte[] bytes = RN.x(RB.O, files[index], 2);
                    sourceSize = bytes.Length;
                    data = new Um(bytes);
                }
                Gdp task = this.CreateUploadTask(command.j(), fileName, data);
                task.C();
                task.b(extension);
                task.F(command.j());
                this.workerPool.U(task);
                // Normalizes only the source compression reported on the task: an empty value
                // becomes "NONE", and AUTO_DETECT is replaced by what GTN.w gives for the file.
                // The compression decision above is already made.
                if (IF.Uq(sourceCompression))
                {
                    sourceCompression = "NONE";
                }
                else if (IF.Uj(sourceCompression, "AUTO_DETECT"))
                {
                    sourceCompression = GTN.w(files[index]);
                }
                task.x(sourceSize);
                task.M(data.s());
                task.C(sourceCompression);
                task.U(targetCompression);
            }
            this.WaitForCompletion();
            // YS stores failures in base.c, and each failure overwrites the one before it, so only
            // the most recent error is thrown once every task has finished.
            if (base.c != null)
            {
                throw base.c;
            }
            BT result = new GFj(GTN.X, this.results);
            return result;
        }

        /// <summary>
        /// Loads the queued PendingUpload items. One load task (isLoad true) is queued for each,
        /// and after all of them finish either the SQL is run directly or the per-file load results
        /// are summed into a row count.
        /// </summary>
        public override int JR(string sql, string[] parameters)
        {
            // stagePath is computed before any upload and then passed to GTN.L as the location of
            // the files to load.
            string stagePath = GTN.U(this.stage, this.connection);
            this.expectedCount = G.WQ();
            for (int i = 0; i < G.WQ(); i++)
            {
                PendingUpload pending = G.nu(i);
                this.workerPool.U(this.CreateUploadTask(true, pending.FileName, pending.Data));
            }
            this.WaitForCompletion();
            // For stage kind 3, the SQL runs through GdW.S with stage.I and its XB() value is
            // returned as is. No load listing is read and no files are passed to GTN.N.
            if (this.stage.b == 3)
            {
                return GdW.S(sql, null, this.connection, null, null, this.stage.I).XB();
            }
            // Tracks every file the load reports, so the finally block can pass each one to GTN.N
            // when stage.j.X is set. This also happens if reading the results throws, but then
            // only the files read so far are passed.
            XEA<string> loadedFiles = new XEA<string>();
            try
            {
                int rowCount = 0;
                GFo loadResult = GTN.L(this.stage.p, stagePath, parameters, XjI.g(sql).F(), this.connection);
                // Rows with an empty file name are skipped, and rows_loaded is summed over the
                // others. For example, (a, 10), ("", 3), (b, 5) gives 15.
                while (loadResult.Xu())
                {
                    string file = (string)loadResult.r("file", 16);
                    if (IF.Uq(file))
                    {
                        continue;
                    }
                    loadedFiles.Add(file);
                    rowCount += (int)loadResult.r("rows_loaded", 11);
                }
                return rowCount;
            }
            finally
            {
                if (this.stage.j.X)
                {
                    for (int i = 0; i < loadedFiles.WQ(); i++)
                    {
                        GTN.N(loadedFiles.nu(i), this.stage, this.connection);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads every file named in the stage response to command.k(). One download task per
        /// entry of stage.dch is queued, using the cloud code in stage.N, and after the wait any
        /// recorded failure is rethrown.
        /// </summary>
        public override BT Vf(GLj command)
        {
            string targetDirectory = command.k();
            string sql = IF.Ug(command.uY(), false);
            string url = this.connection.XH("url");
            if (url[url.Length - 1] != '/')
            {
                url += "/";
            }
            VCR requestUrl = new VCR();
            requestUrl.AT(url).AT("queries/v1/query-request").AT("?");
            requestUrl.AT("requestId=").AT(System.Guid.NewGuid().ToString());
            string body = GdW.a(GdW.a(sql, null, GdW.I(this.connection)));
            string response = GdW.j(requestUrl.ToString(), body, "application/json", this.connection);
            GTN.C(response, this.stage);
            // The number of downloads is the length of stage.dch, as filled by GTN.C just above.
            this.expectedCount = this.stage.dch.Length;
            for (int index = 0; index < expectedCount; index++)
            {
                this.workerPool.U(this.CreateDownloadTask(this.stage.N, index, targetDirectory));
            }
            this.WaitForCompletion();
            if (base.c != null)
            {
                throw base.c;
            }
            BT result = new GFj(GTN.dcl, this.results);
            return result;
        }

        /// <summary>
        /// TR, TG, Ti and XG do no bookkeeping. Only Xi and YS change the state that the wait loop
        /// reads.
        /// </summary>
        public void TR(XXC pool)
        {
        }

        public void TG(XXC pool)
        {
        }
        public void Ti(XXC pool)
        {
        }
        public void XG(XXC pool, XkZ task)
        {
        }

        /// <summary>
        /// Stores the row produced by an upload (Gdp) or download (Gdo) task when it is not null,
        /// then counts the task and stamps lastActivity. The row is added before the counter moves,
        /// so by the time the waiting thread sees the final count, the last row is already stored.
        /// </summary>
        public void Xi(XXC pool, XkZ task)
        {
            if (task is Gdp)
            {
                string[] row = ((Gdp)task).t();
                if (row != null)
                {
                    this.results.Add(row);
                }
            }
            else if (task is Gdo)
            {
                string[] row = ((Gdo)task).r();
                if (row != null)
                {
                    this.results.Add(row);
                }
            }
            long now = VCk.a();
            System.Threading.Interlocked.Increment(ref this.completedCount);
            System.Threading.Interlocked.Exchange(ref this.lastActivity, now);
        }

        /// <summary>
        /// A failed task still counts as finished, so the wait loop can end. The error is kept in
        /// base.c for Vc and Vf to rethrow, and a later failure replaces an earlier one.
        /// </summary>
        public void YS(XXC pool, XkZ task, System.Exception error)
        {
            long now = VCk.a();
            System.Threading.Interlocked.Increment(ref this.completedCount);
            System.Threading.Interlocked.Exchange(ref this.lastActivity, now);
            base.c = error;
        }

        /// <summary>
        /// Polls about every 20 ms until completedCount reaches expectedCount. It throws when no
        /// task has finished within the timeout since lastActivity. Because the loop is do/while,
        /// it waits at least once even when nothing was queued.
        /// </summary>
        private void WaitForCompletion()
        {
            // A zero lastActivity means nothing has been recorded yet, so the timeout starts from
            // now instead of from time zero, which would expire at once.
            if (this.lastActivity == 0L)
            {
                long now = VCk.a();
                System.Threading.Interlocked.Exchange(ref this.lastActivity, now);
            }
            bool timedOut = false;
            // The connection's Timeout setting defaults to 120 and is multiplied by 1000, which
            // gives 120000 in VCk.a() units. A timeout of zero or less turns the check off.
            long timeout = this.connection.YY("Timeout", 120) * 1000;
            do
            {
                lock (this.waitLock)
                {
                    System.Threading.Monitor.Wait(this.waitLock, 20);
                }
                // Each completion moves lastActivity forward. With 120000, tasks that finish 60000
                // apart never time out, but a gap longer than 120000 with no completion does.
                long deadline = this.lastActivity + timeout;
                if (timeout > 0L && deadline < VCk.a())
                {
                    timedOut = true;
                    break;
                }
            } while (this.completedCount < this.expectedCount);
            if (timedOut)
            {
                // The timeout is logged at level 2 only when the connection has a logger and its
                // level is at least 2. It is thrown in either case.
                if (this.connection.fc() != null && this.connection.ap() >= 2)
                {
                    this.connection.fc().YW(2, "Uploader", "Upload to " + this.stage.B + " Timeout.");
                }
                throw new Ad("CoreException", "Upload to " + this.stage.B + " Timeout.");
            }
        }

        /// <summary>
        /// Chooses the upload task type from stage.N: 2 gives Gdj and 1 gives GdF. Any other value
        /// throws before a task is created.
        /// </summary>
        private Gdp CreateUploadTask(bool isLoad, string fileName, Um data)
        {
            Gdp task = null;
            if (this.stage.N == 2)
            {
                task = new Gdj(isLoad, fileName, data, this.stage, this.connection);
            }
            else if (this.stage.N == 1)
            {
                task = new GdF(isLoad, fileName, data, this.stage, this.connection);
            }
            else
            {
                throw new Ad("CoreException", "Unknown CLOUD to upload.");
            }
            Gdp result = task;
            return result;
        }

        /// <summary>
        /// Chooses the download task type from the cloud code: 1 gives GdT and 2 gives Gdd. Any
        /// other value throws, with the same message used for uploads.
        /// </summary>
        private Gdo CreateDownloadTask(int cloud, int index, string targetDirectory)
        {
            Gdo task;
            if (cloud == 1)
            {
                task = new GdT(index, targetDirectory, this.stage, this.connection);
            }
            else if (cloud == 2)
            {
                task = new Gdd(index, targetDirectory, this.stage, this.connection);
            }
            else
            {
                throw new Ad("CoreException", "Unknown CLOUD to upload.");
            }
            return task;
        }
    }

    /// <summary>
    /// Performs the same stage operations one file at a time on the calling thread. There is no
    /// pool, counter or timeout, and an exception from any file ends the whole operation at once.
    /// </summary>
    internal sealed class SequentialStageTransfer : GTN
    {
        private GTB stage;
        private dG connection;
        private XEA<string[]> results;

        public SequentialStageTransfer(GTB stage, dG connection)
        {
            this.stage = stage;
            this.connection = connection;
            this.results = new XEA<string[]>();
        }

        /// <summary>
        /// Sums the row counts of each PendingUpload loaded in turn. The index passed to LoadFile
        /// also selects that item's entry in stage.dci.
        /// </summary>
        public override int JR(string sql, string[] parameters)
        {
            int count = G.WQ();
            int total = 0;
            for (int index = 0; index < count; index++)
            {
                total += this.LoadFile(index, sql, parameters, G.nu(index));
            }
            int result;
            return result = total;
        }

        /// <summary>
        /// Requests stage details for the download command, then fetches each entry of stage.dch in
        /// order. Rows therefore follow stage order, unlike in the threaded transfer.
        /// </summary>
        public override BT Vf(GLj command)
        {
            string sql = IF.Ug(command.uY(), false);
            string url = this.connection.XH("url");
            if (url[url.Length - 1] != '/')
            {
                url += "/";
            }
            string target = command.k();
            string targetDirectory = IF.Uc(target);
            if (!IF.q(targetDirectory))
            {
                IF.h(targetDirectory);
            }
            VCR requestUrl = new VCR();
            requestUrl.AT(url).AT("queries/v1/query-request").AT("?");
            requestUrl.AT("requestId=").AT(System.Guid.NewGuid().ToString());
            string body = GdW.a(GdW.a(sql, null, GdW.I(this.connection)));
            string response = GdW.j(requestUrl.ToString(), body, "application/json", this.connection);
            GTN.C(response, this.stage);
            // DownloadFile reads stage.m at the same index, so stage.m must have at least as many
            // entries as stage.dch.
            int count = this.stage.dch.Length;
            for (int index = 0; index < count; index++)
            {
                this.DownloadFile(index, target);
            }
            BT result = new GFj(GTN.dcl, this.results);
            return result;
        }

        /// <summary>
        /// Uploads each matching file in turn. Every file gets fresh connection settings and its
        /// own query-request in UploadFile, and rows follow the order of the file list.
        /// </summary>
        public override BT Vc(GLo command)
        {
            string filePattern = command.C();
            if (IF.Uq(filePattern))
            {
                throw new Ad("CoreException", "No files to upload.");
            }
            string directory = IF.Uc(filePattern);
            string pattern = VCm.t(filePattern, directory.Length + 1);
            string[] files = IF.I(directory, pattern, true);
            if (files.Length == 0)
            {
                throw new Ad("CoreException", "No files to upload.");
            }
            for (int index = 0; index < files.Length; index++)
            {
                VWX settings = XBF.F();
                FY.U(settings, this.connection);
                string[] row = this.UploadFile(files[index], settings, command);
                this.results.Add(row);
            }
            BT result = new GFj(GTN.X, this.results);
            return result;
        }

        /// <summary>
        /// Fetches one stage file by GET from stage.m[index] and decrypts it when the response
        /// carries encryption metadata. The resulting bytes are written under targetDirectory using
        /// the name in stage.dch[index], and one result row is appended.
        /// </summary>
        private void DownloadFile(int index, string targetDirectory)
        {
            VWX settings = XBF.F();
            FY.U(settings, this.connection);
            string fileUrl = this.stage.m[index];
            settings.nT("url", fileUrl);
            GV request = new GV(settings);
            request.GN((int)this.connection.XE((XWL)169));
            // The master key is read only when stage.dci has an entry at this index. Otherwise it
            // stays null and is passed to the decryptor as null.
            string masterKey = null;
            if (this.stage.dci != null && index < this.stage.dci.Length)
            {
                VBG<string, string> credentials = this.stage.dci[index];
                if (credentials.ContainsKey("queryStageMasterKey"))
                {
                    masterKey = credentials.C("queryStageMasterKey");
                }
            }
            Um data = null;
            Gk client = new Gk();
            Vp transport = new Vp(request, true);
            // The transport is released in the finally block even when the GET throws. Its
            // response headers are still read afterwards.
            try
            {
                data = new Um(client.y(transport, "GET"));
            }
            finally
            {
                transport.D();
            }
            string encryptionData = null;
            VCN headers = transport.w();
            VCI headerNames = headers.I();
            // Scans every response header, and the encryption metadata is taken from the
            // x-goog-meta-encryptiondata header when present. If that header is absent, the data
            // is written as received.
            while (headerNames.EK())
            {
                string header = (string)headerNames.EB();
                if (IF.Uj(header, "x-goog-meta-encryptiondata"))
                {
                    encryptionData = (string)headers.o(header);
                }
            }
            GFX decryptor = null;
            if (!IF.Uq(encryptionData))
            {
                VG parser = new Vh();
                parser.s(encryptionData);
                parser.l("StringProcessingOptions=3");
                parser.U(true);
                parser.l();
                decryptor = new GFX(masterKey, parser);
            }
            if (decryptor != null)
            {
                data = decryptor.I(data);
            }
            // The size is taken after decryption, so the Size column reports the decrypted length.
            int size = data.s();
            string targetPath = IF.j(targetDirectory, this.stage.dch[index]);
            // Rejects stage file names that resolve outside the target directory. For example,
            // "../x.csv" fails before anything is written.
            if (!IsInsideDirectory(targetDirectory, targetPath))
            {
                throw new Ad("CoreException", "Invalid file name to download: " + this.stage.dch[index]);
            }
            string targetDir = IF.Uc(targetPath);
            if (!IF.q(targetDir))
            {
                IF.h(targetDir);
            }
            RN.J(RB.O, data.I(), targetPath, 2, false, 0, data.s());
            // Rows are sized to the GTN.dcl column list, and GTN.C places each value by its column
            // name.
            string[] row = new string[GTN.dcl.Length];
            GTN.C("File", this.stage.dch[index], GTN.dcl, row);
            GTN.C("Size", IF.UK(size), GTN.dcl, row);
            GTN.C("Status", "DOWNLOADED", GTN.dcl, row);
            GTN.C("Encryption", decryptor == null ? "NONE" : "Decrypted", GTN.dcl, row);
            GTN.C("Message", "", GTN.dcl, row);
            this.results.Add(row);
        }

        /// <summary>
        /// Resolves both paths to full form and requires path to start with the base directory plus
        /// a separator, compared ordinally and ignoring case. An empty base means the current
        /// directory. Without the appended separator, "/out" would accept "/out2/f". A path equal
        /// to the base itself fails.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            string basePath = System.IO.Path.GetFullPath(IF.Uq(baseDirectory) ? "." : baseDirectory);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            string fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uploads one pending item with its stage credentials, then loads it. For stage kind 3 the
        /// SQL runs directly. Otherwise rows_loaded is summed over the files the load reports,
        /// skipping empty names, and each reported file is passed to GTN.N when stage.j.X is set.
        /// </summary>
        private int LoadFile(int index, string sql, string[] parameters, PendingUpload pending)
        {
            // The value returned by GTN.U is discarded here, unlike in the threaded JR. The load
            // below reads stage.I instead.
            GTN.U(this.stage, this.connection);
            VWX settings = XBF.F();
            FY.U(settings, this.connection);
            // When stage.dci is present it must hold an entry at index, because the array is
            // indexed without a bounds check.
            if (this.stage.dci != null)
            {
                VBG<string, string> credentials = this.stage.dci[index];
                if (credentials.ContainsKey("smkId"))
                {
                    settings.nT("_querystagesmkid", credentials.C(""));
                }
                if (credentials.ContainsKey("queryId"))
                {
                    settings.nT("_querystagequeryid", credentials.C("queryId"));
                }
                if (credentials.ContainsKey("queryStageMasterKey"))
                {
                    settings.nT("_querytagemasterkey", credentials.C("queryStageMasterKey"));
                }
            }
            settings.nT("_gcppresignedurl", this.stage.H);
            // Gjj.j receives the settings filled above, so the credential keys and the presigned
            // URL must be set before this call.
            Gjj.j(settings, pending.Data);
            int rowCount = 0;
            if (this.stage.b == 3)
            {
                rowCount = GdW.S(sql, null, this.connection, null, null, this.stage.I).XB();
            }
            else
            {
                XEA<string> loadedFiles = new XEA<string>();
                try
                {
                    GFo loadResult = GTN.L(this.stage.p, this.stage.I, parameters, XjI.g(sql).F(), this.connection);
                    while (loadResult.Xu())
                    {
                        string file = (string)loadResult.r("file", 16);
                        if (IF.Uq(file))
                        {
                            continue;
                        }
                        loadedFiles.Add(file);
                        rowCount += (int)loadResult.r("rows_loaded", 11);
                    }
                    return rowCount;
                }
                finally
                {
                    if (this.stage.j.X)
                    {
                        for (int i = 0; i < loadedFiles.WQ(); i++)
                        {
                            GTN.N(loadedFiles.nu(i), this.stage, this.connection);
                        }
                    }
                }
            }
            // Reached only from the stage kind 3 branch, because the other branch returns from
            // inside its try block.
            return rowCount;
        }

        /// <summary>
        /// Runs the query-request for one file with SQL built by command.D(path). It applies the
        /// stage's credentials and uploads the data, compressed or as read by the same rules as the
        /// threaded Vc, and returns the file's result row.
        /// </summary>
        private string[] UploadFile(string path, VWX settings, GLo command)
        {
            string sql = command.D(path);
            string url = this.connection.XH("url");
            if (url[url.Length - 1] != '/')
            {
                url += "/";
            }
            VCR requestUrl = new VCR();
            requestUrl.AT(url).AT("queries/v1/query-request").AT("?");
            requestUrl.AT("requestId=").AT(System.Guid.NewGuid().ToString());
            string body = GdW.a(GdW.a(sql, null, GdW.I(this.connection)));

            string response = GdW.j(requestUrl.ToString(), body, "application/json", this.connection);
            GTN.C(response, this.stage);
            // Credentials are applied only when the stage returned exactly one entry. With none or
            // several, the settings carry only the presigned URL.
            if (this.stage.dci != null && this.stage.dci.Length == 1)
            {
                VBG<string, string> credentials = this.stage.dci[0];
                if (credentials.ContainsKey("smkId"))
                {
                    settings.nT("_querystagesmkid", credentials.C(""));
                }
                if (credentials.ContainsKey("queryId"))
                {
                    settings.nT("_querystagequeryid", credentials.C("queryId"));
                }
                if (credentials.ContainsKey("queryStageMasterKey"))
                {
                    settings.nT("_querytagemasterkey", credentials.C("queryStageMasterKey"));
                }
            }
            settings.nT("_gcppresignedurl", this.stage.H);
            string[] row = new string[GTN.X.Length];
            string extension = null;
            Um data = null;
            // Starts as null rather than "NONE", so a file sent as read with no named or detected
            // compression reports a null TargetCompression.
            string targetCompression = null;
            string fileName = IF.D(path);
            long sourceSize = 0L;
            bool compress = true;
            string sourceCompression = command.y();
            if (!command.L())
            {
                compress = false;
            }
            else if (GTN.v(path))
            {
                compress = false;
            }
            else if (!IF.Uq(sourceCompression) && !IF.Uj(sourceCompression, "AUTO_DETECT"))
            {
                targetCompression = sourceCompression;
                compress = false;
            }
            if (compress)
            {
                sourceSize = IF.r(path);
                VFW stream = (VFW)RN.q(RB.O, path, 2);
                data = new Um(GTN.D(fileName, stream));
                extension = ".gz";
                targetCompression = "GZIP";
            }
            else
            {
                if (GTN.v(path))
                {
                    targetCompression = GTN.w(path);
                }
                byte[] bytes = RN.x(RB.O, path, 2);
                sourceSize = bytes.Length;
                data = new Um(bytes);
            }
            Gjj.j(settings, data);
            int targetSize = data.s();
            if (IF.Uq(sourceCompression))
            {
                sourceCompression = "NONE";
            }
            else if (IF.Uj(sourceCompression, "AUTO_DETECT"))
            {
                sourceCompression = GTN.w(path);
            }
            // A compressed upload reports the name with ".gz" added. For example, "a.csv" becomes
            // "a.csv.gz".
            string targetName = fileName;
            if (!IF.Uq(extension))
            {
                targetName += extension;
            }
            GTN.C("Source", fileName, GTN.X, row);
            GTN.C("SourceSize", IF.Ur(sourceSize), GTN.X, row);
            GTN.C("Target", targetName, GTN.X, row);
            GTN.C("SourceCompression", sourceCompression, GTN.X, row);
            GTN.C("TargetCompression", targetCompression, GTN.X, row);
            GTN.C("Status", "Uploaded", GTN.X, row);
            GTN.C("TargetSize", IF.UK(targetSize), GTN.X, row);
            // The Encryption column is filled only when stage.dcg is true. Otherwise that cell
            // stays null.
            if (this.stage.dcg)
            {
                GTN.C("Encryption", "Encrypted", GTN.X, row);
            }
            string[] result = row;
            return result;
        }
    }

    /// <summary>
    /// Pairs a file name with its data for the load path. Both transfer classes read FileName and
    /// Data in their JR methods.
    /// </summary>
    internal sealed class PendingUpload
    {
        public string FileName;
        public Um Data;
        internal static byte[] SharedBuffer;

        public PendingUpload(string fileName, Um data)
        {
            this.Data = data;
            this.FileName = fileName;
        }
    }

    /// <summary>
    /// Base for converters that turn temporal column values into .NET values. Subclasses keep the
    /// field metadata and parse it into TypeInfo at construction. ConvertValue sends each request
    /// to one of the typed getters, and they share the epoch and power-of-ten helpers below.
    /// </summary>
    internal abstract class TemporalValueConverter
    {
        protected internal GIR Field;
        protected internal GFm TypeInfo;
        protected internal dG Connection;

        protected internal abstract string GetString(int row, GBU vector);

        protected internal abstract System.DateTime GetDate(int row, GBU vector);

        protected internal abstract System.TimeSpan GetTime(int row, GBU vector);

        protected internal abstract System.DateTime GetTimestamp(int row, GBU vector);

        public abstract object GetValue(int row, GBU vector);

        /// <summary>
        /// Every converter adds its days, ticks or milliseconds to this UTC Unix epoch.
        /// </summary>
        protected static readonly System.DateTime Epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        protected static readonly System.TimeZoneInfo UtcZone = System.TimeZoneInfo.Utc;

        protected static readonly System.TimeZoneInfo LocalZone = System.TimeZoneInfo.Local;

        /// <summary>
        /// Builds a converter from the field's metadata entries, where the last logicalType and
        /// scale seen win. It returns null when logicalType is missing or unrecognized, and also
        /// for FIXED with a scale of zero or less.
        /// </summary>
        public static TemporalValueConverter Create(GIR field, dG connection)
        {
            TemporalValueConverter converter = null;
            int count = field.r();
            int scale = 0;
            string logicalType = null;
            for (int index = 0; index < count; index++)
            {
                GYk entry = field.t(index);
                string key = entry.h();
                string value = entry.C();
                if (IF.Uj(key, "logicalType"))
                {
                    logicalType = value;
                }
                else if (IF.Uj(key, "scale"))
                {
                    scale = IF.z(value, 0);
                }
            }
            if (!IF.Uq(logicalType))
            {
                if (IF.Uj(logicalType, "DATE"))
                {
                    converter = new DateValueConverter(field, connection);
                }
                else if (IF.Uj(logicalType, "TIME"))
                {
                    converter = new TimeValueConverter(field, connection);
                }
                else if (IF.Uj(logicalType, "TIMESTAMP_LTZ"))
                {
                    converter = new LocalTimestampValueConverter(field, connection);
                }
                else if (IF.Uj(logicalType, "TIMESTAMP_NTZ"))
                {
                    converter = new GTQ(field, connection);
                }
                else if (IF.Uj(logicalType, "TIMESTAMP_TZ"))
                {
                    converter = new GTm(field, connection);
                }
                else if (IF.Uj(logicalType, "FIXED"))
                {
                    if (scale > 0)
                    {
                        converter = new GTW(field, connection, scale);
                    }
                }
            }
            TemporalValueConverter result = converter;
            return result;
        }

        /// <summary>
        /// Powers of ten from 10^0 to 10^9, all of which fit in an int. Both helpers below index
        /// into this table.
        /// </summary>
        protected internal static int[] PowersOfTen = new int[]
        {
            1,
            10,
            100,
            1000,
            10000,
            100000,
            1000000,
            10000000,
            100000000,
            1000000000
        };

        protected internal TemporalValueConverter(GIR field, dG connection)
        {
            this.Field = field;
            this.Connection = connection;
            this.TypeInfo = this.ReadTypeInfo(this.Field);
        }

        /// <summary>
        /// Maps target type codes 16, 5, 17 and 6 to GetString, GetDate, GetTime and GetTimestamp.
        /// Any other code returns GetValue's object unchanged.
        /// </summary>
        public object ConvertValue(int row, int targetType, GBU vector)
        {
            object result;
            switch (targetType)
            {
                case 16:
                    {
                        result = this.GetString(row, vector);
                        break;
                    }
                case 5:
                    {
                        result = this.GetDate(row, vector);
                        break;
                    }
                case 17:
                    {
                        result = this.GetTime(row, vector);
                        break;
                    }
                case 6:
                    {
                        result = this.GetTimestamp(row, vector);
                        break;
                    }
                default:
                    {
                        result = this.GetValue(row, vector);
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// Multiplies by 10^(9 - scale) to turn a value at the given scale into nanoseconds. For
        /// example, scale 3 and value 1500 give 1,500,000,000. The scale must lie between 0 and 9
        /// to index the table.
        /// </summary>
        protected internal static long ScaleToNanos(long value, int scale)
        {
            int factor = PowersOfTen[9 - scale];
            long result = value * (long)factor;
            return result;
        }

        /// <summary>
        /// Handles exponents above 9 by multiplying in chunks of 10^9. For example, 12 gives 10^9 ×
        /// 10^3. The exponent must not be negative.
        /// </summary>
        protected internal static long PowerOfTen(int exponent)
        {
            long factor = 1L;
            while (exponent > 9)
            {
                factor *= PowersOfTen[9];
                exponent -= 9;
            }
            long result = factor * (long)PowersOfTen[exponent];
            return result;
        }

        public static GTs[] FormatMappings = new GTs[]
        {
            new GTs("YY", "yy", "yy"),
            new GTs("YYYY", "yyyy", "yyyy"),
            new GTs("MON", "MMM", "MMM"),
            new GTs("DD", "dd", "dd"),
            new GTs("DY", "EEE", "ddd"),
            new GTs("HH24", "HH", "HH"),
            new GTs("HH12", "hh", "hh"),
            new GTs("AM", "a", "tt"),
            new GTs("PM", "a", "tt"),
            new GTs("MI", "mm", "mm"),
            new GTs("SS", "ss", "ss"),
            new GTs("TZH:TZM", "XXX", "zzz"),
            new GTs("TZHTZM", "XX", "zzz"),
            new GTs("TZH", "X", "zz"),
            new GTs("TZD", "z", "zzz")
        };

        /// <summary>
        /// Translates a format through every mapping, then expands the first "FF" found after
        /// position 0 into fraction digits. "FF3" becomes "fff", and a bare "FF" takes TypeInfo.l
        /// digits, so a scale of 6 gives "ffffff". An "FF" at position 0 is left untouched.
        /// </summary>
        protected internal static string ToDotNetFormat(string format, GFm typeInfo)
        {
            string result = format;
            for (int index = 0; index < FormatMappings.Length; index++)
            {
                result = IF.UY(result, FormatMappings[index].u, FormatMappings[index].L());
            }
            int digits = -1;
            int position = result.IndexOf("FF");
            if (position > 0)
            {
                char next = position + 2 < result.Length ? result[position + 2] : ' ';
                string token = "FF";
                if (char.IsDigit(next))
                {
                    digits = next - '0';
                    token += next;
                }
                else
                {
                    digits = typeInfo.l;
                }
                VCR fraction = new VCR();
                for (int index = 0; index < digits; index++)
                {
                    fraction.AT("f");
                }
                result = IF.UY(result, token, fraction.ToString());
            }
            string converted = result;
            return converted;
        }

        /// <summary>
        /// Copies metadata entries into TypeInfo: byteLength to c, scale to l, charLength to N,
        /// logicalType to k and precision to M. Numbers are parsed by IF.z with 0 as its second
        /// argument. TypeInfo.l is the scale that the time and timestamp converters use.
        /// </summary>
        private GFm ReadTypeInfo(GIR field)
        {
            GFm info = new GFm();
            int count = field.r();
            for (int index = 0; index < count; index++)
            {
                GYk entry = field.t(index);
                string key = entry.h();
                string value = entry.C();
                if (IF.Uj(key, "byteLength"))
                {
                    info.c = IF.z(value, 0);
                }
                else if (IF.Uj(key, "scale"))
                {
                    info.l = IF.z(value, 0);
                }
                else if (IF.Uj(key, "charLength"))
                {
                    info.N = IF.z(value, 0);
                }
                else if (IF.Uj(key, "logicalType"))
                {
                    info.k = value;
                }
                else if (IF.Uj(key, "precision"))
                {
                    info.M = IF.z(value, 0);
                }
            }
            GFm result = info;
            return result;
        }
    }

    internal sealed class DateValueConverter : TemporalValueConverter
    {
        private string format;

        public DateValueConverter(GIR field, dG connection) : base(field, connection)
        {
            // The date format comes from _persist_dateformat and defaults to "YYYY-MM-DD" when
            // that setting is empty.
            string configured = this.Connection.XH("_persist_dateformat");
            if (IF.Uq(configured))
            {
                configured = "YYYY-MM-DD";
            }
            this.format = TemporalValueConverter.ToDotNetFormat(configured, this.TypeInfo);
        }

        protected internal override string GetString(int row, GBU vector)
        {
            string result = this.GetDate(row, vector).ToString(this.format);
            return result;
        }

        protected internal override System.DateTime GetDate(int row, GBU vector)
        {
            System.DateTime result = (System.DateTime)this.GetValue(row, vector);
            return result;
        }

        /// <summary>
        /// A DATE value cannot become a time of day, so the request fails and the message includes
        /// the raw value.
        /// </summary>
        protected internal override System.TimeSpan GetTime(int row, GBU vector)
        {
            throw new Ad(
                "CoreException",
                IF.sf(
                    "Failed convert value '{0}' from '{1}' to '{2}'",
                    vector.Ef(row).ToString(),
                    "DATE",
                    "TIME"
                )
            );
        }

        /// <summary>
        /// The timestamp is the date itself, at midnight with UTC kind, because GetValue adds whole
        /// days to the UTC epoch.
        /// </summary>
        protected internal override System.DateTime GetTimestamp(int row, GBU vector)
        {
            System.DateTime result = this.GetDate(row, vector);
            return result;
        }

        /// <summary>
        /// Reads a day count from the epoch using the vector's integer width: 8, 16, 32 or 64 bits
        /// for GYF, and unit 0 (32-bit) or unit 1 (64-bit) for GYY. Any other type or width leaves
        /// the count at 0, which gives 1970-01-01. A count of 1 gives 1970-01-02, and -1 gives
        /// 1969-12-31.
        /// </summary>
        public override object GetValue(int row, GBU vector)
        {
            long days = 0L;
            GYA type = GYA.a(vector.v());
            if (type is GYF)
            {
                int bitWidth = ((GYF)type).j();
                if (bitWidth == 8)
                {
                    days = vector.Ec(row);
                }
                else if (bitWidth == 16)
                {
                    days = vector.EP(row);
                }
                else if (bitWidth == 32)
                {
                    days = vector.ET(row);
                }
                else if (bitWidth == 64)
                {
                    days = vector.En(row);
                }
            }
            else if (type is GYY)
            {
                int unit = ((GYY)type).Vl();
                if (unit == 0)
                {
                    days = vector.ET(row);
                }
                else if (unit == 1)
                {
                    days = vector.En(row);
                }
            }
            object result = TemporalValueConverter.Epoch.AddDays((double)days);
            return result;
        }

        internal static long EpochDayOffset = 719528L;
    }

    internal sealed class TimeValueConverter : TemporalValueConverter
    {
        private string format;

        public TimeValueConverter(GIR field, dG connection) : base(field, connection)
        {
            // The time format comes from _persist_timeformat and defaults to "HH24:MI:SS".
            string configured = this.Connection.XH("_persist_timeformat");
            if (IF.Uq(configured))
            {
                configured = "HH24:MI:SS";
            }
            this.format = TemporalValueConverter.ToDotNetFormat(configured, this.TypeInfo);
            // TimeSpan custom formats require literal characters such as ':' to be escaped, and
            // they use "hh" for hours. The converted DateTime pattern is adjusted for both.
            this.format = IF.UY(this.format, ":", "\\:");
            this.format = IF.UY(this.format, "HH", "hh");
        }

        protected internal override string GetString(int row, GBU vector)
        {
            string result = this.GetTime(row, vector).ToString(this.format);
            return result;
        }

        protected internal override System.DateTime GetDate(int row, GBU vector)
        {
            throw new Ad(
                "CoreException",
                IF.sf(
                    "Failed convert value '{0}' from '{1}' to '{2}'",
                    vector.Ef(row).ToString(),
                    "TIME",
                    "DATE"
                )
            );
        }

        protected internal override System.TimeSpan GetTime(int row, GBU vector)
        {
            System.TimeSpan result = (System.TimeSpan)this.GetValue(row, vector);
            return result;
        }

        /// <summary>
        /// Places the time of day on 1970-01-01 UTC.
        /// </summary>
        protected internal override System.DateTime GetTimestamp(int row, GBU vector)
        {
            System.TimeSpan time = this.GetTime(row, vector);
            System.DateTime result = TemporalValueConverter.Epoch.AddTicks(time.Ticks);
            return result;
        }

        /// <summary>
        /// Reads an integer at the field's scale, converts it to nanoseconds, truncates to whole
        /// milliseconds and returns the time of day after the epoch. With scale 3, 3661000 gives
        /// 01:01:01. Values of a day or more wrap past midnight, and non-GYF types give 00:00:00.
        /// </summary>
        public override object GetValue(int row, GBU vector)
        {
            long value = 0L;
            GYA type = GYA.a(vector.v());
            if (type is GYF)
            {
                int bitWidth = ((GYF)type).j();
                if (bitWidth == 8)
                {
                    value = vector.Ec(row);
                }
                else if (bitWidth == 16)
                {
                    value = vector.EP(row);
                }
                else if (bitWidth == 32)
                {
                    value = vector.ET(row);
                }
                else if (bitWidth == 64)
                {
                    value = vector.En(row);
                }
            }
            long nanos = TemporalValueConverter.ScaleToNanos(value, this.TypeInfo.l);
            System.DateTime moment = TemporalValueConverter.Epoch;
            object result = (moment = moment.AddMilliseconds((double)(nanos / (long)TemporalValueConverter.PowersOfTen[6]))).TimeOfDay;
            return result;
        }

        private static System.TimeZone defaultZone = null;
    }

    internal sealed class LocalTimestampValueConverter : TemporalValueConverter
    {
        private int encoding;
        private System.TimeZoneInfo timeZone;
        private string format;

        public LocalTimestampValueConverter(GIR field, dG connection) : base(field, connection)
        {
            // The field's encoding picks the layout GetValue reads: 0 is a single scaled epoch
            // integer and 2 is a struct with epoch and fraction members. Any other code makes
            // GetValue return null.
            this.encoding = this.Field.g();
            string configured = this.Connection.XH("");
            if (IF.Uq(configured))
            {
                // Falls back to _persist_timestampformat when the first lookup returns nothing.
                configured = this.Connection.XH("_persist_timestampformat");
            }
            this.format = TemporalValueConverter.ToDotNetFormat(configured, this.TypeInfo);
            // Looks up the time zone first with the setting passed through AT.aq and, if that
            // throws, with the raw setting. A second failure propagates out of the constructor.
            try
            {
                this.timeZone = System.TimeZoneInfo.FindSystemTimeZoneById(AT.aq(this.Connection.XH("_persist_timezone")));
            }
            catch (System.Exception)
            {
                this.timeZone = System.TimeZoneInfo.FindSystemTimeZoneById(this.Connection.XH("_persist_timezone"));
            }
        }

        protected internal override string GetString(int row, GBU vector)
        {
            // The timestamp is converted to the configured time zone before formatting, so the
            // text shows that zone's wall-clock time.
            string result = System.TimeZoneInfo.ConvertTime(
                new System.DateTimeOffset(this.GetTimestamp(row, vector)),
                this.timeZone
            ).ToString(this.format);
            return result;
        }

        protected internal override System.DateTime GetDate(int row, GBU vector)
        {
            System.DateTime result = this.GetTimestamp(row, vector).Date;
            return result;
        }

        protected internal override System.TimeSpan GetTime(int row, GBU vector)
        {
            System.TimeSpan result = this.GetTimestamp(row, vector).TimeOfDay;
            return result;
        }

        protected internal override System.DateTime GetTimestamp(int row, GBU vector)
        {
            System.DateTime result = (System.DateTime)this.GetValue(row, vector);
            return result;
        }

        public override object GetValue(int row, GBU vector)
        {
            object result;
            if (this.encoding == 0)
            {
                result = this.FromEpoch(row, vector);
            }
            else if (this.encoding == 2)
            {
                result = this.FromStruct(row, vector);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Splits a value at scale TypeInfo.l into seconds and nanoseconds. A negative remainder
        /// borrows one second: at scale 3, -1500 gives -2 s and 500,000,000 ns, which is 1969-12-31
        /// 23:59:58.5 UTC. The nanoseconds become 100 ns ticks, and the result is converted to
        /// local time.
        /// </summary>
        private System.DateTime FromEpoch(int row, GBU vector)
        {
            long value = vector.En(row);
            long seconds = value / TemporalValueConverter.PowerOfTen(this.TypeInfo.l);
            int nanos = (int)(value % TemporalValueConverter.PowerOfTen(this.TypeInfo.l) * TemporalValueConverter.PowerOfTen(9 - this.TypeInfo.l));
            if (nanos < 0)
            {
                seconds--;
                nanos += 1000000000;
            }
            System.DateTime moment = TemporalValueConverter.Epoch;
            System.DateTime result = (moment = moment.AddMilliseconds((double)(seconds * TemporalValueConverter.PowerOfTen(3)))).AddTicks((long)(nanos / 100)).ToLocalTime();
            return result;
        }

        /// <summary>
        /// Adds the epoch seconds and then the fraction, treated as nanoseconds and divided into
        /// 100 ns ticks, before converting to local time. No borrow is applied to the fraction
        /// here.
        /// </summary>
        private System.DateTime FromStruct(int row, GBU vector)
        {
            long seconds = vector.nS(row, "epoch");
            int fraction = vector.nl(row, "fraction");
            System.DateTime result;
            System.DateTime moment = TemporalValueConverter.Epoch;
            moment = moment.AddMilliseconds((double)(seconds * TemporalValueConverter.PowerOfTen(3)));
            moment = moment.AddTicks((long)(fraction / 100));
            result = moment.ToLocalTime();
            return result;
        }
    }
}
