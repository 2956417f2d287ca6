/*
 * Runs an EVE stage, built with null and the shared errors list, on an ERR statement that passes
 * IsQueryWithSource. Nothing here catches, so an exception from D leaves Run.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class ThirdStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ThirdStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bfn, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			EVE stage = new EVE(null, errors);
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
