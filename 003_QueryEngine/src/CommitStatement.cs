/*
 * Represents a COMMIT statement with no further clauses. The parsing constructor calls D with
 * COMMIT and then requires the token from y() to be empty, throwing a QueryException that quotes
 * any extra token. Visiting does nothing, and Clone copies only base state.
 */
using System;

namespace QueryEngine
{
	internal class CommitStatement : ISqlExpression
	{
		public CommitStatement(IQueryTranslator translator) : base(translator)
		{
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public CommitStatement(AggregateFormatter tokens, IQueryTranslator translator) : base(translator)
		{
			tokens.D("COMMIT");
			SqlToken token = tokens.y();
			bool ended = token.IsEmpty();
			if (!ended)
			{
				string text = "QueryException";
				string message = "Unexpected token encountered: [{0}].";
				object[] args = new object[1];
				args[0] = token.Text;
				Exception ex = ErrorFactory2.I(text, message, args);
				throw ex;
			}
		}

		public override object Clone()
		{
			CommitStatement copy = new CommitStatement(null);
			copy.CopyFrom(this);
			CommitStatement result = copy;
			return result;
		}

		protected override void CopyFrom(ISqlExpression source)
		{
			base.CopyFrom(source);
		}
	}
}
