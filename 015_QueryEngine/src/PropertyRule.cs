/*
 * Rewrites the spec through the same four-rewriter chain as IndexRule, when it has columns and a
 * table. Here the innermost CodeRewriter is tagged Property.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class PropertyRule : RuleBase
	{
		private IList<Exception> errors;
		public PropertyRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Property, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			// ReferenceRewriter wraps BindingRewriter, which wraps ScopeRewriter2, which wraps the
			// CodeRewriter. Only the outermost rewriter is called, and exceptions are not caught
			// here.
			Rewriter rewriter = new CodeRewriter(RuleCode.Property, null, this.errors);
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
