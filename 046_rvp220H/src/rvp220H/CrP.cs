/*
 * Holds a single window column for a table, built from an eQW column with a parent and table; QM
 * copies it through the protected copy constructor, and dj passes input.sw a factory object made
 * from Qc.
 */
namespace rvp220H
{
    internal class CrP : CvW, Cvu, Cht, ChQ, ChY, Chd
    {
        public CrP(eQW column, ChQ parent, etK table) : base((eQI)column, parent, table)
        {
        }

        protected CrP(CrP source) : base((Cvu)source)
        {
        }

        protected override Cvo QM()
        {
            Cvo copy = new CrP(this);
            return copy;
        }

        public override ICu dj(ICu input)
        {
            eYQ factory = eYQ.I();
            eYZ<eQI> columns = new eYZ<eQI>();
            columns.Add((eQW)(object)Qc());
            // The list given to the factory holds only the value of Qc cast to eQW.
            ICu result = input.sw(factory.Bk(columns));
            return result;
        }

        public override bool EN()
        {
            bool result = true;
            return result;
        }
    }
}
