/*
 * Holds a rectangular cell range with inclusive bounds: k and q are the start and end rows, s and
 * m the start and end columns, and -1 in all four marks an empty range. G parses either one cell
 * or a 'first:second' pair through SkM.i, putting the smaller row and column first.
 */
namespace rxo220u
{
  internal class Skc
  {
    public static Skc H = new Skc();

    public int k = -1;
    public int s = -1;
    public int m = -1;
    public int q = -1;

    public Skc()
    {
    }

    /// <summary>
    /// Arguments arrive as start row, start column, end row, end column; m takes the end column and
    /// q the end row, which is why U passes (k, s, q, m).
    /// </summary>
    public Skc(int startRow, int startColumn, int endRow, int endColumn)
    {
      k = startRow;
      s = startColumn;
      m = endColumn;
      q = endRow;
    }

    public bool C()
    {
      bool empty = k == -1 && q == -1 && s == -1 && m == -1;

      return empty;
    }

    public Skc U()
    {
      Skc copy = new Skc(k, s, q, m);

      return copy;
    }

    public bool b(int rowX, int colX)
    {
      bool inside = rowX >= k && rowX <= q && colX >= s && colX <= m;

      return inside;
    }

    private static int IndexOfColon(string str)
    {
      int strLen = str.Length;

      for (int i = 0; i < strLen; i++)
      {
        if (str[i] == ':')
        {
          return i;
        }
      }

      return -1;
    }

    public static Skc G(string range)
    {
      Skc rangeObj = new Skc();

      int col = -1;

      if ((col = IndexOfColon(range)) != -1)
      {
        string firstRange = cuZ.m(range, 0, col);
        string secondRange = cuZ.l(range, col + 1);

        // SkM.i returns one long with the column in the low 32 bits and the row in the high 32;
        // e.g. (5L << 32) | 2 unpacks to row 5 and column 2.
        long cellRef1 = SkM.i(firstRange);
        int c1_col = (int) cellRef1;
        int c1_row = (int) (cellRef1 >> 32 & 4294967295L);

        long cellRef2 = SkM.i(secondRange);
        int c2_col = (int) cellRef2;
        int c2_row = (int) (cellRef2 >> 32 & 4294967295L);

        // Swapped only when the second row is non-negative and smaller, so rows 7 and 3 give k 3
        // and q 7; a negative second row stays as the end.
        if (c2_row >= 0 && c2_row < c1_row)
        {
          rangeObj.k = c2_row;
          rangeObj.q = c1_row;
        }
        else
        {
          rangeObj.k = c1_row;
          rangeObj.q = c2_row;
        }

        if (c2_col >= 0 && c2_col < c1_col)
        {
          rangeObj.s = c2_col;
          rangeObj.m = c1_col;
        }
        else
        {
          rangeObj.s = c1_col;
          rangeObj.m = c2_col;
        }
      }
      else
      {
        string cellRef = range;

        long pos = SkM.i(cellRef);

        rangeObj.s = rangeObj.m = (int) pos;
        rangeObj.k = rangeObj.q = (int) (pos >> 32 & 4294967295L);
      }

      return rangeObj;
    }
  }
}
