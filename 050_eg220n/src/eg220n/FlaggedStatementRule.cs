/*
 * Applies when ExpressionKindVisitor finds an ERR with O() true. It then builds Elo, wraps it in
 * ElI and then in an EmE created with true, and calls D on the outermost. Traversal errors during
 * the check are recorded, not rethrown.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class FlaggedStatementRule : NormalizationRule
	{
		private IList<Exception> errors;

		public FlaggedStatementRule(cyb context, IList<Exception> errors)
		:base(Enn.bfs, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElE stage = new Elo(null, errors);
			stage = new ElI(stage, errors);
			stage = new EmE(stage, errors, true);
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
			return visitor.HasFlaggedStatement();
		}
	}
}
