using System;
using Q0gPW;
using Ie4Ln;
using A70_K;

namespace rfo230H
{
    internal class AfW : AnP
    {
        int pageSize;
        bool wholeMode;
        sR nextFetcher;
        bool singleMode;
        bool eachRecordMode;

        internal AfW(IfV paramSet, string sql, Asf colRels, bool icRels, AnH adapter, AQu clib)
            : base(paramSet, sql, colRels, icRels, true, adapter, clib)
        {
            clib.gA(paramSet, this);
            // The page size comes from the adapter; -2 defers the choice to Ug, which reads the
            // PageSize setting.
            pageSize = adapter.yg().a();
            wholeMode = true;
        }


        protected override AML K(IfV paramSet, string sql, Asf colRels, bool icRels, AnH adapter, AQu clib)
        {
            AML rs = new AfW(paramSet, sql, colRels, icRels, adapter, clib);
            return rs;
        }

        protected override bool Ug(sR fecher)
        {
            if (pageSize == -2 && fecher is IRc)
            {
                // A missing or non-positive setting becomes -1, which O treats as no paging.
                pageSize = this.V().yE().sE("PageSize", -1);

                if (pageSize <= 0)
                    pageSize = -1;
            }

            bool singleRecord = fecher.Ab() == 1;

            return singleRecord;
        }

        protected override bool Ul(bool batchIsLast)
        {
            bool wholeBatch = batchIsLast && !singleMode && !eachRecordMode;

            return wholeBatch;
        }

        protected override sR UX(bool batchIsLast)
        {
            sR rd = this.nextFetcher != null ? this.nextFetcher : base.UX(batchIsLast);

            return rd;
        }


        protected bool B(sR fetcher)
        {
            // A pending fetcher is already on an unread row, left there when the previous UH
            // stopped at the page limit, so it must not be advanced again.
            return this.nextFetcher != null || fetcher.Al();
        }

        protected bool O(int loadedRecs)
        {
            // Example: with wholeMode off and pageSize 2, reading continues at 0 and 1 loaded
            // records and stops at 2.
            return wholeMode || pageSize <= 0 || loadedRecs < pageSize;
        }

        protected void Y(bool batchIsLast, sR fetcher)
        {
            // Evaluated before nextFetcher is replaced: true only when no fetcher was pending and
            // the input ended during this read.
            this.eachRecordMode = nextFetcher == null && !batchIsLast;
            // The fetcher is kept only while rows remain, so UX and B resume from it.
            this.nextFetcher = batchIsLast ? fetcher : null;
            
            this.singleMode = true;
        }

        protected override Asc UH(sR fetcher)
        {
            if (fetcher == null)
                return null;

            IZf[] clms = fetcher.AK();

            int colTp = clms[0].F();

            Afg dbr = new Afg(colTp, V());

            int recCount = 0;

            bool nextRecord = this.B(fetcher);

            while (nextRecord && O(recCount))
            {
                ++recCount;

                object v = fetcher.Af(0);
                // Null values are skipped, and Afg also ignores duplicates.
                if (v != null)
                {
                    Asn gh = new Asn(v, colTp, V().wg());
                    dbr.R(gh);
                }

                nextRecord = fetcher.Al();
            }

            // Example: with pageSize 2 and 5 rows, the loop reads rows 1 and 2, Al moves onto row
            // 3 and O stops the loop, so the fetcher stays pending and the next UH starts at row
            // 3.
            Y(nextRecord, fetcher);


            return dbr;
        }

        public override bool yU()
        {
            return (nextFetcher != null);
        }

        public bool I(bool isNewBatch)
        {
            this.singleMode = false;

            // On a new batch the pending fetcher is closed and cleared even if AX throws;
            // otherwise the result says whether rows are still pending.
            if (isNewBatch)
            {
                try
                {
                    if (nextFetcher != null)
                        nextFetcher.AX();
                }
                finally
                {
                    nextFetcher = null;
                }
                return true;
            }

            return yU();
        }

        public string n(bool isNewBatch)
        {
            return og(isNewBatch);
        }

        public IcB<IcB<IQE>> M(bool isNewBatch)
        {
            return oP(isNewBatch);
        }



        protected virtual IcB<IcB<IQE>> oP(bool isNewBatch)
        {
            Afg res = (Afg)e(isNewBatch);

            if (res == null || res.S() == 0)
                return null;

            IcB<IcB<IQE>> vals = new IcB<IcB<IQE>>();

            foreach (Asc key in res.Keys)
            {
                if (key.rP())
                    continue;

                // Each non-null key is rendered as text and wrapped as a one-element string
                // literal row.
                string v = this.V().Uy(false).ic(key.rf());

                IcB<IQE> cel = new IcB<IQE>();
                cel.Add(new IkM(new Iks(Ikc.String, v)));

                vals.Add(cel);
            }

            return vals;
        }

        protected virtual string og(bool isNewBatch)
        {
            Afg res = (Afg)e(isNewBatch);

            if (res == null || res.S() == 0)
                return null;

            xxg cott = new xxg();
            cott.im("IN (");
            
            bool nf = false;

            foreach (Asc key in res.Keys)
            {
                if (key.rP())
                    continue;

                if(nf)
                    cott.im(", ");

                string v = this.V().Uy(false).ic(key.rf());

                // Embedded single quotes are doubled, so it's becomes 'it''s'.
                if (v != null)
                    cott.im ("'").im(v.Replace("'", "''")).im("'");

                nf = true;
            }

            // If every key was null, no list is produced.
            if(!nf)
                return null;


            cott.im(")");

            return cott.ToString ();
        }
        
        public override bool KK(object x5)
        {
            // Matches by reference: either the object from oK() itself or, when that object is an
            // IfV, its k().
            return (object)this.oK() == x5 || (this.oK() is IfV && (object)((IfV)this.oK()).k() == x5);
        }

        public void u()
        {
            wholeMode = true;
        }

        public void S()
        {
            wholeMode = false;
        }


        public override void Um()
        {
            // After base cleanup, a pending fetcher is closed and cleared even if closing throws.
            base.Um();
            
            // interrupt executing
            if (this.nextFetcher != null)
            {
                try
                {
                    this.nextFetcher.AX();
                }
                finally
                {
                    this.nextFetcher = null; 
                }
            }
        }
    }
}
