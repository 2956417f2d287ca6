using System;
using System.Collections.Generic;

namespace eg220n
{
	/// <summary>
	/// Runs Elb with an Ela stage wrapped inside it.
	/// </summary>
	internal sealed class NestedStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public NestedStageRule(cyb context, IList<Exception> errors)
		:base(Enn.bgd, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			Elb stage = new Elb(new Ela(null, errors), errors);
			stage.D(statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
