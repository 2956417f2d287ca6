namespace rxo200P
{
    /// <summary>
    /// Four integers stored as given, with no checks.
    /// </summary>
    internal sealed class WXR
    {
        public readonly int D;
        public readonly int h;
        public readonly int w;
        public readonly int t;
        public WXR(int first, int second, int third, int fourth)
        {
            this.D = first;
            this.h = second;
            this.w = third;
            this.t = fourth;
        }
    }
}
