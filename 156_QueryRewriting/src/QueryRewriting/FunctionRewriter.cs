/*
 * Applies function rewrite rules after the base rewriting of each node. AliasedColumn operands try
 * only the RewriteRule entries, with the current clause kind in a RewriteContext. Whole
 * expressions try every rule, through CanApply/BuildReplacement for a RewriteRule and
 * CanResolve/Resolve for the rest. The first replacement that RejectsReplacement lets through is
 * returned in list order; otherwise the node is kept.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class FunctionRewriter : SqlTreeRewriter
	{
		private readonly global::System.Collections.Generic.IList<IResolver2> rules;
		private IQueryBuilder builder;
		public FunctionRewriter(global::System.Collections.Generic.IList<IResolver2> d, IQueryBuilder of) : base()
		{
			this.rules = d;
			this.builder = of;
		}
		protected sealed override Expression RewriteOperand(Expression d)
		{
			d = base.RewriteOperand(d);
			if (d is AliasedColumn)
			{
				foreach (IResolver2 c in this.rules)
				{
					if (c is RewriteRule)
					{
						RewriteRule fy = (RewriteRule)c;
						RewriteContext a3 = new RewriteContext();
						a3.Mode = this.clauseKind;
						Expression2 sj = (Expression2)d;
						if (fy.CanApply(sj, a3))
						{
							Expression vy = fy.BuildReplacement(sj, a3);
							if (!this.RejectsReplacement(sj, vy))
							{
								return vy;
							}
						}
					}
				}
			}
			return d;
		}
		protected sealed override Expression2 RewriteExpression(Expression2 d)
		{
			d = base.RewriteExpression(d);
			foreach (IResolver2 ajd in this.rules)
			{
				Expression aje;
				if (ajd is RewriteRule)
				{
					RewriteRule fy = (RewriteRule)ajd;
					RewriteContext a3 = new RewriteContext();
					a3.Mode = this.clauseKind;
					if (!fy.CanApply(d, a3))
					{
						continue;
					}
					aje = fy.BuildReplacement(d, a3);
				}
				else
				{
					if (!ajd.CanResolve(d))
					{
						continue;
					}
					aje = ajd.Resolve(d);
				}
				// Only an Expression2 result can replace the node, so a rule returning anything
				// else, or null, is skipped.
				if (aje is Expression2 && !this.RejectsReplacement(d, aje))
				{
					return (Expression2)aje;
				}
			}
			return d;
		}
		/// <summary>
		/// A replacement is accepted when any rule in RuleRegistry.AllRules can resolve the
		/// original node, when no builder was given, or when it is not an AliasedColumn. In all
		/// other cases it is rejected unless the builder's query for it IsConstant.
		/// </summary>
		private bool RejectsReplacement(Expression2 dt, Expression ajf)
		{
			if (this.IsResolvable(dt))
			{
				return false;
			}
			if (this.builder == null || !(ajf is AliasedColumn))
			{
				return false;
			}
			IExpression ig = this.builder.BuildQuery((AliasedColumn)ajf, false);
			return !ig.IsConstant();
		}
		private bool IsResolvable(Expression2 dt)
		{
			using (RowEnumerator<IResolver2> hf = RuleRegistry.AllRules.c())
			{
				while (hf.MoveNext())
				{
					IResolver2 cck = hf.get_Current();
					if (cck.CanResolve(dt))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
