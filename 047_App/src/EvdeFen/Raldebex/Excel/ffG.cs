/*
 * Holds an integer q and a string O, both set by the constructor.
 */
namespace EvdeFen.Raldebex.Excel
{
    internal sealed class ffG
    {
        public int q;

        public string O = "";

        public ffG(int c, string d)
        {
            this.q = c;
            this.O = d;
        }

        public static ffG a = new ffG(4, "");
    }
}
