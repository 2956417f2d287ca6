/*
 * Runs an Elw stage, built with null and the shared errors list, on an ERR statement that passes
 * IsQueryWithSource. Nothing here catches, so an exception from D leaves Run.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class EighthStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public EighthStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bgb, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElE stage = new Elw(null, errors);
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
