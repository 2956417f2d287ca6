namespace EvdeFen.Raldebex.Excel
{
    internal sealed class ffE
    {
        public readonly int W;

        public readonly int M;

        public readonly int c;

        public readonly int T;
        
        public ffE(int firstColumn, int lastColumn, int firstRow, int lastRow)
        {
            this.W = firstColumn;
            this.M = lastColumn;
            this.c = firstRow;
            this.T = lastRow;
        }
        
        public static ffE b = new ffE(1, 255, 1, 0);
    }
}
