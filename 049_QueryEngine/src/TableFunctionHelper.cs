/*
 * Helpers that read the arguments of a table-valued function in a CROSS APPLY: the first is the
 * input expression, the second a root path or delimiter, and the third a flags value.
 * CreateSimplifiedBlock prepares the query the base provider runs. It runs ReferenceRewriter to
 * remove conditions and columns that refer to function scopes, records how many select columns
 * remain, and appends each function's first argument as a column aliased __ca__1, __ca__2 and so
 * on, in scope-chain order. The function nodes rely on that order and count to find their input.
 */
using System;

namespace QueryEngine {
    // Utility methods for query rewritting.
    internal sealed class TableFunctionHelper {
        // Return the first argument of the table-valued function.
        public static ExpressionBase GetFirstArgument( NameScope function ) {
            ExpressionBase tableref = TableFunctionHelper.GetArgument( function, 0 );
            ExpressionBase first = tableref;
            return first;
        }

        // Return the root path argument of the table-valued function.
        public static string GetRootPath( NameScope function ) {
            ExpressionBase tableref = TableFunctionHelper.GetArgument( function, 1 );
            string result;
            if( tableref != null ) {
                // A non-constant root path is rejected, because it is read once when the node is
                // built, not once per row.
                if( !tableref.bQ() ) {
                    throw ErrorFactory2.L( "SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new object[]{"RootPath",TableFunctionHelper.GetFunctionName( function )} );
                }
                ColumnMeta value = tableref.be();
                result = value.i( "" );
            } else {
                result = null;
            }
            return result;
        }

        public static int GetFlags( NameScope function ) {
            ExpressionBase tableref = TableFunctionHelper.GetArgument( function, 2 );
            int result;
            // A missing third argument gives flags 0; a non-constant one raises an error.
            if( tableref != null ) {
                if( !tableref.bQ() ) {
                    throw ErrorFactory2.L( "SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new object[]{"Flags",TableFunctionHelper.GetFunctionName( function )} );
                }
                ColumnMeta value = tableref.be();
                result = value.a( 0 );
            } else {
                result = 0;
            }
            return result;
        }

        // Return expression of the pos-th argument of the table-valued function.
        // Returns:
        //   exp: an ExpressionBase object, or null if not found.
        public static ExpressionBase GetArgument( NameScope function, int pos ) {
            RoutineReference routine = function.GetOwner();
            ExpressionBase result;
            // Returns null when the function has too few arguments. Example: with two arguments,
            // position 2 gives null.
            if( routine.GetArguments().C() > pos ) {
                result = routine.GetArguments().t( pos );
            } else {
                result = null;
            }
            return result;
        }

        // Return the function name.
        public static string GetFunctionName( NameScope function ) {
            RoutineReference routine = function.GetOwner();
            string result = routine.W();
            return result;
        }

        // Augment query.
        // statementCache: statement cache in scope.
        // outerColumns[0]: number of columns of the original select list.
        public static SessionContext CreateSimplifiedBlock( SessionContext statementCache, int[] outerColumns ) {
            // The working query is the result of bm() on the session's query. The rewriter and the
            // column append below act on this query and not on the one read from the session.
            SqlText query = (SqlText)statementCache.GetSession().bm();
            SqlTreeRewriter scanner = new TableFunctionHelper.ReferenceRewriter();
            scanner.ProcessQuery( query );
            // The count is taken after the rewriter and before the function arguments are
            // appended. CreateApplies uses it as the position of the first appended column.
            outerColumns[ 0 ] = query.Z().bF().C();
            // The original query is passed because the rewritten one no longer carries the apply
            // scope that AppendApplyColumns walks.
            query = TableFunctionHelper.AppendApplyColumns( statementCache.GetSession(), query );

            // The new context keeps the caller's id, label and values, so parameter values still
            // reach the simplified query.
            SessionContext stmCache = new SessionContext( query, statementCache.GetId(), null, statementCache.GetLabel() );
            stmCache.SetValues( statementCache.GetValues() );
            SessionContext result = stmCache;
            return result;
        }

        // Append the first argument of each applied function to the select list.
        static SqlText AppendApplyColumns( SqlText original, SqlText inner ) {
            ColumnSource sd = inner.Z();
            NameScope columnRef = original.Z().bs().GetAggregateSpec();
            ColumnList<ColumnBase> columns = sd.bF();
            int i = 0;

            // Appends one column per scope, in the same GetParent order that CreateApplies walks.
            while( columnRef != null ) {
                i++;
                ExpressionBase tableref = TableFunctionHelper.GetFirstArgument( columnRef );
                if( tableref == null ) {
                    throw ErrorFactory2.L( "SqlException", "Table-valued function '{0}' requires a column reference as the first argument.", new object[0] );
                }
                // Example: with two functions, their first arguments become __ca__1 and __ca__2,
                // in scope-chain order.
                ColumnBase column = TableFunctionHelper.CreateAliasedColumn( tableref, "__ca__" + i );
                columns.Add( column );
                columnRef = columnRef.GetParent();
            }
            sd.xV( columns );

            SqlText result = new SqlText( sd );
            return result;
        }

        static ColumnBase CreateAliasedColumn( ExpressionBase tableref, string name ) {
            ColumnBase column;
            // Each supported kind of first argument is rebuilt with the alias as its name. A plain
            // BinaryExpression is wrapped in a SchemaNode, a ColumnRef in a ColumnReference2, and
            // a subquery in a FromItem.
            if( tableref is ResultColumn ) {
                ResultColumn resultColumn = (ResultColumn)tableref;
                column = new ResultColumn( resultColumn.GetTable(), resultColumn.h(), name );
            } else if( tableref is ColumnReference2 ) {
                ColumnReference2 reference = (ColumnReference2)tableref;
                column = new ColumnReference2( name, (ColumnRef)reference.GetTarget() );
            } else if( tableref is RoutineReference ) {
                RoutineReference routine = (RoutineReference)tableref;
                column = new RoutineReference( routine.h(), name, routine.GetArguments(), routine.GetOptions() );
            } else if( tableref is SchemaNode ) {
                SchemaNode node = (SchemaNode)tableref;
                column = new SchemaNode( name, (global::BinaryExpression)node.wA() );
            } else if( tableref is global::BinaryExpression ) {
                global::BinaryExpression binary = (global::BinaryExpression)tableref;
                column = new SchemaNode( name, binary );
            } else if( tableref is ColumnRef ) {
                ColumnRef columnRef = (ColumnRef)tableref;
                column = new ColumnReference2( name, columnRef );
            } else if( tableref is SubqueryClause ) {
                SubqueryClause subquery = (SubqueryClause)tableref;
                column = new FromItem( name, subquery );
            } else {
                // Any other kind of first argument raises an error.
                throw ErrorFactory.q( "simplifyCrossApplyQuery", "Invalid expression type", new object[0] );
            }
            ColumnBase result = column;
            return result;
        }

        // Removes references to the columns of applied functions from the query.
        sealed class ReferenceRewriter : SqlTreeRewriter {
            // Scope of the applied functions.
            NameScope aggregateScope;
            /// <summary>
            /// A field with an apply scope is rebuilt from its parts with null for the last two
            /// constructor arguments. The scope is kept for GetOuterScope.
            /// </summary>
            protected override QueryField Rewrite( QueryField templ ) {
                QueryField result;
                if( templ.HasAggregate() ) {
                    this.aggregateScope = templ.GetAggregateSpec();
                    result = new QueryField( templ.GetSchemaName(), templ.GetTableName(), templ.GetColumnName(), templ.GetAlias(), templ.GetTableRef(), templ.GetParentField(), templ.GetNestedQuery(), templ.GetGroupSpec(), null, null );
                } else {
                    result = templ;
                }
                QueryField rewritten = result;
                return rewritten;
            }
            protected override Expression Rewrite( Expression exp ) {
                // Removing a sub-expression returns null, and each enclosing rule below decides
                // whether that null removes its own node too.
                if( exp is BinaryExpression ) {
                    return this.RewriteBinary( (BinaryExpression)exp );
                }
                if( exp is ChildRef ) {
                    ChildRef child = (ChildRef)exp;

                    // A child reference whose operand was removed is removed as well; a changed
                    // operand gives a new node.
                    ExpressionBase operand = this.Rewrite( child.L() );
                    if( operand == null ) {
                        return null;
                    }
                    if( operand != child.L() ) {
                        return new ChildRef( operand, child.Y(), child.R(), child.g() );
                    }
                } else if( exp is LeafExpression ) {
                    LeafExpression leaf = (LeafExpression)exp;

                    ExpressionBase operand = this.Rewrite( leaf.L() );
                    // Comparisons without a lower bound depend only on their operand.
                    if( leaf.M() == null ) {
                        if( operand == null ) {
                            return null;
                        }
                        if( operand != leaf.L() ) {
                            return new LeafExpression( operand, leaf.g(), leaf.u(), null, leaf.h() );
                        }
                    } else {
                        ExpressionBase lower = this.Rewrite( leaf.M() );
                        ExpressionBase upper = this.Rewrite( leaf.h() );
                        // A range with a removed operand, lower bound or upper bound is dropped; a
                        // comparison that never had an upper bound keeps it null.
                        if( operand == null || lower == null || ( upper == null && leaf.h() != null ) ) {
                            return null;
                        }
                        if( operand != leaf.L() || lower != leaf.M() || upper != leaf.h() ) {
                            return new LeafExpression( operand, leaf.g(), leaf.u(), lower, upper );
                        }
                    }
                }
                // Nodes left unchanged, and kinds not handled here, go to the base rewriter.
                Expression result = base.Rewrite( exp );
                return result;
            }

            // Retrieve transformed expression.
            // Returns:
            //   If transformed expression is null, return null.
            Expression RewriteBinary( BinaryExpression binary ) {
                ExpressionBase newLeft = this.Rewrite( binary.v() );
                ExpressionBase newRight = this.Rewrite( binary.t() );
                Expression result;
                // Under any connective other than And, losing one side removes the whole
                // expression. Under And the surviving side is kept, and losing both gives null.
                // Example: x = 1 AND f.y = 2 becomes x = 1, while x = 1 OR f.y = 2 is removed,
                // when f.y refers to a function column.
                if( ( newLeft == null || newRight == null ) && binary.a() != Connective.And ) {
                    result = null;
                } else if( newLeft == null ) {
                    result = newRight as Expression;
                } else if( newRight == null ) {
                    result = newLeft as Expression;
                } else if( newLeft != binary.v() || newRight != binary.t() ) {
                    result = new BinaryExpression( newLeft, binary.a(), newRight );
                } else {
                    result = binary;
                }
                return result;
            }
            protected override ColumnBase Rewrite( ColumnBase column ) {
                ColumnBase result;
                // Returning null is how a reference to a function column is marked for removal.
                if( this.IsOuterReference( column ) ) {
                    result = null;
                } else {
                    result = column;
                }
                return result;
            }

            bool IsOuterReference( ColumnBase column ) {
                bool result;
                // Only ResultColumn entries are checked against the scope; other column kinds are
                // kept.
                if( column is ResultColumn ) {
                    NameScope columnRef = this.GetOuterScope();
                    if( columnRef != null ) {
                        result = columnRef.ResolveReference( column, true );
                    } else {
                        result = false;
                    }
                } else {
                    result = false;
                }
                return result;
            }

            // Scope of the applied functions of the current node.
            NameScope GetOuterScope() {
                NameScope columnRef = this.currentNode.bs().GetAggregateSpec();
                // The current node's own apply scope wins; otherwise the scope remembered from the
                // last QueryField rewrite is used.
                NameScope result = (columnRef != null) ? columnRef : this.aggregateScope;
                return result;
            }
        }
    }
}
