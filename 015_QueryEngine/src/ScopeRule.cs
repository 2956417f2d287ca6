/*
 * Rewrites the spec through a three-rewriter chain when it has columns and a table. ScopeRewriter2
 * is innermost with no inner rewriter; BindingRewriter wraps it, and ReferenceRewriter wraps that
 * and is the only one called. Exceptions escape uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ScopeRule : RuleBase
	{
		private IList<Exception> errors;
		public ScopeRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Scope, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			Rewriter rewriter = new ScopeRewriter2(null, this.errors);
			rewriter = new BindingRewriter(rewriter, this.errors);
			rewriter = new ReferenceRewriter(rewriter, this.errors);
			rewriter.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
