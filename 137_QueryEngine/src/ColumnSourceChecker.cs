/*
 * Checks that column references in a join statement can be found in the derived tables they could
 * come from, and throws an unknown-column error otherwise. Visiting a JoinStatement first rebuilds
 * the shared tables list by running each join table through two TableCollectors: one reshapes
 * references onto derived ancestors and one uses null sources. Later expression visits read that
 * list, so the statement must be traversed before its expressions. Expressions are walked through
 * aggregate arguments and binary operands down to column expressions, which are then resolved by
 * alias and name.
 */
using System;
using System.IO;
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    sealed class ColumnSourceChecker: IVisitor {
        private readonly TableCollector parentCollector;

        private readonly TableCollector sourceCollector;

        /// <summary>
        /// Shared by both collectors and by the column checks, and cleared at the start of each
        /// join statement.
        /// </summary>
        private readonly NodeList<TableInfo> tables = new NodeList<TableInfo>();

        /// <summary>
        /// Both collectors write into the same tables list.
        /// </summary>
        public ColumnSourceChecker() {
            parentCollector = new TableCollector(tables, new ColumnSourceChecker.ParentColumnMapper());
            this.sourceCollector = new TableCollector(tables, new ColumnSourceChecker.NullSourceMapper());
        }

        public void Traverse(TableInfo table) {
        }

        public void Traverse(DbObject node) {
            NodeList<TableInfo> joinTables;
            TableInfo table;

            if (node is JoinStatement) {
                joinTables = ((JoinStatement)node).GetTables();
                // Clearing first keeps tables from an earlier statement out of the checks for this
                // one.
                tables.Clear();
                {
                    var enumerator = joinTables.CreateEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            table = enumerator.Current;
                            // A failure from either collector is rethrown as a CdcException
                            // carrying the original message, which stops the whole traversal.
                            try {
                                table.Accept(parentCollector);
                                table.Accept(this.sourceCollector);
                            } catch (System.Exception ex) {
                                throw new CdcException("SqlColumnSourceChecker", StringUtil.GetMessage(ex));
                            }
                        }
                    } finally {
                        if (!object.ReferenceEquals(enumerator, null))
                            enumerator.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Checks each argument of an aggregate the same way as any other expression.
        /// </summary>
        public void VisitClauses(AggregateTerm term) {
            Expr argument;

            {
                var enumerator = term.GetArguments().CreateEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        argument = enumerator.Current;
                        VisitExpression(argument);
                    }
                } finally {
                    if (!object.ReferenceEquals(enumerator, null))
                        enumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Order matters. An Expression is handled as a column or aggregate, a filter goes to the
        /// filter overload, which checks nothing, and a BinaryExpr is split into both operands
        /// recursively. Any other kind is ignored.
        /// </summary>
        public void VisitExpression(Expr expression) {
            BinaryExpr binary;

            if (expression is Expression) {
                this.Traverse((Expression)expression);
                return;
            }
            if (expression is CaptureFilter) {
                this.Traverse((CaptureFilter)expression);
                return;
            }
            if (expression is BinaryExpr) {
                binary = (BinaryExpr)expression;
                VisitExpression(binary.Left());
                VisitExpression(binary.Right());
            }
        }

        public void Traverse(Expression expression) {
            ColumnExpression column;
            NodeList<TableInfo> candidates;
            TableInfo table;
            NodeList<Expression> matches;
            TableInfo candidate;

            // Aggregates are checked through their arguments. Projection clauses and any
            // expression that is not a column reference pass without a check.
            if (expression is AggregateTerm) {
                VisitClauses((AggregateTerm)expression);
                return;
            }
            if (expression is ProjectionClause) {
                return;
            }
            if (!(expression is ColumnExpression)) {
                return;
            }
            column = (ColumnExpression)expression;
            candidates = new NodeList<TableInfo>();
            {
                var enumerator = tables.CreateEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        table = enumerator.Current;
                        if (table.IsDynamic()) {
                            return;
                        }
                    }
                } finally {
                    if (!object.ReferenceEquals(enumerator, null))
                        enumerator.Dispose();
                }
            }
            // A qualified column is looked up only among tables whose alias equals the qualifier,
            // ignoring case; an unqualified one considers every table. For example, a.id keeps
            // just the tables aliased a or A.
            if (column.TableQualifier() != null) {
                IdentifierValidator.CopyMatching(tables, candidates, new ColumnSourceChecker.SourceColumnFilter<TableInfo>(column.TableQualifier().Alias()));
            } else {
                candidates = tables;
            }
            matches = new NodeList<Expression>();
            {
                var enumerator = candidates.CreateEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        candidate = enumerator.Current;
                        if (candidate.HasUnknownColumns()) {
                            return;
                        }
                        if (!candidate.IsDerived()) {
                            continue;
                        }
                        IdentifierValidator.CopyMatching(candidate.Source().GetColumns(), matches, new ColumnSourceChecker.ColumnReferenceFilter<Expression>(column.ColumnName()));
                        if (matches.Count() > 0) {
                            break;
                        }
                    }
                } finally {
                    if (!object.ReferenceEquals(enumerator, null))
                        enumerator.Dispose();
                }
            }
            // With no match the reference is rejected, including when no candidate is derived or
            // the qualifier matches no alias.
            if (0 == matches.Count()) {
                throw ExceptionFactory3.Create((string)null, "Unknown column '{0}'.", new[] {
                    column.Name()
                });
            }
        }

        public void Traverse(CaptureFilter filter) {
        }

        public void Traverse(TableReference reference) {
        }
        /// <summary>
        /// Mapper for the first collector: re-points a table at the source of its nearest derived
        /// ancestor.
        /// </summary>
        private sealed class ParentColumnMapper:IColumnMapper {
            /// <summary>
            /// Walks up the parents until a derived one is found, then pairs that parent's source
            /// with the table's own alias; with no derived ancestor the table keeps its own source.
            /// Example: a table aliased x under a plain parent under a derived grandparent becomes
            /// the grandparent's source named x.
            /// </summary>
            public TableInfo ReshapeReference(TableInfo table, CollectStep step) {
                TableInfo parent;
                TableInfo result;

                if (table.HasParent()) {
                    parent = table.Parent();
                    while (parent != null) {
                        if (parent.IsDerived()) {
                            result = new TableInfo(parent.Source(), table.Alias());
                            return result;
                        }
                        if (parent.HasParent()) {
                            parent = parent.Parent();
                        } else {
                            break;
                        }
                    }
                }
                result = new TableInfo(table.Source(), table.Alias());
                return result;
            }

            /// <summary>
            /// Join-step tables are always eliminable. Projection-step tables are eliminable when a
            /// derived ancestor is found before the walk reaches a boundary parent or the root, and
            /// the boundary itself is still tested. Other steps return false.
            /// </summary>
            public bool CanEliminate(TableInfo table, CollectStep step) {
                TableInfo parent;

                if (CollectStep.Join == step) {
                    return true;
                }
                if (CollectStep.Projection == step) {
                    parent = table.Parent();
                    while (null != parent) {
                        if (parent.IsDerived()) {
                            return true;
                        }
                        if (parent.HasParent() && !(parent.IsBoundary())) {
                            parent = parent.Parent();
                        } else {
                            break;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Only the projection step retains the table.
            /// </summary>
            public bool CanRetain(TableInfo table, CollectStep step) {
                if (CollectStep.Projection == step) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Mapper for the second collector: keeps only the table name and alias, passing null for
        /// the first two TableInfo arguments.
        /// </summary>
        private sealed class NullSourceMapper:IColumnMapper {
            public TableInfo ReshapeReference(TableInfo table, CollectStep step) {
                TableInfo result;

                result = new TableInfo((string)null, (string)null, table.TableName(), table.Alias());
                return result;
            }

            /// <summary>
            /// Eliminable only in the filter, order-by and group-by steps.
            /// </summary>
            public bool CanEliminate(TableInfo table, CollectStep step) {
                bool result;

                result = (CollectStep.Filter == step) || (CollectStep.OrderBy == step) || (CollectStep.GroupBy == step);
                return result;
            }

            public bool CanRetain(TableInfo table, CollectStep step) {
                if (step == CollectStep.Projection) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Alias filter for the qualifier lookup. Items are cast to TableInfo, so it only suits
        /// TableInfo lists.
        /// </summary>
        private sealed class SourceColumnFilter<XH>: IDuplicateFilter<XH> where XH: ISqlElement {
            private readonly string alias;

            public SourceColumnFilter(string alias) {
                this.alias = alias;
            }

            /// <summary>
            /// Returns 0 when the alias matches ignoring case, and -1 otherwise, including for
            /// null.
            /// </summary>
            public int AcceptUnique22(XH item) {
                if (null == (object)item) {
                    return -1;
                }
                if (StringUtil.EqualsIgnoreCase(alias, ((TableInfo)(object)item).Alias())) {
                    return 0;
                }
                return -1;
            }
        }
        private sealed class ColumnReferenceFilter<Xp>: IDuplicateFilter<Xp> where Xp: Expression {
            private readonly string columnName;

            public ColumnReferenceFilter(string columnName) {
                this.columnName = columnName;
            }

            /// <summary>
            /// Returns 0 for a case-insensitive name match and for any projection clause regardless
            /// of name. A derived table whose columns include a projection clause therefore matches
            /// every column name. Returns -1 otherwise.
            /// </summary>
            public int AcceptUnique22(Xp item) {
                if (null == (object)item) {
                    return -1;
                }
                if (StringUtil.EqualsIgnoreCase(columnName, item.Name())) {
                    return 0;
                }
                if (item is ProjectionClause) {
                    return 0;
                }
                return -1;
            }
        }
    }
}
