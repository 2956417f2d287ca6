/*
 * Hands pages of rows from a writer to a reader through two reusable pages. The writer calls N to
 * get a free page, fills it and calls V; the reader calls Y to get a filled page and calls G when
 * done. All shared fields are changed only under sync. Waits last at most 20 milliseconds per
 * round before the condition is checked again, so a missed Pulse only delays the waiter.
 */
using System.Collections;
using EvdeFen.Ck361B0C;

namespace sybeLio {
    internal class sWO : MC {
        public Hashtable e;
        private hWa<ArrayList> firstPage;
        private hWa<ArrayList> secondPage;
        /// <summary>
        /// Counts the pages marked in pageFilled and stays between 0 and 2.
        /// </summary>
        private int filledPages;
        private int readIndex;
        private int writeIndex;
        private object sync;
        private int timeoutMillis;
        private int pageSize;
        private bool[] pageFilled = new bool[2];

        public sWO(int pageSize, int timeoutSeconds) {
            this.pageSize = pageSize;
            firstPage = new hWa<ArrayList>(pageSize);
            secondPage = new hWa<ArrayList>(pageSize);
            filledPages = 0;
            sync = new object();
            // A timeout of 0 or less becomes -1, which the wait loops treat as no limit.
            timeoutMillis = timeoutSeconds <= 0 ? -1 : timeoutSeconds * 1000;
        }

        public int h() {
            return pageSize;
        }

        public hWa<ArrayList> N() {
            long waited = 0L;

            lock (sync) {
                // Blocks while both pages are full. waited adds up only the time spent waiting in
                // this call, and Na is thrown once it passes timeoutMillis.
                while (filledPages == 2) {
                    long start = lOG.B();
                    this.WaitForSignal(20);
                    waited += lOG.B() - start;

                    if (timeoutMillis > 0 && waited > timeoutMillis) {
                        throw new Na("Couchbase",
                                     "Timed out waiting for reader to consume page");
                    }
                }

                hWa<ArrayList> page;

                // The writer takes page 0 if it is free and otherwise page 1. The reader takes the
                // older page, so V must follow every N to keep filledPages matching the flags.
                if (!pageFilled[0]) {
                    writeIndex = 0;
                    page = firstPage;
                } else {
                    writeIndex = 1;
                    page = secondPage;
                }

                page.Clear();
                page.J(pageSize);
                return page;
            }
        }

        public void V() {
            lock (sync) {
                pageFilled[writeIndex] = true;
                filledPages++;
                Signal();
            }
        }

        public hWa<ArrayList> Y() {
            long waited = 0L;

            lock (sync) {
                while (filledPages == 0) {
                    long start = lOG.B();
                    this.WaitForSignal(20);
                    waited += lOG.B() - start;

                    if (timeoutMillis > 0 && waited > timeoutMillis) {
                        throw new Na("Couchbase",
                                     "Timed out waiting for writer to produce page");
                    }
                }

                // With both pages full, page 0 is the older one when the last write went to page
                // 1; with one page full, that page is returned.
                if (pageFilled[0] && (!pageFilled[1] || writeIndex == 1)) {
                    readIndex = 0;
                    return firstPage;
                }

                readIndex = 1;
                return secondPage;
            }
        }

        /// <summary>
        /// Must follow the matching Y: it frees the page Y returned and wakes a writer blocked in
        /// N.
        /// </summary>
        public void G() {
            lock (sync) {
                pageFilled[readIndex] = false;
                filledPages--;
                Signal();
            }
        }

        public void jH() {}

        private void WaitForSignal(int milliseconds) {
            System.Threading.Monitor.Wait(sync, milliseconds);
        }

        private void Signal() {
            System.Threading.Monitor.Pulse(sync);
        }
    }
}
