/*
 * Multi-column variant of AfW: each fetched row is kept whole as a BrareTec of typed values inside
 * an AfJ, using AfW's paging and pending-fetcher logic. Rows are emitted only as literal tuples,
 * because the IN-text form throws.
 */
using System;
using InIgA;
using xxIjN;
using iq0iS;
using InjPE;
using Q0gPW;

namespace rfo230H
{
    internal class Aff : AfW
    {
        int batchSize;

        internal Aff(IfV paramSet, string sql, Asf colRels, bool icRels, AnH adapter, AQu clib, int useSinglePackedJob)
            : base(paramSet, sql, colRels, icRels, adapter, clib)
        {
            // The value passed as useSinglePackedJob is the record count that Ug treats as a
            // single batch, and K passes it on to every copy.
            this.batchSize = useSinglePackedJob;
        }


        protected override AML K(IfV paramSet, string sql, Asf colRels, bool icRels, AnH adapter, AQu clib)
        {
            AML rs = new Aff(paramSet, sql, colRels, icRels, adapter, clib, this.batchSize);
            return rs;
        }

        protected override bool Ug(sR fecher)
        {
            // True only when Ab() equals that count exactly.
            bool singleRecord = fecher.Ab() == this.batchSize;

            return singleRecord;
        }

        protected override Asc UH(sR fetcher)
        {
            if (fetcher == null)
                return null;


            AfJ br = new AfJ(V());

            IZf[] colsInfo = fetcher.AK();

            int recCount = 0;

            bool nextRecord = this.B(fetcher);

            while(nextRecord && O(recCount))
            {
                recCount++;


                BrareTec row = new BrareTec();

                for (int colNo = 0; colNo < colsInfo.Length; colNo++)
                {
                    object v = fetcher.Af(colNo);

                    // Unlike AfW, null values are kept, so each row has one entry per column.
                    row.bN(new Asn(v, colsInfo[colNo].F(), V().wg()));
                }

                br.R(row);
                

                nextRecord = fetcher.Al();
            }

            Y(nextRecord, fetcher);



            return br;
        }


        protected override string og(bool isNewBatch)
        {
            throw new IuZ("Method not supported");
        }



        protected override IcB<IcB<IQE>> oP(bool isNewBatch)
        {
            AfJ res = (AfJ)e(isNewBatch);

            if (res == null || res.S() == 0)
                return null;

            IcB<IcB<IQE>> vals = new IcB<IcB<IQE>>();

            foreach (var key in res.Keys)
            {
                AMM jk = (AMM)key;
                IcB<IQE> cel = new IcB<IQE>();

                foreach (Asc cpk in jk)
                {
                    // Null parts become the NULL keyword and the others become string literals, so
                    // each tuple keeps its column positions.
                    if (cpk.rP())
                        cel.Add(new IkM(new Iks(Ikc.Keyword, "NULL")));

                    else
                    {
                        string rf = this.V ().Uy(false).ic(cpk.rf());
                        cel.Add(new IkM(new Iks(Ikc.String, rf)));
                    }

                }

                vals.Add(cel);
            }

            return vals;
        }
    }
}
