/*
 * Keeps StdDevOperation's accumulation and full-count position, then passes the result through
 * ComputeRoot, giving null for an empty value.
 */
namespace DataProvider
{
	internal class PopulationStdDevOperation : StdDevOperation
	{
		public PopulationStdDevOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
		}

		protected override object GetValueObject(IElement aObj)
		{
			object retVal = this.ComputeRoot(aObj);
			return retVal;
		}
	}
}
