/*
 * Runs a SelectRewriter over the spec cast to ColumnDef when it has columns and a table. The
 * rewriter has no inner rewriter and gets the shared error list. Exceptions escape uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class LoopRule : RuleBase
	{
		private IList<Exception> errors;
		public LoopRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Loop, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			Rewriter rewriter = new SelectRewriter(null, this.errors);
			rewriter.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
