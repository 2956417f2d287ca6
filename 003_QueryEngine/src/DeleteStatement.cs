/*
 * Represents DELETE FROM a table, filtered either by an EXISTS subquery or by a condition. The
 * parsing constructor reads the qualified table name and then checks whether WHERE EXISTS follows.
 * If it does, the subquery is parsed; otherwise the position saved from k() is passed to Z and a
 * condition is parsed from there. Conditions can also be set or appended later, and Clone
 * deep-copies both filters.
 */
using System;

namespace QueryEngine
{
	internal class DeleteStatement : ISqlExpression
	{
		private IQueryTarget subquery;
		private Condition condition;

		public override void Accept(IVisitor visitor)
		{
		}

		public override Condition GetCondition()
		{
			Condition value = this.condition;
			return value;
		}

		public override void SetCondition(Condition value)
		{
			this.condition = value;
		}

		/// <summary>
		/// Each appended condition is ANDed onto the existing one, nesting to the left: adding a,
		/// then b, then c gives ((a AND b) AND c).
		/// </summary>
		public override void AddCondition(Condition value)
		{
			bool flag = this.condition == null;
			if (flag)
			{
				this.condition = value;
			}
			else
			{
				this.condition = new LogicalCondition(this.condition, LogicalOperator.And, value);
			}
		}

		public DeleteStatement(IQueryTranslator translator) : base(translator)
		{
		}

		public DeleteStatement(AggregateFormatter tokens, IQueryTranslator translator) : base(translator)
		{
			tokens.D("DELETE");
			ParseTable(tokens);
			int position = tokens.k();
			// If the first token is not WHERE, short-circuiting skips the second y() call. Either
			// way, the non-EXISTS path returns to the saved position before parsing.
			bool flag = !tokens.y().Equals("WHERE") || !tokens.y().Equals("EXISTS");
			if (!flag)
			{
				subquery = ParameterKind.D(tokens, translator);
			}
			else
			{
				tokens.Z(position);
				condition = ParameterKind.a(tokens, this);
				ParameterKind.q(this, tokens);
			}
		}

		public override object Clone()
		{
			DeleteStatement copy = new DeleteStatement(null);
			copy.CopyFrom(this);
			DeleteStatement result = copy;
			return result;
		}

		protected override void CopyFrom(ISqlExpression source)
		{
			base.CopyFrom(source);
			DeleteStatement other = (DeleteStatement)source;
			subquery = ((other.subquery == null) ? null : ((IQueryTarget)other.subquery.QN()));
			condition = ((other.condition == null) ? null : ((Condition)other.condition.Clone()));
		}

		/// <summary>
		/// ParameterKind.B supplies three name parts. Index 2 is the table name, and an Hs result
		/// of true on it throws the premature-end error; indexes 0 and 1 go to TableReference2
		/// ahead of it.
		/// </summary>
		private void ParseTable(AggregateFormatter tokens)
		{
			tokens.E("FROM");
			string[] parts = ParameterKind.B(tokens);
			bool flag = !MetadataHelper.Hs(parts[2]);
			if (!flag)
			{
				string text = "Expected table name but statement ended prematurely.";
				throw tokens.Di(ErrorFactory2.v(text, new object[0]));
			}
			bmu = parts[2];
			bmv = new TableReference2(parts[0], parts[1], bmu, bmu);
		}

		public IQueryTarget GetWhere()
		{
			IQueryTarget value = subquery;
			return value;
		}
	}
}
