/*
 * Applies an EyT visitor, through JJ, to an ERD wrapper around an ERR statement that passes
 * IsQueryWithSource. Any exception is added to the errors list rather than rethrown.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class FifthTreeVisitorRule : NormalizationRule
	{
		private IList<Exception> errors;

		public FifthTreeVisitorRule(cyb context, IList<Exception> errors)
		:base(Enn.bga, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			try
			{
				(new EyT()).JJ(new ERD(statement));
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
