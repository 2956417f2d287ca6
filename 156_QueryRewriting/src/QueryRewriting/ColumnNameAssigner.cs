/*
 * Gives a name to every select-list item that lacks an alias, visiting both sides of joins and
 * each SELECT. For a SELECT, an ErrorCollectingWalker is run over the node with this visitor
 * first, and then the select list is rebuilt item by item and set back on the select. A system
 * variable resolved by SystemVariableHandler is named after its variable, and other unaliased
 * items take generated names from NextColumnName.
 */
using System;
using System.Data.Common;

namespace QueryRewriting
{
    internal class ColumnNameAssigner : ExpressionVisitor
    {
        /// <summary>
        /// Shared by every select this instance visits and never reset, so generated names keep
        /// counting across join sides and repeated visits.
        /// </summary>
        private int columnCounter = 0;

        public ColumnNameAssigner(ExpressionVisitor parent, ResultList<System.Exception> errors) : base(parent, errors)
        {
        }

        public override void Visit(QueryNode node, IDataSource source, QueryScope scope)
        {
            // Anything that is not a ColumnSetNode is ignored, and a node that is not a join is
            // treated as a SelectNode.
            bool flag = node as ColumnSetNode != null;
            if (flag)
            {
                flag = node as JoinNode != null;
                if (flag)
                {
                    this.Visit(((JoinNode) node).GetLeft(), source, scope);
                    this.Visit(((JoinNode) node).GetRight(), source, scope);
                }
                else
                {
                    SelectNode select = (SelectNode) node;
                    ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.Errors, source, scope);
                    walker.Walk(node);
                    ExpressionList<Expression2> columns = select.GetColumns();
                    // An empty select list is left as it is.
                    flag = columns.Count() > 0;
                    if (flag)
                    {
                        ExpressionList<Expression2> named = new ExpressionList<Expression2>();
                        for (int i = 0; i < columns.Count(); i++)
                        {
                            Expression2 column = columns.ItemAt(i);
                            string text = null;
                            flag = column is ColumnAlias;
                            if (flag)
                            {
                                flag = null == column.GetAlias();
                                if (flag)
                                {
                                    // Only a bare ColumnAlias without alias is checked for a
                                    // system variable; items of the other wrapped kinds always get
                                    // a generated name.
                                    SystemVariableHandler handler = new SystemVariableHandler();
                                    flag = handler.CanResolve(column);
                                    if (flag)
                                    {
                                        VariableExpression variable = (VariableExpression) ((ColumnAlias) column).GetInner();
                                        string input = variable.GetName();
                                        // The name is the variable's name with its first two
                                        // characters dropped.
                                        text = StringHelper.Substring(input, 2);
                                    }
                                    else
                                    {
                                        text = this.NextColumnName();
                                    }

                                    ColumnAlias alias = (ColumnAlias) column;
                                    // The rebuilt alias casts the inner expression to
                                    // VariableExpression, so a ColumnAlias wrapping anything else
                                    // throws here.
                                    column = new ColumnAlias(text, (VariableExpression) alias.GetInner());
                                }
                            }
                            else
                            {
                                // ColumnAliasNode, ColumnDefinition and ProcedureCallNode items
                                // without alias are rebuilt the same way around their inner part
                                // with a generated name; items of any other type, and items that
                                // already carry an alias, pass through unchanged.
                                flag = column as ColumnAliasNode != null;
                                if (flag)
                                {
                                    flag = null == column.GetAlias();
                                    if (flag)
                                    {
                                        text = this.NextColumnName();
                                        ColumnAliasNode aliasNode = (ColumnAliasNode) column;
                                        column = new ColumnAliasNode(text, (BinaryOperator) aliasNode.GetInner());
                                    }
                                }
                                else
                                {
                                    flag = column as ColumnDefinition != null;
                                    if (flag)
                                    {
                                        flag = null == column.GetAlias();
                                        if (flag)
                                        {
                                            text = this.NextColumnName();
                                            ColumnDefinition definition = (ColumnDefinition) column;
                                            // The definition keeps its name, definition, options
                                            // and alias, with the generated name passed as the
                                            // second argument.
                                            column = new ColumnDefinition(definition.GetName(), text, definition.GetDefinition(), definition.GetOptions(), definition.GetAlias());
                                        }
                                    }
                                    else
                                    {
                                        flag = column as ProcedureCallNode != null;
                                        if (flag)
                                        {
                                            flag = null == column.GetAlias();
                                            if (flag)
                                            {
                                                text = this.NextColumnName();
                                                ProcedureCallNode callNode = (ProcedureCallNode) column;
                                                column = new ProcedureCallNode(text, (ProcedureCall) callNode.GetInner());
                                            }
                                        }
                                    }
                                }
                            }

                            named.Add(column);
                        }

                        // The rebuilt list keeps the original order and count, so column positions
                        // do not shift.
                        select.SetColumns(named);
                    }
                }
            }
        }

        /// <summary>
        /// Returns Column followed by the counter, then increments it: the first call gives
        /// Column0, the second Column1.
        /// </summary>
        private string NextColumnName()
        {
            string arg = "Column";
            string result;
            string text = arg + (this.columnCounter++).ToString();
            result = text;
            return result;
        }
    }
}
