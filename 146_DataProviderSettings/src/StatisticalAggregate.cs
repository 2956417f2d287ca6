/*
 * Serves as AVG through its public constructor and as the base of the other statistical
 * aggregates. The result column keeps kind 7 when the argument has it, turns any other argument
 * kind into 8, and carries the argument's L() value. A null argument column falls back to the
 * mapping binding in AggregateFunction.
 */
namespace DataProviderSettings
{
    internal class StatisticalAggregate : AggregateFunction
    {
        public StatisticalAggregate() : base(AggregateFunction.AverageFunctionName)
        {
        }

        protected StatisticalAggregate(string name) : base(name)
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
            if (dataType != 7)
            {
                dataType = 8;
            }
            return new ColumnBinding(new ColumnDescriptor2(-1, "", "", "", "", this.YF(), this.YF(), dataType, 0, column.L(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }
    }
}
