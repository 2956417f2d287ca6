/*
 * Adds a square root through ComputeRoot to SampleOperation's count-minus-one result; an empty
 * value yields null.
 */
namespace DataProvider
{
	internal class SampleStdDevOperation : SampleOperation
	{
		public SampleStdDevOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
		}

		protected override object GetValueObject(IElement aObj)
		{
			object retVal = this.ComputeRoot(aObj);
			return retVal;
		}
	}
}
