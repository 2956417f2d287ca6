/*
 * Runs only an EyP stage, built with null and the errors list, on an ERR statement that passes
 * IsQueryWithSource. EyP is also the last-built stage of several chains.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class SingleStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SingleStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bfh, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			(new EyP(null, errors)).D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
