/*
 * Holds a sheet number and a rectangle of rows and columns. The constructor orders the bounds so
 * each first value is at most the matching last one. B tests whether a cell on a given sheet lies
 * inside, inclusive at both ends, and ToString writes the rectangle as column text followed by a
 * 1-based row.
 */
using rxo200P;

namespace rxo200P
{
    internal sealed class eWT
    {
        public eWT(int a, int b, int c, int d, int f)
        {
            Initialize(a, b, c, d, f);
        }
        private void Initialize(int a, int b, int c, int d, int f)
        {
            sheet = a;
            firstRow = b;
            firstColumn = c;
            lastRow = d;
            lastColumn = f;
            // Swapping makes the constructor independent of argument order: eWT(0, 5, 3, 2, 1)
            // gives rows 2..5 and columns 1..3.
            int swap;
            if (firstRow > lastRow)
            {
                swap = firstRow;
                firstRow = lastRow;
                lastRow = swap;
            }
            if (firstColumn > lastColumn)
            {
                swap = firstColumn;
                firstColumn = lastColumn;
                lastColumn = swap;
            }
        }
        public bool B(int a, int b, int c)
        {
            bool contains = sheet == a && b >= firstRow && b <= lastRow && c >= firstColumn && !(c > lastColumn);
            return contains;
        }
        public int s()
        {
            int value = sheet;
            return value;
        }
        public int e()
        {
            int value = firstRow;
            return value;
        }
        public int p()
        {
            int value = firstColumn;
            return value;
        }
        public int Y()
        {
            int value = lastRow;
            return value;
        }
        public int J()
        {
            int value = lastColumn;
            return value;
        }
        public override string ToString()
        {
            HFe builder = new HFe();
            builder.zj(eiH.cc(firstColumn));
            // Rows are stored counting from 0, so row 0 prints as 1 and rows 2..5 print as 3 and
            // 6.
            builder.zj(firstRow + 1);
            builder.zj(":");
            builder.zj(eiH.cc(lastColumn));
            builder.zj(lastRow + 1);
            string text = builder.V();
            return text;
        }
        public override bool Equals(object a)
        {
            eWT other = a as eWT;
            if (other == null)
            {
                return false;
            }
            // Only the four bounds are compared, so two rectangles on different sheets are equal
            // here.
            return other.e() == firstRow && other.Y() == lastRow && other.p() == firstColumn && other.J() == lastColumn;
        }
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            return hash;
        }
        private int sheet = -1;
        private int firstRow = -1;
        private int firstColumn = -1;
        private int lastRow = -1;
        private int lastColumn = -1;
        /// <summary>
        /// An instance with every field set to -1.
        /// </summary>
        public static eWT egl = new eWT(-1, -1, -1, -1, -1);
    }
}
