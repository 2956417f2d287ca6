namespace JiraConnector
{
  /// <summary>
  /// A rownode that aggregates the data given by its source.
  /// </summary>
  internal sealed class PivotRowBuilder : AggregateExpression
  {
    /// <summary>
    /// Constructs the rownode.
    /// </summary>
    /// <param name="table">The pivot data item.</param>
    /// <param name="source">A source rownode.</param>
    public PivotRowBuilder(ITableReference table, IExpression source) : base(table, source)
    {
    }


    protected override AggregateFunction CreateAggregateFunction(IExpressionNode node, IEvalContext context)
    {
      AggregateFunction function = new RowAggregateLayout(this, node.GetColumnDescriptor(-1, 1), context);

      return function;
    }


    /// <summary>
    /// An aggregator that collects the values per pivot column value.
    /// </summary>
    private sealed class RowAggregateLayout : AggregateFunction
    {
      /// <summary>
      /// Constructs the aggregator.
      /// </summary>
      /// <param name="owner">The owning rownode.</param>
      /// <param name="column">The aggregated column.</param>
      /// <param name="context">The evaluation context.</param>
      public RowAggregateLayout(PivotRowBuilder owner, ColumnMetadata column, IEvalContext context) : base(owner, column, context)
      {
      }


      protected override AccumulatorBase GetStateForRow(IValueRow row, int index, bool create)
      {
        AccumulatorBase state = base.GetStateForRow(row, index, create);
        // The map is attached only when the row has no cell at this index yet, i.e. when the state
        // is new.
        if (row.Count <= index)
        {
          LrO cells = new LrO(GetContext());
          state.rw(cells);
        }

        return state;
      }


      protected override IValue Accumulate(AccumulatorBase state, IValue value)
      {
        // Each input holds a pair: index 0 is the pivot value and index 1 the aggregated value.
        LaV pair = (LaV)value;
        var pivotValue = pair.Ik(0);
        var aggregated = pair.Ik(1);

        // Keys are built the same way as PivotCellCursor's keys, so lookups by column name find
        // them.
        var key = PivotCellCursor.CreateCountCell(pivotValue);
        LrO cells = (LrO)state.qN();
        LrB cell = cells.dc(key);

        if (cell == null)
        {
          // The first value seen for a pivot value creates its cell; later values are added to the
          // same cell.
          cell = new LrE(0, true, key);
          cells.Pd(key, cell);
        }

        cell.yr(aggregated);

        return state;
      }
    }
  }
}
