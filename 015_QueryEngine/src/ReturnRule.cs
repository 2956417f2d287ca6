/*
 * Binds every spec through ReturnBinder with no shape check, and adds any exception to the shared
 * error list. Its constructor is protected internal, so RuleRunner in the same assembly can still
 * create it.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ReturnRule : RuleBase
	{
		private IList<Exception> errors;
		protected internal ReturnRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Return, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			try
			{
				new ReturnBinder().Bind(new ColumnCheck(spec));
			}
			catch (Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = true;
			return result;
		}
	}
}
