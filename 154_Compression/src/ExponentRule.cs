/*
 * Hands the tree, wrapped in a QueryOperation, to a new HfH's Ip; it accepts any
 * SchemaRestrictions or UpdateOperation without further checks and records exceptions in errors.
 */
namespace Compression
{
	internal sealed class ExponentRule : NormalizationRule
	{
		public ExponentRule(EvaluationContext context, RowList<System.Exception> errors) : base(HAS.cd, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			try
			{
				(new HfH()).Ip(new QueryOperation(tree));
			}
			catch (System.Exception thrown)
			{
				errors.Add(thrown);
			}
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return tree is SchemaRestrictions || tree is UpdateOperation;
		}
	}
}
