/*
 * Registers COUNT with fixed code 11, which replaces the argument column's type.
 */
namespace ConnectionProperties
{
	// COUNT aggregate function
	internal sealed class CountAggregate: AggregateFunction {

		public CountAggregate(): base( CountName, 11 ) { }

	}
}
