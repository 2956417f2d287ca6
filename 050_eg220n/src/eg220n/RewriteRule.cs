/*
 * A rule produces a plan in two steps. Rewrite turns the stored context into a new ERR, and
 * BuildPlan turns the query that the planner builds from it into a bnh, with pushDown set to true.
 * A null rewrite means the rule does not apply, and CreatePlan then returns null.
 */
namespace eg220n
{
	internal abstract class RewriteRule
	{
		protected RewriteRule(cnu context, cmI functionResolver)
		{
			this.functionResolver = functionResolver;
			this.context = context;
		}

		protected cqo ResolveFunction(EID expression)
		{
			cqo result;
			if (!(expression is EoX))
			{
				result = null;
			}
			else
			{
				cqo function = this.functionResolver.mr((EoX)expression);
				// A function counts only when the resolver finds one and Tn() holds; an expression
				// that is not an EoX resolves to null.
				bool flag = function == null || !function.Tn();
				if (flag)
				{
					result = null;
				}
				else
				{
					result = function;
				}
			}
			return result;
		}

		protected bool IsNativeFunction(cqo function)
		{
			return function != null && function.Tk() && !(function is bDD);
		}

		public bnh CreatePlan(bJE planner)
		{
			ERR err = this.Rewrite(this.context);
			bool flag = err == null;
			bnh result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bJP query = planner.qE(this.context, new ERD(err), null);
				result = this.BuildPlan(planner, query, true);
			}
			return result;
		}

		protected abstract ERR Rewrite(cnu context);

		protected abstract bnh BuildPlan(bJE planner, bJP query, bool pushDown);

		private cmI functionResolver;

		private cnu context;
	}
}
