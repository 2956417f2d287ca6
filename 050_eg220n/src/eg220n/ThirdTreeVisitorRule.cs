/*
 * Applies an Elu visitor, through JJ, to an ERD wrapper of an ERR statement that passes
 * IsQueryWithSource. Any exception is added to the errors list, so the following rules still run.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class ThirdTreeVisitorRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ThirdTreeVisitorRule(cyb context, IList<Exception> errors)
		:base(Enn.bfo, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			try
			{
				(new Elu()).JJ(new ERD(statement));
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
