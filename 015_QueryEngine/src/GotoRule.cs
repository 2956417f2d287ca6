/*
 * Binds every spec through GotoBinder with no shape check, because IsApplicable returns true. Any
 * exception from building the ColumnCheck or from binding goes into the shared error list.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class GotoRule : RuleBase
	{
		private IList<Exception> errors;
		public GotoRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Goto, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			try
			{
				new GotoBinder().Bind(new ColumnCheck(spec));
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
