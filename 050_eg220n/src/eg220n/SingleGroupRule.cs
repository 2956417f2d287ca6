/*
 * Runs an ElZ stage on statements that pass IsQueryWithSource and whose Ph() is not null with M()
 * equal to 1. A null Ph() or any other count leaves the statement alone.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class SingleGroupRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SingleGroupRule(cyb context, IList<Exception> errors)
		:base(Enn.bci, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			(new ElZ(null, errors)).D(statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return (!NormalizationRule.IsQueryWithSource(statement) || ((ERR)statement).Ph() == null ? false : ((ERR)statement).Ph().M() == 1);
		}
	}
}
