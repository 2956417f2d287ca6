/*
 * Adds an integer result index to OPF's column and row arrays; the index is fixed at construction
 * and read back through GetResultIndex.
 */
namespace dmp200O
{
  using System.Data.Common;

  internal sealed class IndexedResultSet : OPF
  {
    private int resultIndex = -1;
    public IndexedResultSet(OPt[] columns, OPr[] rows, int index) : base(columns, rows) {
      this.resultIndex = index;
    }
    public int GetResultIndex() {
      var index = this.resultIndex;
      return index;
    }
  }
}
