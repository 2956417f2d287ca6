using System;

namespace JiraConnector
{
  /// <summary>
  /// Rownode that produces the pivoted result columns.
  /// </summary>
  internal sealed class PivotDataSource : LUd
  {
    private bool countAggregation;
    private BatchList<string> columnNames;
    private PivotCellCursor cursor;

    /// <summary>
    /// Constructs pivot rownode.
    /// </summary>
    /// <param name="pivot">The pivot data.</param>
    /// <param name="source">The rownode used as a source.</param>
    /// <param name="tables">The referenced tables.</param>
    public PivotDataSource(ITableReference pivot, IExpression source, BatchList<TableReference> tables) : base(((ColumnDescriptor)pivot).m(), source)
    {
      InitializeColumns(pivot);
    }

    /// <summary>
    /// Collects the names of the pivot result columns.
    /// </summary>
    /// <param name="pivot">The pivot data.</param>
    private void InitializeColumns(ITableReference pivot)
    {
      // Entry 0 names the aggregation and entries from 1 on name the result columns, so at least
      // two are needed.
      if ((pivot.m() == null) || (pivot.m().W() < 2))
      {
        throw new Exception("Wrong pivot data.");
      }

      columnNames = new BatchList<string>();

      for (int i = 1; i < pivot.m().W(); i++)
      {
        IFilterNode item = pivot.m().rs(i);
        var name = ((ColumnDescriptor)item).R();

        columnNames.Add(name);
      }

      var aggregation = ((ColumnDescriptor)pivot.m().rs(0)).R();
      // Count pivots show missing cells as zero rather than null.
      countAggregation = IdentifierComparer.D(aggregation, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
    }


    public override void AddChild(IExpressionNode oldChild, IExpressionNode newChild)
    {
      if (newChild != null)
      {
        foreach (var name in columnNames)
        {
          // A child whose alias matches a pivot result column is dropped, so the pivoted columns
          // replace it.
          if (IdentifierComparer.D(newChild.GetAlias(), name))
          {
            return;
          }
        }
      }

      base.AddChild(oldChild, newChild);
    }


    /// <summary>
    /// Compiles the Rownode.
    /// </summary>
    /// <param name="context">The object which collects the information while compiling.</param>
    public override void BindCursor(IEvalContext context)
    {
      base.BindCursor(context);

      cursor = new PivotCellCursor(a(), columnNames, countAggregation);
    }


    protected override void OnBound(IEvalContext context)
    {
      // NOP
    }


    /// <summary>
    /// Creates the pivot result columns.
    /// </summary>
    /// <returns>The column descriptions.</returns>
    protected override global::ColumnDescriptor[] CreateColumns()
    {
      IExpression[] sources = R();
      if ((sources == null) || (sources.Length < 1))
      {
        throw new Exception("Pivot column should be specified.");
      }

      // Each result column copies the type details of the first source, with only the names
      // changed.
      global::ColumnDescriptor template = sources[0].GetColumnDescriptor(sources[0].GetMaxWidth(), 0);
      var columns = new global::ColumnDescriptor[columnNames.IN()];

      var index = 0;
      foreach (var name in columnNames)
      {
        global::ColumnDescriptor column = new global::ColumnDescriptor(GetMinWidth(), template.GetCatalog(), template.GetName(), GetAlias(), GetAlias(), name, name, template.GetSize(), template.GetPrecision(), template.GetScale(), template.GetMaxLength(), template.GetFlags(), template.IsFixedLength(), template.IsLong(),
          template.IsNullable(), template.IsKey(), template.IsAutoIncrement(), template.IsReadOnly(), template.IsHidden(), null, null, null);

        columns[index++] = column;
      }

      return columns;
    }

    /// <summary>
    /// Makes a cursor over the pivoted values of the given row.
    /// </summary>
    /// <param name="row">The row to make the query pivot result row from.</param>
    /// <returns>The query pivot result row.</returns>
    protected override Oq CreateCursor(IValueRow row)
    {
      // The last column of the row holds the map from pivot value to aggregated cell.
      cursor.LoadRow(row.Ik(row.Count - 1));
      return cursor;
    }

    /// <summary>
    /// Get one result data from the given result row.
    /// </summary>
    /// <param name="source">The query pivot result row to get the data from.</param>
    /// <param name="position">The column position.</param>
    /// <returns>The data.</returns>
    protected override IValue GetCellFromCursor(Oq source, int position)
    {
      return (IValue)source.GetValue(position);
    }
  }
}
