/*
 * Operand that wraps a function term and writes it as SQL through the default dialect. Transform
 * casts its content to AggregateTerm, puts it in a one-item list and appends the dialect's
 * formatted list to the builder. IsLocked always reports true, and copies go through the protected
 * copy constructor.
 */
using System.Data.Common;
using System.Linq;


namespace QueryEngine
{
	internal class QueryNode : ColumnOperand, ColumnReference2, ExpressionNode2, IExpression, IObjectCollection, IValueNode
	{
		public QueryNode(AggregateTerm function, IExpression owner, TableInfo table) : base((Expression)function, owner, table)
		{
		}

		protected QueryNode(QueryNode other) : base((ColumnReference2)other)
		{
		}

		protected override OperandBase CreateCopy()
		{
			OperandBase copy = new QueryNode(this);
			return copy;
		}

		public override SqlBuilder Transform(SqlBuilder builder)
		{
			SqlDialect dialect = SqlDialect.GetDefault();
			NodeList<Expression> terms = new NodeList<Expression>();

			terms.Add((AggregateTerm)this.GetContent());
			SqlBuilder result = builder.Append(dialect.FormatList(terms));
			return result;
		}

		public override bool IsLocked()
		{
			bool locked = true;
			return locked;
		}
	}
}
