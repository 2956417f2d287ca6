/*
 * Result set that always exposes one row holding the string "1" in a single column "id" of table
 * "#dummy"; it holds no connection, so Release and SetSessionSource do nothing. Reading is driven
 * by position, which starts at -1: AdvanceRow succeeds once, and Fetch(-1) rewinds so the row can
 * be read again.
 */
namespace DataProvider
{
  // single-row result set with one dummy column
  internal class DummyRowSet : ResultSet
  {
    object[] rows;
    ConnectionSettings5[] columns;

    public static DummyRowSet Create()
    {
      DummyRowSet result = new DummyRowSet();
      return result;
    }
    int position = -1;
    DummyRowSet()
    {
      rows = new object[1];
      rows[0] = new object[] { "1" };
        
      columns = new ConnectionSettings5[] {
        ExtendedSettings.FromSettings(0, "#dummy", "#dummy", "id", "id", new ConnectionSettings5("id", 16, 0))
      };
    }

    public static bool IsStarColumn(QualifiedName name)
    {
      // Delegates the test on the name's GetName() to SqlTypeMapper.IsHashPrefixed.
      bool result = IsReservedWord(name.GetName());
      return result;
    }
    public static bool IsReservedWord(string name)
    {
      bool result = SqlTypeMapper.IsHashPrefixed(name);
      return result;
    }
    public static ResultSet CreateDefault()
    {
      ResultSet result = Create();
      return result;
    }

    public bool IsBuffered()
    {
      return false;
    }
    public bool AdvanceRow()
    {
      // The first call moves position from -1 to 0 and returns true; every later call returns
      // false until Fetch(-1) rewinds.
      bool first = ++this.position == 0;
      return first;
    }
    public bool Fetch(int mode)
    {
      bool result;

      // Only mode -1 is handled; any other mode returns false and leaves the position alone.
      bool rewind = mode == -1;
      if (rewind)
      {
        this.position = -1;
        result = true;
      }
      else
      {
        result = false;
      }
      
      return result;
    }
    public void Release()
    {
    }
    public ConnectionSettings5[] GetColumns()
    {
      return this.columns;
    }
    public object GetValue(int index)
    {
      // An index outside 0..ColumnCount()-1 yields null; with one column, 0 is the only valid
      // index.
      bool valid = index >= 0 && index < this.ColumnCount();
      object value = valid ? ((object[])this.rows[0])[index] : null;

      return value;
    }

    public object GetValueAt(int index, int option)
    {
      bool valid = index >= 0 && index < this.ColumnCount();
      object value = valid ? ((object[])this.rows[0])[index] : null;

      return value;
    }
    public int ColumnCount()
    {
      int count = this.columns.Length;
      return count;
    }
    public int RowCount()
    {
      // Fixed -1 is returned instead of a count.
      int count = -1;
      return count;
    }
    public void SetSessionSource(IConnectionHandler session)
    {
    }
  }
}
