/*
 * Parses and holds a merge statement: a target table with optional alias, a source table with
 * optional alias, an ON condition, and a sequence of WHEN MATCHED THEN UPDATE SET and WHEN NOT
 * MATCHED THEN INSERT actions. The parsing constructor walks these clauses in that order, storing
 * the target as Table and TableName, the source in its own field and each action in the actions
 * list. Accept visits the source, the condition and the column nodes of update and insert actions.
 * Clone rebuilds the statement through CopyFrom, which clones the source, the condition and each
 * action's column list.
 */
namespace DataProviderSettings
{
    public class MergeStatement : CommandBase
    {
        public MergeStatement(ServiceContext context)
            : base(context)
        {
        }
        public MergeStatement(CommandParser parser, ServiceContext context)
            : base(context)
        {
            string[] target;
            // Input that is already at its end is rejected as an empty statement.
            if (!parser.IsAtEnd())
            {
                // The leading keyword is consumed without checking, and INTO must follow it.
                parser.ReadToken();
                parser.Expect("INTO");
                // ParseQualifiedName returns three parts; the part at index 2 is used as the table
                // name, and all three are passed on to ClientInfo.
                target = SqlParser.ParseQualifiedName(parser, base.Context);
                this.TableName = target[2];
                // The alias is read right after the name and defaults to the table name, e.g.
                // 'INTO t AS x' gives alias x and 'INTO t' gives alias t.
                this.Table = new ClientInfo(target[0], target[1], target[2], MergeStatement.ParseAlias(parser, target[2]));
                if (target[2] == null || target[2].Length < 0)
                {
                    throw parser.CreateError(MessageFormatter.Format("Expected table name but statement ended prematurely.", new object[0]));
                }
                parser.Expect("USING");
                string[] sourceName = SqlParser.ParseQualifiedName(parser, base.Context);
                // The source alias defaults to the source table name.
                this.source = new ClientInfo(sourceName[0], sourceName[1], sourceName[2], MergeStatement.ParseAlias(parser, sourceName[2]));
                if (target[2] == null || target[2].Length < 0)
                {
                    throw parser.CreateError(MessageFormatter.Format("Expected table name but statement ended prematurely.", new object[0]));
                }
                parser.Expect("ON");
                // ParseCondition turns the parsed ON expression into the Expression stored here,
                // and ParseActions then reads the actions until a terminator.
                this.condition = MergeStatement.ParseCondition(parser, this);
                this.ParseActions(parser);
            }
            else
            {
                throw parser.CreateError(MessageFormatter.Format("Empty statement.", new object[]
                {
                    parser.IsAtEnd()
                }));
            }
        }
        private ClientInfo source;
        public ClientInfo GetSource()
        {
            ClientInfo result = this.source;
            return result;
        }
        private Expression condition;
        public Expression GetCondition()
        {
            Expression result = this.condition;
            return result;
        }
        private ColumnList<MergeAction> actions = new ColumnList<MergeAction>();
        public ColumnList<MergeAction> GetActions()
        {
            ColumnList<MergeAction> result = this.actions;
            return result;
        }

        /// <summary>
        /// Visits the source, then the condition, then every column node of update and insert
        /// actions in list order; actions of any other type contribute nothing.
        /// </summary>
        public override void Accept(CommandVisitor visitor)
        {
            this.source.Accept(visitor);
            this.condition.Accept(visitor);
            RowValueEnumerator<MergeAction> actionEnumerator = this.actions.Iterate();
            try
            {
                while (actionEnumerator.MoveNext())
                {
                    MergeAction action = actionEnumerator.Current;
                    ColumnList<CommandNode> columns = null;
                    if (action is MergeUpdateAction)
                    {
                        columns = ((MergeUpdateAction)action).GetSetClauses();
                    }
                    else if (action is MergeInsertAction)
                    {
                        columns = ((MergeInsertAction)action).GetInsertValues();
                    }
                    if (columns != null)
                    {
                        RowValueEnumerator<CommandNode> columnEnumerator = columns.Iterate();
                        try
                        {
                            while (columnEnumerator.MoveNext())
                            {
                                CommandNode column = columnEnumerator.Current;
                                column.Accept(visitor);
                            }
                        }
                        finally
                        {
                            // Enumerators are disposed in finally blocks, so an exception thrown
                            // by a visitor still releases them.
                            if (columnEnumerator != null)
                            {
                                columnEnumerator.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                if (actionEnumerator != null)
                {
                    actionEnumerator.Dispose();
                }
            }
        }
        public override object Clone()
        {
            MergeStatement result = new MergeStatement(null);
            result.CopyFrom(this);
            object copy = result;
            return copy;
        }
        /// <summary>
        /// Each action is rebuilt by kind with a cloned column list; an action whose kind matches
        /// none of the three cases is added as null.
        /// </summary>
        protected override void CopyFrom(CommandBase source)
        {
            base.CopyFrom(source);
            MergeStatement other = (MergeStatement)source;
            // Source and condition are dereferenced directly, so the statement being copied must
            // have both set, as the parsing constructor does.
            this.source = (ClientInfo)other.source.Clone();
            this.condition = (Expression)other.condition.Clone();
            RowValueEnumerator<MergeAction> enumerator = other.actions.Iterate();
            try
            {
                while (enumerator.MoveNext())
                {
                    MergeAction action = enumerator.Current;
                    MergeAction copy = null;
                    if (action.GetKind() == MergeActionKind.Update)
                    {
                        ColumnList<CommandNode> setClauses = ((MergeUpdateAction)action).GetSetClauses();
                        copy = new MergeUpdateAction((ColumnList<CommandNode>)setClauses.Clone());
                    }
                    else if (action.GetKind() == MergeActionKind.Insert)
                    {
                        ColumnList<CommandNode> insertValues = ((MergeInsertAction)action).GetInsertValues();
                        copy = new MergeInsertAction((ColumnList<CommandNode>)insertValues.Clone());
                    }
                    else if (action.GetKind() == MergeActionKind.NoAction)
                    {
                        copy = new MergeNoOpAction();
                    }
                    this.actions.Add(copy);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }
        /// <summary>
        /// Loops until the next token is a terminator, choosing a branch by lookahead through
        /// IsWhenMatched and IsWhenNotMatched, which restore the parser position; any other token
        /// raises a syntax error that carries the parser position.
        /// </summary>
        private void ParseActions(CommandParser parser)
        {
            while (!parser.PeekToken().IsTerminator())
            {
                if (MergeStatement.IsWhenMatched(parser))
                {
                    // The three tokens WHEN MATCHED THEN that the lookahead matched are now
                    // consumed for real, before UPDATE SET.
                    parser.ReadToken();
                    parser.ReadToken();
                    parser.ReadToken();
                    parser.Expect("UPDATE");
                    parser.Expect("SET");
                    this.actions.Add(new MergeUpdateAction(MergeStatement.ParseSetClauses(parser, this)));
                    continue;
                }
                if (MergeStatement.IsWhenNotMatched(parser))
                {
                    // The four tokens WHEN NOT MATCHED THEN are consumed here.
                    parser.ReadToken();
                    parser.ReadToken();
                    parser.ReadToken();
                    parser.ReadToken();
                    parser.Expect("INSERT");
                    parser.Expect("(");
                    // The column list is parsed first and then filled in place by
                    // ParseInsertValues, so the action ends up with columns that carry the values
                    // from the VALUES list.
                    ColumnList<CommandNode> columns = SqlParser.ParseColumnList(parser, this);
                    parser.Expect(")");
                    parser.Expect("VALUES");
                    parser.Expect("(");
                    MergeStatement.ParseInsertValues(parser, columns, this);
                    parser.Expect(")");
                    this.actions.Add(new MergeInsertAction(columns));
                    continue;
                }
                throw parser.CreateError(MessageFormatter.Format("Syntax error near [{0}]", new object[]
				{
					parser.GetPosition()
				}));
            }
        }
        /// <summary>
        /// Only an explicit AS introduces an alias; a bare identifier after the name is not taken
        /// as one.
        /// </summary>
        private static string ParseAlias(CommandParser parser, string defaultAlias)
        {
            string result;
            if (parser.PeekToken().Is("AS"))
            {
                parser.ReadToken();
                result = parser.ReadToken().Text;
            }
            else
            {
                result = defaultAlias;
            }
            return result;
        }
        private static Expression ParseCondition(CommandParser parser, CommandBase owner)
        {
            // A Boolean constant is kept only when it is true; a false constant is replaced by an
            // AlwaysFalse comparison with no operands.
            EntityLink expression = SqlParser.ParseExpression(parser, owner);
            bool isConstant = expression is ValueExpression && expression.GetValue().GetKind() == FieldKind.Boolean;
            if (isConstant)
            {
                isConstant = expression.GetValue().ToBoolean(true);
                if (!isConstant)
                {
                    expression = new global::BinaryExpression(null, ComparisonOperator.AlwaysFalse, null);
                }
            }
            else
            {
                // Any other expression that is not already an Expression is wrapped as a Predicate
                // comparison against a true constant.
                if (!(expression is Expression))
                {
                    expression = new global::BinaryExpression(expression, ComparisonOperator.Predicate, "PREDICT TRUE", new ValueExpression(ColumnMapping.CreateTrue()));
                }
            }
            Expression result = (Expression)expression;
            return result;
        }
        /// <summary>
        /// Each SET item is parsed as one full expression and must come out as an equality whose
        /// left side is a column; e.g. 'a = b + 1' yields a ColumnNode for a carrying the value b +
        /// 1.
        /// </summary>
        private static ColumnList<CommandNode> ParseSetClauses(CommandParser parser, CommandBase owner)
        {
            ColumnList<CommandNode> columns = new ColumnList<CommandNode>();
            while (true)
            {
                // The first token is peeked before parsing so the error message can show where the
                // bad item started.
                IFunctionNameSet token = parser.PeekToken();
                EntityLink expression = SqlParser.ParseExpression(parser, owner);
                if (!(expression is global::BinaryExpression) || !(((global::BinaryExpression)expression).GetLeft() is ColumnNode))
                {
                    throw parser.CreateError(MessageFormatter.Format("Expected a column name or ','. Found '{0}' instead.", new object[]
					{
						token.Text
					}));
                }
                if (((global::BinaryExpression)expression).GetOperator() != ComparisonOperator.Equal)
                {
                    throw parser.CreateError(MessageFormatter.Format("Expected '=' but found '{0}'.", new object[]
					{
						((global::BinaryExpression)expression).GetOperatorText()
					}));
                }
                ColumnNode column = (ColumnNode)((global::BinaryExpression)expression).GetLeft();
                EntityLink value = ((global::BinaryExpression)expression).GetRight();
                // A new ColumnNode keeps the column's qualifier and name and attaches the
                // right-hand side as its value.
                columns.Add(new ColumnNode(column.GetQualifier(), column.GetName(), value));
                if (parser.PeekToken().Is(","))
                {
                    parser.ReadToken();
                    continue;
                }
                break;
            }
            ColumnList<CommandNode> result = columns;
            return result;
        }
        /// <summary>
        /// Pairs values with columns by position, replacing each column node with one that carries
        /// its value; more values than columns raises an error, while fewer values leaves the
        /// remaining columns without values.
        /// </summary>
        private static void ParseInsertValues(CommandParser parser, ColumnList<CommandNode> columns, CommandBase owner)
        {
            int index = 0;
            while (true)
            {
                // The count is checked before each value is parsed, so with columns (a, b) and
                // VALUES (1, 2, 3) the error is raised when the third value is reached.
                if (index >= columns.Size())
                {
                    throw parser.CreateError(MessageFormatter.Format("VALUES clause does not match with columns list.", new object[0]));
                }
                EntityLink value = SqlParser.ParseExpression(parser, owner);
                if (value == null)
                {
                    throw parser.CreateError(MessageFormatter.Format("Expected value but statement ended prematurely.", new object[0]));
                }
                if (columns.Size() > 0)
                {
                    ColumnNode column = (ColumnNode)columns.GetItem(index);
                    column = new ColumnNode(column.GetQualifier(), column.GetName(), value);
                    columns.SetItem(index, column);
                }
                index++;
                if (parser.PeekToken().Is(","))
                {
                    parser.ReadToken();
                    continue;
                }
                break;
            }
        }
        /// <summary>
        /// Lookahead only: the position is saved and restored whether or not the tokens match, so
        /// the caller must read them itself; a null parser or one at its end gives false.
        /// </summary>
        private static bool IsWhenMatched(CommandParser parser)
        {
            bool result = false;
            if (parser != null && !parser.IsAtEnd())
            {
                int position = parser.GetPosition();
                if (parser.ReadToken().Is("WHEN") && parser.ReadToken().Is("MATCHED") && parser.ReadToken().Is("THEN"))
                {
                    result = true;
                }
                parser.SetPosition(position);
            }
            return result;
        }
        /// <summary>
        /// The same lookahead as IsWhenMatched, but for the four tokens WHEN NOT MATCHED THEN.
        /// </summary>
        private static bool IsWhenNotMatched(CommandParser parser)
        {
            bool result = false;
            if (parser != null && !parser.IsAtEnd())
            {
                int position = parser.GetPosition();
                if (parser.ReadToken().Is("WHEN") && parser.ReadToken().Is("NOT") && parser.ReadToken().Is("MATCHED") && parser.ReadToken().Is("THEN"))
                {
                    result = true;
                }
                parser.SetPosition(position);
            }
            return result;
        }
    }
}
