/*
 * LIV adapts an LIH pager to a Lkj page buffer registered on the operation under the bsj key. rH
 * keeps asking the pager for pages until the buffer reports readiness through rW, then takes a
 * page with Ke using the timeout. The first pass always fetches, even before the pager has a
 * token. Kz logs the total row count from startTime, closes the pager and then calls buffer.re().
 */
using System;

namespace dds240O {
    internal sealed class LIV : Lge, Lgq {
        private int timeoutMillis;
        private LIH pager;
        private bool firstPage;
        private LOg buffer;
        private long startTime;
        private long rowCount;
        private Lgn currentPage;
        private nX connection;
        private gOR table;

        public readonly string bsj = "QueryPageBuffer";

        public LIV(PU owner, nX connection, OOg operation, Oky inputs, me metadata, gOR table, object state, int flags) {
            this.connection = connection;
            this.pager = new LIH(owner, connection, operation, inputs, metadata, table, state, flags);
            this.buffer = new Lkj(connection.XM((ggB) 102, 15), connection);
            this.firstPage = true;
            this.pager.Y();
            this.table = table;
            startTime = OkX.Y();
            // When Timeout is unset, timeoutMillis keeps its default of 0. When it is set, "10"
            // gives 10000, and zero or less becomes -1.
            string timeout = connection.LM("Timeout");
            if (!jd.tP(timeout)) {
                timeoutMillis = (jd.WU(timeout, -1) * 1000);
                if (timeoutMillis <= 0) {
                    timeoutMillis = -1;
                }
            }

            operation.rO(bsj, this.buffer);
        }

        public Lgn rD() {
            var page = this.currentPage;
            return page;
        }

        public void Kz() {
            sL.U((mk) connection, this.table.B(), 0, this.rowCount, this.startTime);
            this.pager.Kz();
            this.buffer.re();
        }

        /// <summary>
        /// firstPage lets the first pass fetch without consulting pager.rH. Later passes stop and
        /// return false once the pager reports no more pages.
        /// </summary>
        public bool rH() {
            long started = OkX.Y();
            while (!this.buffer.rW()) {
                if (!(this.firstPage || pager.rH())) {
                    return false;
                }
                this.firstPage = false;
                pager.rt();
            }

            // A null from Ke ends iteration. A non-null page adds its rr() count to rowCount,
            // which Kz reports.
            this.currentPage = this.buffer.Ke(timeoutMillis);
            if (currentPage == null) {
                return false;
            } else {
                this.rowCount += currentPage.rr();
                LogPage(rp(), currentPage.rr(), started);
                return true;
            }
        }

        public string rp() {
            string token = pager.rp();
            return token;
        }

        public LCd<OWV> rt() {
            LCd<OWV> rows = pager.rt();
            return rows;
        }

        public LCd<OWV> rX() {
            LCd<OWV> rows = pager.rX();
            return rows;
        }

        public yk rO() {
            yk result = pager.rO();
            return result;
        }

        public System.Exception rL() {
            System.Exception error = pager.rL();
            return error;
        }

        private void LogPage(string token, int count, long started) {
            sL.E(connection, token, count, started);
        }
    }
}
