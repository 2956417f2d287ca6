/*
 * Base for rule objects that take a RuleContext. Every virtual member here returns null or false,
 * so a subclass that overrides nothing is never applied by RewriteRuleApplier. RuleContext carries
 * the applier's current binding step into those calls.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal abstract class FunctionRewriteRule : ISessionResolver
	{
		public virtual SchemaNode Rewrite(NamedReference reference)
		{
			SchemaNode node = null;
			return node;
		}

		public virtual bool CanRewrite(NamedReference reference)
		{
			bool flag = false;
			return flag;
		}

		public virtual SchemaNode RewriteWithContext(NamedReference reference, RuleContext context)
		{
			SchemaNode node = null;
			return node;
		}

		public virtual bool IsApplicable(NamedReference reference, RuleContext context)
		{
			bool flag = false;
			return flag;
		}

		protected FunctionRewriteRule()
		{
		}
	}

	internal sealed class RuleContext
	{
		public BindingContext Mode;

		public RuleContext()
		{
		}
	}
	
}
