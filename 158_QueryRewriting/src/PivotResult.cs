/*
 * Presents one row of pivot results as a single-row reader. Each column has a lookup key built
 * from its pivot name. LoadRow fills the column values from a map of groups and rewinds the
 * cursor, and AdvanceCursor then yields that row exactly once.
 */
using QueryRewriting;
using EvdeFen.Postgres;
using jgS.iu;
using EvdeFen.Sql;
namespace QueryRewriting {
  internal sealed class PivotResult : DataReaderWrapper {
    private ColumnDescriptor[] columns;
    private IDataValue[] values;
    private IRowList[] keys;
    private bool countAggregation;
    /// <summary>
    /// Builds the one-cell key used on both sides of the lookup, so the keys ReductionOperator
    /// stores and the keys LoadRow searches for are built the same way.
    /// </summary>
    public static IRowList CreateKeyColumn(IDataValue value) {
      bool unique = true;
      string name = "";
      var key = KeyFactory2.r(unique, name, (IFieldSet)null, new int[] { 1 }, new int[] { 1 });
      key.Jg(value);
      return key;
    }
    private int position = -1;
    public PivotResult(ColumnDescriptor[] columns, ValueList<string> names, bool countAggregation) {
      this.columns = columns;
      values = new IDataValue[this.columns.Length];
      keys = new IRowList[this.columns.Length];
      // names is indexed by column, so it needs at least as many entries as there are columns.
      for (int index = 0; index < this.columns.Length; index++) {
        keys[index] = CreateKeyColumn(new ConstantCell(names.RX(index), 16, false));
      }
      this.countAggregation = countAggregation;
    }
    public void LoadRow(IDataValue row) {
      var groups = (NullKeyMap)row.GetRawValue();
      for (int index = 0; index < columns.Length; index++) {
        if (groups.ContainsKey(keys[index])) {
          // A group that is present gives its first value. Otherwise the cell is zero for count
          // aggregation and null for any other aggregation.
          values[index] = groups.TryGet(keys[index]).RX(0);
        }
        else {
          values[index] = countAggregation ? LiteralValue2.ZeroLow : LiteralValue2.Null;
        }
      }
      position = -1;
    }
    public bool SupportsReverse() {
      return false;
    }
    /// <summary>
    /// Moves from -1 to 0 once. Further calls return false until LoadRow or SeekTo(-1) rewinds the
    /// cursor.
    /// </summary>
    public bool AdvanceCursor() {
      if (position + 1 <= 0) {
        position++;
        return true;
      }
      return false;
    }
    public bool SeekTo(int target) {
      if (target == -1) {
        position = -1;
        return true;
      }
      return false;
    }
    public void Release() {
    }
    public ColumnDescriptor[] GetColumns() {
      return columns;
    }
    /// <summary>
    /// An index outside the columns yields null instead of throwing.
    /// </summary>
    public object GetValueAt(int index) {
      object value;
      if (index >= 0 && index < columns.Length) {
        value = values[index];
      }
      else {
        value = null;
      }
      return value;
    }
    public object GetValueOrDefault(int index, int fallback) {
      return GetValueAt(index);
    }
    public int GetColumnCount() {
      return columns.Length;
    }
    public int GetStartPosition() {
      return 0;
    }
    public void ApplyOptions(IHashSink sink) {
    }
  }
}
