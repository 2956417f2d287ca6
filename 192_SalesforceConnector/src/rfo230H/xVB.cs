/*
 * Runs one download worker. It takes result descriptors from a shared xVo queue and streams each
 * result body into its own CSV file in the temp directory. It then sets the file name, batch id
 * and result id on the AVM context and calls iU. The instance is also the handler given to
 * request.t, so NN records a failing status and A writes data chunks into the open file. Errors
 * from either callback or from the request itself go into one field; the first one is kept and
 * ends the loop with an os.
 */
using rfo230H;
using System;
using System.Linq;


namespace rfo230H
{
    internal sealed class xVB : VI, xJ
    {
        private int workerIndex;
        private xVo queue;
        private string directory;
        private xVu requestFactory;
        /// <summary>
        /// Counts only finished files; together with workerIndex it keeps names distinct, e.g.
        /// worker 2's third file is 2_2.csv.
        /// </summary>
        private long fileCounter;
        private ALW outputFile;
        /// <summary>
        /// Holds the first error seen; every writer of this field checks for null first, so later
        /// errors never replace it.
        /// </summary>
        private System.Exception error;
        private ot logger;
        public xVB(int workerIndex, xVo queue, string directory, xVu requestFactory)
        {
            this.workerIndex = workerIndex;
            this.fileCounter = 0L;
            this.queue = queue;
            this.directory = directory;
            this.requestFactory = requestFactory;
        }

        public string gy()
        {
            string a = null;
            return a;
        }

        private void Log(string message)
        {
            if (this.logger != null)
            {
                this.logger.Nf(2, "[Salesforce|Batch] ", message);
            }
        }

        public void Pc(AVM a)
        {
            Po po = (Po)a.wA("connection");
            this.logger = po.Ai();
            // The closed flag is checked before each take; a take that yields null after its 250
            // wait just goes round to that check again.
            while (!this.queue.F())
            {
                string text = this.queue.F(250L);
                if (text == null)
                {
                    continue;
                }
                // The three parts line up with the batch id, result id and result URL that
                // xVy.EnqueueResults joins with '|'.
                string[] parts = Ec.eA(text, "|");
                string batchId = parts[0];
                string resultId = parts[1];
                string resultUrl = parts[2];
                string path = Ec.V(this.directory, string.Concat(new object[]
                {
                    this.workerIndex,
                    "_",
                    this.fileCounter,
                    ".csv"
                }));
                this.Log("Starting download of result " + resultUrl + " into file " + path);
                // outputFile has to be open before the request runs, because the data callback A
                // writes straight into it.
                this.outputFile = (ALW)IAA.k(a, path, 0, false);
                try
                {
                    xE request = this.requestFactory.u(resultUrl, null, a.iX(), this.logger);
                    request.t(this);
                    try
                    {
                        request.n();
                    }
                    catch (System.Exception ex)
                    {
                        if (this.error == null)
                        {
                            this.error = ex;
                        }
                    }
                    finally
                    {
                        request.G();
                    }
                }
                finally
                {
                    // A failure while closing is ignored so it cannot replace the download outcome
                    // checked below.
                    try
                    {
                        this.outputFile.iH();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                if (this.error != null)
                {
                    if (this.error is os)
                    {
                        throw (os)this.error;
                    }
                    throw new os("Salesforce", "Could not download bulk query response data: " + Ec.tt(this.error), this.error);
                }
                // Reached only after a successful download, so a failed one never advances the
                // counter.
                this.fileCounter += 1L;
                this.Log("Result " + resultId + " written into file " + path);
                // xVy.ProcessFiles reads these three names back to open the file and attribute its
                // rows to a batch.
                a.HU("filename", path);
                a.HU("batchid", batchId);
                a.HU("resultid", resultId);
                a.iU();
            }
        }

        /// <summary>
        /// A nonzero status records an os carrying b, unless an earlier error is already held.
        /// </summary>
        public void NN(int a, string b)
        {
            if (a != 0 && this.error == null)
            {
                this.error = new os("Salesforce", "Could not download bulk query response data: " + b);
            }
        }

        /// <summary>
        /// Only chunks of kind 1 are written; a write failure becomes the error, and the null check
        /// then drops every later chunk.
        /// </summary>
        public void A(int a, byte[] b, int d, int e)
        {
            if (this.error == null)
            {
                if (a == 1)
                {
                    try
                    {
                        this.outputFile.q(b, d, e);
                    }
                    catch (System.Exception ex)
                    {
                        this.error = ex;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The remaining handler callbacks are left empty; only status and data callbacks affect
        /// the download.
        /// </summary>
        public void Nd(int a, string b)
        {
        }

        public void o(string a, int b, string d)
        {
        }

        public void Ns(int a, string b)
        {
        }

        public void Nm(string a, string b)
        {
        }

        public void y(int a, string b, string d)
        {
        }

        public void NA(string a, bool[] b)
        {
        }

        public void s(string a, string b, string d, string e, string f, bool g)
        {
        }

        public void A(byte[] a, string b, string d, string e, bool[] f)
        {
        }

        public void Z(string a)
        {
        }

        public void Nd(int a)
        {
        }

        public void E(int a)
        {
        }

        public void w(string a, int b, string d)
        {
        }
    }
}
