/*
 * Rewrites the spec through a chain of four rewriters when it has columns and a table.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class IndexRule : RuleBase
	{
		private IList<Exception> errors;
		public IndexRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Index, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			// Each constructor takes the rewriter built just before it, so the CodeRewriter tagged
			// Index is innermost and ReferenceRewriter is outermost. Only the outermost rewriter
			// is called, and exceptions are not caught here.
			Rewriter rewriter = new CodeRewriter(RuleCode.Index, null, this.errors);
			rewriter = new ScopeRewriter2(rewriter, this.errors);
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
