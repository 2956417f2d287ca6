/*
 * Runs an ElG stage, built with null and the shared errors list, on an ERR statement that passes
 * IsQueryWithSource. Nothing here catches, so an exception from D leaves Run.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class FourthStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public FourthStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bfp, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElG stage = new ElG(null, errors);
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
