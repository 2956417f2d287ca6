using System;
using System.Threading;
using System.IO;

namespace owo230N {
    sealed class hlJ : hXh
    {
        private gCg<hrp>	items;


        public hlJ()
        {
            items = new gCg<hrp>();
        }


        public gCg<hrp> S()
        {
            gCg<hrp> result = items;
            return result;
        }

        public void vp(hrp item)
        {
            // Each item is stored as a clone, so later changes to the caller's object do not reach
            // the list.
            items.Add((hrp)item.Clone());
        }
    }

    internal sealed class hlI : we {
        private hle resultSet;
        private hlN queue;
		private string name;

        public hlI(int index, hle chunkResultSet, hlN chunkQueue) {
            resultSet = chunkResultSet;
            this.queue = chunkQueue;
            this.name = "ChunkDownloader - " + index;
        }

        public string E() {
            string result = this.name;
            return result;
        }

        /// <summary>
        /// Each worker drains the shared queue until it is empty. A failure is stored on the chunk
        /// before it is rethrown, so readers waiting on that chunk can see the error.
        /// </summary>
        public void oj(gNV worker) {
            hpJ chunk;
            while ((chunk = this.queue.S()) != null) {
                hlT downloader = resultSet.S(chunk);
                // This runs before the download, so it happens even for a chunk whose download
                // then fails.
                resultSet.W();
                try {
                    downloader.K();
                }
                catch (Exception e) {
                    chunk.m = e;
                    throw;
                }
                // Reached only after a successful download, because the exception path rethrows.
                resultSet.D(this.name);
            }
        }
    }

internal class hlT : hb
{
    private hVd buffer;
    private hVT bufferPool;
    private hpJ chunkInfo;
    private Af properties;
    private rVp<string, string> headers;

    private rpS arrowWriter = null;
    private string arrowFilePath = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    public hlT (string id, hVT pool, hpJ info , rVp<string, string> requestHeaders, Af props)
    {
        chunkInfo = info;
        bufferPool = pool;
        headers = requestHeaders;
        properties = props;

        string saveArrowDirectory = props.Ln("SaveArrowChunks");
        bool debug = props.FE(Zw.b);
        // Chunks are saved to disk only when a save directory is set and debug mode is on.
        if (!(OK.ip(saveArrowDirectory) || !debug)) {
            arrowFilePath = OK.V(saveArrowDirectory, id + "-" + info.n + ".arrow");
        }
    }

    /// <summary>
    /// Download the chunk. It retries the download up to the configured
    /// number of attempts before throwing an exception.
    /// </summary>
    public void K()
    {
        int attemptCount = 0;
        int maxAttempts = gqp.qv(properties); //retry count
        int retrySleepTime = gqp.qg(properties); // retry interval

        Exception lastException = null;
        // Retry the download when it fails as long as the max attempt is not reached.

        buffer = bufferPool.A(chunkInfo.X);
        for ( ; ; ) {
            try {
                attemptCount++;
                // Retrieve the chunk from the HTTP-endpoint.
                Download();
                if (!IsComplete())
                {
                    // An incomplete download is retried after the retry interval until maxAttempts
                    // is reached.
                    if (attemptCount > maxAttempts) {
                        lastException = new IOException("Chunk #" + chunkInfo.n + " was not downloaded complete.");
                        break;
                    }
                    Thread.Sleep(retrySleepTime);
                    continue;
                }
                // The state change and notification happen under a lock on the chunk, so threads
                // waiting on the chunk observe a complete buffer.
                lock (chunkInfo) {
                    chunkInfo.T = O();
                    // State 2 marks the chunk as downloaded; it is set only after the buffer is
                    // attached.
                    chunkInfo.v = 2;
                    hwC.D(chunkInfo);
                }
            } catch (IT ce) {

                TU TELUException = null;

                //First, find the TELUException in the chain, so we know whether to retry or not.
                if (ce is TU)
                {
                    TELUException = (TU)ce;
                }
                else if (OK.pr(ce, typeof(TU)))
                {
                    for (Exception tCause = ce.InnerException; tCause != null; tCause = tCause.InnerException)
                    {
                        if (tCause is TU)
                        {
                            TELUException = (TU)tCause;
                            break;
                        }
                    }
                }

                if (TELUException == null)
                {
                    // This was not a retryable exception. Just throw the exception and exit.
                    throw;
                }

                // Check to see if max number of attempts is reached.
                if (attemptCount > maxAttempts) {
                    lastException = TELUException;
                    break;
                }

                // A positive server timeout replaces the configured sleep for this retry and for
                // all later ones.
                int timeoutValue = TELUException.x();
                if (timeoutValue > 0)
                {
                    // We received a TimeoutValue from the server. Use this setting for our sleep time.
                    retrySleepTime = TELUException.x();
                }

                if (this.properties.Lg() != null)
                {
                    IJ logger = this.properties.Lg();
                    int level = 1;
                    Th category = Th.F.l("Snowflake");
                    object[] args = new object[] { attemptCount, OK.pz(TELUException) };
                    logger.r(level, (Tr)category, ZS.K("Retrying the request attempt number [{0}] after finding error: {1}", args));
                }

                Thread.Sleep(retrySleepTime);
                continue;
            }
            break;
        }

        if (lastException != null)
        {
            // The request failed after exhausting the number of retries prescribed
            throw lastException;
        }
    }

    public hVd O()
    {
        hVd chunkData = buffer;
        return chunkData;
    }

    /// <summary>
    /// Verify if the chunk was downloaded fully.
    /// </summary>
    /// <returns></returns>
    private bool IsComplete()
    {
        hVd downloadInfo = O();
        // The check compares only the byte count with the expected size; it does not compare
        // content.
        if (downloadInfo.P() != chunkInfo.X)
        {
            if (this.properties.Lg() != null)
            {
                IJ logger = this.properties.Lg();
                int level = 1;
                Th category = Th.F.l("Snowflake");
                logger.r(level, (Tr)category, "Chunk #" + chunkInfo.n + " was not downloaded complete. " + "Chunk Size: " + chunkInfo.X + " bytes - " + "Downloaded: " + downloadInfo.P() + " bytes. " + "Retrying.");
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    private hX BuildRequest()
    {
        //Build the proxy and properties
        heX objProxyProps = gVq.K();
        mp.u(objProxyProps, (Sw)properties);

        if (!OK.ip(properties.Ln("UseVirtualHosting"))) {
            objProxyProps.qr("UseVirtualHosting", properties.Ln("UseVirtualHosting"));
        }

        int i = OK.Ax(properties.Ln("Timeout"), 60);
        // When the timeout is 0, or retrying on S3 timeouts is enabled, timeouts are registered as
        // platform errors.
        if (!(i != 0 && !OK.At(properties.Ln("RetryOnS3Timeout"), false))) {
            objProxyProps.qr("platformerrors", "Timeout");
        }

        //Create the request using the proxy and proeprties to the result chunk S3 endpoint.
        hX objChunkGetRequest = new hX(objProxyProps, properties.Lg());
	    objChunkGetRequest.Fx("none");
        objChunkGetRequest.aH(chunkInfo.D);

        objChunkGetRequest.aG((int)(properties.La(gZU.RetryCount)));
        // Copies the existing backoff schedule and appends one extra step of 500.
        int[] backoffs = new int[objChunkGetRequest.Vg().Length + 1];

        int j;
        for (j = 0; j < objChunkGetRequest.Vg().Length; j++) {
            backoffs[j] = objChunkGetRequest.Vg()[j];
        }

        backoffs[backoffs.Length - 1] = 500;
        objChunkGetRequest.aM(backoffs);

        //Set the required headers from the snowflake result chunk.
        for (hhg iter = headers.O(); iter.vq(); ) {
            string headerKey = (string)iter.va();
            objChunkGetRequest.R(headerKey, headers.V(headerKey));
        }

        return objChunkGetRequest;
    }

    private void Download() {
        hX webRequest = BuildRequest();
        hN session = new hN(webRequest);
        try {
            session.i(this);
            long startTime = hrm.D();
            session.w();

            // Throughput is logged only at log level 2 or above. A very fast download gives
            // seconds = 0, which makes kbPerS infinite.
            if (this.properties.Lg() != null && this.properties.Mj() >= 2)
            {
                double kb = chunkInfo.X / 1024.0;
                double seconds = (hrm.D() - startTime) / 1000.0;
                double kbPerS = kb / seconds;
                hhb message = new hhb();
                message.kE("Download Chunk#").kE(chunkInfo.n).kE(" ").kE(kbPerS.ToString("#.00")).kE("(KB/S)").kE(" total: ").kE(kb.ToString("#.00")).kE("(KB), RowCount ").kE(chunkInfo.L).kE(".");
                this.properties.Lg().r(2, (Tr)Th.B.D(this.properties.Mo()), message.ToString());
            }
        }
        finally {
            // The session is always released, even when the download throws.
            session.R();
        }
    }

    public void od(int i, string s)
    {
        // do nothing
    }

    public void Y(string s, int i, string s1)
    {
        // do nothing
    }

    public void oo(int i, string s)
    {
        // do nothing
    }

    public void oh(int code, string description)
    {
        // log the error
        if (this.properties.Lg() == null)
        {
            return;
        }
        hhb message = new hhb();
        message.kE("Connection error: ").kE(code).kE("description: ").kE(description);
        this.properties.Lg().r(2, (Tr)Th.B.D(this.properties.Mo()), message.ToString());
    }

    public void oU(string s, string s1)
    {
        // do nothing
    }
    public void s(int i, string s, string s1)
    {
        // do nothing
    }
    public void oL(string s, bool[] b)
    {
        // do nothing
    }
    public void h(string s, string s1, string s2, string s3, string s4, bool b)
    {
        // do nothing
    }
    public void L(byte[] bytes, string s, string s1, string s2, bool[] bs)
    {
        // do nothing
    }
    public void z(string status)
    {
        // do nothing
    }

    public void od (int resetCode)
    {
        // 1 indicates that the stream listener has been explicitly reset
        if (resetCode == 1)
        {
            // A reset discards bytes from the interrupted attempt, so a retry starts again from an
            // empty buffer.
            this.buffer.D(0);
            if (!OK.ip(arrowFilePath))
            {
                try
                {
                    // A failure to open the debug file is ignored; the download continues without
                    // saving.
                    arrowWriter = new hhU(arrowFilePath);
                }
                catch (IOException) { }
            }
        }
    }

    public void b(int resetCode)
    {
        // 1 indicates that the stream listener has been closed
        if (resetCode == 1)
        {
            if (arrowWriter != null)
            {
                try
                {
                    arrowWriter.gq();
                }
                catch (IOException) { }
                arrowWriter = null;
            }
        }
    }

    public void k(string s, int i, string s1)
    {
        // do nothing
    }

    public void L(int id, byte[] bufferBytes, int offset, int len)
    {
        // write bytes to the stream listener
        if (id != 1)
        {
            return;
        }
        try
        {
            this.buffer.i(bufferBytes, offset, len);
            // write bytes to file for debugging
            if (arrowWriter != null)
            {
                arrowWriter.N(bufferBytes, offset, len);
            }
        } catch (Exception) { }
    }
}
}
