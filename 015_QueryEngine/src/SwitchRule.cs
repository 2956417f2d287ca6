/*
 * Runs a SwitchBinder over the spec cast to ColumnDef when it has columns and a table. The binder
 * has no inner rewriter and gets the shared error list. Exceptions, including a failed cast,
 * escape Apply uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class SwitchRule : RuleBase
	{
		private IList<Exception> errors;
		public SwitchRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Switch, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			SwitchBinder switchBinder = new SwitchBinder(null, this.errors);
			switchBinder.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
