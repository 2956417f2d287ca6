/*
 * Runs a TryBinder over the spec cast to ColumnDef when it has columns and a table. The binder has
 * no inner rewriter and gets the shared error list. Exceptions escape uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class TryRule : RuleBase
	{
		private IList<Exception> errors;
		public TryRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Try, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			TryBinder tryBinder = new TryBinder(null, this.errors);
			tryBinder.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
