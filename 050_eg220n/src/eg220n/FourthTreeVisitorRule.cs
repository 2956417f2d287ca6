/*
 * Applies an Eya visitor, through JJ, to an ERD wrapper around an ERR statement that passes
 * IsQueryWithSource. Any exception is added to the errors list, so later rules still run.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class FourthTreeVisitorRule : NormalizationRule
	{
		private IList<Exception> errors;

		public FourthTreeVisitorRule(cyb context, IList<Exception> errors)
		:base(Enn.bfz, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			try
			{
				(new Eya()).JJ(new ERD(statement));
			}
			catch (Exception exception)
			{
				errors.Add(exception);
			}
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
