/*
 * Applies an Eln visitor to an ERD wrapper of an ERR statement that passes IsQueryWithSource. The
 * wrapper is built before the try, so only the visitor's creation and run are guarded.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class SecondTreeVisitorRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SecondTreeVisitorRule(cyb context, IList<Exception> errors)
		:base(Enn.bfg, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ERD tree = new ERD(statement);
			try
			{
				(new Eln()).JJ(tree);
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
