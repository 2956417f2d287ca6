/*
 * Parses and holds an INSERT statement in one of three forms: DEFAULT VALUES, a column list with a
 * VALUES row, or a column list fed by a SELECT. The constructor runs these steps in order: target
 * table, optional DEFAULT VALUES, column list, then either the SELECT or the VALUES row.
 * ParseValues replaces each column entry with a CommandType that carries its value expression, so
 * after parsing the list holds name-and-value pairs. A constraint can be set outright or built up
 * with AddConstraint, and CopyFrom deep-clones the query, the columns and the constraint.
 */
using System;
namespace QueryEngine
{
    // Represents an INSERT Statement.
    internal class InsertStatement : ISqlExpression
    {
        // The source query of an INSERT-SELECT statement.
        private IQueryTarget selectQuery;

        // The column list and corresponding values.
        private ExpressionList<NamedExpression> columns;

        private Condition constraint;

        // Used to indicate the keyword for this command
        protected string keyword = "INSERT";

        // Denotes if DEFAULT VALUES was specified in the statement.
        private bool usesDefaults = false;

        public InsertStatement(IQueryTranslator b) : base(b)
        {
        }

        public override void Accept(IVisitor b)
        {
        }

        public override ExpressionList<NamedExpression> GetColumns()
        {
            ExpressionList<NamedExpression> b;
            // Falls back to the base implementation until a column list has been parsed or set.
            if (columns != null)
            {
                b = this.columns;
            }
            else
            {
                b = base.GetColumns();
            }
            return b;
        }

        public override void SetColumns(ExpressionList<NamedExpression> b)
        {
            this.columns = b;
        }

        public string GetKeyword()
        {
            return keyword;
        }

        public InsertStatement(AggregateFormatter b, IQueryTranslator c) : base(c)
        {
            b.y();
            ParseInto(b);

            // DEFAULT VALUES and a column list exclude each other: the list is parsed only when
            // the DEFAULT branch did not match.
            if (!ParseDefaultValues(b))
            {
                ParseColumnList(b);
            }
            SqlToken d = b.I();
            if (d.Equals("SELECT"))
            {
                selectQuery = ParameterKind.D(b, c);
                // The SELECT must produce exactly as many columns as were listed; for example,
                // INSERT INTO t (a, b) SELECT x FROM s fails here.
                if (selectQuery.GetColumns().GetCount() != columns.GetCount())
                {
                    throw b.Di(ErrorFactory2.v("SQL column count does not match.", new object[0]));
                }
                for (int e = 0; e < columns.GetCount(); e++)
                {
                    // Checked position by position: "*" in the insert list, or in the SELECT
                    // columns at the same index, is rejected.
                    if (columns.ItemAt(e).Name().Equals("*") || selectQuery.GetColumns().ItemAt(e).Name().Equals("*"))
                    {
                        throw ErrorFactory2.I("QueryException", "Column name '*' cannot be used for INSERT-SELECT query.", new object[0]);
                    }
                }
            }
            else
            {
                // With DEFAULT VALUES nothing more is parsed; otherwise a VALUES row must follow.
                if (!this.UsesDefaults())
                {
                    ParseValues(b);
                    ParameterKind.q(this, b);
                }
            }
        }

        public override Condition GetConstraint()
        {
            Condition b = constraint;
            return b;
        }

        public override void SetConstraint(Condition b)
        {
            constraint = b;
        }

        public override void AddConstraint(Condition b)
        {
            if (constraint == null)
            {
                constraint = b;
            }
            else
            {
                // A later constraint is joined to the existing one with AND. Adding c1 then c2
                // gives (c1 AND c2), and a third nests as ((c1 AND c2) AND c3).
                constraint = new LogicalCondition(constraint, LogicalOperator.And, b);
            }
        }

        public override object Clone()
        {
            InsertStatement b = new InsertStatement(null);
            b.CopyFrom(this);
            return b;
        }

        protected override void CopyFrom(ISqlExpression b)
        {
            base.CopyFrom(b);
            InsertStatement c = (InsertStatement)b;
            keyword = c.keyword;
            selectQuery = (c.selectQuery == null ? null : (IQueryTarget)c.selectQuery.Clone());
            columns = (c.columns == null ? null : (ExpressionList<NamedExpression>)c.columns.Clone());
            usesDefaults = c.usesDefaults;
            constraint = (c.constraint == null ? null : (Condition)c.constraint.Clone());
        }

        private void ParseInto(AggregateFormatter b)
        {
            b.E("INTO");
            string[] c = ParameterKind.B(b);
            // The returned array holds the table name at index 2, and indexes 0 and 1 become the
            // first two parts of the table reference. Parsing fails when MetadataHelper.Hs is true
            // for the name.
            if (MetadataHelper.Hs(c[2]))
            {
                throw b.Di(ErrorFactory2.v("Expected table name but statement ended prematurely.", new object[0]));
            }
            tableName = c[2];
            table = new TableReference2(c[0], c[1], tableName, tableName);
        }

        private bool ParseDefaultValues(AggregateFormatter b)
        {
            SqlToken c = b.I();
            bool result;
            if (c.Equals("DEFAULT"))
            {
                b.y();
                b.D("VALUES");
                this.usesDefaults = true;
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        private void ParseColumnList(AggregateFormatter b)
        {
            // The opening parenthesis is required; the error message shows what T returns at that
            // point.
            if (!b.y().Equals("("))
            {
                throw b.Di(ErrorFactory2.v("Expected '('. Found: {0}", new object[] {
                    b.T()
                }));
            }
            columns = ParameterKind.y(b, this);
            b.E(")");
        }

        private void ParseValues(AggregateFormatter b)
        {
            if (!b.y().Equals("VALUES"))
            {
                throw b.Di(ErrorFactory2.v("Expected 'VALUES'. Found: {0}", new object[] {
                    b.T()
                }));
            }
            if (!b.y().Equals("("))
            {
                throw b.Di(ErrorFactory2.v("Expected '('. Found: {0}", new object[] {
                    b.T()
                }));
            }
            // c counts the values read so far, and it is also the index of the column each new
            // value is paired with.
            int c = 0;
            while (true)
            {
                SqlExpression d = ParameterKind.U(b, this);
                if (d == null)
                {
                    throw b.Di(ErrorFactory2.v("Expected value but statement ended prematurely.", new object[0]));
                }
                // A value past the last listed column is rejected before any pairing happens.
                if (c >= columns.GetCount())
                {
                    throw b.Di(ErrorFactory2.v("VALUE clause has more values than the column list.", new object[0]));
                }
                // Each listed column is replaced by a new CommandType built from its name and the
                // parsed value, so from here on the list entry carries the value.
                var e = (CommandType)columns.ItemAt(c);
                e = new CommandType(e.Name(), d);
                columns.SetItemAt(c, e);
                c++;
                // A comma means another value follows; any other token ends the row.
                if (!b.I().Equals(","))
                {
                    break;
                }
                b.y();
            }
            b.E(SqlToken.CloseParen.Text);
            // Fewer values than listed columns are rejected as well. For example, with (a, b, c)
            // and VALUES (1, 2), c ends at 2, which is less than 3, so parsing fails.
            if (c < columns.GetCount())
            {
                throw b.Di(ErrorFactory2.v("VALUE clause has more values than the column list.", new object[0]));
            }
        }

        public IQueryTarget GetSpecs()
        {
            return selectQuery;
        }

        public bool UsesDefaults()
        {
            return usesDefaults;
        }
    }
}
