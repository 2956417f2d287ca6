/*
 * Extends key-list criteria to subqueries that return several columns, so each key is a tuple of
 * cells. Results are accepted only when pO() equals keyCount. ChooseResultPlan stores each row as
 * one tuple in a PlainKeyTupleCollection, where whole tuples are compared by the comparer. The
 * overrides render tuples as multi-cell value rows, as bound criteria rows, and as an IN list of
 * parenthesized tuples built from those criteria rows.
 */
namespace QueryRewriting
{
  using System;
  using EvdeFen.Sql;
  internal class PartitionedKeyListCriteria : KeyListCriteria
  {
    private int keyCount;
    internal PartitionedKeyListCriteria(ColumnReference column, string alias, ColumnExpression condition, bool option, IConnectionFactory factory, IExecutionContext context, SlicingOptimizer optimizer, int keyCount) : base(column, alias, condition, option, factory, context, optimizer)
    {
      this.keyCount = keyCount;
    }
    protected override BoundColumnNode CreateOperator(ColumnReference column, string alias, IFieldSet condition, bool option, IConnectionFactory factory, IExecutionContext context)
    {
      // Copies keep the shared optimizer and the tuple width.
      BoundColumnNode result = new PartitionedKeyListCriteria(column, alias, (ColumnExpression) condition, option, factory, context, this.GetOptimizer(), this.keyCount);
      return result;
    }
    protected override bool IsValidResult(DataReaderWrapper result)
    {
      bool valid = result.pO() == this.keyCount;
      return valid;
    }
    protected override IDataValue ChooseResultPlan(DataReaderWrapper result)
    {
      if (result == null) return null;
      // Plain collection: tuples are compared as given, without value-type normalization, and
      // keepOrder is not used here.
      PlainKeyTupleCollection keys = new PlainKeyTupleCollection(this.GetPlanContext());
      ColumnDescriptor[] columns = result.pd();
      int count = 0;
      bool hasRow = this.CanUseRow(result);
      while (hasRow && this.ShouldContinue(count))
      {
        IRowList tuple = new SqlNodeList();
        for (int index = 0; index < columns.Length; ++index)
        {
          Object value = result.ln(index);
          // Each cell takes the size of its own column as its value type.
          tuple.Jg(new ConstantCell(value, columns[index].GetColumnSize(), this.GetPlanContext().IsEnabled()));
        }
        hasRow = result.pV();
        // Duplicate tuples are dropped, but count still counts every row read against rowLimit.
        keys.TryAddKey((IDataValue) tuple);
        count++;
      }

      this.SetResult(hasRow, result);
      return keys;
    }
    protected override ValueList<SchemaNode[]> BuildValueRows(IDataValue values)
    {
      PlainKeyTupleCollection keys = (PlainKeyTupleCollection) values;
      ValueList<SchemaNode[]> rows = new ValueList<SchemaNode[]>();
      foreach (IDataValue key in keys.Keys)
      {
        // A key that is null-only is skipped unless in null-safe mode; null cells inside a kept
        // tuple become NULL literals.
        if (key.HasOnlyNullKey() && !this.IsNullSafeMode()) continue;
        IRowPair tuple = (IRowPair) key;
        SchemaNode[] row = new SchemaNode[tuple.lK()];
        int index = 0;
        foreach (IDataValue cell in tuple.M())
        {
          if (cell.HasOnlyNullKey())
          {
            row[index++] = new RowMatch(new LiteralValue(LiteralKind.Null, "NULL"));
          }
          else
          {
            String text = this.GetPlanContext().GetCollection(false).ed(cell.GetRawValue());
            row[index++] = new RowMatch(new LiteralValue(LiteralKind.String, text));
          }
        }
        rows.Add(row);
      }
      return rows;
    }
    protected override String BuildInSql(bool refresh)
    {
      // Renders from the bound criteria rows rather than from the keys. Example: tuples (a,b) and
      // (c,d) give IN (('a','b'),('c','d')).
      ValueList<ITableRow[]> rows = BuildSqlColumns(refresh);
      if (rows == null || rows.D()) return null;
      ComparisonOp op = ((ColumnExpression) this.wS()).v();
      String prefix = op.Equals(ComparisonOp.In) ? "IN (" : (op.Equals(ComparisonOp.IsNotDistinctFrom) ? "IS NOT DISTINCT FROM (" : "IS DISTINCT FROM (");
      TextBuilder builder = new TextBuilder().ZT(prefix), tupleBuilder = new TextBuilder();
      int start = builder.Y();
      bool anyTuple = false;
      foreach (ITableRow[] row in rows)
      {
        bool appended = false;
        // tupleBuilder is reused for every row, and C(0) is called on it before each row's cells
        // are appended.
        tupleBuilder.C(0);
        foreach (ITableRow cell in row)
        {
          if (cell.HasOnlyNullKey())
          {
            // Null cells are written only in null-safe mode and are otherwise left out of the
            // tuple text.
            if (this.IsNullSafeMode())
            {
              tupleBuilder.ZT(appended ? ",NULL" : "NULL");
              appended = true;
            }
          }
          else
          {
            String text = (String) cell.GetRawValue();
            tupleBuilder.ZT(appended ? ",'" : "'").ZT(text == null ? null : text.Replace("'", "''")).ZT("'");
            appended = true;
          }
        }
        
        if (tupleBuilder.Y() == 0) // all elements are NULL, skip creating the empty tuple ()
          continue;
        
        builder.ZT(anyTuple ? "," : "").ZT('(').ZT(tupleBuilder).ZT(')');
        anyTuple = true;
      }
      if (start == builder.Y())
        return null;
      builder.ZT(")");
      return builder.ToString();
    }
    protected override ValueList<ITableRow[]> BuildCriteriaColumns(bool refresh)
    {
      // The plain collection passes this cast because it derives from KeyTupleCollection.
      KeyTupleCollection keys = (KeyTupleCollection) this.GetCachedPlan(refresh);
      if (keys == null || keys.P() == 0)
        return null;
      ValueList<ITableRow[]> rows = new ValueList<ITableRow[]>();
      foreach (IDataValue key in keys.Keys)
      {
        if (key.HasOnlyNullKey() && !this.IsNullSafeMode())
          continue;
        IRowPair tuple = (IRowPair) key;
        ITableRow[] row = new ITableRow[tuple.lK()];
        int index = 0;
        foreach (IDataValue cell in tuple.M())
        {
          RowMatch literal;
          if (cell.HasOnlyNullKey())
          {
            // Null cells get the literal from LiteralValue.k() instead of ed() text.
            literal = new RowMatch(LiteralValue.k());
          }
          else
          {
            String text = this.GetPlanContext().GetCollection(false).ed(cell.GetRawValue());
            literal = new RowMatch(new LiteralValue(LiteralKind.String, text));
          }
          ColumnBinding binding = new ColumnBinding(literal, this.wS(), this.ba());
          binding.Bind(this.GetPlanContext());
          row[index++] = binding;
        }
        rows.Add(row);
      }
      return rows.D() ? null : rows;
    }
  }
}
