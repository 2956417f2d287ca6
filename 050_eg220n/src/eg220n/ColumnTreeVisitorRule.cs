/*
 * Runs an EyX visitor over an ERD wrapper of the statement and adds any exception to the shared
 * errors list instead of letting it escape.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class ColumnTreeVisitorRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ColumnTreeVisitorRule(cyb context, IList<Exception> errors)
		:base(Enn.bfq, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			try
			{
				(new EyX()).JJ(new ERD(statement));
			}
			catch (Exception exception)
			{
				errors.Add(exception);
			}
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			bool flag;
			bool flag1;
			// Only the ERR type and a non-zero Xz().M() are tested here. Unlike IsQueryWithSource,
			// a null XG() does not block the rule.
			if (!(statement is ERR))
			{
				flag1 = false;
			}
			else if (statement.Xz().M() != 0)
			{
				flag = true;
				flag1 = flag;
			}
			else
			{
				flag1 = false;
			}
			return flag1;
		}
	}
}
