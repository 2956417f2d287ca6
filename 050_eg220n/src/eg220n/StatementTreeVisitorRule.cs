/*
 * Applies an EVw visitor to an ERD wrapper of the statement and records any exception. It accepts
 * every ERR or EqP with no Xz() or XG() check, so its filter is wider than IsQueryWithSource.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class StatementTreeVisitorRule : NormalizationRule
	{
		private IList<Exception> errors;

		public StatementTreeVisitorRule(cyb context, IList<Exception> errors)
		:base(Enn.bfl, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			try
			{
				(new EVw()).JJ(new ERD(statement));
			}
			catch (Exception exception)
			{
				errors.Add(exception);
			}
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return (statement is ERR ? true : statement is EqP);
		}
	}
}
