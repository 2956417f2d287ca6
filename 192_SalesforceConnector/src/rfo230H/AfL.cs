/*
 * Fetches a single value per execution. A fetcher counts as single-record only when Ab() is 1 and
 * Ar() is at most 1, and UH reads column 0 in that column's own type.
 */
using Ie4Ln;

namespace rfo230H
{
    internal class AfL : AnP
    {
        IZf _column;

        internal AfL(IfV paramSet, string sql, Asf colRels, bool icRels, AnH adapter, AQu clib) : base(paramSet, sql, colRels, icRels, true, adapter, clib)
        {
        }

        protected override AML K(IfV paramSet, string sql, Asf colRels, bool icRels, AnH adapter, AQu clib)
        {
            AML rs = new AfL(paramSet, sql, colRels, icRels, adapter, clib);
            return rs;
        }

        protected override bool Ug(sR fecher)
        {
            bool singleRecord = fecher.Ab() == 1 && fecher.Ar() <= 1;
            return singleRecord;
        }

        protected override Asc UH(sR fecher)
        {
            int v = fecher.AK()[0].F();

            // Once cached, this column description is what Ps returns for every later request
            // instead of the base description.
            this._column = F(0, v);

            // If Al() finds no row, AMA.c is returned.
            Asc res = fecher.Al() ? new Asn(fecher.sy(0, v), v, V().wg ()) : AMA.c;

            return res;
        }


        public override void Ko(AQu clib)
        {
            e(false);
        }

        public override IZf Ps(int column, int mainType)
        {
            IZf res = this._column != null ? this._column : base.Ps(column, mainType);
            return res;
        }
    }

}
