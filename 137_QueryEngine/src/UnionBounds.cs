/*
 * Plan builder for unions that takes its width from the union node's L() and its count from n().
 */
namespace QueryEngine
{
	internal class UnionBounds : PlanBuilder
	{
		public UnionBounds(IQueryContext context, BuildContext buildContext, IDocumentModel model)
		: base(context, buildContext, model)
		{
		}
		protected override int GetWidth(SelectBuilderBase<IQueryContext> builder)
		{
			IAliasedSource union = (IAliasedSource)builder.e();
			return union.L();
		}
		protected override int GetCount(SelectBuilderBase<IQueryContext> builder)
		{
			IAliasedSource union = (IAliasedSource)builder.e();
			return union.n();
		}
	}
}
