using System;
using System.Collections.Generic;

namespace JiraConnector
{
  /// <summary>
  /// A window transformation rownode.
  /// </summary>
  internal sealed class PivotGridBuilder : AggregateExpression, LVn, IExpression, IExpressionHost
  {
    /// <summary>
    /// Hash-like lookup from a partition key to the first row seen for that partition; that row
    /// also carries the partition's row count.
    /// </summary>
    private IStatementOptions partitionIndex;
    private IExpression partitionExpression;
    /// <summary>
    /// Rows keyed by their ordering value; only created when an ordering expression is bound.
    /// </summary>
    private Lrs<LaJ, IValueRow> orderedRows;
    private IExpression orderExpression;
    private IValueRow firstRow;
    private IValueRow currentRow;
    private int cellOffset;
    /// <summary>
    /// Result of comparing the current order key with the last distinct one; zero means a tie with
    /// the previous row.
    /// </summary>
    private int orderChange;
    private bool partitionStarted;
    private BatchList<IValueRow> partitionRows;
    private int partitionOffset;
    private int partitionSize;
    private RouteMap<string, object> options;
    private static HashSet<string> reservedNames;

    static PivotGridBuilder()
    {
      // Upper-cased aliases, so IsReservedName matches regardless of the alias's case.
      reservedNames = new HashSet<string>();
      reservedNames.Add(FunctionNames.A.ToUpper());
      reservedNames.Add(FunctionNames.k.ToUpper());
      reservedNames.Add(FunctionNames.i.ToUpper());
      reservedNames.Add(FunctionNames.c.ToUpper());
      reservedNames.Add(FunctionNames.N.ToUpper());
      reservedNames.Add(FunctionNames.m.ToUpper());
    }

    /// <summary>
    /// Constructs the windowfunction rownode.
    /// </summary>
    /// <param name="table">The pivot data item.</param>
    /// <param name="source">The rownode used as a source.</param>
    public PivotGridBuilder(ITableReference table, IExpression source) : base(table, source)
    {
      // With no arguments, a placeholder column is added so the node still has one child to
      // evaluate.
      if ((table.m() == null) || (table.m().W() == 0))
      {
        ReplaceChild(null, new ColumnReference(IIssueSource.m(), this, ""));
      }

      // The ignore_nulls option is set only for that table kind when its flag is true; otherwise
      // GetOptions returns null.
      if (table is qdr && ((qdr)table).C())
      {
        options = new RouteMap<string, object>();
        options.R("ignore_nulls", true);
      }
    }


    /// <summary>
    /// Replaces an item at the specified index while keeping the same index.
    /// </summary>
    /// <param name="row">The row to change.</param>
    /// <param name="index">The actual index.</param>
    /// <param name="value">The item to insert.</param>
    private static void ReplaceAt(IValueRow row, int index, IValue value)
    {
      // Removing then inserting keeps every later column at its index, so the row width does not
      // change.
      row.RemoveAt(index);
      row.Insert(index, value);
    }

    /// <summary>
    /// Initializes the data for executing.
    /// </summary>
    /// <param name="row">The function column used in execute phase.</param>
    /// <param name="sortRow">The function column used in sort phase.</param>
    /// <param name="orderChange">The result of comparing the row with the previous one.</param>
    /// <param name="partitionStarted">Whether the row starts a new partition.</param>
    /// <param name="partitionRows">The rows of the partition.</param>
    /// <param name="partitionOffset">The start index of the partition.</param>
    /// <param name="partitionSize">The number of rows in the partition.</param>
    private void Prepare(IValueRow row, IValueRow sortRow, int orderChange, bool partitionStarted, BatchList<IValueRow> partitionRows, int partitionOffset, int partitionSize)
    {
      // The sort row is bound at the current minimum width without changing it, before the per-row
      // state is stored.
      BindRow(sortRow, GetMinWidth(), false);
      currentRow = row;
      this.orderChange = orderChange;
      this.partitionStarted = partitionStarted;
      this.partitionRows = partitionRows;
      this.partitionOffset = partitionOffset;
      this.partitionSize = partitionSize;

      // A null row makes EvaluateValue and CollectArgumentValues read from currentRow at
      // cellOffset.
      Evaluate(null);
    }

    /// <summary>
    /// Obtains the collection of all the rownodes that the rownode depends directly
    /// on including the rownode itself.
    /// </summary>
    public BatchList<IExpression> FlattenChildren(BatchList<IExpression> nodes)
    {
      if (nodes == null)
      {
        nodes = new BatchList<IExpression>();
      }

      // This node goes first and its direct children follow in order; children with a distinct
      // aggregate or a windowed flag are left out.
      nodes.Insert(0, this);
      var index = 1;

      foreach (var child in GetChildren())
      {
        if (child.HasDistinctAggregate() || child.IsWindowed())
        {
          continue;
        }

        nodes.Insert(index++, child);
      }

      return nodes;
    }

    /// <summary>
    /// Provides the function column at the specified position.
    /// </summary>
    /// <remarks>
    /// The returned instance behaves two different ways depending on the phase of execution. So,
    /// in the sort phase the returned instance might or might not be the same as
    /// the one in the execute phase.
    /// </remarks>
    /// <param name="row">The function column used in execute phase.</param>
    /// <param name="sortRow">The function column used in sort phase.</param>
    /// <param name="position">The position of the column used in execute phase.</param>
    public IValue AssignCell(IValueRow row, IValueRow sortRow, int position)
    {
      // The position becomes the column where the accumulator is stored, so it is set before
      // binding the sort row.
      SetMinWidth(position);
      BindRow(sortRow, position, true);

      return Evaluate(row);
    }

    protected override AggregateFunction CreateAggregateFunction(IExpressionNode node, IEvalContext context)
    {
      var column = node.GetColumnDescriptor(-1, 0);
      // Aliases are checked in a fixed order; an alias matching none of them falls back to the
      // base aggregate.
      if (IdentifierComparer.D(GetAlias(), FunctionNames.i))
      {
        return new nwB(this, column, context, false);
      }

      if (IdentifierComparer.D(GetAlias(), FunctionNames.c))
      {
        return new nwB(this, column, context, true);
      }

      if (IdentifierComparer.D(GetAlias(), FunctionNames.k))
      {
        return new nwE(this, column, context);
      }

      if (IdentifierComparer.D(GetAlias(), FunctionNames.A))
      {
        return new nwc(this, column, context);
      }

      if (IdentifierComparer.D(GetAlias(), FunctionNames.N))
      {
        return new nwO(this, column, context);
      }

      if (IdentifierComparer.D(GetAlias(), FunctionNames.m))
      {
        return new nwk(this, column, context);
      }

      return base.CreateAggregateFunction(node, context);
    }


    /// <summary>
    /// Aggregates the <code>row</code>.
    /// </summary>
    public void UpdateCell(IValueRow row, int count)
    {
      // With neither partition nor order, every row shares the first row's accumulator, so all
      // rows see one running value.
      if ((partitionExpression == null) && (orderExpression == null))
      {
        StartCollecting();

        if (firstRow == null)
        {
          firstRow = row;
        }

        Prepare(row, firstRow, 0, false, null, 0, count);
        // The accumulator cell in the current row is replaced with the shared one from the first
        // row.
        ReplaceAt(row, GetMinWidth(), firstRow.Ik(GetMinWidth()));
      }
      else
      {
        if (partitionExpression != null)
        {
          bool unordered = orderExpression == null;

          StartCollecting();

          Lar key = (Lar)partitionExpression.EvaluateAggregate(row);
          // The key is switched into the mode used for lookups before probing the index; ordering
          // keys use the other mode.
          key.yv(true);
          IValueRow partitionRow = partitionIndex.dc(key);
          if (partitionRow == null)
          {
            // A new partition's first row keeps the partition's row count, starting at zero and
            // raised below.
            row.yd(0);
            partitionIndex.Pd(key, (LrB)row);

            // Without ordering the row is prepared now; with ordering, preparing waits for the
            // sorted pass in CollectCells.
            if (unordered)
            {
              Prepare(row, row, 0, true, null, 0, count);
            }

            partitionRow = row;
          }
          else
          {
            if (unordered)
            {
              Prepare(row, partitionRow, 0, false, null, 0, count);
              ReplaceAt(row, GetMinWidth(), partitionRow.Ik(GetMinWidth()));
            }
          }

          // Counts every row of the partition, including the first; ExecuteWindow later uses this
          // as the window size.
          partitionRow.yd(partitionRow.vu() + 1);
        }

        if (orderExpression != null)
        {
          LaJ orderKey = (LaJ)orderExpression.EvaluateAggregate(row);
          orderKey.yv(false);
          orderedRows.PE(orderKey, row);
        }
      }
    }

    /// <summary>
    /// Terminate the aggregation.
    /// </summary>
    public BatchList<IValueRow> CollectCells(IEvalContext context)
    {
      // Collecting is restarted so that the final EvaluateAggregate calls feed the accumulators.
      StartCollecting();

      if (orderExpression == null)
      {
        if (partitionExpression == null)
        {
          // No partition and no order: one final evaluation on the shared first row finishes every
          // row, since all rows hold that same accumulator.
          EvaluateAggregate(firstRow);
          return null;
        }

        foreach (var partitionRow in partitionIndex.NO())
        {
          EvaluateAggregate(partitionRow);
        }

        // The index is cleared after finishing so that a later run starts with no partitions.
        partitionIndex.Clear();
        return null;
      }

      // An empty aggregate runs a collecting pass first (execute false) that records every order
      // comparison in a list, which later passes read back.
      var result = ExecuteWindow(!IsEmptyAggregate(), orderedRows.NE(), orderedRows.NO(), new BatchList<IValueRow>(), 0, orderedRows.NE().Count, IsEmptyAggregate() ? new BatchList<int>() : null, partitionExpression, context);

      // The sorted rows are released once the result list holds them.
      orderedRows.Clear();

      return result;
    }

    /// <summary>
    /// Executes the window function calculation with the specified sorting
    /// column list.
    /// </summary>
    private BatchList<IValueRow> ExecuteWindow(bool execute, ICollection<LaJ> orderKeys, ICollection<IValueRow> rows, BatchList<IValueRow> result, int offset, int count,
        BatchList<int> changes, IExpression partition, IEvalContext context)
    {
      IValueRow lastPartition = null;
      IValueRow sortRow = null;
      LaJ lastKey = null;
      int windowSize = count;
      int windowOffset = offset;

      // In the collecting pass rows wait in this list until a partition ends, then are run as a
      // group.
      var pending = execute ? null : new BatchList<IValueRow>();

      var keys = orderKeys == null ? null : orderKeys.GetEnumerator();
      var index = 0;
      var startOfPartition = true;
      var rowEnumerator = rows.GetEnumerator();
      // The loop stops at whichever runs out first, the rows or the order keys; with no keys only
      // the rows limit it.
      for (; rowEnumerator.MoveNext() && (keys == null || keys.MoveNext()); index++)
      {
        var row = rowEnumerator.Current;
        if (sortRow == null)
        {
          sortRow = row;
        }

        // Recursive calls pass the pending list as both rows and result, so rows are not added a
        // second time.
        if (result != rows)
        {
          result.Add(row);
        }

        int change;
        if (keys != null)
        {
          var key = keys.Current;

          // The first row always counts as a change, so it starts a new peer group.
          if (lastKey == null)
          {
            lastKey = key;
            change = 1;
          }
          else
          {
            // The key is switched to comparison mode only for the comparison and is reset in
            // finally, even when the comparison throws.
            key.yv(true);
            try
            {
              change = key.kg(lastKey, context);
              if (change != 0)
              {
                lastKey = key;
              }
            }
            finally
            {
              key.yv(false);
            }
          }

          if (changes != null)
          {
            changes.Add(change);
          }
        }
        else
        {
          // Without keys, the change value is read back from the pass that recorded it; the list
          // must hold one entry per row.
          change = changes.Ik(index);
        }

        if (change != 0)
        {
          if (partition != null)
          {
            Lar partitionKey = (Lar)partition.EvaluateAggregate(row);
            partitionKey.yv(true);
            var partitionRow = partitionIndex.dc(partitionKey);
            // A different partition row means a new partition; in the collecting pass the finished
            // partition is run before the new one starts.
            if (partitionRow != lastPartition)
            {
              if (!execute && pending.IN() > 0)
              {
                ExecuteWindow(true, null, pending, pending, 0, pending.IN(), SliceChanges(changes, index - pending.IN(), pending.IN()), null, context);
                pending.Clear();
                // Assumes the finished partition's size was the previous windowSize, so the offset
                // moves to the next partition's start.
                windowOffset += windowSize;
              }

              startOfPartition = true;
              lastPartition = partitionRow;
              // The window covers the whole partition, using the count kept on its first row.
              windowSize = partitionRow.vu();
            }
          }

          if (!execute)
          {
            pending.Add(row);
            continue;
          }

          sortRow = sortRow.vl();
          // A copy of the accumulator is taken so the rows already given the old value keep it.
          var accumulator = ((AccumulatorBase)sortRow.Ik(GetMinWidth())).Clone();

          if (IsDistinctAggregate())
          {
            EvaluateAggregate(sortRow);
          }

          // At a partition start the accumulator is cleared and the row is forced to count as a
          // change, even when its key ties the previous partition's last key.
          if (startOfPartition)
          {
            accumulator.Reset();
            change = 1;
          }

          ReplaceAt(sortRow, GetMinWidth(), accumulator);
        }

        if (!execute)
        {
          pending.Add(row);
          continue;
        }

        Prepare(row, sortRow, change, startOfPartition, result, windowOffset, windowSize);

        startOfPartition = false;

        // Distinct aggregates share the accumulator between peers; the others store their own copy
        // per row.
        var current = (AccumulatorBase)sortRow.Ik(GetMinWidth());
        if (!IsDistinctAggregate())
        {
          current = current.Clone();
        }

        ReplaceAt(row, GetMinWidth(), current);
      }

      // A null sortRow means no rows were seen, so no final step runs for an empty input.
      if (sortRow != null)
      {
        if (execute)
        {
          EvaluateAggregate(sortRow);
        }
        else
        {
          // The last partition is still pending after the loop and is run here.
          ExecuteWindow(true, null, pending, pending, 0, pending.IN(), SliceChanges(changes, index - pending.IN(), pending.IN()), null, context);
        }
      }

      return result;
    }


    /// <summary>
    /// Copies the recorded change values of one partition, starting at the given index.
    /// </summary>
    private static BatchList<int> SliceChanges(BatchList<int> changes, int start, int count)
    {
      var slice = new BatchList<int>();
      for (var i = 0; i < count; i++)
      {
        slice.Add(changes.Ik(start + i));
      }

      return slice;
    }

    public bool IsReservedName()
    {
      return reservedNames.Contains(GetAlias().ToUpper());
    }


    public override BatchList<IExpressionNode> GetChildren()
    {
      return base.GetChildren();
    }


    /// <summary>
    /// Compiles the rownode.
    /// </summary>
    /// <param name="context">The object which collects the information while compiling.</param>
    public override void Bind(IEvalContext context)
    {
      base.Bind(context);

      // A windowed argument becomes the partition expression and a distinct-aggregate argument
      // becomes the order expression; each is removed from the children so it is not an ordinary
      // argument.
      var arguments = base.GetExtraArguments();
      if (arguments != null)
      {
        var nodes = new BatchList<IExpressionNode>();
        nodes.Ib(arguments);

        foreach (var node in nodes)
        {
          if (node.IsWindowed())
          {
            partitionIndex = new LrO(context);
            partitionExpression = node;
          }
          else if (node.HasDistinctAggregate())
          {
            orderedRows = new Lrp<LaJ, IValueRow>(context);
            orderExpression = node;
          }
          else
          {
            continue;
          }

          ReplaceChild(node, null);
        }
      }

      // Forwarded after the children are pruned, so the removed expressions are still aggregated.
      ForwardAggregate(partitionExpression, orderExpression);

      StopCollecting();
    }


    /// <summary>
    /// Gets the function column of the specified row.
    /// </summary>
    /// <param name="row">The row.</param>
    /// <returns>The function column.</returns>
    protected override IValue EvaluateRow(IValueRow row)
    {
      var value = base.EvaluateRow(row);
      return value;
    }

    /// <summary>
    /// Return the list of columns that should be included when sorting.
    /// </summary>
    /// <param name="row">The row.</param>
    protected override BatchList<IValue> CollectArgumentValues(IValueRow row)
    {
      if (row != null)
      {
        return base.CollectArgumentValues(row);
      }

      BatchList<IValue> values = null;

      if (base.GetExtraArguments() != null)
      {
        values = new BatchList<IValue>();

        // Extra arguments sit in the columns right after the function cell at cellOffset.
        var column = cellOffset + 1;
        for (var i = 0; i < base.GetExtraArguments().IN(); i++, column++)
        {
          values.Add(currentRow.Ik(column));
        }
      }

      return values;
    }

    /// <summary>
    /// Get the column that should be used in executing functions.
    /// </summary>
    protected override IValue EvaluateValue(IValueRow row)
    {
      return row == null ? currentRow.Ik(cellOffset) : base.EvaluateValue(row);
    }

    public int GetLevel()
    {
      return orderChange;
    }

    public bool GetExtraArguments()
    {
      return partitionStarted;
    }

    public int GetColumnIndex()
    {
      return partitionSize;
    }

    public void SetCellOffset(int offset)
    {
      cellOffset = offset;
    }

    /// <summary>
    /// Not counted as an aggregate, so the enclosing query does not group on it.
    /// </summary>
    public override bool IsAggregate()
    {
      return false;
    }

    public override bool IsNested()
    {
      return false;
    }

    public override bool IsParameterized()
    {
      return true;
    }


    public RouteMap<string, object> GetOptions()
    {
      return options;
    }
  }
}
