/*
 * Runs an OperatorBinder, held as a Rewriter, over the spec cast to ColumnDef when it has columns
 * and a table. The binder has no inner rewriter and gets the shared error list. Exceptions escape
 * uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class OperatorRule : RuleBase
	{
		private IList<Exception> errors;
		public OperatorRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Operator, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			Rewriter rewriter = new OperatorBinder(null, this.errors);
			rewriter.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
