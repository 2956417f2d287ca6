/*
 * Hands pages of rows from a writer to a reader using two reusable pages as a double buffer. The
 * writer calls o to get an empty page, fills it, then calls r to mark it filled. The reader calls
 * T to get a filled page, consumes it, then calls k to free it. All four lock syncRoot, and
 * filledCount gates the waits: the writer blocks while both pages are full, the reader while none
 * is. Waits poll in 20 ms slices and throw Bu once the total wait passes the timeout.
 */
namespace dbo200c
{
    using evdefen.ds2.core;
    using System.Threading;

    class THZ : Lc {

        public fwY p;

        private Nkw<fwx> firstPage;
        private Nkw<fwx> secondPage;
        /// <summary>
        /// Number of pages marked filled and not yet freed; it ranges from 0 to 2 and decides
        /// whether o or T must wait.
        /// </summary>
        private int filledCount;
        /// <summary>
        /// Page handed out by the last T call; k clears this slot, so each k must follow its T.
        /// </summary>
        private int readIndex;
        /// <summary>
        /// Page handed out by the last o call; r marks this slot, so each r must follow its o.
        /// </summary>
        private int writeIndex;
        private object syncRoot;
        private int timeoutMillis;
        /// <summary>
        /// Per-page filled flags, index 0 for firstPage and index 1 for secondPage.
        /// </summary>
        private bool[] filled = new bool[2];

        public THZ(int capacity, int timeoutSeconds) {
            // Initialize
            this.firstPage = new Nkw<fwx>(capacity);
            this.secondPage = new Nkw<fwx>(capacity);
            this.filledCount = 0;
            // syncRoot is the monitor that every method locks and waits on. Below, timeoutSeconds
            // 30 gives 30000 ms; 0 gives 0, which like -1 never times out because the waits only
            // check a positive limit.
            this.syncRoot = new object();

            // A timeout of -1 means infinite wait
            this.timeoutMillis = (timeoutSeconds == -1 ? -1 : timeoutSeconds * 1000);
        }

        // Called by writer to obtain the next page to fill
        public Nkw<fwx> o(int capacity) {
            bool lockTaken = false;

            long waited = 0;

            try {
                Monitor.Enter(this.syncRoot, ref lockTaken);
                // Both pages hold unread rows. Monitor.Wait releases the lock so the reader can
                // run k and pulse, and the loop rechecks after each wake or 20 ms slice.
                while (this.filledCount == 2) {
                    long start = fwB.S();
                    WaitForSignal(20);
                    long end = fwB.S();

                    // waited sums only the time spent inside the waits, as measured by fwB.S(),
                    // and is compared with timeoutMillis.
                    waited += (end - start);

                    if (this.timeoutMillis > 0 && waited > this.timeoutMillis) {
                        throw new Bu("BigQuery", "Timed out waiting for reader to consume page");
                    }
                }

                // Buffers reset between use by writer so empty page received
                // in next call to writer
                Nkw<fwx> page;
                // Page 0 is reused whenever its flag is clear, otherwise page 1 is used;
                // writeIndex records the choice for r.
                if (!this.filled[0]) {
                    this.writeIndex = 0;
                    page = this.firstPage;
                }
                else {
                    this.writeIndex = 1;
                    page = this.secondPage;
                }
                // The page is cleared here, so the writer always starts from an empty page and the
                // rows the reader saw last on it are gone.
                page.Clear();
                page.u(capacity);

                return page;
            }
            finally {
                if (lockTaken) {
                    Monitor.Exit(this.syncRoot);
                }
            }
        }

        public void r() {
            bool lockTaken = false;

            try {
                Monitor.Enter(this.syncRoot, ref lockTaken);
                // Marks the page from the last o as readable and pulses one waiter, which may be a
                // reader blocked in T.
                this.filled[this.writeIndex] = true;
                this.filledCount += 1;
                Signal();
            }
            finally {
                if (lockTaken) {
                    Monitor.Exit(this.syncRoot);
                }
            }
        }

        // Called by reader to obtain the next filled page
        public Nkw<fwx> T() {
            bool lockTaken = false;

            long waited = 0;

            try {
                Monitor.Enter(this.syncRoot, ref lockTaken);

                while (this.filledCount == 0) {
                    long start = fwB.S();
                    WaitForSignal(20);
                    long end = fwB.S();

                    waited += (end - start);

                    if (this.timeoutMillis > 0 && waited > this.timeoutMillis) {
                        throw new Bu("BigQuery", "Timed out waiting for writer to produce page");
                    }
                }

                // Example: the writer filled page 0 and then page 1, so writeIndex is 1 and both
                // flags are set, and the reader gets page 0. Had it filled page 1 and then page 0,
                // writeIndex 0 sends the reader to page 1.
                Nkw<fwx> page;
                // When both pages are filled the reader takes the one not written last, so pages
                // are read first in, first out.
                if (this.filled[0] && (!this.filled[1] || this.writeIndex == 1)) {
                    this.readIndex = 0;
                    return this.firstPage;
                }
                else {
                    this.readIndex = 1;
                    page = this.secondPage;
                }
                return page;
            }
            finally {
                if (lockTaken) {
                    Monitor.Exit(this.syncRoot);
                }
            }
        }

        public void k() {
            bool lockTaken = false;

            try {
                Monitor.Enter(this.syncRoot, ref lockTaken);
                // Frees the page from the last T so that o can hand it out again, and pulses a
                // writer waiting in o.
                this.filled[this.readIndex] = false;
                this.filledCount -= 1;
                Signal();
            }
            finally {
                if (lockTaken) {
                    Monitor.Exit(this.syncRoot);
                }
            }
        }

        public void OG() {
        }
        private void WaitForSignal(int timeout) {
            Monitor.Wait(this.syncRoot, timeout);
        }
        private void Signal() {
            Monitor.Pulse(this.syncRoot);
        }
    }
}
