/*
 * Applies rewrite rules while the base rewriter walks a tree, after a node's children have been
 * rewritten. Rules are tried in list order, and the first result that IsUnsupported does not
 * reject wins; a rejected result lets the next rule try. FunctionRewriteRule entries are asked
 * through IsApplicable and RewriteWithContext, each with a fresh RuleContext holding the current
 * step; other rules are asked through CanRewrite and Rewrite.
 */
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal sealed class RewriteRuleApplier : BaseRewriter
	{
		private readonly IList<ISessionResolver> rules;
		private TypeResolver typeResolver;

		public RewriteRuleApplier(IList<ISessionResolver> list, TypeResolver resolver)
		{
			rules = list;
			typeResolver = resolver;
		}

		protected override SchemaNode Rewrite(SchemaNode node)
		{
			node = base.Rewrite(node);
			// Routine nodes reached as plain schema nodes see only FunctionRewriteRule entries;
			// the other rules run only in the NamedReference override.
			if (node is RoutineReference)
			{
				foreach (ISessionResolver rule in rules)
				{
					if (rule is FunctionRewriteRule)
					{
						FunctionRewriteRule functionRule = (FunctionRewriteRule)rule;
						RuleContext context = new RuleContext();
						context.Mode = currentStep;
						NamedReference reference = (NamedReference)node;
						if (functionRule.IsApplicable(reference, context))
						{
							SchemaNode rewritten = functionRule.RewriteWithContext(reference, context);
							if (!IsUnsupported(reference, rewritten))
								return rewritten;
						}
					}
				}
			}
			return node;
		}

		protected override NamedReference Rewrite(NamedReference reference)
		{
			reference = (NamedReference)base.Rewrite(reference);
			foreach (ISessionResolver rule in rules)
			{
				if (rule is FunctionRewriteRule)
				{
					FunctionRewriteRule functionRule = (FunctionRewriteRule)rule;
					RuleContext context = new RuleContext();
					context.Mode = currentStep;
					if (!functionRule.IsApplicable(reference, context))
						continue;
					SchemaNode rewritten = functionRule.RewriteWithContext(reference, context);
					// A result that is not a NamedReference is discarded, because this override
					// must return one.
					if (rewritten is NamedReference && !IsUnsupported(reference, rewritten))
						return (NamedReference)rewritten;
				}
				else if (rule.CanRewrite(reference))
				{
					SchemaNode rewritten = rule.Rewrite(reference);
					if (rewritten is NamedReference && !IsUnsupported(reference, rewritten))
						return (NamedReference)rewritten;
				}
			}

			return reference;
		}

		/// <summary>
		/// A rewrite is rejected only when no default rule handles the reference, a resolver was
		/// given, the result is a routine, and typeResolver.UI reports a function whose lw() is
		/// false.
		/// </summary>
		private bool IsUnsupported(NamedReference reference, SchemaNode node)
		{
			if (IsDefaultRule(reference))
				return false;
			if (typeResolver == null)
				return false;
			if (!(node is RoutineReference))
				return false;

			ConnectionFunction function = typeResolver.UI((RoutineReference)node, false);
			if (!function.lw())
				return true;
			return false;
		}

		private bool IsDefaultRule(NamedReference reference)
		{
			foreach (ISessionResolver rule in RewriteRuleRegistry.DefaultRules)
			{
				if (rule.CanRewrite(reference))
					return true;
			}

			return false;
		}
	}

}
