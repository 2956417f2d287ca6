/*
 * Pulls rows for a db and table over a session in batches. The first EJ call sends a query built
 * from the column list, registers a response stream under its request id, and reads the reply
 * header. Each EJ call then feeds response bytes to a uYP harness until harness.D() is true or the
 * stream ends. If the harness has nothing, and the reply's returned count and cursor id are both
 * non-zero, a follow-up request for that cursor is sent and read the same way. Eg returns
 * harness.a().
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class uIY : uhS
    {
        private readonly lTh<lTE> columns;
        private uYP harness = null;
        private readonly uha sess;
        private readonly string db;
        private readonly string table;
        /// <summary>
        /// A 4096-byte scratch buffer, reused by every ReadResponse pass.
        /// </summary>
        private readonly byte[] buffer = new byte[4096];
        private urE reply = null;
        private uhr resp = null;

        public uIY(uha sess, string db, string table): this(sess, db, table, new lTh<lTE>())
        {
        }

        public uIY(uha sess, string db, string table, lTh<lTE> cols)
        {
            this.sess = sess;
            this.columns = cols;
            this.db = db;
            this.table = table;
        }

        public bool EJ()
        {
            bool check;
            // harness is null only on the first call, so the initial query is sent once per
            // instance.
            check = null == this.harness;
            if (check)
            {
                this.harness = new uYP();
                int requestID = this.sess.f();
                lIX query = new lIX((ET)null);
                query.cw(this.columns);
                uuJ q = new uuJ(null, this.sess.G(), new YaP());
                q.Ah(query);
                byte[] msg = uNN.l(requestID, this.db, this.table, q.AV(), q.AK(), 0, 0, this.sess.G().czg);
                this.resp = uhr.s(1, this.sess);
                // The stream is registered with sess.W().cU under the request id before the
                // message is sent.
                this.sess.W().cU(requestID, this.resp);
                this.sess.L(msg);
                // The extra Y call is made only when czp is 3 or more; the follow-up below uses X
                // the same way.
                check = this.sess.G().czp >= 3;
                if (check)
                {
                    this.sess.Y(requestID, this.db, this.table, this.sess.G().czg, 0, 0);
                }
                // The header read here supplies the cursor id k() and the count q() that decide
                // whether a follow-up is sent.
                this.reply = urE.a(this.resp, requestID);
            }
            this.ReadResponse(this.resp);
            check = this.harness.D();
            bool result;
            if (check)
            {
                result = true;
            }
            else
            {
                // No follow-up is sent after a reply with zero returned or cursor id 0. For
                // example, q()=50 and k()=123 sends a request for cursor 123.
                check = this.reply.q() == 0 || this.reply.k() == 0L;
                if (check)
                {
                    result = false;
                }
                else
                {
                    // Each follow-up gets a new request id and response stream. reply is replaced,
                    // so later calls use the newest cursor id.
                    int nextRequestID = this.sess.f();
                    byte[] msg2 = uNN.a(nextRequestID, this.db, this.table, 0, this.reply.k());
                    this.resp = uhr.s(1, this.sess);
                    this.sess.W().cU(nextRequestID, this.resp);
                    this.sess.L(msg2);
                    check = this.sess.G().czp >= 3;
                    if (check)
                    {
                        this.sess.X(nextRequestID, this.db, this.table, this.reply.k(), 0);
                    }
                    this.reply = urE.a(this.resp, nextRequestID);
                    this.ReadResponse(this.resp);
                    result = this.harness.D();
                }
            }
            return result;
        }

        private void ReadResponse(uhr response)
        {
            while (true)
            {
                int length = response.AS(this.buffer);
                if (length > 0)
                {
                    this.harness.D(this.buffer, 0, length);
                }
                // When AS returns -1, the loop ends and the request id from the reply header is
                // unregistered through sess.W().j.
                if (-1 == length)
                {
                    this.sess.W().j(this.reply.M().e());
                    break;
                }
                // Reading stops as soon as harness.D() is true, so any further bytes stay in the
                // stream for the next call.
                if (this.harness.D())
                {
                    break;
                }
            }
        }

        public uYz Eg()
        {
            uYz rowArray = this.harness.a();
            return rowArray;
        }
    }
}
