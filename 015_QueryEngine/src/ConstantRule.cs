/*
 * Runs a ConstantBinder over the spec cast to ColumnDef when it has columns and a table. The
 * binder has no inner rewriter and gets the shared error list. Exceptions, including a failed
 * cast, escape Apply uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ConstantRule : RuleBase
	{
		private IList<Exception> errors;
		public ConstantRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Constant, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			ConstantBinder constantBinder = new ConstantBinder(null, this.errors);
			constantBinder.Rewrite((ColumnDef)spec, base.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
