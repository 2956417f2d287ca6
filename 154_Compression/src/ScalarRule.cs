/*
 * Runs one HVc rewriter on plain terms except in one narrow ExpandExpression case.
 */
namespace Compression
{
	internal sealed class ScalarRule : NormalizationRule
	{
		public ScalarRule(EvaluationContext context, RowList<System.Exception> errors) : base(HAS.ce, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HTg rewriter = new HVc(null, errors);
			rewriter.X(tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			bool result;
			if (NormalizationRule.IsPlainTerm(tree))
			{
				SchemaRestrictions query = (SchemaRestrictions)tree;
				// Rejected only when all three hold: an ExpandExpression, nR().tJ() true and
				// m().j() equal to 1; any other plain term is accepted.
				result = (!(query is ExpandExpression) || !query.nR().tJ() || !(((ExpandExpression)query).m().j() == 1));
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
