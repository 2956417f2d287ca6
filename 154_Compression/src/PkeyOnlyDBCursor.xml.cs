/*
 * Wraps another IResultReader and forwards every call to it, adding its own row counter. With that
 * counter, a reader on row 0 can step back before the first row without moving the inner reader.
 * The next MoveNext then returns to row 0 without advancing the inner reader, which never left
 * that row.
 */
namespace Compression
{
  internal sealed class DelegatingResultReader : IResultReader
  {
    /// <summary>
    /// rowIndex starts at -1 before any move. The value -2 marks the simulated before-first
    /// position.
    /// </summary>
    private int rowIndex;
    private IResultReader inner;
    public DelegatingResultReader(IResultReader inner)
    {
      this.inner = inner;
      this.rowIndex = -1;
    }
    public bool SeekRow(int row)
    {
      bool flag;
      // Only this case bypasses the inner reader. Any other request, including -1 from another
      // position, goes to the inner reader, and rowIndex takes the requested row only if that seek
      // succeeds.
      if (row == -1 && this.rowIndex == 0)
      {
        this.rowIndex = -2;
        flag = true;
      }
      else if (this.inner != null && this.inner.SeekRow(row))
      {
        this.rowIndex = row;
        flag = true;
      }
      else
        flag = false;
      return flag;
    }
    public void ApplyOptions(CommandSettings settings)
    {
      this.inner.ApplyOptions(settings);
    }
    public void Close()
    {
      this.inner.Close();
    }
    public int GetFieldCount()
    {
      int count = this.inner.GetFieldCount();
      return count;
    }
    public ColumnInfo[] GetColumnInfos()
    {
      ColumnInfo[] columns = this.inner.GetColumnInfos();
      return columns;
    }
    public int GetRowCount()
    {
      int count = this.inner.GetRowCount();
      return count;
    }
    public object GetValue(int ordinal)
    {
      object obj = this.inner.GetValue(ordinal);
      return obj;
    }
    public object GetConvertedValue(int ordinal, int targetType)
    {
      object obj = this.inner.GetConvertedValue(ordinal, targetType);
      return obj;
    }
    public bool MoveNext()
    {
      bool flag;
      if (this.rowIndex == -2)
      {
        this.rowIndex = 0;
        flag = true;
      }
      else if (this.inner != null && this.inner.MoveNext())
      {
        // Counting up from the -1 start makes the first successful MoveNext land on row 0.
        ++this.rowIndex;
        flag = true;
      }
      else
        flag = false;
      return flag;
    }
    public bool MovePrevious()
    {
      bool flag;
      if (this.rowIndex == 0)
      {
        this.rowIndex = -2;
        flag = true;
      }
      else if (this.inner.MovePrevious())
      {
        --this.rowIndex;
        flag = true;
      }
      else
        flag = false;
      return flag;
    }
  }
}
