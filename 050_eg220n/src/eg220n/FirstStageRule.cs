/*
 * Runs an Eyf stage, built with null and the shared errors list, on an ERR statement that passes
 * IsQueryWithSource. Exceptions from D are not caught here.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class FirstStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public FirstStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bfj, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElE stage = new Eyf(null, errors);
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
