/*
 * Base class for the in-memory catalog tables. A subclass names itself, declares its output
 * columns through AddColumn in DefineColumns, and appends rows of positional values. ExecuteQuery
 * then exposes the collected rows as an IResultReader. The row list is created lazily by
 * EnsureRows, AddRow or InsertRow, whichever runs first. ExecuteQuery builds an expression that
 * selects every declared column from a placeholder table and hands it, the column set and the rows
 * to the query machinery.
 */
using System;

namespace Compression
{
  internal abstract class MetadataTable
  {
    private ColumnFilter columns = new ColumnFilter();
    private EntryList<BatchPartList> rows = (EntryList<BatchPartList>)null;
    private SourceContext context = (SourceContext)null;
    public abstract string GetTableName();
    public abstract void DefineColumns();

    public void SetFilter(SourceContext sourceContext)
    {
      this.context = sourceContext;
    }

    /// <summary>
    /// Creates the list only when it is missing, so rows added earlier are kept.
    /// </summary>
    protected void EnsureRows()
    {
      bool flag = this.rows == null;
      if (!flag)
        return;
      this.rows = new EntryList<BatchPartList>();
    }
    /// <summary>
    /// Converts the one-based ordinal to zero-based and picks type and size from kind: imc.A gives
    /// 11 and 4, imc.M 10 and 2, imc.N 16 and 512, imc.m 5 and 0, anything else 16 and 0. Example:
    /// AddColumn(5, "DATA_TYPE", imc.M, ...) defines ordinal 4, type 10, size 2.
    /// </summary>
    protected void AddColumn(int ordinal, string name, imc kind, string sourceName)
    {
      int dataType;
      int size = 0;
      switch (kind)
      {
        case imc.A:
          dataType = 11;
          size = 4;
          break;
        case imc.M:
          dataType = 10;
          size = 2;
          break;
        case imc.N:
          dataType = 16;
          size = 512;
          break;
        case imc.m:
          dataType = 5;
          break;
        default:
          dataType = 16;
          break;
      }
      RowList<string> aliases = new RowList<string>();
      // The table name fills both table-name slots and name fills both column-name slots. The
      // column joins the shared ColumnFilter that ExecuteQuery reads.
      ColumnDefinition column = new ColumnDefinition(ordinal - 1, string.Empty, string.Empty, this.GetTableName(), this.GetTableName(), name, name, dataType, 0, size, size, 0, false, false, false, true, true, false, false, string.Empty, string.Empty, aliases);
      this.columns.u(column);
    }
    public void AddRow(BatchPartList row)
    {
      bool flag = this.rows == null;
      if (flag)
        this.EnsureRows();
      this.rows.Add((object)row);
    }
    public void InsertRow(BatchPartList row, int index)
    {
      bool flag = this.rows == null;
      if (flag)
        this.EnsureRows();
      // Places the row at index through EntryList.r instead of appending it.
      this.rows.r(row, index);
    }
    /// <summary>
    /// Builds one EntityTypeMarker per declared column, in column order, as the selected
    /// properties. The finally block disposes the enumerator even if building a marker throws.
    /// </summary>
    public IResultReader ExecuteQuery(SourceContext sourceContext)
    {
      IExpressionList<EntityProperty> properties = new IExpressionList<EntityProperty>();
      ItemEnumerator<ColumnInfo> enumerator = this.columns.v().i();
      bool flag1;
      try
      {
        while (true)
        {
          flag1 = enumerator.MoveNext();
          if (flag1)
          {
            ColumnInfo column = enumerator.Current;
            properties.Add(new EntityTypeMarker(column.v()));
          }
          else
            break;
        }
      }
      finally
      {
        flag1 = enumerator == null;
        if (!flag1)
          ((IDisposable)enumerator).Dispose();
      }
      ExpandExpression expression = new ExpandExpression((SqlDialect)null);
      expression.WV(properties);
      // The expression's source is the name __DUMMY_TABLE__. The values themselves come from
      // this.rows, passed with the column set on the next line.
      expression.WR(UriResolver.i("__DUMMY_TABLE__").D());
      IResultReader reader = new HOA(sourceContext, null).P(this.columns.j(), this.rows).j((mE)null, (mP)new iDn(this.columns), (IOperation)expression, false).j();
      return reader;
    }
  }
}
