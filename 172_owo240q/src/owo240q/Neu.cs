/*
 * Holds a query result spread over chunks and reads its rows. The Neu constructor takes the chunk
 * list from the response through NBJ, sizes the shared buffer v and the RDJ in eoe from the
 * largest chunk, and queues eoc NeW tasks on an eJB when chunks exist. Nep first reads rows from
 * the bytes it was given, then from h[eod] in order, waiting until each chunk's O is 2 before
 * copying its bytes into v under lock y. X holds a caller while eoe.q() is at or above the memory
 * threshold, a refreshes entries whose A is near its limit, and p stores a failure in Q.
 */
using CBi;
namespace owo240q
{
    using System;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Shared state and helpers for reading a result; subclasses supply row access through the
    /// abstract members, which Nep implements.
    /// </summary>
    internal abstract class Neu : Xf, Nm
    {
        /// <summary>
        /// The response the constructor reads chunks and headers from; yj and yx query it again
        /// later, and Nep.Wy disposes it.
        /// </summary>
        protected internal mp q;
        protected internal string enz;
        protected internal bool eoa;
        protected internal vc eob;
        /// <summary>
        /// Number of NeW tasks queued in the constructor; it is also passed to the eJB.
        /// </summary>
        protected internal int eoc;
        /// <summary>
        /// The single buffer every downloaded chunk is copied into before parsing; it is sized to l
        /// so the largest chunk fits.
        /// </summary>
        protected internal byte[] v;
        /// <summary>
        /// Index into h of the next chunk Nep waits for; ye compares it with h.Length.
        /// </summary>
        protected internal int eod;
        /// <summary>
        /// Task pool; it is null when there are no chunks, and it is cleared after the last chunk
        /// is read or in Wy.
        /// </summary>
        protected internal eJB u;
        /// <summary>
        /// Built in the constructor from l; WO returns each copied chunk buffer to it with w, and X
        /// waits on its q() value.
        /// </summary>
        protected internal RDJ eoe;
        /// <summary>
        /// Set by p; each later failure replaces the earlier one.
        /// </summary>
        protected internal Exception Q;
        /// <summary>
        /// Largest J among the chunks, or 0 when there are none.
        /// </summary>
        protected internal int l;
        protected internal NeX eof;
        private string queryId;
        /// <summary>
        /// Compared with eoe.q() in X; it holds the MemoryThreshold setting shifted left by 20 when
        /// positive, and a value of 0 or less turns the wait off.
        /// </summary>
        private long memoryThreshold;
        /// <summary>
        /// Headers from NBJ.T; each Nei built by b receives them, and they are scanned once to set
        /// cloudProvider.
        /// </summary>
        private msi<string, string> headers;
        public abstract bool We();
        public abstract bool WO();
        public abstract bool dQ(int index);
        public abstract void Wy();
        public abstract mmk[] WU();
        public abstract object dA(int index);
        public abstract object Ay(int index, int type);
        public abstract int Ws();
        public abstract int Wp();
        public abstract void dI(Lz value);
        public abstract void QH(eRv source);
        public abstract void Qn(eRv source);
        public abstract void Qk(eRv source);
        public abstract void Qn(eRv source, NR task);
        public abstract void Qk(eRv source, NR task);

        /// <summary>
        /// Order matters: h must be filled and l known before eof, eoe and v are built, and the
        /// tasks are queued last because each NeW is handed this instance and eof.
        /// </summary>
        protected internal Neu(string sqlText, mp response, bool preserveDecimal, string queryId, int threadCount, vc connection)
        {
            h = null;
            this.y = new object();
            this.cloudProvider = 0;
            this.hasTestFile = false;
            q = response;
            this.queryId = queryId;
            enz = sqlText;
            eoc = threadCount;
            eoa = preserveDecimal;
            eob = connection;
            hasTestFile = !JQ.Wx(connection.dd("HTTPTestFile"));
            // With the default of 1536, the shift below gives 1536 << 20 = 1610612736.
            memoryThreshold = connection.IQ("MemoryThreshold", 1536);
            if (memoryThreshold > 0L)
            {
                memoryThreshold <<= 20;
            }

            headers = NBJ.T(response);
            cloudProvider = this.DetectCloudProvider(headers);
            epX<NBX> chunks = NBJ.J(response, cloudProvider, hasTestFile);
            h = new NBX[chunks.Count];
            int index;
            index = 0;
            while (index < chunks.Count)
            {
                h[index] = chunks.tC(index);
                // l ends as the maximum J; for example, chunks with J of 3000 and 5000 give 5000.
                l = System.Math.Max(l, h[index].J);
                if (null != eob.dI() && eob.Jn() >= 2)
                {
                    Ruv message;
                    message = new Ruv();
                    double sizeKb;
                    // The size is logged in KB with two decimals, so J = 1536 prints 1.50.
                    sizeKb = h[index].J / 1024d;
                    message.xe("Received Chunk#").xe((object) index).xe(" information, Size ").xe(sizeKb.ToString("#.00")).xe("(KB), RowCount ").xe((object) h[index].M).xe(".");
                    eob.dI().H(2, uL.m.Aj(eob.JU()), message.ToString());
                }

                index++;
            }

            eof = new NeX(h);
            // With l = 5000, the RDJ receives 2500, 5000 and 7048.
            eoe = new RDJ(l / 2, l, l + 2048);
            v = new byte[l];
            // When the response lists no chunks, no pool is created and u stays null; WO and Wy
            // both check for that.
            if (h.Length > 0)
            {
                this.u = new eJB(this, eoc);
                index = 0;
                while (index < eoc)
                {
                    u.N(new NeW(index, this, eof));
                    index++;
                }
            }
        }

        public string yB()
        {
            string result;
            result = enz;
            return result;
        }

        /// <summary>
        /// Builds one mRQ per entry under metaDataOfBinds, reading type, precision, scale and name
        /// for each index through paths such as $.data.metaDataOfBinds[0].type. It returns an empty
        /// array when P does not report the list.
        /// </summary>
        public mRQ[] yj()
        {
            int count;
            string pathFormat;
            epX<mRQ> binds;
            int index;
            index = 0;
            mRQ[] result;
            bool found;
            found = q.P("/json/data/metaDataOfBinds/");
            if (!found)
            {
                mRQ[] empty;
                empty = new mRQ[0];
                result = empty;
            }
            else
            {
                q.e("/json/data/metaDataOfBinds/");
                count = q.w();
                pathFormat = "$.data.metaDataOfBinds[{0}].{1}";
                binds = new epX<mRQ>();
                while (index < count)
                {
                    int precision;
                    string text;
                    mp typeParser;
                    string typeFormat;
                    typeParser = q;
                    typeFormat = pathFormat;
                    string[] args;
                    args = new string[2];
                    args[0] = index.ToString();
                    args[1] = "type";
                    typeParser.e(JQ.Wg(typeFormat, args));
                    string typeName;
                    typeName = q.J();
                    precision = 0;
                    mp precisionParser;
                    string precisionFormat;
                    precisionParser = q;
                    precisionFormat = pathFormat;
                    args = new string[2];
                    args[0] = index.ToString();
                    args[1] = "precision";
                    precisionParser.e(JQ.Wg(precisionFormat, args));
                    text = q.J();
                    // found is reused here with the opposite sense: it is true when JQ.Wx(text) or
                    // JQ.IM(text, "null") holds, and precision then stays 0.
                    found = JQ.Wx(text) || JQ.IM(text, "null");
                    if (!found)
                    {
                        precision = JQ.AB(text, 0);
                    }

                    int scale;
                    scale = 0;
                    mp scaleParser;
                    string scaleFormat;
                    scaleParser = q;
                    scaleFormat = pathFormat;
                    args = new string[2];
                    args[0] = index.ToString();
                    args[1] = "scale";
                    scaleParser.e(JQ.Wg(scaleFormat, args));
                    text = q.J();
                    found = JQ.Wx(text) || JQ.IM(text, "null");
                    if (!found)
                    {
                        scale = JQ.AB(text, 0);
                    }

                    mp nameParser;
                    string nameFormat;
                    nameParser = q;
                    nameFormat = pathFormat;
                    args = new string[2];
                    args[0] = index.ToString();
                    args[1] = "name";
                    nameParser.e(JQ.Wg(nameFormat, args));
                    string name;
                    name = q.J();
                    bool downcast;
                    // The DowncastNumbers setting (default true) is read again for each bind and
                    // passed with eoa and the type to NBJ.o.
                    downcast = eob.IM("DowncastNumbers", true);
                    mRQ bind;
                    bind = new mRQ(name, NBJ.o(typeName, precision, scale, eoa, downcast));
                    binds.Add(bind);
                    index++;
                }

                result = binds.X();
            }

            return result;
        }

        /// <summary>
        /// Reads queryId from the response on each call, or returns null when P does not report the
        /// path.
        /// </summary>
        public string yx()
        {
            string result;
            bool missing;
            missing = !q.P("/json/data/queryId");
            if (!missing)
            {
                q.e("/json/data/queryId");
                result = q.J();
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Each call creates a new Nei that shares this result's queryId, eoe, headers and
        /// connection, together with the given chunk.
        /// </summary>
        public Nei b(NBX chunk)
        {
            Nei downloader;
            downloader = new Nei(queryId, eoe, chunk, headers, eob);
            return downloader;
        }

        /// <summary>
        /// Holds the calling thread while a positive memoryThreshold is reached or passed by
        /// eoe.q(), locking y and calling Rpi.u(y, 20) on each pass. Nep.WO locks y and calls
        /// Rpi.P(y) after returning a chunk buffer to eoe. If the wait measured by Rfc.b lasted
        /// more than 10, the operation name and the delay are logged at level 2.
        /// </summary>
        public void X(string operation)
        {
            long start;
            start = Rfc.b();
            while ((this.memoryThreshold > 0L) 
                        && (this.eoe.q() >= this.memoryThreshold))
            {
                lock (this.y)
                {
                    Rpi.u(this.y, 20);
                }
            }

            long elapsed;
            elapsed = (Rfc.b() - start);
            if (((elapsed 
                        > 10) 
                        && ((null != eob.dI()) 
                        && (eob.Jn() >= 2))))
            {
                Ruv message;
                message = new Ruv();
                message.xe(operation).xe(" delayed ").xe(elapsed).xe("");
                eob.dI().H(2, uL.m.Aj(eob.JU()), message.ToString());
            }
        }

        /// <summary>
        /// Walks the names the enumerator yields and returns at the first one for which JQ.YY holds
        /// against x-ms (1), x-amz (2) or x-goog (3), tried in that order for each name. It returns
        /// 0 when none matches. The value goes to NBJ.J here and in a.
        /// </summary>
        private int DetectCloudProvider(msi<string, string> responseHeaders)
        {
            RuR enumerator;
            enumerator = responseHeaders.Bn();
            while (enumerator.Od())
            {
                string headerName;
                headerName = ((string) (enumerator.OW()));
                if (JQ.YY(headerName, "x-ms", true))
                {
                    return 1;
                }

                if (JQ.YY(headerName, "x-amz", true))
                {
                    return 2;
                }

                if (JQ.YY(headerName, "x-goog", true))
                {
                    return 3;
                }
            }

            return 0;
        }

        /// <summary>
        /// True while eod is below h.Length, that is, while some chunk in h has not been taken by
        /// WO.
        /// </summary>
        protected internal bool ye()
        {
            bool result;
            bool finished;
            finished = (this.eod >= this.h.Length);
            if (finished)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Coerces value to the type code through the shared static mpO. Codes 16, 3, 15, 8, 14, 11
        /// and 7 each use one mpO method with a null, false or zero fallback, and 10 narrows the dU
        /// result to short. Any other code returns value unchanged.
        /// </summary>
        public static object D(int type, object value, bool preserveDecimal)
        {
            object result;
            int targetType;
            targetType = type;
            switch (targetType)
            {
                case 16:
                {
                    result = converter.dO(value, null);
                    break;
                }

                case 3:
                {
                    result = converter.dZ(value, false);
                    break;
                }

                case 15:
                {
                    result = converter.lQ(value, 0f);
                    break;
                }

                case 8:
                {
                    result = converter.lM(value, 0d);
                    break;
                }

                case 14:
                {
                    result = converter.o(value, 0);
                    break;
                }

                case 10:
                {
                    result = ((short) (converter.dU(value, 0)));
                    break;
                }

                case 11:
                {
                    result = converter.dU(value, 0);
                    break;
                }

                // When preserveDecimal is set, a decimal is returned as is for type 12 instead of
                // going through dy.
                case 12:
                {
                    bool keepDecimal;
                    keepDecimal = ((value is decimal) 
                                && preserveDecimal);
                    if (keepDecimal)
                    {
                        result = value;
                    }
                    else
                    {
                        result = converter.dy(value, 0L);
                    }

                    break;
                }

                case 7:
                {
                    result = converter.lA(value, new decimal());
                    break;
                }

                default:
                {
                    result = value;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Logs only when task is a NeW and the level is 2 or higher, but always replaces Q with an
        /// LX that wraps error, so only the latest failure is kept.
        /// </summary>
        public void p(eRv source, NR task, Exception error)
        {
            Ruv message;
            bool shouldLog;
            shouldLog = (((task is NeW) 
                        && null != eob.dI()) 
                        && (eob.Jn() >= 2));
            if (shouldLog)
            {
                message = new Ruv();
                NeW worker;
                worker = ((NeW) (task));
                message.xe(worker.U()).xe(" failed. Error: ").xe(JQ.Pl(error));
                eob.dI().H(2, uL.m.Aj(eob.JU()), message.ToString());
            }

            Q = new LX("CoreException", JQ.Pl(error), error);
        }

        /// <summary>
        /// Logs the node and the error when a logger exists, then rethrows error; WO calls it to
        /// surface a chunk's F on the reading thread.
        /// </summary>
        protected internal void m(int node, Exception error)
        {
            bool hasLogger;
            hasLogger = (null != eob.dI());
            if (hasLogger)
            {
                eob.dI().H(2, uL.m.Aj(eob.JU()), string.Concat("Node [", node, "] Failed to download. ", JQ.Pl(error), " ", JQ.Pz(error)));
            }

            throw error;
        }

        /// <summary>
        /// Refreshes the entries in h when chunk.A.X(uB.h(), 3) is 10 or less. The test runs once
        /// before taking refreshLock and again inside it, so threads queued behind one refresh see
        /// the updated A and return without a second request. The refresh fetches
        /// /queries/{queryId}/result and throws any error NBJ.P finds. It then copies d and A from
        /// the new list into h by index and leaves the other NBX fields unchanged.
        /// </summary>
        protected internal void a(NBX chunk)
        {
            bool expiring;
            expiring = ((chunk.A.X(uB.h(), 3)) 
                        <= 10);
            if (!expiring)
            {
                return;
            }

            // refreshLock is static, so refreshes are serialized across every Neu instance, not
            // only this one.
            lock (refreshLock)
            {
                expiring = ((chunk.A.X(uB.h(), 3)) 
                            <= 10);
                if (!expiring)
                {
                    return;
                }

                if (null != eob.dI())
                {
                    eob.dI().H(2, uL.u, JQ.Wg("The chunk#{0} download url is expired at \'{1}\'", new string[2] {
                        (chunk.a).ToString(),
                        chunk.A.ToString()}));
                }

                Ruv path;
                path = new Ruv();
                path.xe("/queries/").xe(queryId).xe("/result");
                string response;
                response = NBJ.E(NBJ.v(eob, path.ToString()), eob);
                Exception error;
                error = NBJ.P(response);
                if (error != null)
                {
                    throw error;
                }

                mp parser;
                parser = new mp();
                parser.S("StringProcessingOptions=3");
                parser.D(response);
                parser.R(true);
                parser.x();
                epX<NBX> chunks;
                chunks = NBJ.J(parser, cloudProvider, hasTestFile);
                int index;
                index = 0;
                while (index < chunks.HF())
                {
                    h[index].d = chunks.tC(index).d;
                    h[index].A = chunks.tC(index).A;
                    index++;
                }
            }
        }

        /// <summary>
        /// Chunk entries in response order; Wy sets this to null.
        /// </summary>
        protected internal NBX[] h;
        /// <summary>
        /// Monitor that guards v and the handoff between X and WO around eoe.
        /// </summary>
        protected internal readonly object y;
        private static object refreshLock;
        /// <summary>
        /// A single mpO shared by every D call on every instance.
        /// </summary>
        private static mpO converter;
        private int cloudProvider;
        private bool hasTestFile;
        static Neu()
        {
            Neu.refreshLock = new object();
            Neu.converter = new mpO();
        }
    }

    /// <summary>
    /// Reads rows from a stream of messages: rowIndex walks the current batch, AdvanceRow pulls
    /// further batches from reader, and WO moves on to the next downloaded chunk when the reader
    /// runs out.
    /// </summary>
    internal sealed class Nep : Neu, Xf, eRX
    {
        /// <summary>
        /// The base constructor has already queued the NeW tasks. This constructor then reads the
        /// first batch from firstChunk, with eod at 0 so that h[0] is the first chunk WO waits for.
        /// </summary>
        public Nep(string queryId, string sqlText, int threadCount, byte[] firstChunk, mmk[] columns, mp response, vc connection, bool preserveDecimal) : base(sqlText, response, preserveDecimal, queryId, threadCount, connection)
        {
            this.columns = columns;
            eod = 0;
            eoc = threadCount;
            batch = this.OpenReader(firstChunk);
        }

        public override bool We()
        {
            bool result;
            result = false;
            return result;
        }

        /// <summary>
        /// Advances to the next row and returns false once every chunk is used. Values can be read
        /// only after it has returned true, because rowIndex starts at -1.
        /// </summary>
        public override bool WO()
        {
            bool result;
            bool flag;
            flag = (null != batch);
            if (flag)
            {
                flag = !this.AdvanceRow();
                if (!flag)
                {
                    return true;
                }

                // The current batch is spent, so it is closed with w before the next chunk
                // replaces it; the log line reports a and G of h[eod].
                flag = (this.eod < base.h.Length);
                if (flag)
                {
                    batch.w();
                    flag = ((null != eob.dI()) 
                                && (eob.Jn() >= 2));
                    if (flag)
                    {
                        NBX current;
                        current = base.h[eod];
                        Ruv message;
                        message = new Ruv();
                        double sizeKb;
                        sizeKb = (current.J / 1024d);
                        message.xe("Read Chunk#").xe(current.a).xe(" RowCount ").xe(current.G).xe(", Size ").xe(sizeKb.ToString("#.00")).xe("(KB).");
                        eob.dI().H(2, uL.m.Aj(eob.JU()), message.ToString());
                    }
                }
            }

            flag = !this.ye();
            if (!flag)
            {
                NBX chunk;
                chunk = base.h[eod];
                long timeout;
                // With the default of 60, the deadline is Rfc.b() + 60000; a value of 0 turns the
                // deadline off, so the loop then ends only when O is 2 or when F is set.
                timeout = eob.IQ("Timeout", 60);
                bool hasTimeout;
                hasTimeout = (timeout != 0);
                long start;
                start = Rfc.b();
                bool waited;
                waited = false;
                long deadline;
                deadline = (Rfc.b() + (timeout * 1000));
                while (true)
                {
                    // Leaving the loop at O == 2 skips the F and deadline checks below, which run
                    // only after each Rpi.u(chunk, 20) wait.
                    lock (chunk)
                    {
                        if (chunk.O == 2)
                        {
                            break;
                        }

                        Rpi.u(chunk, 20);
                        waited = true;
                    }

                    // A non-null F is rethrown through m, which ends the read.
                    flag = (null != chunk.F);
                    if (flag)
                    {
                        this.m(chunk.a, chunk.F);
                    }

                    flag = !(hasTimeout 
                                && (Rfc.b() > deadline));
                    if (!flag)
                    {
                        flag = ((null != eob.dI()) 
                                    && (eob.Jn() >= 2));
                        if (flag)
                        {
                            Ruv message;
                            message = new Ruv();
                            message.xe("Retrieve Chunk#").xe(chunk.a).xe(" Timeout.");
                            eob.dI().H(2, uL.m.Aj(eob.JU()), message.ToString());
                        }

                        throw new fL("CoreException", string.Concat("Retrieved Chunk#", chunk.a.ToString(), " Timeout."));
                    }
                }

                flag = ((waited && (null != eob.dI())) 
                            && (eob.Jn() >= 2));
                if (flag)
                {
                    Ruv message;
                    message = new Ruv();
                    double sizeKb;
                    sizeKb = (chunk.J / 1024d);
                    message.xe("Waited for Chunk#").xe(chunk.a).xe(" elapsed ").xe((Rfc.b() - start)).xe("(ms). Size: ").xe(sizeKb.ToString("#.00")).xe("(KB).");
                    eob.dI().H(2, uL.m.Aj(eob.JU()), message.ToString());
                }

                int length;
                length = 0;
                RDX buffer;
                // Under y, the chunk's bytes go into v, its buffer goes back to eoe through w, and
                // Rpi.P(y) is called on the same monitor X waits on.
                lock (this.y)
                {
                    buffer = chunk.j;
                    Rfc.a(buffer.v(), 0, v, 0, buffer.R());
                    length = buffer.R();
                    eoe.w(buffer);
                    Rpi.P(y);
                }

                // v is reused for every chunk, so the reader covers only the first length bytes
                // copied for this one.
                reader = new RDv(v, 0, length);
                batch = this.ReadBatch(reader);
                // eod is incremented only after ReadBatch, because ReadBatch adds the batch's row
                // count to h[eod].G and must credit the chunk that was just copied.
                eod++;
                rowIndex = -1;
                result = this.AdvanceRow();
            }
            else
            {
                // With no chunks left, the pool is stopped and cleared and the readers are closed.
                flag = (null != base.u);
                if (flag)
                {
                    base.u.a();
                    base.u = null;
                }

                this.CloseReaders();
                result = false;
            }

            return result;
        }

        public override bool dQ(int index)
        {
            bool result;
            result = false;
            return result;
        }

        /// <summary>
        /// Detaches the pool from u before calling a(), disposes q, calls eoe.w(), and drops v and
        /// h. WO must not run afterwards, since ye reads h.Length.
        /// </summary>
        public override void Wy()
        {
            reader = null;
            converters = null;
            bool flag;
            flag = (null != base.u);
            if (flag)
            {
                eJB pool;
                pool = base.u;
                base.u = null;
                pool.a();
            }

            flag = (null != base.q);
            if (flag)
            {
                base.q.Dispose();
            }

            eoe.w();
            v = null;
            base.h = null;
        }

        public override mmk[] WU()
        {
            mmk[] result;
            result = this.columns;
            return result;
        }

        /// <summary>
        /// Reads the value using the column's own type code from m().
        /// </summary>
        public override object dA(int index)
        {
            object result;
            result = this.Ay(index, this.columns[index].m());
            return result;
        }

        /// <summary>
        /// Returns null for a missing vector or when eZ holds at rowIndex. With a column converter,
        /// types 16, 17, 5, 6 and 7 come straight from its q without D, and other types pass nl's
        /// value through D. Without a converter, vector.eB(rowIndex) feeds D; for example, type 12
        /// with eoa set keeps a decimal unchanged.
        /// </summary>
        public override object Ay(int index, int type)
        {
            RvJ vector;
            vector = batch.w(index);
            object raw, result;
            bool flag;
            flag = (null != vector);
            if (flag)
            {
                raw = null;
                flag = vector.eZ(this.rowIndex);
                if (flag)
                {
                    result = null;
                }
                else
                {
                    flag = ((null != converters) 
                                && (null != converters[index]));
                    if (flag)
                    {
                        flag = ((((type != 16) 
                                    && (type != 17)) 
                                    && (type != 5)) 
                                    && (type != 6)
                                    && (type != 7));
                        if (!flag)
                        {
                            return converters[index].q(rowIndex, type, vector);
                        }

                        raw = converters[index].nl(rowIndex, vector);
                    }
                    else
                    {
                        raw = vector.eB(rowIndex);
                    }

                    flag = (null == raw);
                    if (flag)
                    {
                        result = null;
                    }
                    else
                    {
                        result = Neu.D(type, raw, eoa);
                    }
                }
            }
            else
            {
                result = null;
            }

            return result;
        }

        public override int Ws()
        {
            int result;
            result = columns.Length;
            return result;
        }

        public override int Wp()
        {
            int result;
            result = -1;
            return result;
        }

        public override void dI(Lz value)
        {
        }

        public override void QH(eRv source)
        {
        }

        public override void Qn(eRv source)
        {
        }

        public override void Qk(eRv source)
        {
        }

        public override void Qn(eRv source, NR task)
        {
        }

        public override void Qk(eRv source, NR task)
        {
        }

        /// <summary>
        /// True only for type 16 when the column vector's yd() holds; any other type gives false
        /// without reading batch.
        /// </summary>
        public bool Wx(int index, int type)
        {
            RvJ vector;
            bool result;
            result = false;
            if (16 == type)
            {
                vector = batch.w(index);
                if (vector.yd())
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Passes rowIndex and the out parameters to Z on the column vector and returns Z's result.
        /// </summary>
        public bool B(int index, out byte[] data, out int offset, out int length, out Encoding encoding)
        {
            bool result;
            result = batch.w(index).Z(rowIndex, out data, out offset, out length, out encoding);
            return result;
        }

        private void CloseReaders()
        {
            bool flag;
            flag = (reader != null);
            if (flag)
            {
                reader.w();
            }

            flag = (null != schema);
            if (flag)
            {
                schema.u();
            }

            flag = (null != batch);
            if (flag)
            {
                batch.w();
            }
        }

        /// <summary>
        /// Moves rowIndex within the current batch and pulls further messages from reader when the
        /// batch is used up. A message whose K() is 3 becomes the new batch, adds its q() to
        /// h[eod].G and resets rowIndex to -1. A null message or any other kind stops with false.
        /// With batch.q() of 3, successive calls give rowIndex 0, 1 and 2, and the fourth call
        /// reads the next message.
        /// </summary>
        private bool AdvanceRow()
        {
            bool hasRow;
            hasRow = false;
            while (true)
            {
                // A batch whose m, read through an RDY cast, is null counts as having no rows and
                // falls through to reading the next message.
                if (!(((RDY)batch).m == null) 
                            && (rowIndex + 1) < batch.q())
                {
                    hasRow = true;
                    break;
                }

                RTO message;
                message = reader.q();
                if (message == null)
                {
                    break;
                }

                RTG header;
                header = message.w();
                if (header.K() == 3)
                {
                    batch = reader.w(header, message.o(), message.J(), schema);
                    // The guard is needed because eod is not below h.Length when the response
                    // lists no chunks, yet rows from the first chunk's bytes still arrive here.
                    if (base.h.Length > eod)
                    {
                        NBX chunk;
                        chunk = base.h[eod];
                        chunk.G = (chunk.G + ((int) (batch.q())));
                    }

                    rowIndex = -1;
                }
                else
                {
                    break;
                }
            }

            if (hasRow)
            {
                rowIndex++;
            }

            bool result;
            result = hasRow;
            return result;
        }

        private RTf OpenReader(byte[] data)
        {
            reader = new RDv(data);
            RTf result;
            result = this.ReadBatch(reader);
            return result;
        }

        /// <summary>
        /// Reads the first two messages of a new stream. The first is used only when no schema
        /// exists yet and its K() is 1: it then sets schema and, once per instance, fills
        /// converters from Nmm.w for each schema column. The second message becomes the returned
        /// batch when its K() is 3; otherwise, or if either message is null, the result is null.
        /// </summary>
        private RTf ReadBatch(RDv source)
        {
            RTf result;
            result = null;
            RTO message;
            message = source.q();
            bool flag;
            flag = (message == null);
            if (!flag)
            {
                RTG header;
                header = message.w();
                // Once schema is set, the first message of each later stream is read and not used,
                // so every stream must open with a message other than a batch.
                flag = ((schema != null) 
                            || !(header.K() == 1));
                if (!flag)
                {
                    schema = reader.q(header);
                    flag = (null != converters);
                    if (!flag)
                    {
                        int count;
                        count = schema.b();
                        converters = new Nmm[count];
                        int index;
                        index = 0;
                        while ((index < count))
                        {
                            Nmm columnConverter;
                            columnConverter = Nmm.w(schema.a(index), eob);
                            // Columns with no Nmm stay null, so Ay falls back to vector.eB for
                            // them.
                            flag = (columnConverter == null);
                            if (!flag)
                            {
                                converters[index] = columnConverter;
                            }

                            index++;
                        }
                    }
                }

                message = source.q();
                flag = (message == null);
                if (!flag)
                {
                    header = message.w();
                    flag = !(header.K() == 3);
                    if (!flag)
                    {
                        result = source.w(header, message.o(), message.J(), schema);
                        flag = (base.h.Length <= eod);
                        if (!flag)
                        {
                            NBX chunk;
                            chunk = base.h[eod];
                            chunk.G = (chunk.G + ((int) (result.q())));
                        }
                    }
                }
            }

            RTf batchResult;
            batchResult = result;
            return batchResult;
        }

        private mmk[] columns;
        /// <summary>
        /// A value of -1 puts the cursor before the first row; AdvanceRow increments it before each
        /// read.
        /// </summary>
        private int rowIndex = -1;
        private RDv reader;
        private RDL schema;
        private RTf batch;
        private Nmm[] converters;
    }
}
