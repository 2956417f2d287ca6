/*
 * Holds four parsed workbook parts, which WXB hands out and reuses.
 */
namespace rxo200P
{
    internal class WXP
    {
        internal WgN t;
        internal Wgc d;
        internal WXF R;
        internal WgZ C;
    }
}
