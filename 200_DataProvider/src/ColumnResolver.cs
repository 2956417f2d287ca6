using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;

using DataProvider;

namespace DataProvider
{
  /// <summary>
  /// Maps each rewritten source column by its position to the column fetched at the same index.
  /// </summary>
  internal sealed class ColumnResolver : ColumnNamer
  {
    private ItemList2<SqlNode> sourceColumns;

    private ItemList2<SqlNode> projectedColumns;

    private ConnectionSettings5[] resultColumns;

    private ConnectionSettings5[] schemaColumns;

    public ColumnResolver(ItemList2<SqlNode> a, ItemList2<SqlNode> c, ConnectionSettings5[] d, ConnectionSettings5[] f)
    {
      this.sourceColumns = a;
      projectedColumns = c;
      resultColumns = f;
      this.schemaColumns = d;
    }

    /// <summary>
    /// Returns the column used to map a pseudocolumn (from the cache select expression), to a column from the result schema of the subsequent project SELECT expression.
    /// </summary>
    public override ConnectionSettings5 ResolveColumn(QualifiedName a, SqlNode c)
    {
      int d = this.sourceColumns.IndexOf(c);
      if (d > -1)
      {
        ConnectionSettings5 f = resultColumns[d];
        // Without schema columns, the fetched column's own metadata is used; a missing name or
        // label also falls back to the fetched column.
        ConnectionSettings5 g = this.schemaColumns == null ? f : this.schemaColumns[d];
        SqlNode i = this.sourceColumns.GetAt(d);
        string j = i.GetName() == null ? f.GetPassword() : i.GetName();
        string l = i.GetLabel() == null ? f.GetUnitName() : i.GetLabel();
        return ExtendedSettings.FromSettings(d, i.GetTypeName(), null, j, l, g);
      }
      return null;
    }
  }
}
