/*
 * Runs an ElD stage, built with null and the shared errors list, on an ERR statement that passes
 * IsQueryWithSource. Exceptions thrown by D are not caught here.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class SixthStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SixthStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bft, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElD stage = new ElD(null, errors);
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
