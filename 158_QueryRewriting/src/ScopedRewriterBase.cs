/*
 * Runs RewriteNode on WHERE and HAVING conditions after their children are rewritten. It skips
 * conditions reached while a comparison, NOT or named reference is being rewritten, and
 * insideExpression marks that nesting; VisitNode clears the flag for each visited node. Each
 * override restores the previous flag and step in finally, so an exception cannot leak them.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal abstract class ScopedRewriterBase : BaseRewriter
	{
		private bool insideExpression;

		protected internal abstract TableRef RewriteNode(TableRef condition);

		protected override bool VisitNode(DbObject node)
		{
			bool flag = insideExpression;
			insideExpression = false;
			try
			{
				return base.VisitNode(node);
			}
			finally
			{
				insideExpression = flag;
			}
		}

		protected override NamedReference Rewrite(NamedReference reference)
		{
			bool flag = insideExpression;
			insideExpression = true;
			try
			{
				return (NamedReference)base.Rewrite(reference);
			}
			finally
			{
				insideExpression = flag;
			}
		}

		protected override TableRef Rewrite(TableRef condition)
		{
			BindingContext step = currentStep;
			// A Binding scope counts as WHERE for this condition only; the saved step is put back
			// afterwards.
			if (PeekScope() is Binding)
				currentStep = BindingContext.WHERE;
			bool flag = insideExpression;
			bool flag1 = currentStep == BindingContext.WHERE || currentStep == BindingContext.HAVING;
			TableRef result;
			try
			{
				if (condition is ComparisonExpression || condition is NotNode)
					insideExpression = true;
				TableRef rewritten = base.Rewrite(condition);
				// flag is the state from outside this condition, so a comparison's own children
				// are skipped while the comparison itself is still rewritten. A LogicalExpression
				// leaves the flag untouched for its operands.
				if (rewritten == null || flag || !flag1)
				{
					result = rewritten;
				}
				else
				{
					result = RewriteNode(rewritten);
				}
			}
			finally
			{
				currentStep = step;
				insideExpression = flag;
			}
			return result;
		}

		protected ScopedRewriterBase()
		{
		}
	}
}
