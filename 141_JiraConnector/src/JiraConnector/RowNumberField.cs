namespace JiraConnector
{
  /// <summary>
  /// A rownode that holds information of the row number column in a query.
  /// </summary>
  internal sealed class RowNumberField : PivotValueField
  {
    public RowNumberField(ITableReference table, iq function, IExpression source, VV resolver) : base(table, function, "_ROW_NUMBER_", source, resolver)
    {
    }

    protected override IValue CreateRowValue(IValueRow row)
    {
      // The row's stored counter starts at one, so the value shown is zero-based.
      IValue value = new ValueCell(row.vu() - 1, activeField.GetSize(), false);
      return value;
    }

    protected override IValue CreateColumnValue(IValueRow row)
    {
      IValue value = LiteralValue.NullLiteral;
      return value;
    }
  }
}
