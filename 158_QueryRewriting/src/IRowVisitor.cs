/*
 * Visits a comparison expression together with a result mapper.
 */
namespace QueryRewriting {
	internal interface IRowVisitor
	{
		void Visit(ResultMapper mapper, ComparisonExpression expression);
	}
}
