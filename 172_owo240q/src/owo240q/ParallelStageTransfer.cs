/*
 * Runs stage uploads and downloads as parallel jobs on an eJB executor and waits for them to
 * finish. On and OH each post a query-request URL for the stage command, queue one job per file,
 * then block in WaitForJobs; dt queues uploads from q and then reads load results. Completion
 * callbacks update activeJobs, resultFiles, completedJobs and lastActivityTime. WaitForJobs polls
 * those values until every file is done, yj cancels, or no job completes within the timeout. An
 * error recorded through p is rethrown by On and OH after waiting.
 */
using System;
using System.Threading;

namespace owo240q
{
    internal sealed class ParallelStageTransfer : Nez, Nm
    {
        private int fileCount;
        private eJB executor;
        private NeY stageInfo;
        private vc session;
        private epX<string[]> resultFiles;
        /// <summary>
        /// There are three separate locks: waitLock only for the polling wait, jobsLock for
        /// activeJobs and streamsLock for openStreams. This lets cancellation walk either list
        /// while callbacks add to it.
        /// </summary>
        private readonly object waitLock = new object();
        private readonly object jobsLock = new object();
        private readonly object streamsLock = new object();
        /// <summary>
        /// Job callbacks update this with Interlocked. WaitForJobs measures its timeout from it, so
        /// every completed job restarts the timeout.
        /// </summary>
        protected internal long lastActivityTime = 0;
        protected internal int completedJobs = 0;
        private epX<NR> activeJobs = new epX<NR>();
        private epX<Rmi> openStreams = new epX<Rmi>();
        private bool canceled = false;

        public ParallelStageTransfer(int threads, NeY stage, vc sessionContext)
        {
            stageInfo = stage;
            session = sessionContext;
            resultFiles = new epX<string[]>();
            // The executor receives this instance along with the thread count.
            executor = new eJB(this, threads);
        }

        public override Xf On(RYW request)
        {
            string simPath = request.m();
            // An empty path and a pattern that matches nothing both abort with the same error
            // before anything is queued.
            if (JQ.Wx(simPath))
            {
                throw new fL("CoreException", "No files to upload.");
            }

            // filePattern is the text after src_path and one further character, and both go to
            // JQ.c.
            string src_path = JQ.FE(simPath);
            String filePattern = Rui.J(simPath, (src_path.Length + 1));
            String[] matchingPaths = JQ.c(src_path, filePattern, true);

            if (matchingPaths.Length == 0)
            {
                throw new fL("CoreException", "No files to upload.");
            }

            // fileCount is the target WaitForJobs compares completedJobs against, so it is set
            // before any job is queued.
            fileCount = matchingPaths.Length;

            string stageCommand = JQ.IB(request.yH(), false);

            string destination_prefix = session.dd("url");

            // The url value must be non-empty, or indexing its last character throws.
            if (destination_prefix[destination_prefix.Length - 1] != '/')
            {
                destination_prefix = destination_prefix + "/";
            }

            // build the query request URL
            Ruv urlSb = new Ruv();
            // A fresh Guid is generated as the requestId for each call.
            urlSb.xe(destination_prefix).xe("queries/v1/query-request").xe("?");

            urlSb.xe("requestId=");
            Guid guid = Guid.NewGuid();
            urlSb.xe(guid.ToString());

            // Object to JSON string
            string SubJson = NBJ.o(NBJ.Y(stageCommand, null, NBJ.v(session)));

            String url = NBJ.Y(urlSb.ToString(), SubJson, "application/json", session);
            Nez.v(url, this.stageInfo);

            for (int i = 0; i < matchingPaths.Length; i++)
            {
                string extension = null;
                string compressionType = "NONE";
                long filesize = 0;
                string filename = JQ.P(matchingPaths[i]);
                bool compress = true;
                string sourceCompression = request.b();

                // The checks run in order, and the first one that applies turns compression off.
                // Only an explicitly named sourceCompression other than AUTO_DETECT also sets
                // compressionType.
                if (!request.S())
                {
                    compress = false;
                }
                else if (f(matchingPaths[i]))
                {
                    compress = false;
                }
                else if (!JQ.Wx(sourceCompression) && !JQ.IM(sourceCompression, "AUTO_DETECT"))
                {
                    compressionType = sourceCompression;
                    compress = false;
                }
                else if (!JQ.Wx(request.P()))
                {
                    compress = false;
                }

                Rmi inputStream;

                // Only compressed files get a size from JQ.D, the .gz extension and the GZIP type.
                // Uncompressed files keep filesize 0 and a null extension.
                if (compress)
                {
                    filesize = JQ.D(matchingPaths[i]);
                    Rmi bigSourceFile = (Rmi)eBQ.R(eBX.B, matchingPaths[i], 2);
                    inputStream = new Ruc(Nez.b(filename, bigSourceFile));
                    extension = ".gz";
                    compressionType = "GZIP";
                }
                else
                {
                    //if the file is already gzipped, take its type.
                    if (f(matchingPaths[i]))
                    {
                        compressionType = Nez.v(matchingPaths[i]);
                    }

                    inputStream = (Rmi)eBQ.R(eBX.B, matchingPaths[i], 2);
                }

                // Every opened stream is registered so that yj can close it on cancel.
                lock (streamsLock)
                {
                    openStreams.Add(inputStream);
                }

                NBB file = CreateUploadJob(request.w(), filename, inputStream);
                file.m();
                file.i(extension);
                file.w(request.w());
                file.v(request.P());
                // Add the file to the job executor.
                executor.N(file);

                // sourceCompression is reread from request.b() on each iteration, so this change
                // to NONE or a detected type applies to the current file only.
                if (JQ.Wx(sourceCompression))
                {
                    sourceCompression = "NONE";
                }
                else if (JQ.IM(sourceCompression, "AUTO_DETECT"))
                {
                    sourceCompression = Nez.v(matchingPaths[i]);
                }

                // manually set the file size since we create a input stream over it
                file.o(filesize);

                // Update Type
                file.J(sourceCompression);
                file.R(compressionType);
            }

            // Waits for every queued upload; an error recorded through p is thrown only after the
            // wait ends.
            WaitForJobs();

            if (n != null)
            {
                throw n;
            }

            Xf ff = new Nek(Nez.epd, resultFiles);

            return ff;
        }

        /// <summary>
        /// Cancels the operation. The executor's a() is called, each active job is cancelled
        /// according to its type, and every registered stream is closed with close errors ignored.
        /// Finally canceled is set so the polling loop in WaitForJobs stops.
        /// </summary>
        public override void yj()
        {
            if (executor != null)
            {
                executor.a();
            }

            lock (jobsLock)
            {
                using (Rup<NR> jobs = activeJobs.R())
                {
                    while (jobs.MoveNext())
                    {
                        NR job = jobs.Current;
                        if (job is NBB)
                        {
                            ((NBB)job).yg();
                        }
                        else if (job is NBe)
                        {
                            ((NBe)job).yV();
                        }
                    }
                }
                activeJobs.Clear();
            }

            lock (streamsLock)
            {
                using (Rup<Rmi> streams = openStreams.R())
                {
                    while (streams.MoveNext())
                    {
                        Rmi stream = streams.Current;
                        try
                        {
                            stream.ed();
                        }
                        catch (System.Exception)
                        {

                        }
                    }
                }
                openStreams.Clear();
            }
            canceled = true;

            // report the result
            if (session.dI() != null)
            {
                session.dI().H(1, uL.m.Aj(session.JU()),
                    "Warning: The stage operation to \'" + stageInfo.n + "\' is canceled.", new object[0]);
            }
        }

        public override int dt(string sql, ezh condition, string[] args)
        {
            string filePath = Nez.G(condition, this.stageInfo, session);

            // Every entry is queued as an upload with overwrite set to true, and fileCount is
            // taken from q first so WaitForJobs knows how many completions to expect.
            fileCount = q.HF();
            for (int i = 0; i < q.HF(); i++)
            {
                StageFileEntry entry = q.tC(i);
                executor.N(CreateUploadJob(true, entry.localPath, entry.metadata.b()));
            }

            WaitForJobs();

            int rowsLoaded;
            epX<string> ff = new epX<string>();
            try
            {
                int i6 = 0;
                // Rows with an empty file value are skipped, and rows_loaded is summed over the
                // rest.
                for (NeJ resultSet = Nez.u(this.stageInfo.K, filePath, args, ezh.q(sql).Sg(), session);
                    resultSet.WO(); )
                {
                    string downloadFile = (string)resultSet.a("file", 16);
                    if (JQ.Wx(downloadFile))
                        continue;

                    ff.Add(downloadFile);
                    i6 += (int)resultSet.a("rows_loaded", 11);
                }
                rowsLoaded = i6;
            }
            finally
            {
                // The finally block runs even when reading the result set throws. Whenever
                // stageInfo.h.q is true, each file collected so far is passed to Nez.u.
                if (this.stageInfo.h.q == true)
                {
                    for (int i = 0; i < ff.HF(); i++)
                        Nez.u(ff.tC(i), this.stageInfo, session);
                }
            }
            return rowsLoaded;
        }

        public override Xf OH(RYi request)
        {
            string sql = request.P();
            string stageCommand = JQ.IB(request.yH(), false);

            string destination_prefix = session.dd("url");

            if (destination_prefix[destination_prefix.Length - 1] != '/')
            {
                destination_prefix = destination_prefix + "/";
            }

            // build the query request URL
            Ruv urlSb = new Ruv();
            urlSb.xe(destination_prefix).xe("queries/v1/query-request").xe("?");

            urlSb.xe("requestId=").xe(Guid.NewGuid().ToString());

            // Object to JSON string
            string SubJson = NBJ.o(NBJ.Y(stageCommand, null, NBJ.v(session)));

            String url = NBJ.Y(urlSb.ToString(), SubJson, "application/json", session);
            Nez.v(url, this.stageInfo);

            // One download job is queued per entry of stageInfo.epb, each given its index, with
            // the cloud type taken from stageInfo.s.
            fileCount = this.stageInfo.epb.Length;
            for (int i = 0; i < fileCount; i++)
            {
                executor.N(CreateDownloadJob(this.stageInfo.s, i, sql));
            }

            WaitForJobs();

            if (n != null)
            {
                throw n;
            }

            Xf ff = new Nek(Nez.J, resultFiles);

            return ff;
        }

        public void QH(eRv source) { }

        public void Qn(eRv source) { }

        public void Qk(eRv source) { }

        /// <summary>
        /// Jobs added here are the ones yj cancels; the single-argument callback overloads above do
        /// nothing.
        /// </summary>
        public void Qn(eRv source, NR job)
        {
            lock (jobsLock)
            {
                activeJobs.Add(job);
            }
        }

        /// <summary>
        /// Removes the finished job and keeps its non-null output in resultFiles. It then counts
        /// the completion and stamps lastActivityTime, which is what lets WaitForJobs leave its
        /// loop.
        /// </summary>
        public void Qk(eRv source, NR job)
        {
            lock (jobsLock)
            {
                activeJobs.Remove(job);
            }

            if (job is NBB)
            {
                string[] file = ((NBB)job).o();
                if (file != null)
                {
                    resultFiles.Add(file);
                }
            }
            else if (job is NBe)
            {
                string[] filenamesAndSizes = ((NBe)job).m();
                if (filenamesAndSizes != null)
                {
                    resultFiles.Add(filenamesAndSizes);
                }
            }

            // Set the end time of the operation
            long now = Rfc.b();
            Interlocked.Increment(ref completedJobs);
            Interlocked.Exchange(ref lastActivityTime, now);
        }

        /// <summary>
        /// Only the most recent error is kept; On and OH throw it after WaitForJobs returns.
        /// </summary>
        public void p(eRv source, NR job, System.Exception error)
        {
            n = error;
        }

        private void WaitForJobs()
        {
            try
            {
                try
                {
                    // If operation was not started yet, set the start time to now
                    if (lastActivityTime == 0)
                    {
                        long now = Rfc.b();
                        Interlocked.Exchange(ref lastActivityTime, now);
                    }

                    // wait till all job done.
                    bool timeout = false;
                    // The Timeout setting, default 120, is multiplied by 1000, so 120 gives 120000
                    // units compared against Rfc.b(). A value of 0 or less disables the timeout
                    // check.
                    long timeoutValue = ((long)session.IQ("Timeout", 120)) * 1000;
                    do
                    {
                        lock (waitLock)
                        {
                            // Monitor.Wait with 20 gives a 20 ms poll interval; after each wake
                            // the loop rechecks the timeout, completedJobs and canceled.
                            Monitor.Wait(waitLock, 20);
                        }

                        // The deadline slides forward with each completion. With timeoutValue
                        // 120000, the wait fails only when 120000 units pass with no job
                        // finishing.
                        long endTime = lastActivityTime + timeoutValue;
                        if (timeoutValue > 0 && endTime < Rfc.b())
                        {
                            timeout = true;
                            break;
                        }

                    } while (completedJobs < fileCount && !canceled);

                    if (timeout)
                    {
                        // report the result
                        if (session.dI() != null && session.Jn() >= 2)
                        {
                            session.dI().H(2, uL.JV, "[StageOperation] " +
                                JQ.WC("The stage operation to '{0}' is timeout.", this.stageInfo.n),
                                new object[0]);
                        }

                        throw new fL("CoreException", JQ.WC("The stage operation to '{0}' is timeout.", this.stageInfo.n));
                    }
                }
                catch (ThreadInterruptedException)
                {
                    if (session.dI() != null)
                    {
                        session.dI().H(1, uL.m, "Warning: The ThreadPoolJobExecutor was interrupted", new object[0]);
                    }
                }
            }
            finally
            {
                // The executor's a() runs on every exit path, including timeout and interrupt.
                executor.a();
            }
        }

        private NBB CreateUploadJob(bool overwrite, string fileName, byte[] data)
        {
            NBB uploadJob = null;
            // stageInfo.s selects the job class: 2 maps to NBm, 1 to NBN and 3 to NBO, and any
            // other value throws. The stream overload below uses the same mapping.
            if (this.stageInfo.s == 2)
            {
                uploadJob = new NBm(overwrite, fileName, data, this.stageInfo, session);
            }
            else if (this.stageInfo.s == 1)
            {
                uploadJob = new NBN(overwrite, fileName, data, this.stageInfo, session);
            }
            else if (this.stageInfo.s == 3)
            {
                uploadJob = new NBO(overwrite, fileName, data, this.stageInfo, session);
            }
            else
            {
                throw new fL("CoreException", "Unknown CLOUD to upload.");
            }
            return uploadJob;
        }

        private NBB CreateUploadJob(bool overwrite, string fileName, Rmi stream)
        {
            NBB uploadJob = null;
            if (this.stageInfo.s == 2)
            {
                uploadJob = new NBm(overwrite, fileName, stream, this.stageInfo, session);
            }
            else if (this.stageInfo.s == 1)
            {
                uploadJob = new NBN(overwrite, fileName, stream, this.stageInfo, session);
            }
            else if (this.stageInfo.s == 3)
            {
                uploadJob = new NBO(overwrite, fileName, stream, this.stageInfo, session);
            }
            else
            {
                throw new fL("CoreException", "Unknown CLOUD to upload.");
            }
            return uploadJob;
        }

        private NBe CreateDownloadJob(int cloudType, int fileIndex, string command)
        {
            // Downloads use the same cloud codes with different classes: 1 gives NBG, 2 gives NBR
            // and 3 gives NBf, and any other code throws.
            if (cloudType == 1)
            {
                return new NBG(fileIndex, command, this.stageInfo, session);
            }
            else if (cloudType == 2)
            {
                return new NBR(fileIndex, command, this.stageInfo, session);
            }
            else if (cloudType == 3)
            {
                return new NBf(fileIndex, command, this.stageInfo, session);
            }
            else
            {
                throw new fL("CoreException", "Unknown CLOUD to upload.");
            }
        }
    }
}
