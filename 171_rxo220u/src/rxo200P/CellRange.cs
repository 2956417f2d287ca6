/*
 * Stores four integers as the read-only fields D, h, w and t, in constructor order; nothing else
 * is done with them.
 */
namespace rxo200P
{
    internal sealed class CellRange
    {
        public readonly int D;
        public readonly int h;
        public readonly int w;
        public readonly int t;
        public CellRange(int first, int second, int third, int fourth)
        {
            this.D = first;
            this.h = second;
            this.w = third;
            this.t = fourth;
        }
    }
}
