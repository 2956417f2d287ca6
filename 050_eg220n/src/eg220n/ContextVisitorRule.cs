/*
 * Lets an EuG visitor, built from the rule's Context, traverse a statement that passes
 * IsQueryWithSource through its vn method, and stores traversal exceptions in the errors list.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class ContextVisitorRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ContextVisitorRule(cyb context, IList<Exception> errors)
		:base(Enn.bfy, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			// The visitor is built outside the try, so an exception from the EuG constructor is
			// not caught.
			EuG visitor = new EuG(Context);
			try
			{
				statement.vn(visitor);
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
