/*
 * Runs a lone Hfm rewriter built for HAS.Z on plain terms, the same class that DivisionRule and
 * LogRule put at the bottom of longer chains.
 */
namespace Compression
{
	internal sealed class NegationRule : NormalizationRule
	{
		public NegationRule(EvaluationContext context, RowList<System.Exception> errors) : base(HAS.Z, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			Hfm rewriter = new Hfm(HAS.Z, null, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}
