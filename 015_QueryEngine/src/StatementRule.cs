/*
 * Binds the spec through StatementBinder when it has columns and a table. The ColumnCheck is built
 * before the try, so only binding exceptions reach the shared error list; a failure while building
 * the check escapes.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class StatementRule : RuleBase
	{
		private IList<Exception> errors;
		public StatementRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Statement, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			ColumnCheck check = new ColumnCheck(spec);
			try
			{
				new StatementBinder().Bind(check);
			}
			catch (Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
