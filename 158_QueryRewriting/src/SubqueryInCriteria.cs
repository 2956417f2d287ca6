/*
 * An IN list node whose items are flattened into rows of ITableRow cells, either one cell per row
 * or all cells in one row. Nested IN lists contribute their single row, up to two nesting levels
 * below the top list. The first collected result is cached, and a key is stored only for a
 * constant list.
 */
namespace QueryRewriting
{
  using EvdeFen.Sql;
  internal sealed class SubqueryInCriteria : KeyFactory2
  {
    private IDataValue key = null;
    private ValueList<ITableRow[]> cachedRows = null;
    private readonly SchemaNode target;
    public SubqueryInCriteria(IFieldSet operand, SchemaNode target) : base("IN(targets)", operand, true)
    {
      this.target = target;
    }
    public SchemaNode GetTargetValue()
    {
      SchemaNode result = target;
      return result;
    }
    /// <summary>
    /// Writes a fatal trace message for any item that is not an ITableRow, then returns false when
    /// lenient, otherwise throws.
    /// </summary>
    private static bool EnsureSupported(IDataValue item, ErrorSink errors, bool lenient)
    {
      if (item is ITableRow)
      {
        return true;
      }
      errors.WriteTraceMessage(TraceMessage.CreatePlain("Unsupported expression is used as an argument of the [IN (SELECT ] criteria."), TraceSeverity.SEVERITY_FATAL);
      if (lenient)
      {
        return false;
      }
      throw ExceptionFactory.r(new ErrorRecord(0x60001, "Unsupported expression is used as an argument of the [IN (SELECT ] criteria."));
    }
    /// <summary>
    /// Any failure returns null for the whole list. Nested lists are collected non-lenient with one
    /// shared row, so an unsupported item there throws. A nested list must yield exactly one row.
    /// Example: a list at depth 2 that holds another nested list returns null, because depth 2 is
    /// past the limit.
    /// </summary>
    private ValueList<ITableRow[]> CollectRows(ErrorSink errors, bool lenient, int depth, bool singleItems)
    {
      ValueList<ITableRow[]> rows = new ValueList<ITableRow[]>();
      ITableRow[] row = null;
      int index = 0;
      foreach (IDataValue item in this)
      {
        if (item is SubqueryInCriteria)
        {
          SubqueryInCriteria nested = (SubqueryInCriteria) item;
          ValueList<ITableRow[]> nestedRows = depth > 1 ? null : nested.CollectRows(errors, false, depth + 1, false);
          if (nestedRows == null || nestedRows.lK() != 1)
            return null;
          rows.Add(nestedRows.RX(0));
        }
        else 
        {
          ITableRow cell = EnsureSupported(item, errors, lenient) ? (ITableRow) item : null;
          if (cell == null)
            return null;
          if (singleItems)
          {
            ITableRow[] single = new ITableRow[1];
            single[0] = cell;
            row = single;
            rows.Add(row);
          }
          else 
          { 
            if (row == null)
            {
              // All plain items share one row sized by lK(); once it is full, a further item ends
              // collection with a trace message.
              row = new ITableRow[this.lK()];
              rows.Add(row);
            }
            if (index >= row.Length)
            {
              errors.WriteTraceMessage(TraceMessage.CreatePlain("Unsupported expression is used as an argument of the [IN (SELECT ] criteria."), TraceSeverity.SEVERITY_FATAL);
              return null;
            }
            row[index++] = cell;
          }
        }
      }
      return rows;
    }
    public ValueList<ITableRow[]> GetArguments(ErrorSink errors, bool singleItems)
    {
      // Only a non-null result is kept, and a kept result is returned for later calls whatever
      // singleItems they pass.
      if (this.cachedRows == null)
        this.cachedRows = this.CollectRows(errors, true, 0, singleItems);
      ValueList<ITableRow[]> rows = this.cachedRows;
      return rows;
    }
    public ValueList<SchemaNode[]> GetValueRowsFromArgs(ErrorSink errors, bool singleItems)
    {
      ValueList<ITableRow[]> rows = GetArguments(errors, singleItems);
      if (rows == null || rows.D())
        return null;
      ValueList<SchemaNode[]> result = new ValueList<SchemaNode[]>();
      foreach (ITableRow[] row in rows)
      {
        SchemaNode[] nodes = new SchemaNode[row.Length];
        int index = 0;
        foreach (ITableRow cell in row)
          nodes[index++] = cell.bX();
        result.Add(nodes);
      }
      return result;
    }
    public override bool IsInList()
    {
      bool result = true;
      return result;
    }
    public override bool IsNested()
    {
      // Walks wS() up to the top node; true only when a parent exists and that top node reports
      // side effects.
      IFieldSet root = this;
      while (root.wS() != null)
      {
        root = root.wS();
      }
      bool result = root != this && root.HasSideEffects();
      return result;
    }
    public override bool HasUnsupportedChild()
    {
      foreach (IFieldValue child in this.GetChildren2())
        if (child.Ie()) return true;
      return false;
    }
    public override IValueList ToSqlNode(bool flag)
    {
      // A list with more than one lK() item gets a fresh SqlNodeList in place of the base node.
      IValueList result = this.lK() > 1 ? new SqlNodeList() : base.ToSqlNode(flag);
      return result;
    }
    protected override void SetKey(IDataValue value)
    {
      // Non-constant lists never store the key, so GetKey keeps returning null for them.
      if (this.IsConstant())
        this.key = value;
    }
    protected override IDataValue GetKey()
    {
      IDataValue result = this.key;
      return result;
    }
  }
}
