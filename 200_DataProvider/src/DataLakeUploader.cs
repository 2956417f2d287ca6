/*
 * Uploads a stream to an ADLS Gen2 file. It creates the file with a PUT, queues one
 * DataLakeAppendJob for each chunk read, and gives every chunk its byte offset. Once all jobs
 * report back it sends a single flush at the total length. The WorkerPool runs the appends in
 * parallel, and FailureCounter gathers their completion count and last exception, which
 * UploadStream polls before flushing.
 */
using static System.FormattableString;

namespace DataProvider
{
    internal sealed class DataLakeUploader
    {
        public DataLakeUploader(ConnectionSettings4 settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Uploads the file with the provided remote path and local contents.
        /// </summary>
        /// <param name="remotePath">The remote path to upload the file to</param>
        /// <param name="stream">The file contents</param>
        public void UploadStream(string remotePath, DataStream stream)
        {
            // ChunkSize is in megabytes, defaulting to 10, so each append carries up to 10,485,760
            // bytes.
            int size = StringUtil.tk(settings.I("ChunkSize"), StringUtil.tk(settings.x("ChunkSize"), 10));
            int size2 = size * 1024 * 1024;
            string text = AdlsGen2Url.BuildPath(settings.j("ADLGen2FileSystem"), remotePath, false);
            string url = settings.j("ADLGen2Domain") + text;
            DataLakeRequest request = new DataLakeRequest();
            // The file is created empty before any data is sent. Appends and the flush then target
            // the same URL.
            request.SendRequest(settings.p(), settings.bC(), url + "?resource=file&timeout=901", settings.j("ADLGen2Account"), "PUT", null);
            long position = 0L;
            int partCount = 0;
            // The pool size comes from settings.bn().
            FailureCounter cb = new FailureCounter();
            WorkerPool pool = new WorkerPool(cb, settings.bn());
            try
            {
                while (true)
                {
                    byte[] array = new byte[size2];
                    int bytesRead = StringUtil.E(stream, array);
                    if (bytesRead <= 0)
                    {
                        object obj = null;
                        while (true)
                        {
                            bool flag = false;
                            try
                            {
                                System.Threading.Monitor.Enter(obj = SyncRoot, ref flag);
                                StringUtil.rX(SyncRoot, 20);
                            }
                            finally
                            {
                                if (flag)
                                {
                                    System.Threading.Monitor.Exit(obj);
                                }
                            }
                            // The wait ends once the counter's event count reaches the number of
                            // queued parts. The error is checked afterwards, so no flush happens
                            // when a part failed.
                            if (cb.GetEventCount() >= partCount)
                            {
                                break;
                            }
                        }

                        if (cb.GetLastException() != null)
                        {
                            throw new DetailedException("AzureDataLakeGen2ConcurrentUploadManager", StringUtil.xB(cb.GetLastException()));
                        }

                        ConnectionContext container = settings.p();
                        AttributeCollection2 httpContext = settings.bC();
                        // The flush position is the total byte count. A 25 MiB stream with 10 MiB
                        // chunks appends at 0, 10485760 and 20971520, then flushes at 26214400; an
                        // empty stream flushes at 0.
                        request.SendRequest(container, httpContext, url + "?action=flush&position=" + position + "&retainUncommittedData=false&timeout=901", settings.j("ADLGen2Account"), "PATCH", null);
                        break;
                    }

                    // The last short chunk is copied into an exact-size array, so the append body
                    // matches bytesRead.
                    if (bytesRead != size2)
                    {
                        ByteBuilder jb = new ByteBuilder();
                        jb.AppendBytes(array, 0, bytesRead);
                        array = jb.ToArray();
                    }

                    pool.Enqueue(new DataLakeAppendJob(++partCount, url, array, position, settings));
                    // The position advances by the bytes actually read, so each job's offset is
                    // the sum of all earlier chunk sizes.
                    position += bytesRead;
                }
            }
            finally
            {
                // The pool is shut down on every exit, including when a part error is thrown.
                pool.Shutdown();
            }
        }

        // Object used for synchronization of the append jobs
        private static object SyncRoot = new object();

        private readonly ConnectionSettings4 settings;
    }

    internal sealed class DataLakeAppendJob : IErrorSink
    {
        public void Run(IValueHolder state)
        {
            DataLakeRequest request = new DataLakeRequest();
            ConnectionContext container = settings.p();
            AttributeCollection2 httpContext = settings.bC();
            // Sends one chunk as a PATCH append at its fixed offset. Because the offsets are
            // assigned up front, jobs may finish in any order.
            request.SendRequestWithBody(container, httpContext, url + "?action=append&position=" + position + "&timeout=901", settings.j("ADLGen2Account"), "PATCH", null, data);
        }

        public string GetJobName()
        {
            return "AzureDataLakeGen2AppendSessionJob-" + partNumber;
        }

        public DataLakeAppendJob(int partNumber, string url, byte[] data, long position, ConnectionSettings4 settings)
        {
            this.partNumber = partNumber;
            this.url = url;
            this.position = position;
            this.data = data;
            this.settings = settings;
        }

        private readonly int partNumber;
        private readonly string url;
        private readonly long position;
        private readonly byte[] data;
        private readonly ConnectionSettings4 settings;
    }
}
