/*
 * Parses a MERGE-style statement from a token stream into a target table, a source table, an ON
 * predicate and an ordered list of WHEN actions. The constructor walks the clauses in a fixed
 * order: INTO target, USING source, ON condition, then WHEN clauses until the stream yields an
 * empty token. Alias lookups check the source and target before deferring to the base class.
 * Visiting covers the source table, the condition and the columns of update and insert actions.
 * Cloning rebuilds every action with a cloned column list.
 */
using System;

namespace DataProvider
{
    public class MergeStatement : ColumnSchemaRow
    {
        private QualifiedName sourceTable;
        private Predicate onCondition;
        /// <summary>
        /// The list starts empty. Parsing and CopyFrom append to it, while SetWhenClauses replaces
        /// the whole list.
        /// </summary>
        private ItemList2<MergeAction> whenClauses = new ItemList2<MergeAction>();

        public MergeStatement(SqlDialect environment)
            : base(environment)
        {
        }

        public MergeStatement(TokenStream tokens, SqlDialect environment)
            : base(environment)
        {
            if (tokens.HasMoreTokens())
            {
                // The statement is rejected as empty when HasMoreTokens reports true right at the
                // start.
                throw tokens.CreateError(ErrorFormatter.Format("Empty statement.", new object[] { tokens.HasMoreTokens() }));
            }
            // The leading token is skipped without checking its text, and INTO must follow it.
            tokens.NextToken();
            tokens.Require("INTO");
            QualifiedName target = NameRules.ParseTableName(tokens, dialect);
            // Sets the tableName and table members, which are not declared in this class.
            // ReadAlias falls back to the table name, so 'INTO t' without AS gets the alias 't'.
            tableName = target.GetName();
            table = QualifiedName.BeginWithParts(target.GetCatalog(), target.GetSchema(), target.GetName()).WithAlias(ReadAlias(tokens, target.GetName()))
                .Build();
            // An empty table name means the name parse produced nothing usable.
            if (StringUtil.IsNullOrEmpty(table.GetName()))
            {
                throw tokens.CreateError(ErrorFormatter.Format("Expected table name but statement ended prematurely.", new object[0]));
            }
            tokens.Require("USING");
            QualifiedName source = NameRules.ParseTableName(tokens, dialect);
            sourceTable = QualifiedName.BeginWithParts(source.GetCatalog(), source.GetSchema(), source.GetName()).WithAlias(ReadAlias(tokens, source.GetName()))
                .Build();
            if (StringUtil.IsNullOrEmpty(sourceTable.GetName()))
            {
                throw tokens.CreateError(ErrorFormatter.Format("Expected table name but statement ended prematurely.", new object[0]));
            }
            tokens.Require("ON");
            // The ON condition is always stored as a Predicate; see ParseCondition.
            onCondition = ParseCondition(tokens, this);
            ParseWhenClauses(tokens);
        }

        public void SetWhenClauses(ItemList2<MergeAction> clauses)
        {
            whenClauses = clauses;
        }

        public QualifiedName GetSourceTable()
        {
            return sourceTable;
        }

        public Predicate GetOnCondition()
        {
            return onCondition;
        }

        public ItemList2<MergeAction> GetWhenClauses()
        {
            return whenClauses;
        }

        public override void Accept(IVisitor visitor)
        {
            // The target table is not visited here, and a delete action has no columns to visit.
            sourceTable.Accept(visitor);
            onCondition.Accept(visitor);
            foreach (MergeAction action in whenClauses)
            {
                ItemList2<SqlNode> columns = null;
                if (action is UpdateAction)
                {
                    columns = ((UpdateAction)action).GetActionColumns();
                }
                else if (action is InsertAction)
                {
                    columns = ((InsertAction)action).GetColumns();
                }
                if (columns != null)
                {
                    foreach (SqlNode column in columns)
                    {
                        column.Accept(visitor);
                    }
                }
            }
        }

        public override object Clone()
        {
            MergeStatement copy = new MergeStatement((SqlDialect)null);
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(ColumnSchemaRow other)
        {
            base.CopyFrom(other);
            MergeStatement source = (MergeStatement)other;
            // The source table and condition are duplicated through Clone2 and Clone rather than
            // assigned directly.
            sourceTable = (QualifiedName)source.sourceTable.Clone2();
            onCondition = (Predicate)source.onCondition.Clone();
            // Each action is rebuilt from its kind with a cloned column list and appended to the
            // copy's list. For a copy made by Clone, that list starts empty from the field
            // initializer.
            foreach (MergeAction action in source.whenClauses)
            {
                MergeAction copy = null;
                if (action.GetKind() == MergeActionKind.Update)
                {
                    ItemList2<SqlNode> updateColumns = ((UpdateAction)action).GetActionColumns();
                    copy = new UpdateAction((ItemList2<SqlNode>)updateColumns.Clone2());
                }
                else if (action.GetKind() == MergeActionKind.Insert)
                {
                    ItemList2<SqlNode> insertColumns = ((InsertAction)action).GetColumns();
                    copy = new InsertAction((ItemList2<SqlNode>)insertColumns.Clone2());
                }
                else if (action.GetKind() == MergeActionKind.Delete)
                {
                    copy = new DeleteAction();
                }
                whenClauses.Add(copy);
            }
        }

        /// <summary>
        /// Matching is case-insensitive, and aliases win over names, with the source checked before
        /// the target at each step. For 'INTO t AS x USING s', looking up 't' misses both aliases
        /// ('x' for the target and 's' for the source by default). It then misses the source name
        /// 's' and returns the target by its name.
        /// </summary>
        public override QualifiedName ResolveTableAlias(string alias)
        {
            QualifiedName source = GetSourceTable();
            QualifiedName target = GetTable();
            QualifiedName result;
            if (StringUtil.EqualsIgnoreCase(source.GetAlias(), alias))
            {
                result = source;
            }
            else if (StringUtil.EqualsIgnoreCase(target.GetAlias(), alias))
            {
                result = target;
            }
            else if (StringUtil.EqualsIgnoreCase(source.GetName(), alias))
            {
                result = source;
            }
            else if (StringUtil.EqualsIgnoreCase(target.GetName(), alias))
            {
                result = target;
            }
            else
            {
                result = base.ResolveTableAlias(alias);
            }
            return result;
        }

        private void ParseWhenClauses(TokenStream tokens)
        {
            // Loops until the next token is empty. Each pass must start a WHEN MATCHED or WHEN NOT
            // MATCHED clause, or the parse fails with the stream count in the message.
            while (!tokens.PeekToken().IsEmpty())
            {
                // The lookahead helpers restore the position, so the keywords are consumed here:
                // three tokens for WHEN MATCHED THEN.
                if (IsWhenMatched(tokens))
                {
                    tokens.NextToken();
                    tokens.NextToken();
                    tokens.NextToken();
                    // Only DELETE, or UPDATE followed by SET, may follow WHEN MATCHED THEN.
                    Token action = tokens.NextToken();
                    if (action.MatchesText("DELETE"))
                    {
                        whenClauses.Add(new DeleteAction());
                    }
                    else if (action.MatchesText("UPDATE"))
                    {
                        tokens.Require("SET");
                        ItemList2<SqlNode> assignments = ParseAssignments(tokens, this);
                        whenClauses.Add(new UpdateAction(assignments));
                    }
                    else
                    {
                        throw tokens.CreateError(ErrorFormatter.Format("Syntax error near [{0}]", new object[] { tokens.GetCount() }));
                    }
                }
                else if (IsWhenNotMatched(tokens))
                {
                    // Four tokens are skipped for WHEN NOT MATCHED THEN. The INSERT (columns)
                    // VALUES (values) shape is then required token by token.
                    tokens.NextToken();
                    tokens.NextToken();
                    tokens.NextToken();
                    tokens.NextToken();
                    tokens.Require("INSERT");
                    tokens.Require("(");
                    ItemList2<SqlNode> columns = NameRules.ParseColumnList(tokens, this);
                    tokens.Require(")");
                    tokens.Require("VALUES");
                    tokens.Require("(");
                    // ParseValues writes each value into the matching entry of columns, so the
                    // InsertAction receives columns that already carry their values.
                    ParseValues(tokens, columns, this);
                    tokens.Require(")");
                    whenClauses.Add(new InsertAction(columns));
                }
                else
                {
                    throw tokens.CreateError(ErrorFormatter.Format("Syntax error near [{0}]", new object[] { tokens.GetCount() }));
                }
            }
        }

        /// <summary>
        /// An alias is recognised only after AS. Without AS, the default (the table name) is
        /// returned and no token is consumed.
        /// </summary>
        private static string ReadAlias(TokenStream tokens, string defaultAlias)
        {
            string alias;
            if (tokens.PeekToken().MatchesText("AS"))
            {
                tokens.NextToken();
                alias = tokens.NextToken()
                    .Text;
            }
            else
            {
                alias = defaultAlias;
            }
            return alias;
        }

        private static Predicate ParseCondition(TokenStream tokens, ColumnSchemaRow owner)
        {
            Expression condition = NameRules.ParseExpression(tokens, owner);
            // A boolean literal that evaluates to false becomes an AlwaysFalse comparison with no
            // operands.
            if (condition is ValueExpression && condition.Evaluate().GetKind() == LiteralKind.Boolean)
            {
                if (!condition.Evaluate().ToBool(true))
                {
                    condition = new ComparePredicate((Expression)null, ComparisonKind.AlwaysFalse, (Expression)null);
                }
            }
            // Anything that is still not a Predicate is wrapped as a PredictTrue comparison
            // against the true value, and that comparison is what the method returns.
            if (!(condition is Predicate))
            {
                condition = new ComparePredicate(condition, ComparisonKind.PredictTrue, "PREDICT TRUE", new ValueExpression(SqlValue.GetTrueValue()));
            }
            return (Predicate)condition;
        }

        /// <summary>
        /// Each assignment, such as 'a = 1', is parsed as a general expression. It must come back
        /// as an Equal ComparePredicate with a column on the left, and is then rebuilt as a
        /// ColumnExpression carrying the right side as its value. A comma continues the list; any
        /// other token ends it.
        /// </summary>
        private static ItemList2<SqlNode> ParseAssignments(TokenStream tokens, ColumnSchemaRow owner)
        {
            ItemList2<SqlNode> assignments = new ItemList2<SqlNode>();
            while (true)
            {
                // The token is peeked before parsing so the error message can show where the bad
                // assignment began.
                Token token = tokens.PeekToken();
                Expression expression = NameRules.ParseExpression(tokens, owner);
                if (!(expression is ComparePredicate && ((ComparePredicate)expression).GetLeft() is ColumnExpression))
                {
                    throw tokens.CreateError(ErrorFormatter.Format("Expected a column name or ','. Found '{0}' instead.", new object[] { token.Text }));
                }
                ComparePredicate comparison = (ComparePredicate)expression;
                if (comparison.GetComparison() != ComparisonKind.Equal)
                {
                    throw tokens.CreateError(ErrorFormatter.Format("Expected '=' but found '{0}'.", new object[] { comparison.GetOperatorText() }));
                }
                ColumnExpression column = (ColumnExpression)comparison.GetLeft();
                Expression value = comparison.GetRight();
                assignments.Add(new ColumnExpression(column.GetTableName(), column.GetName(), value));
                if (!tokens.PeekToken().MatchesText(","))
                {
                    break;
                }
                tokens.NextToken();
            }
            return assignments;
        }

        /// <summary>
        /// Values are matched to columns by position and replace each column entry in place. With
        /// columns (a, b) and VALUES (1, 2, 3), a gets 1 and b gets 2, and the third value finds
        /// index 2 &gt;= 2 and throws. Fewer values than columns leave the remaining entries as
        /// they were.
        /// </summary>
        private static void ParseValues(TokenStream tokens, ItemList2<SqlNode> columns, ColumnSchemaRow owner)
        {
            int index = 0;
            while (true)
            {
                if (index >= columns.GetCount())
                {
                    throw tokens.CreateError(ErrorFormatter.Format("VALUES clause does not match with columns list.", new object[0]));
                }
                Expression value = NameRules.ParseExpression(tokens, owner);
                if (value == null)
                {
                    throw tokens.CreateError(ErrorFormatter.Format("Expected value but statement ended prematurely.", new object[0]));
                }
                if (columns.GetCount() > 0)
                {
                    ColumnExpression column = (ColumnExpression)columns.GetAt(index);
                    column = new ColumnExpression(column.GetTableName(), column.GetName(), value);
                    columns.SetAt(index, column);
                }
                index++;
                if (!tokens.PeekToken().MatchesText(","))
                {
                    break;
                }
                tokens.NextToken();
            }
        }

        /// <summary>
        /// This is lookahead only: GetCount is saved as the position and restored with SetPosition
        /// whether or not the match succeeds. The &amp;&amp; chain stops reading at the first
        /// mismatch. The check is attempted only when HasMoreTokens reports false.
        /// </summary>
        private static bool IsWhenMatched(TokenStream tokens)
        {
            bool matched = false;
            if (tokens != null && !tokens.HasMoreTokens())
            {
                int position = tokens.GetCount();
                matched = tokens.NextToken().MatchesText("WHEN")
                    && tokens.NextToken().MatchesText("MATCHED")
                    && tokens.NextToken().MatchesText("THEN");
                tokens.SetPosition(position);
            }
            return matched;
        }

        /// <summary>
        /// Uses the same lookahead as IsWhenMatched for the four-token form. A WHEN MATCHED clause
        /// fails here at the second token, so the two checks never both succeed.
        /// </summary>
        private static bool IsWhenNotMatched(TokenStream tokens)
        {
            bool matched = false;
            if (tokens != null && !tokens.HasMoreTokens())
            {
                int position = tokens.GetCount();
                matched = tokens.NextToken().MatchesText("WHEN")
                    && tokens.NextToken().MatchesText("NOT")
                    && tokens.NextToken().MatchesText("MATCHED")
                    && tokens.NextToken().MatchesText("THEN");
                tokens.SetPosition(position);
            }
            return matched;
        }
    }
}
