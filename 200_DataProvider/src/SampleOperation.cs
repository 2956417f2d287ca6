/*
 * Keeps StdDevOperation's accumulation but gives GetResult the count minus one as position, so
 * five values give 4.
 */
namespace DataProvider
{
	internal class SampleOperation : StdDevOperation
	{
		public SampleOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
		}

		protected override long GetPosition(Accumulator aState)
		{
			long retVal = aState.GetCount() - 1L;
			return retVal;
		}
	}
}
