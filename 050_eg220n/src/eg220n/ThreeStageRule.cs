/*
 * Builds Emc, wraps it in EmE and then in EyP, and calls D on the EyP with the ERR statement. This
 * is the FirstKindRule chain without its EyE stage, and exceptions from D are not caught.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class ThreeStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ThreeStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bfd, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElE stage = new Emc(null, errors);
			stage = new EmE(stage, errors);
			stage = new EyP(stage, errors);
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
