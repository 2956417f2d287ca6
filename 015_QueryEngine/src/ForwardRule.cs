/*
 * Runs a lone ReferenceRewriter over the spec cast to ColumnDef when it has columns and a table.
 * The rewriter has no inner rewriter and gets the shared error list. Exceptions escape uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ForwardRule : RuleBase
	{
		private IList<Exception> errors;
		public ForwardRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Forward, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			new ReferenceRewriter(null, this.errors).Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
