namespace owo220a {
    using System;
    using System.Threading;

    /// <summary>
    /// Delegates the downloading of Chunks in a separate thread.
    /// </summary>
    internal sealed class AsyncChunkDownloaderImpl : XkZ
    {
        /// <summary>
        /// Initializes a new instance of the AsyncChunkDownloaderImpl class.
        /// </summary>
        /// <param name="id">Thread id.</param>
        /// <param name="chunkManager">Creates the downloader for each chunk and tracks progress.</param>
        /// <param name="chunkQueue">Supplies the chunks to download.</param>
        public AsyncChunkDownloaderImpl(int id, GFL chunkManager, GFd chunkQueue)
        {
            this.chunkManager = chunkManager;
            this.chunkQueue = chunkQueue;
            this.threadName = "ChunkDownloader - " + id;
        }

        /// <summary>
        /// Gets the thread name.
        /// </summary>
        public string nB()
        {
           string name = threadName;
           return name;
        }

        /// <summary>
        /// Main worker that loops over
        /// and processes the download of chunks.
        /// </summary>
        public void Td(XXC context)
        {
            GdR chunk = null;

            // The loop runs until the queue returns null. Each chunk is handled in turn on this
            // one thread.
            while ((chunk = this.chunkQueue.s()) != null)
            {
                ArrowChunkDownloader downloader = this.chunkManager.t(chunk);

                // Progress is signalled before the download starts, not after it.
                this.chunkManager.p();
                try
                {
                    downloader.DownloadChunk();
                }
                catch (Exception e)
                {
                    // The error is kept on the chunk before it is rethrown, which ends this
                    // worker; chunks still in the queue are left for other workers.
                    chunk.j = e;
                    throw;
                }

                // This is reached only after a successful download.
                this.chunkManager.y(this.threadName);
            }
        }

        private GFL chunkManager;
        private GFd chunkQueue;
        private string threadName;
    }
}
