/*
 * Runs d on the operation, then passes it with byu to Pgb.bys.r; @is returns null.
 */
namespace dno150U
{
    internal class PgL : Pgb, Um
    {
        public PgL()
        {
        }
        public void ps(PnY operation)
        {
            d(operation);
            Pgb.bys.r(operation, byu);
        }
        public string @is()
        {
            string info = null;
            return info;
        }
    }
}
