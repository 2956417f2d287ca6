/*
 * Runs an EyE stage, built with this rule's own kind Enn.bfe, null and the errors list, on an ERR
 * statement that passes IsQueryWithSource. Exceptions from D are not caught.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class ExpressionStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ExpressionStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bfe, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			EyE stage = new EyE(Enn.bfe, null, errors);
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
