/*
 * Exposes one pivoted result row as a single-row cursor. The constructor builds one lookup key per
 * result column name, LoadRow fills the value array from the row's key-to-cell map, and MoveNext
 * then yields that row once until LoadRow or Reset(-1) rewinds it.
 */
namespace JiraConnector
{
  /// <summary>
  /// A single-row cursor that returns the pivoted values collected for a result row.
  /// </summary>
  internal sealed class PivotCellCursor : Oq
  {
    private ColumnMetadata[] fields;
    private IValue[] values;
    private Lar[] keys;
    private bool countAggregation;
    private int position = -1;

    /// <summary>
    /// Wraps a value in a new cell. PivotRowBuilder builds its map keys through this same method,
    /// so the keys built here for column names match the keys it stored for pivot values.
    /// </summary>
    public static Lar CreateCountCell(IValue value)
    {
      Lar cell = Laa.W(true, "", null, new int[] { 1 }, new int[] { 1 });

      cell.yr(value);

      return cell;
    }

    /// <summary>
    /// Creates an instance.
    /// </summary>
    /// <param name="fields">The result columns.</param>
    /// <param name="names">Name of the result columns.</param>
    /// <param name="countAggregation">Whether missing values should be returned as zero instead of null.</param>
    public PivotCellCursor(ColumnMetadata[] fields, BatchList<string> names, bool countAggregation)
    {
      this.fields = fields;
      values = new IValue[this.fields.Length];
      keys = new Lar[this.fields.Length];

      for (var i = 0; i < this.fields.Length; i++)
      {
        keys[i] = CreateCountCell(new ValueCell(names.Ik(i), 16, false));
      }

      this.countAggregation = countAggregation;
    }


    public void LoadRow(IValue row)
    {
      var cells = (LrO)row.qN();
      for (var i = 0; i < fields.Length; i++)
      {
        if (cells.ContainsKey(keys[i]))
        {
          // Only the first value gathered in the matching cell is returned.
          values[i] = cells.dc(keys[i]).Ik(0);
          continue;
        }

        // A pivot value with no collected cell reads as zero under count aggregation and as null
        // otherwise.
        values[i] = countAggregation ? LiteralValue.ZeroPrecision11 : LiteralValue.NullLiteral;
      }

      // Rewinds so that the next MoveNext returns true for the newly loaded row.
      position = -1;
    }


    public bool HasNoRows()
    {
      return false;
    }

    public bool MoveNext()
    {
      // Succeeds only from position -1. The first call moves to 0 and any later call returns
      // false.
      if (position + 1 > 0)
      {
        return false;
      }

      position++;
      return true;
    }

    public bool Reset(int target)
    {
      if (target == -1)
      {
        position = -1;
        return true;
      }

      return false;
    }

    public void Close()
    {
    }

    public ColumnMetadata[] GetFields()
    {
      return fields;
    }

    public object GetValue(int index)
    {
      if (index < 0 || index >= fields.Length)
      {
        return null;
      }

      return values[index];
    }

    public object GetValueAt(int index, int row)
    {
      var value = GetValue(index);
      return value;
    }

    public int GetCount()
    {
      return fields.Length;
    }

    public int GetIndex()
    {
      return 0;
    }

    public void SetSource(ds source)
    {
      // NOP
    }
  }
}
