/*
 * Builds the same four-stage chain as FirstKindRule, but the first-built EyE is tagged Enn.bfw. It
 * applies only when ExpressionKindVisitor finds an EIV expression. A failed check is recorded, and
 * flags set before the failure still decide.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class SecondKindRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SecondKindRule(cyb context, IList<Exception> errors)
		:base(Enn.bfw, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElE stage = new EyE(Enn.bfw, null, errors);
			stage = new Emc(stage, errors);
			stage = new EmE(stage, errors);
			stage = new EyP(stage, errors);
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			ExpressionKindVisitor visitor = new ExpressionKindVisitor();
			try
			{
				statement.vn(visitor);
			}
			catch (Exception exception)
			{
				errors.Add(exception);
			}
			return visitor.HasSecondKind();
		}
	}
}
