/*
 * Parses a stored procedure call: a qualified procedure name followed by an optional list of name
 * = value assignments. The name is stored in the inherited bmu and bmv fields. Each parameter
 * becomes a CommandType entry whose value comes from ParameterKind.U. GetAssignments returns the
 * parsed list, or the base result when no list was built.
 */
using System;

namespace QueryEngine
{
	internal class ExecuteStatement : ISqlExpression
	{
		private ExpressionList<NamedExpression> assignments;

		public ExecuteStatement(AggregateFormatter tokens, IQueryTranslator translator) : base(translator)
		{
			tokens.y();
			ParseProcedureName(tokens);
			ParseParameters(tokens);
		}

		private ExecuteStatement(IQueryTranslator translator) : base(translator)
		{
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public override ExpressionList<NamedExpression> GetAssignments()
		{
			ExpressionList<NamedExpression> result;
			bool flag = assignments != null;
			if (flag)
			{
				result = assignments;
			}
			else
			{
				result = base.GetAssignments();
			}
			return result;
		}

		public override object Clone()
		{
			ExecuteStatement copy = new ExecuteStatement(null);
			copy.CopyFrom(this);
			ExecuteStatement result = copy;
			return result;
		}

		protected override void CopyFrom(ISqlExpression source)
		{
			base.CopyFrom(source);
			ExecuteStatement other = (ExecuteStatement)source;
			assignments = ((other.assignments == null) ? null : ((ExpressionList<NamedExpression>)other.assignments.QN()));
		}

		/// <summary>
		/// Accepts the name when parts[2] is neither null nor empty, passing parts 0 and 1 as
		/// qualifiers to TableReference2; otherwise it throws the premature-end error.
		/// </summary>
		private void ParseProcedureName(AggregateFormatter tokens)
		{
			string[] parts = ParameterKind.B(tokens);
			bool flag = parts[2] != null && 0 != parts[2].Length;
			if (!flag)
			{
				string text = "Expected stored procedure name but statement ended prematurely.";
				throw tokens.Di(ErrorFactory2.v(text, new object[0]));
			}
			bmu = parts[2];
			bmv = new TableReference2(parts[0], parts[1], bmu, bmu);
		}

		/// <summary>
		/// No list is built when Td() is false or the token from I() is empty. Otherwise each name
		/// = value pair becomes one entry, in order. The loop stops at the first pair not followed
		/// by a comma, so "a = 1, b = 2" yields two entries.
		/// </summary>
		private void ParseParameters(AggregateFormatter tokens)
		{
			bool flag = !tokens.Td();
			if (flag)
			{
				return;
			}
			flag = tokens.I().IsEmpty();
			if (flag)
			{
				tokens.y();
			}
			else
			{
				assignments = new ExpressionList<NamedExpression>();
				bool more = true;
				while (more)
				{
					string name = tokens.y().Text;
					tokens.E("=");
					CommandType item = new CommandType(name, ParameterKind.U(tokens, this));
					this.assignments.Add(item);
					SqlToken token = tokens.I();
					flag = !token.Equals(",");
					if (!flag)
					{
						tokens.y();
						continue;
					}
					break;
				}
			}
		}
	}
}
