/*
 * Turns grouped pivot data into one output column per pivot value. The routine's first argument
 * names the aggregate and the rest are the pivot values. Bind creates a single PivotResult that is
 * reused for every row, and BuildResult loads it from the row's last cell, which holds the groups
 * keyed by pivot value.
 */
using QueryRewriting;
using EvdeFen.Postgres;
using jgS.iu;
using EvdeFen.Sql;
namespace QueryRewriting {
  internal sealed class PivotOperator : GroupOperatorBase {
    private bool countAggregation;
    private ValueList<string> pivotValues;
    private PivotResult result;
    public PivotOperator(RoutineReference routine, IFieldSet source) : base(routine.v(), source) {
      ParseArguments(routine);
    }
    private void ParseArguments(RoutineReference routine) {
      // At least two arguments are required: the aggregate name plus one pivot value. Every
      // argument is cast to NamedReference.
      bool valid = routine.GetArguments() != null && !(routine.GetArguments().j() < 2);
      if (!valid) {
        throw ExceptionFactory.r(new ErrorRecord("Wrong pivot data."));
      }
      pivotValues = new ValueList<string>();
      for (int index = 1; index < routine.GetArguments().j(); index++) {
        var argument = routine.GetArguments().N(index);
        var name = ((NamedReference)argument).GetName();
        pivotValues.Add(name);
      }
      var aggregateName = ((NamedReference)routine.GetArguments().N(0)).GetName();
      // A marker aggregate name selects count semantics, so pivot values that are missing later
      // read as zero instead of null.
      countAggregation = IdentifierUtils.C(aggregateName, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
    }
    /// <summary>
    /// A replacement whose wf() matches any pivot value under IdentifierUtils.C is not passed to
    /// the base.
    /// </summary>
    public override void FilterRow(IFieldValue operand, IFieldValue replacement) {
      if (replacement != null) {
        using (Enumerator2<string> values = pivotValues.M()) {
          while (values.MoveNext()) {
            if (IdentifierUtils.C(replacement.wf(), values.Current)) {
              return;
            }
          }
        }
      }
      base.FilterRow(operand, replacement);
    }
    public override void Bind(IExecutionContext context) {
      base.Bind(context);
      result = new PivotResult(C(), pivotValues, countAggregation);
    }
    protected override void InitializeBinding(IExecutionContext context) {
    }
    /// <summary>
    /// Copies the first operand's descriptor once per pivot value, changing only the name fields to
    /// that value. It fails when there is no operand.
    /// </summary>
    protected override ErrorInfo[] GetPivotColumns() {
      var operands = B();
      bool specified = operands != null && !(operands.Length < 1);
      if (!specified) {
        throw ExceptionFactory.r(new ErrorRecord(393217, "Pivot column should be specified."));
      }
      var template = operands[0].pa(operands[0].GetLowerBound(), 0);
      var columns = new ErrorInfo[pivotValues.lK()];
      int index = 0;
      using (Enumerator2<string> values = pivotValues.M()) {
        while (values.MoveNext()) {
          var value = values.Current;
          var column = new ErrorInfo(GetUpperBound(), template.GetColumnName(), template.GetTableName(), wf(), wf(), value, value, template.GetColumnSize(), template.GetPrecision(), template.GetScale(), template.GetFlags(), template.GetOffset(), template.IsUnique(), template.IsAutoIncrement(), template.IsReadOnly(), template.IsHidden(), template.IsExpression(), template.IsSigned(), template.IsNullable(), null, null, null);
          columns[index++] = column;
        }
      }
      return columns;
    }
    /// <summary>
    /// The same PivotResult instance is returned for every row, so this call overwrites the
    /// previous row's values.
    /// </summary>
    protected override DataReaderWrapper BuildResult(IRowList2 row) {
      result.LoadRow(row.RX(row.Count - 1));
      return result;
    }
    protected override IDataValue GetValue(DataReaderWrapper reader, int index) {
      return (IDataValue)reader.GetValueAt(index);
    }
  }
}
