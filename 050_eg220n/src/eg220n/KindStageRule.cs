/*
 * Runs an EVK stage whose third argument is EnK.bkd when this rule's kind is Enn.bge and EnK.bkf
 * otherwise, so both kinds share this class. D receives the statement uncast.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class KindStageRule : NormalizationRule
	{
		private IList<Exception> errors;

		public KindStageRule(cyb context, IList<Exception> errors, Enn kind)
		:base(kind, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			EVK stage = new EVK(null, errors, (Kind == Enn.bge ? EnK.bkd : EnK.bkf));
			stage.D(statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
