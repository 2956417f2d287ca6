/*
 * Runs a single Elq stage, built with null and the errors list, on an ERR statement that passes
 * IsQueryWithSource. ModeRule also wraps Elq inside Elm for three of its kinds.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class SeventhStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SeventhStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bfv, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			(new Elq(null, errors)).D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
