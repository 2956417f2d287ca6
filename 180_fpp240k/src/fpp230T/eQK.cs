/*
 * Statement whose executor, built by Ib as an eAQ, also carries the eeW operation passed at
 * construction.
 */
namespace fpp230T
{
    internal sealed class eQK : eLu
    {
        private eeW operation;

        protected internal eQK(string sql, eeW operation, euT connection, eho query) : base(sql, connection, query)
        {
            this.operation = operation;
            return;
        }

        protected internal override eAy Ib(eAz type, bool option1, bool option2)
        {
            eAy result;
            result = new eAQ(option1, option2, w(), operation, N(), this);
            return result;
        }
    }
}
