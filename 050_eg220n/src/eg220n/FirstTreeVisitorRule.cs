/*
 * Applies an EmK visitor to an ERD wrapper of an ERR statement that passes IsQueryWithSource. The
 * wrapper is built before the try, so an exception from the ERD constructor is not caught.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class FirstTreeVisitorRule : NormalizationRule
	{
		private IList<Exception> errors;

		public FirstTreeVisitorRule(cyb context, IList<Exception> errors)
		:base(Enn.bff, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ERD tree = new ERD(statement);
			try
			{
				(new EmK()).JJ(tree);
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
