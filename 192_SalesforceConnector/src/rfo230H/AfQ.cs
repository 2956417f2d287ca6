/*
 * Runs a cursor through a fetch pipeline and exposes the merged result as a forward-only reader. C
 * wraps the cursor in an Aft context, and R chains a fetcher into a merger and that merger into a
 * batch merger, choosing ordered variants when the context's IfQ is an IfJ. Rewind then places the
 * read position before the first row. Al walks the cached rows by _Idx and, past the end, asks the
 * result for the next chunk. Values come from the current cached row and are converted on demand,
 * and after AX releases the result, Al returns false.
 */
using System;
using iq0iS;
using AaZgl;
using InIgA;
using AQB3G;
using IOcls;
using In7uv;
using xxIjN;
using Ie4Ln;
using A70_K;
using z_5VS;
using AaT8n;
using IfOCn;
using AFmVH;
using InJPK;
using ABHIx;
using UvU1T;
using Q0gPW;
using I0UK2;
using xKgLK;

namespace rfo230H
{
    internal class AfQ : sR, AcV
    {
        internal AfQ(AnH adapter)
        {
            this.adapter = adapter;
        }

        #region public methods

        internal void C(AnE cursor, int prefetch, AWg pp)
        {
            try
            {
                AQu tClib = new Aft(cursor, prefetch, pp);

                this.result = this.R(tClib);

                this.Rewind();
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected AcZ R(AQu clib)
        {
            // context must be set first, because the mergers created below are built from it.
            this.context = clib;

            this.ResetColumns();

            Aks tMerger = this.CreateMerger();
            AfV<AQu> fetcher = this.CreateFetcher(clib);

            // The fetcher feeds the first merger, and the batch merger is then stacked on that
            // merger's output.
            fetcher.rE<AMP>(tMerger);

            IfQ bans = clib.yv().fQ().M().q();

            AkM rwer;

            // For an Aky, its C() value is handed to the first merger's output before the batch
            // merger is built; apart from that, both branches create the batch merger the same
            // way.
            if (bans is Aky)
            {
                tMerger.wZ().bQ(((Aky)(object)bans).C());
                rwer = this.CreateBatchMerger(tMerger.wZ(), bans is IfJ);
            }
            else
                rwer = this.CreateBatchMerger(tMerger.wZ(), bans is IfJ) ;

            fetcher.rE<AcZ>(rwer);
            AcZ szs = rwer.wZ();

            return szs;
        }

        #endregion

        #region protected methods

        private Aks CreateMerger()
        {
            Aks kosd = new Aks(this.context);
            return kosd;
        }

        private AkM CreateBatchMerger(AMP lastMerger, bool orderBatches)
        {
            // Akk is chosen when orderBatches is true, AkM otherwise; both take the previous
            // merger's output.
            AkM ws = orderBatches ? new Akk(context, adapter, lastMerger) : new AkM(context, adapter, lastMerger);
            return ws;
        }

        private AkR CreateRangeFetcher(AQu clib, InJ rngs)
        {
            AkR sq = new AkR(clib, adapter, rngs, null);
            return sq;
        }

        private Akf CreateOrderedFetcher(AQu clib, InJ rngs)
        {
            Akf bh = new Akf(clib, adapter, rngs, null);
            return bh;
        }

        private AfV<AQu> CreateFetcher(AQu clib)
        {
            IfQ td= clib.yv().fQ().M().q();

            AfV<AQu> fet = 
            (td is IfJ) ? CreateOrderedFetcher(clib, td) : CreateRangeFetcher ( clib, td );

            return fet;
        }

        private object GetValue(int col)
        {
            // Reads column col of the cached row at _Idx, or null when there is no result.
            object vsdd = this.result != null ? this.result.oJ().oQ()[_Idx].lZ(col).rf() : null;
            return vsdd;
        }

        private void ResetColumns()
        {
        }

        private void Release()
        {
            if (this.result != null) this.result.rf(true);

            this.result = null;
        }

        #endregion

        #region sR members

        private bool Rewind()
        {
            if (this.result == null)
                return false;

            // w is -1, so the next Al moves to index 0.
            _Idx = w;
            // Makes the first FetchNext after a rewind pass true to result.rg.
            _DataReady = true;

            return true;
        }

        private int FetchedCount()
        {
            AcL cache = this.result != null ? this.result.oJ () : null ;
            int a = cache == null ? 0 : cache.oQ().Kw();

            return a;
        }

        private bool FetchNext()
        {
            // A newly fetched chunk is read from index 0, that is w + 1.
            _Idx = w + 1;

            bool m = _DataReady;
            _DataReady = false;

            // The flag is consumed here, so only the first refill after a rewind passes true.
            bool s = result.rg(m);

            return s;
        }

        public bool Al()
        {
            var settings = ((Po)(this.context.yE()));
            ot trace = settings.Ai();

            if (trace != null)
            {
                int cnt = this.FetchedCount();
                Aft.W("ExecRS.Cursor: " + (_Idx + 1) + " of " + cnt, trace);
            }

            if (result == null)
                return false;

            int fetchedRows = this.result.oJ().oQ().Kw();

            _Idx++;

            // Example: with 3 cached rows and _Idx at 2, the increment gives 3, which is not below
            // 3, so FetchNext loads the next chunk, restarts at index 0 and decides whether a row
            // is available.
            return _Idx < fetchedRows || FetchNext();
        }

        public bool AH()
        {
            return false;
        }

        public IZf[] AK()
        {
            IZf[] cams  = result.oZ();

            IZf[] newCams = cams;

            return newCams;
        }

        public void AX()
        {
            this.Release();
        }

        public int Ar()
        {
            return -1;
        }

        public bool AA(int position)
        {
            // Only a move back to w, the before-first position, is supported; any other position
            // returns false.
            if (position == w)
                return this.Rewind () ;

            return false;
        }

        public int Ab()
        {
            int v = result.oE();
            int _RecordsAffected = v;

            return _RecordsAffected;
        }

        /// <summary>
        /// Before-first position shared by Rewind, FetchNext and AA.
        /// </summary>
        public static int w = -1;

        public object Af(int i)
        {
            object a = this.sy(i, this.AK()[i].F());
            return a;
        }

        /// <summary>
        /// The raw value is returned when it is null, when asTp is -99, or when asTp already equals
        /// cams[col].F(). Otherwise it is converted through the context using the column's L().
        /// </summary>
        public object sy(int col, int asTp)
        {
            object v = GetValue(col);

            if (v == null) { return v; }

            if (asTp == -99)
                return v;


            var cams = this.AK();
            int cTp = cams[col].F();

            if (asTp == cTp)
                return v;


            object converted = this.context.Uw(true).ss(v, asTp, cams[col].L(), null);

            return converted;
        }

        public void AP(ZV ep)
        {
            result.rl(ep);
        }

        public APA oT()
        {
            APA _Timeout = result.oT();

            return _Timeout;
        }

        #endregion

        AcZ result ;

        AQu context ;

        int _Idx = 0;
        bool _DataReady = true;


        AnH adapter;
    }
}
