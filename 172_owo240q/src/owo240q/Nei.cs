/*
 * Downloads one chunk's bytes into a pooled buffer and marks the chunk complete, so a reader
 * waiting on it can go on. w() drives the attempts. Each attempt builds a request from connection
 * settings and runs the client with this object as its Rv, and the part callbacks reset the
 * buffer, fill it and can copy the bytes to a file. After each attempt the byte count is checked
 * against the chunk's expected size under the chunk's lock. A short download or a pc error is
 * retried after a delay until maxRetries runs out.
 */
namespace owo240q
{
    using System;
    using System.Threading;

    /// <summary>
    /// Downloads a single result chunk, run by the multi thread chunk downloader
    /// </summary>
    internal class Nei : Rv
    {
        private RDX buffer;
        private RDJ bufferPool;
        private NBX chunk;
        private vc connection;
        private msi<string, string> headers;
        private Rmi chunkFile = null;
        private string chunkFilePath = null;

        public Nei(string queryId, RDJ bufferPool, NBX chunk, msi<string, string> headers, vc connection)
        {
            this.chunk = chunk;
            this.bufferPool = bufferPool;
            this.headers = headers;
            this.connection = connection;
            // A save path is set only when the folder setting is non-empty and lw(Lu.J) allows it;
            // the file is named queryId-chunkIndex.arrow.
            string folder = connection.dd("SaveArrowChunks");
            bool allowed = connection.lw(Lu.J);
            bool skip = JQ.Wx(folder) || !allowed;
            if (!skip)
            {
                this.chunkFilePath = JQ.AW(folder, queryId + "-" + chunk.a + ".arrow");
            }
        }

        /// <summary>
        /// Retry when download fail
        /// </summary>
        public void w()
        {
            NBX chunkLock = default;
            int attempts = 0;
            // With maxRetries 3 there are at most four attempts: attempts 1 to 3 may retry, and a
            // fourth failure ends the loop.
            int maxRetries = euk.J(this.connection);
            int delay = euk.P(this.connection);
            System.Exception failure = null;
            /// buffer sized for the chunk
            this.buffer = this.bufferPool.q(this.chunk.J);
            while (true)
            {
                try
                {
                    attempts++;
                    this.Download();
                    bool locked = false;
                    try
                    {
                        Monitor.Enter(chunkLock = this.chunk, ref locked);
                        // A short download is retried after the delay, and fails after maxRetries
                        // retries.
                        bool complete = this.IsComplete();
                        if (!complete)
                        {
                            if (attempts > maxRetries)
                            {
                                failure = new System.IO.IOException("Chunk #" + this.chunk.a + " was not downloaded complete.");
                                break;
                            }
                            // The lock is released by hand and locked is cleared before sleeping,
                            // so other threads can take the chunk during the delay and the finally
                            // block does not exit a second time.
                            Monitor.Exit(chunkLock);
                            locked = false;
                            Thread.Sleep(delay);
                            continue;
                        }
                        // The buffer is published, O set to 2 and Rpi.P called under the chunk's
                        // lock, the same lock NeJ.WO holds while it checks O.
                        this.chunk.j = this.N();
                        this.chunk.O = 2;
                        Rpi.P(this.chunk);
                    }
                    finally
                    {
                        bool skip = !locked;
                        if (!skip)
                        {
                            Monitor.Exit(chunkLock);
                        }
                    }
                    break;
                }
                catch (fL ex)
                {
                    pc retryable = null;
                    System.Exception error = ex;
                    // The pc may be the exception itself or, when JQ.dl reports one, the first pc
                    // in its inner exception chain.
                    bool skip = error is pc;
                    if (!skip)
                    {
                        skip = !JQ.dl(ex, typeof(pc));
                        if (!skip)
                        {
                            System.Exception inner = ex.InnerException;
                            while (inner != null)
                            {
                                skip = inner is pc;
                                if (!skip)
                                {
                                    inner = inner.InnerException;
                                    continue;
                                }
                                retryable = (pc) inner;
                                break;
                            }
                        }
                    }
                    else
                    {
                        retryable = (pc) error;
                    }
                    skip = retryable == null;
                    if (!skip)
                    {
                        skip = attempts <= maxRetries;
                        if (!skip)
                        {
                            failure = retryable;
                            break;
                        }
                        // A positive w() on the pc replaces the delay, and the new value also
                        // holds for later retries.
                        skip = retryable.w() <= 0;
                        if (!skip)
                        {
                            delay = retryable.w();
                        }
                        skip = this.connection.dI() == null;
                        if (!skip)
                        {
                            fs log = this.connection.dI();
                            log.H(1, uL.JV, LT.N("Retrying the request attempt number [{0}] after finding error: {1}", attempts, JQ.Pl(retryable)), new object[0]);
                        }
                        Thread.Sleep(delay);
                        continue;
                    }
                    // An fL without a pc is not retried, and other exception types are not caught
                    // here.
                    throw;
                }
            }
            // Both a short download and a spent pc retry end here as a thrown exception, after the
            // loop has left the lock.
            bool succeeded = failure == null;
            if (!succeeded)
            {
                throw failure;
            }
        }

        public RDX N()
        {
            RDX result = this.buffer;
            return result;
        }

        private bool IsComplete()
        {
            RDX data = this.N();
            // Complete means the buffer length R() equals the expected size J exactly.
            bool complete = data.R() == this.chunk.J;
            if (!complete)
            {
                bool skip = this.connection.dI() == null;
                if (!skip)
                {
                    fs log = this.connection.dI();
                    log.H(1, uL.JV, "Chunk #" + this.chunk.a + " was not downloaded complete. Chunk Size: " + this.chunk.J + " bytes - Downloaded: " + data.R() + " bytes. Retrying.", new object[0]);
                }
                return false;
            }
            return true;
        }

        private RY CreateRequest()
        {
            RGc settings = epB.Y();
            hk.v(settings, this.connection);
            bool skip = JQ.Wx(this.connection.dd("UseVirtualHosting"));
            if (!skip)
            {
                settings.ts("UseVirtualHosting", this.connection.dd("UseVirtualHosting"));
            }
            int timeout = JQ.AB(this.connection.dd("Timeout"), 60);
            // The timeout error setting is added when Timeout is 0 or the retry-on-timeout setting
            // is true; a missing Timeout counts as 60.
            skip = timeout != 0 && !JQ.AO(this.connection.dd("RetryOnS3Timeout"), false);
            if (!skip)
            {
                settings.ts("platformerrors", "Timeout");
            }
            RY request = new RY(settings, this.connection.dI());
            request.PP("none");
            request.MY(this.chunk.d);
            request.Ma((int)this.connection.dF(mmY.bL));
            // Status code 500 is appended to the request's own code list, so {503} becomes {503,
            // 500}.
            int[] codes = new int[request.cu().Length + 1];
            int index = 0;
            while (index < request.cu().Length)
            {
                codes[index] = request.cu()[index];
                index++;
            }
            codes[codes.Length - 1] = 500;
            request.MH(codes);
            // Every stored header name and value is copied onto the request.
            RuR keys = this.headers.Bn();
            while (keys.Od())
            {
                string name = (string) keys.OW();
                request.J(name, this.headers.i(name));
            }
            return request;
        }

        private void Download()
        {
            RY request = this.CreateRequest();
            RO client = new RO(request);
            try
            {
                // This object is handed to the client, and the bytes reach the buffer through the
                // part callbacks below while o() runs.
                client.i(this);
                long start = Rfc.b();
                client.o();
                bool skip = this.connection.dI() == null || this.connection.Jn() < 2;
                if (!skip)
                {
                    double size = this.chunk.J / 1024d;
                    double seconds = (Rfc.b() - start) / 1000d;
                    // Speed is KB over seconds: 2048000 bytes in 2000 ms is 2000 KB over 2 s,
                    // logged as 1000.00 (KB/S).
                    double speed = size / seconds;
                    Ruv message = new Ruv();
                    message.xe("Download Chunk#").xe(this.chunk.a).xe(" ").xe(speed.ToString("#.00")).xe("(KB/S)").xe(" total: ").xe(size.ToString("#.00")).xe("(KB), RowCount ").xe(this.chunk.M).xe(".");
                    this.connection.dI().H(2, uL.m.Aj(this.connection.JU()), message.ToString(), new object[0]);
                }
            }
            finally
            {
                // Runs even when o() throws, so the client is released after every attempt.
                client.R();
            }
        }

        public void QM(int code, string text)
        {
        }

        public void V(string name, int code, string text)
        {
        }

        public void QQ(int code, string text)
        {
        }

        public void QA(int code, string description)
        {
            bool skip = this.connection.dI() == null;
            if (!skip)
            {
                Ruv message = new Ruv();
                message.xe("Connection error: ").xe(code).xe("description: ").xe(description);
                this.connection.dI().H(2, uL.m.Aj(this.connection.JU()), message.ToString(), new object[0]);
            }
        }

        public void QI(string name, string value)
        {
        }

        public void B(int code, string name, string value)
        {
        }

        public void QW(string name, bool[] flags)
        {
        }

        public void A(string first, string second, string third, string fourth, string fifth, bool flag)
        {
        }

        public void W(byte[] data, string first, string second, string third, bool[] flags)
        {
        }

        public void Z(string text)
        {
        }

        public void QM(int part)
        {
            // Only part 1 is handled, here and in p and W; the buffer is emptied so a retry does
            // not append to bytes from a failed attempt.
            bool skip = part != 1;
            if (!skip)
            {
                this.buffer.v(0);
                skip = JQ.Wx(this.chunkFilePath);
                if (!skip)
                {
                    // If the save file cannot be created, the download goes on without saving.
                    try
                    {
                        this.chunkFile = new RuL(this.chunkFilePath);
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        }

        public void p(int part)
        {
            bool skip = part != 1;
            if (!skip)
            {
                skip = this.chunkFile == null;
                if (!skip)
                {
                    try
                    {
                        this.chunkFile.ed();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    // Cleared even when closing fails, so the next attempt opens a new file.
                    this.chunkFile = null;
                }
            }
        }

        public void j(string name, int code, string text)
        {
        }

        public void W(int part, byte[] data, int offset, int count)
        {
            bool skip = part != 1;
            if (!skip)
            {
                try
                {
                    // Exceptions while writing are dropped; a buffer left short is then caught by
                    // IsComplete and retried.
                    this.buffer.u(data, offset, count);
                    skip = this.chunkFile == null;
                    if (!skip)
                    {
                        this.chunkFile.J(data, offset, count);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
