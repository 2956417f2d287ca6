/*
 * Holds the workbook parts that WYQ.b() exports for reuse by another WYQ.
 */
namespace rxo220u
{
    internal class WYh
    {
        public WYh()
        {
        }
        internal SZO l;
        internal SZR W;
        internal SZu o;
        internal SZG E;
        internal WYJ[] R;
    }
}
