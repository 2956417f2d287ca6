/*
 * For statements containing an EIm expression, builds an EyE tagged Enn.bfx, wraps it in Emc, then
 * EmE, then EyP, and calls D on the outermost stage. Applicability comes from a fresh
 * ExpressionKindVisitor. If its traversal fails, the error is recorded and the flags set before
 * the failure still decide.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class FirstKindRule : NormalizationRule
	{
		private IList<Exception> errors;

		public FirstKindRule(cyb context, IList<Exception> errors)
		:base(Enn.bfx, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElE stage = new EyE(Enn.bfx, null, errors);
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
			return visitor.HasFirstKind();
		}
	}
}
