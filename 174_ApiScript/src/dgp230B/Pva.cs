/*
 * Pairs a jWj column with a PNu value fixed at construction; xM and xj return them unchanged.
 */
namespace dgp230B
{
    internal class Pva : PvQ
    {
        private jWj column;

        private PNu value;

        public Pva(jWj column, PNu value)
        {
            this.column = column;
            this.value = value;
        }

        public jWj xM()
        {
            jWj result = column;
            return result;
        }

        public PNu xj()
        {
            PNu result = value;
            return result;
        }
    }
}
