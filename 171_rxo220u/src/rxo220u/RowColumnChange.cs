/*
 * Holds four integers (sheet index, kind, start and count) that only the constructor assigns; l,
 * q, f and R return kind, start, count and sheet index, in that order.
 */
using rxo220u;

namespace rxo220u {
  internal class RowColumnChange {
    private int kind;
    private int start;
    private int count;
    private int sheetIndex;

    public RowColumnChange (int sheetIndex, int kind, int start, int count) {
      this.sheetIndex = sheetIndex;
      this.kind = kind;
      this.start = start;
      this.count = count;
    }

    public int l () {
      return kind;
    }

    public int q () {
      return start;
    }

    public int f () {
      return count;
    }

    public int R () {
      return sheetIndex;
    }
  }
}
