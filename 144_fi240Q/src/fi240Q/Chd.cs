/*
 * Collects downloaded Arrow data for a fixed list of links and hands it out strictly in link
 * order. Downloads finish in any order and report through G with data or through Mf with an error,
 * each filling the slot at its index. B returns the next slot's data only once it has arrived. G
 * and B work under syncRoot, while Mf writes the error without taking it.
 */
namespace fi240Q {
    internal sealed class Chd : hN {
        private object syncRoot;
        private Chd.GO[] tasks;
        private int nextIndex;
        private bool lastFlag;

        /// <summary> Constructor for the ArrowBatchDownloader object </summary>
        /// <param name="logger"></param>
        /// <param name="links"></param>
        public Chd(Chh logger, hh[] links) {
            this.n = logger;
            this.nextIndex = 0;
            this.syncRoot = new object();
            this.tasks = new Chd.GO[links.Length];
            int index = 0;
            while (index < links.Length) {
                this.tasks[index] = new Chd.GO(links[index].H);
                index++;
            }
        }

        /// <summary>
        /// flag[0] receives the last flag passed to G, even when no data is returned. Returns null
        /// while the next slot is still empty or after every slot is taken. A slot holding an error
        /// throws it, and keeps throwing it on later calls because the index does not advance.
        /// </summary>
        public byte[] B(bool[] flag) {
            lock (this.syncRoot) {
                flag[0] = this.lastFlag;
                bool allTaken = this.nextIndex == this.tasks.Length;
                if (!allTaken) {
                    Chd.GO task = this.tasks[this.nextIndex];
                    bool ready = task.f != null;
                    if (!ready) {
                        bool failed = task.k != null;
                        if (!failed) {
                            return null;
                        }

                        throw this.tasks[this.nextIndex].k;
                    } else {
                        this.nextIndex++;
                        byte[] data = task.f;
                        // The slot drops its reference once the data is handed out, so each
                        // payload is returned only once.
                        task.f = null;
                        return data;
                    }
                }
            }

            return null;
        }
        public void a() {
        }
        public void G(int index, byte[] data, bool last) {
            lock (this.syncRoot) {
                this.lastFlag = last;
                // When a slot already holds an error, that error is logged and the arriving data
                // is discarded.
                bool ok = this.tasks[index].k == null;
                if (!ok) {
                    this.n.y(1, "ArrowLink", "Failed to downloaded Arrow data, index: " + index + ", error: " + jF.na(this.tasks[index].k));
                    return;
                }

                this.n.y(2, "ArrowLink", "Arrow data is downloaded, index: " + index + ", size: " + data.Length);
                this.tasks[index].f = data;
            }
        }
        public void Mf(int index, System.Exception error) {
            // A tW with code "403" whose message contains the authentication-failure text is
            // replaced by a tW with code DOWNLOAD_LINK_EXPIRED that keeps the message; other
            // errors are stored unchanged.
            bool notDriverError = !(error is tW);
            if (!notDriverError) {
                tW driverError = (tW) error;
                string authFailure = "Server failed to authenticate the request. Make sure the value of Authorization header is formed correctly including the signature..";
                bool notExpired = !driverError.j().Equals("403") || !driverError.D().Contains(authFailure);
                if (!notExpired) {
                    error = new tW("DOWNLOAD_LINK_EXPIRED", driverError.D());
                }
            }

            this.tasks[index].k = error;
        }
        /// <summary>
        /// One slot per link: T holds the link's H value, f the data until B takes it, and k the
        /// error.
        /// </summary>
        internal sealed class GO {
            /// <summary> Constructor for the DownloadTask object </summary>
            /// <param name="index"></param>
            public GO(int index) {
                this.T = index;
            }
            public readonly int T;
            public byte[] f;
            public System.Exception k;
        }
    }
}
