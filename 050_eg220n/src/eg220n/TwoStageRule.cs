/*
 * Builds an EmE with a true flag, wraps it in EyP, and calls D on the result for ERR statements
 * that pass IsQueryWithSource. Exceptions from D leave Run uncaught.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class TwoStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public TwoStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bgc, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElE stage = new EmE((ElE)null, errors, true);
			stage = new EyP(stage, errors);
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
