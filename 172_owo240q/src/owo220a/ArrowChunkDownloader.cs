/*
 * Downloads one result chunk over HTTP into a buffer taken from a pool, retrying both incomplete
 * bodies and errors that carry an IG, then publishes the filled buffer on the chunk under the
 * chunk's lock. DownloadChunk drives the attempts. Download builds a request from connection
 * settings and headers, then runs a client that is given this object through b. The callbacks for
 * event 1 (i, m, R) reset the buffer, append each data block to it and to an optional save file,
 * then close that file. IsDownloadComplete then compares the buffered length to chunk.m.
 */
namespace owo220a {
    using System;
    using System.Threading;

    /// <summary>
    /// Downloads and saves an Arrow chunk.
    /// </summary>
    internal class ArrowChunkDownloader : VZ
    {
        /// <summary>
        /// Initializes a new instance of the ArrowChunkDownloader class.
        /// </summary>
        /// <param name="chunkId">Id of the chunk.</param>
        /// <param name="bufferPool">Provides the buffer that receives the chunk data.</param>
        /// <param name="chunk">Chunk information.</param>
        /// <param name="headers">Headers sent with the download request.</param>
        /// <param name="connection">Connection settings.</param>
        public ArrowChunkDownloader(string chunkId, GIL bufferPool, GdR chunk, VBG<string, string> headers, dG connection)
        {
            this.chunk = chunk;
            this.bufferPool = bufferPool;
            this.headers = headers;
            this.connection = connection;

            // retrieve the save arrow chunks folder if set
            string saveFolder = connection.XH("SaveArrowChunks");
            bool saveEnabled = connection.IG(WE.b);
            if (!IF.Uq(saveFolder) && saveEnabled)
            {
                // The save path is set only when the folder setting is non-empty and the WE.b flag
                // is on; otherwise it stays null and nothing is written to disk. For example,
                // chunkId "q1" and chunk.p 3 give "q1-3.arrow" inside that folder.
                this.saveFilePath = IF.j(saveFolder, chunkId + "-" + chunk.p + ".arrow");
            }
        }


        /// <summary>
        /// Runs attempts until one yields exactly chunk.m bytes, retries run out, or a
        /// non-retryable exception escapes. With a limit of 3, attempts 1 to 3 may retry and
        /// attempt 4 stops the loop, so at most limit + 1 requests are made.
        /// </summary>
        public void DownloadChunk()
        {
            GdR lockedChunk;
            int requests = 0;
            int chunkDownloadMaxRetries = XBV.e(this.connection);
            int chunkDownloadRetryTimeout = XBV.M(this.connection);
            Exception lastException = null;

            // The buffer is taken once and reused by every attempt; the callback i calls k(0) on
            // it at the start of each transfer event.
            this.buffer = this.bufferPool.o(this.chunk.m);

            while (true)
            {
                try
                {
                    requests++;
                    this.Download();
                    if (!this.IsDownloadComplete())
                    {
                        // An incomplete body counts against maxRetries and waits the retry
                        // timeout, outside the chunk's lock, before the next attempt.
                        if (requests > chunkDownloadMaxRetries)
                        {
                            lastException = new System.IO.IOException("Chunk #" + this.chunk.p +
                                    " was not downloaded complete.");
                            break;
                        }

                        Thread.Sleep(chunkDownloadRetryTimeout);
                        continue;
                    }

                    // The chunk object itself is the lock, so other code locking it sees N, G and
                    // the VRm.a call change together.
                    lock (lockedChunk = this.chunk)
                    {
                        this.chunk.N = this.GetBuffer();
                        this.chunk.G = 2;
                        VRm.a(this.chunk);
                    }

                    break;
                }
                catch (Ad error)
                {
                    IG ex = null;
                    // Only Ad exceptions are examined here; any other exception type leaves the
                    // method at once without a retry.
                    if (error is IG)
                    {
                        ex = (IG) error;
                    }
                    else if (IF.nl(error, typeof(IG)))
                    {
                        // The inner-exception chain is walked and the first IG found is used, so
                        // an IG wrapped at any depth counts as retryable.
                        Exception nested = error.InnerException;
                        while (nested != null)
                        {
                            if (nested is IG)
                            {
                                ex = (IG) nested;
                                break;
                            }

                            nested = nested.InnerException;
                        }
                    }
                    else
                    {
                        throw;
                    }

                    // check to see if this exception is one that we want to retry on.
                    if (ex == null)
                    {
                        // Reached when IF.nl reported an IG but none turned up in the chain, so
                        // the original Ad is rethrown.
                        throw;
                    }

                    // if this fails, then write out the last error we got for throwing below.
                    if (requests > chunkDownloadMaxRetries)
                    {
                        // The unwrapped IG, not the outer Ad, is what the caller finally receives.
                        lastException = ex;
                        break;
                    }

                    // if the retry header is returned, set the wait time to the retry
                    if (ex.v() > 0)
                    {
                        chunkDownloadRetryTimeout = ex.v();
                    }

                    if (this.connection.fc() != null)
                    {
                        this.connection.fc().YW(1, "Snowflake ",
                                Ws.j("Retrying the request attempt number [{0}] after finding error: {1}", requests, IF.nW(ex)));
                    }

                    // Sleeping happens outside the chunk lock, so the chunk is never held while
                    // waiting.
                    Thread.Sleep(chunkDownloadRetryTimeout);
                }
            }

            // check for an exception that wasn't resolvable by retry
            if (lastException != null)
            {
                // Set only when retries are exhausted; a successful attempt leaves it null and
                // returns normally.
                throw lastException;
            }
        }

        public GIj GetBuffer()
        {
            GIj result = this.buffer;
            return result;
        }

        private bool IsDownloadComplete()
        {
            GIj data = this.GetBuffer();
            // The buffered length must equal chunk.m exactly, so both short and oversized bodies
            // count as incomplete. The message says "Retrying" even on the final attempt.
            if (data.v() != this.chunk.m)
            {
                if (this.connection.fc() != null)
                {
                    this.connection.fc().YW(1, "Snowflake ",
                                    "Chunk #" + this.chunk.p + " was not downloaded complete. Chunk Size: " +
                                    this.chunk.m + " bytes - Downloaded: " + data.v() + " bytes. Retrying.");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a fresh request for each attempt from connection settings, the chunk's URL
        /// (chunk.o) and the stored headers.
        /// </summary>
        private GV BuildRequest()
        {
            VWX settings = XBF.F();
            FY.U(settings, this.connection);

            if (!IF.Uq(this.connection.XH("UseVirtualHosting")))
            {
                settings.nT("UseVirtualHosting", this.connection.XH("UseVirtualHosting"));
            }

            int timeout = IF.z(this.connection.XH("Timeout"), 60);
            // A Timeout of 0, or RetryOnS3Timeout set to true, adds the platformerrors=Timeout
            // setting.
            if (timeout == 0 || IF.Us(this.connection.XH("RetryOnS3Timeout"), false))
            {
                settings.nT("platformerrors", "Timeout");
            }

            GV request = new GV(settings);
            request.Sj("none");
            request.GC(this.chunk.o);
            request.GN((int) this.connection.XE((XWL) WE.Ad));
            // The request's existing retry codes are copied into an array one slot longer and 500
            // is appended. For example, [503] becomes [503, 500]; if 500 is already present it
            // appears twice.
            int[] retryStatusCodes = new int[request.CM().Length + 1];

            for (int i = 0; i < request.CM().Length; ++i)
            {
                retryStatusCodes[i] = request.CM()[i];
            }

            retryStatusCodes[retryStatusCodes.Length - 1] = 500;
            request.Gx(retryStatusCodes);

            // Every stored header is copied onto the request in the order the enumerator yields
            // them.
            VCI headerNames = this.headers.D();
            while (headerNames.EK())
            {
                string name = (string) headerNames.EB();
                request.w(name, this.headers.C(name));
            }

            return request;
        }

        private void Download()
        {
            GV request = this.BuildRequest();
            Vp client = new Vp(request);
            try
            {
                client.b(this);
                // Timing is logged only when a logger exists and the level from ap() is at least
                // 2.
                long startTime = VCk.a();
                client.L();
                if (this.connection.fc() != null && this.connection.ap() >= 2)
                {
                    // log timing info
                    double chunkSize = this.chunk.m / 1024.0;
                    double elapsed = (VCk.a() - startTime) / 1000.0;
                    double downloadRate = chunkSize / elapsed;
                    VCR builder = new VCR();
                    builder.AT("Download Chunk#").AT(this.chunk.p).AT(" ").AT(
                            downloadRate.ToString("#.00")).AT("(KB/S)").AT(
                            " total: " + chunkSize.ToString("#.00") + "(KB), RowCount " + this.chunk.x + ".");
                        this.connection.fc().YW(2, "[Connection: " + this.connection.U() + "] ",
                            builder.ToString());
                }
            }
            finally
            {
                // The client is released by D even when L throws, so a failed attempt does not
                // keep it open.
                client.D();
            }
        }

        public void G(int statusCode, string description)
        {
        }

        public void J(string relatedUrl, int statusCode, string description)
        {
        }

        public void i(int statusCode, string description)
        {
        }

        public void H(int errorCode, string invocationDescription)
        {
            // Connection errors are only logged here; retry decisions happen through exceptions in
            // DownloadChunk.
            if (this.connection.fc() != null)
            {
                VCR builder = new VCR();
                builder.AT("Connection error: ").AT(errorCode).AT(
                        "description: " + invocationDescription);
                    this.connection.fc().YW(2, "[Connection: " + this.connection.U() + "] ",
                        builder.ToString());
            }
        }

        public void A(string relatedUrl, string warning)
        {
            // Not implemented
        }

        public void W(int responseStatus, string responseDescriptor,
                string messageBody)
        {
            // Not implemented
        }

        public void E(string key, bool[] cookies)
        {
            // Not implemented
        }

        public void Y(string url, string key, string name,
                string value, string encoding, bool secured)
        {
            // Not implemented
        }

        public void m(byte[] entityBody, string mimeTypeHeader,
                string contentTypeHeader, string charsetHeader, bool[] gzipEncoded)
        {
            // Not implemented
        }

        public void G(string outgoingData)
        {
            // Not implemented
        }

        public void i(int connectionEvent)
        {
            // Only event 1 is acted on; the same code gates R and m.
            if (connectionEvent == 1)
            {
                this.buffer.k(0);
                if (!IF.Uq(this.saveFilePath))
                {
                    try
                    {
                        // If the file cannot be opened, saveFile stays null and the download
                        // continues without saving.
                        this.saveFile = new VRV(this.saveFilePath);
                    }
                    catch (System.IO.IOException e)
                    {
                        // don't fail just because we don't have the ability to write to a place
                    }
                }
            }
        }

        public void R(int connectionEvent)
        {
            if (connectionEvent == 1)
            {
                // close file if it's open
                if (this.saveFile != null)
                {
                    try
                    {
                        this.saveFile.AK();
                    }
                    catch (System.IO.IOException e)
                    {
                        // ignore and continue
                    }

                    // The field is cleared even when closing fails, so the next attempt opens a
                    // new file.
                    this.saveFile = null;
                }
            }
        }

        public void d(string url, int statusCode, string description)
        {
            // no-op
        }

        public void m(int connectionEvent, byte[] dataBuffer, int dataOffset, int dataLength)
        {
            if (connectionEvent == 1)
            {
                try
                {
                    // Any exception from appending or saving is swallowed, so a failed append
                    // shows up only through the length check in IsDownloadComplete, if at all.
                    this.buffer.D(dataBuffer, dataOffset, dataLength);
                    if (this.saveFile != null)
                    {
                        this.saveFile.C(dataBuffer, dataOffset, dataLength);
                    }
                }
                catch (Exception e)
                {
                    // do nothing
                }
            }
        }

        private GIj buffer;
        private GIL bufferPool;
        private GdR chunk;
        private dG connection;
        private VBG<string,string> headers;
        private VFW saveFile = null;
        private string saveFilePath = null;
    };
}
