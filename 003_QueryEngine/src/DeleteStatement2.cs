/*
 * Parses a DELETE statement from the formatter in a fixed order: the FROM step, then the table
 * name, then an optional WHERE condition. The table name sets the inherited tableName and table
 * fields. The condition is kept for GetConstraint, and cloning deep-copies it.
 */
using System;
namespace QueryEngine
{
    // Represents a DELETE Statement
    internal class DeleteStatement2 : ISqlExpression
    {
        // The optional WHERE Clause
        private Condition condition;
        public override void Accept(IVisitor b)
        {
        }

        public override Condition GetConstraint()
        {
            Condition b = condition;
            return b;
        }

        public DeleteStatement2(AggregateFormatter b, IQueryTranslator c) : base(c)
        {
            b.y();
            b.E("FROM");
            ParseTableName(b);
            ParseWhere(b);
        }

        private DeleteStatement2(IQueryTranslator b) : base(b)
        {
        }

        public override object Clone()
        {
            DeleteStatement2 b = new DeleteStatement2(null);
            b.CopyFrom(this);
            return b;
        }

        protected override void CopyFrom(ISqlExpression b)
        {
            base.CopyFrom(b);
            DeleteStatement2 c = (DeleteStatement2)b;
            condition = (c.condition == null ? null : (Condition)c.condition.Clone());
        }

        private void ParseWhere(AggregateFormatter b)
        {
            SqlToken c = b.I();
            // Without a WHERE token the condition stays null, and GetConstraint returns null.
            if (c.Equals("WHERE"))
            {
                condition = ParameterKind.a(b, this);
            }
        }

        private void ParseTableName(AggregateFormatter b)
        {
            SqlToken c = b.I();
            // An empty token or WHERE in the table position is rejected with a parse error; for
            // example, "DELETE FROM WHERE x=1" fails here.
            if (c.IsEmpty())
            {
                throw b.Di(ErrorFactory2.v("Expected table name but statement ended prematurely.", new object[0]));
            }
            if (c.Equals("WHERE"))
            {
                throw b.Di(ErrorFactory2.v("Expected table name before WHERE keyword.", new object[0]));
            }
            tableName = c.Text;
            table = new TableReference2(tableName);
            b.y();
        }
    }
}
