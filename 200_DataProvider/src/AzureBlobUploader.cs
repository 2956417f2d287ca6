/*
 * Uploads a stream as parallel blocks. UploadFile reads fixed-size chunks, tags each with a block
 * id registered on one coordinating session, and queues a BlobUploadPartJob for each chunk on a
 * WorkerPool. After the stream ends, it polls UploadJobTracker until finished and failed jobs
 * together reach the number queued. It then raises the last recorded error, or finalises the blob
 * with SetAttribute. Each job opens and disposes its own session, so only the tracker's counter
 * and error field are shared between threads.
 */
using static System.FormattableString;

namespace DataProvider
{
    internal class AzureBlobUploader
    {
        private readonly ConnectionSettings4 settings;

        public AzureBlobUploader(ConnectionSettings4 settings)
        {
            this.settings = settings;
        }

        public void UploadFile(string containerName, string blobName, DataStream stream)
        {
            // ChunkSize is given in megabytes. The default 64 gives 67,108,864-byte chunks.
            int size = StringUtil.tk(settings.I("ChunkSize"), StringUtil.tk(settings.x("ChunkSize"), 64)) * 1024 * 1024;

            // This session only coordinates: it receives the block ids and the final SetAttribute
            // call, while the data goes through the per-job sessions.
            AzureBlobSession cli = new AzureBlobSession(settings);
            cli.AddEntry(containerName);
            cli.SetEnabled(true);
            cli.SetRange(blobName, 0, 0);

            int segmentCount = 0;

            UploadJobTracker cb = new UploadJobTracker();

            // MaxThreads from settings.x sets the pool size, with 5 used when it is absent.
            WorkerPool pool = new WorkerPool(cb, StringUtil.tk(settings.x("MaxThreads"), 5));

            try
            {
                while (true)
                {
                    // A new buffer is allocated for every chunk, because the queued job keeps a
                    // reference to the array after this loop moves on.
                    byte[] array = new byte[size];
                    int bytesRead = StringUtil.E(stream, array);
                    // A read of zero or fewer bytes marks the end of the stream. An empty stream
                    // reaches this point with segmentCount 0, passes the wait at once, and
                    // finalises a blob with no blocks.
                    if (bytesRead <= 0)
                    {
                        object obj = null;
                        while (true)
                        {
                            bool flag = false;
                            try
                            {
                                // Each poll locks the static syncRoot and calls StringUtil.rX with
                                // it and 20, then checks the tracker outside the lock.
                                System.Threading.Monitor.Enter(obj = syncRoot, ref flag);
                                StringUtil.rX(syncRoot, 20);
                            }
                            finally
                            {
                                if (flag)
                                {
                                    System.Threading.Monitor.Exit(obj);
                                }
                            }

                            // Failed jobs are counted too, so the wait ends even when parts fail.
                            // The error check therefore has to come before the blob is finalised.
                            if (cb.GetCompletedCount() >= segmentCount)
                            {
                                if (cb.GetError() != null)
                                {
                                    throw new DetailedException("AzureBlobConcurrentUploadManager", StringUtil.xB(cb.GetError()));
                                }

                                cli.SetAttribute(blobName, "");

                                break;
                            }
                        }

                        break;
                    }

                    // A short final read is copied into an array of exactly bytesRead bytes, so
                    // the job does not send the unused tail of the buffer.
                    if (bytesRead != size)
                    {
                        ByteBuilder jb = new ByteBuilder();
                        jb.AppendBytes(array, 0, bytesRead);
                        array = jb.ToArray();
                    }

                    var blockId = StringUtil.IO(StringUtil.H());
                    // The id is handed to the coordinating session before the job is queued, so
                    // cli receives the ids in the same order the chunks were read.
                    cli.SetOption(blockId, 1);

                    // Part numbers start at 1 and only appear in the job name.
                    pool.Enqueue(new BlobUploadPartJob(++segmentCount, containerName, blobName, blockId, array, settings));
                }
            }
            finally
            {
                // The pool is shut down on every exit path, including a thrown error from a failed
                // part.
                pool.Shutdown();
            }
        }

        // Object used for synchronization of the upload part jobs
        private static object syncRoot = new object();
    }

    internal sealed class BlobUploadPartJob : IErrorSink
    {
        public BlobUploadPartJob(int partNumber, string containerName, string blobName, string blockId, byte[] data, ConnectionSettings4 settings)
        {
            this.partNumber = partNumber;
            this.containerName = containerName;
            this.data = data;
            this.blobName = blobName;
            this.blockId = blockId;
            this.settings = settings;
        }

        /// <summary>
        /// Uploads one block through a session of its own. The data goes in with SetCertificate and
        /// is committed under blockId by Compute; the session is disposed even if either call
        /// throws.
        /// </summary>
        public void Run(IValueHolder state)
        {
            AzureBlobSession session = new AzureBlobSession(settings);
            try
            {
                session.AddEntry(containerName);
                session.SetCertificate(data);
                session.Compute(blobName, blockId);
            }
            finally
            {
                session.Dispose();
            }
        }

        public string GetJobName()
        {
            return "AzureBlobUploadPartJob-" + partNumber;
        }

        private readonly int partNumber;

        private readonly string containerName;

        private readonly byte[] data;

        private readonly string blobName;

        private readonly string blockId;

        private readonly ConnectionSettings4 settings;
    }

    /// <summary>
    /// Counts jobs that end either way, using Interlocked because WorkerPool threads report
    /// concurrently. Only the three-argument OnFinished and OnFailed affect the count; the other
    /// callbacks do nothing.
    /// </summary>
    internal sealed class UploadJobTracker : ISessionLog
    {
        public void OnQueued(IValueHolder job)
        {
        }

        public void OnStarted(IValueHolder job)
        {
        }

        public void OnFinished(IValueHolder job)
        {
        }

        public void OnStarted(IValueHolder job, IErrorSink sink)
        {
        }

        public void OnFinished(IValueHolder job, IErrorSink sink)
        {
            System.Threading.Interlocked.Increment(ref completedCount);
        }

        public void OnFailed(IValueHolder job, IErrorSink sink, System.Exception exception)
        {
            System.Threading.Interlocked.Increment(ref completedCount);
            // Only the last failure is kept; an earlier exception is overwritten by a later one.
            error = exception;
        }

        public System.Exception GetError()
        {
            System.Exception result = error;
            return result;
        }

        public int GetCompletedCount()
        {
            int result = completedCount;
            return result;
        }

        private System.Exception error;

        private int completedCount = 0;
    }
}
