/*
 * SUM aggregate whose result kind is derived from the argument kind. Kind 2 becomes 11, kinds 10
 * and 11 become 12, and any other kind is kept. Example: an argument of kind 10 yields a result
 * column of kind 12. A null argument column falls back to the mapping binding in
 * AggregateFunction.
 */
namespace DataProviderSettings
{
    internal sealed class SumAggregate : AggregateFunction
    {
        public SumAggregate() : base(AggregateFunction.SumFunctionName)
        {
        }

        protected override IMemberLookup CreateResult(IMemberLookup[] arguments)
        {
            ColumnInfo column = arguments[0].GetColumn();
            if (column == null)
            {
                return null;
            }
            int dataType = column.b();
            switch (dataType)
            {
                case 2:
                    dataType = 11;
                    break;

                case 10:
                case 11:
                    dataType = 12;
                    break;
            }
            return new ColumnBinding(new ColumnDescriptor2(-1, "", "", "", "", this.YF(), this.YF(), dataType, 0, column.L(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }
    }
}
