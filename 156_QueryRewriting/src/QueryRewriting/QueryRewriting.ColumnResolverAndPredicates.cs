/*
 * A column resolver checks that every column named in a SELECT can be bound to one of its sources,
 * and the predicate and statement node types it walks are defined alongside it. For each select
 * node, the resolver first fills a shared source list through two collectors. It then walks the
 * select list, both conditions, GROUP BY and ORDER BY, and throws "Unknown column" for any
 * reference it cannot bind. The other types are a COMMIT statement with an optional work name, a
 * named source holding a column list, an abstract predicate base, an AND/OR condition with
 * three-valued evaluation, and a terminal condition whose every evaluation is negative.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace QueryRewriting
{
    /// <summary>
    /// Only select nodes are acted on; every other visit method is empty, so the resolver does its
    /// work in VisitOperation and drives its own recursion through the Resolve methods instead of
    /// relying on Accept.
    /// </summary>
    sealed class ColumnResolver : IVisitor
    {
        /// <summary>
        /// Collector paired with OuterJoinRules; it writes into the same sources list as the inner
        /// collector.
        /// </summary>
        private readonly ExpressionCollector outerCollector;

        private readonly ExpressionCollector innerCollector;

        /// <summary>
        /// Source list shared by both collectors and read by ResolveColumn. It is cleared per
        /// select node, so it only holds the sources of the node being resolved.
        /// </summary>
        private readonly ExpressionList<SelectQuery> sources;

        /// <summary>
        /// The sources list must exist before the collectors are built, because both receive it in
        /// their constructors.
        /// </summary>
        public ColumnResolver()
        {
            sources = new ExpressionList<SelectQuery>();
            outerCollector = new ExpressionCollector(sources, new ColumnResolver.OuterJoinRules());
            innerCollector = new ExpressionCollector(sources, new ColumnResolver.InnerJoinRules());
        }

        public void VisitQuery(SelectQuery query)
        {
        }

        /// <summary>
        /// Order matters: sources are gathered from every query before any column is resolved,
        /// because ResolveColumn reads the completed list. Then the select list, the Tf condition,
        /// GROUP BY items, the N condition and ORDER BY items are resolved, each against the
        /// select's own column list.
        /// </summary>
        public void VisitOperation(QueryNode node)
        {
            bool flag = node is SelectNode;
            if (flag)
            {
                SelectNode select = (SelectNode)node;
                ExpressionList<SelectQuery> queries = select.k();
                // Without clearing, sources from an earlier select node would stay visible and
                // could wrongly satisfy a later node's column.
                sources.Clear();
                using (ListEnumerator<SelectQuery> queryEnumerator = queries.c())
                {
                    while (queryEnumerator.MoveNext())
                    {
                        SelectQuery query = queryEnumerator.Current;
                        // Each query is passed through the outer collector first and then the
                        // inner collector. Any failure in either one is rethrown through
                        // SqlErrors.S, with text that StringUtil2.xq derives from the inner
                        // exception.
                        try
                        {
                            query.Accept(outerCollector);
                            query.Accept(innerCollector);
                        }
                        catch (Exception innerException)
                        {
                            throw SqlErrors.S(StringUtil2.xq(innerException), new object[0]);
                        }
                    }
                }
                using (ListEnumerator<Expression2> columnEnumerator = select.Th().c())
                {
                    while (columnEnumerator.MoveNext())
                    {
                        Expression2 column = columnEnumerator.Current;
                        ResolveExpression(column, ResolveMode.Select, select.Th());
                    }
                }
                // Both the Tf and the N conditions use Condition mode, so neither may fall back to
                // select-list aliases the way ORDER BY and GROUP BY can.
                flag = (select.Tf() != null);
                if (flag)
                {
                    ResolveOperand(select.Tf(), ResolveMode.Condition, select.Th());
                }
                flag = (select.Ls() != null);
                if (flag)
                {
                    using (ListEnumerator<Expression> groupEnumerator = select.Ls().c())
                    {
                        while (groupEnumerator.MoveNext())
                        {
                            Expression group = groupEnumerator.Current;
                            // Only Expression2 grouping items are resolved; any other Expression
                            // in the list is passed over.
                            flag = (group is Expression2);
                            if (flag)
                            {
                                ResolveExpression((Expression2)group, ResolveMode.GroupBy, select.Th());
                            }
                        }
                    }
                }
                flag = (select.N() != null);
                if (flag)
                {
                    ResolveOperand(select.N(), ResolveMode.Condition, select.Th());
                }
                flag = (select.Lg() != null);
                if (flag)
                {
                    using (ListEnumerator<OrderItem> orderEnumerator = select.Lg().c())
                    {
                        while (orderEnumerator.MoveNext())
                        {
                            OrderItem order = orderEnumerator.Current;
                            // ORDER BY items are resolved in OrderBy mode, which lets an
                            // unqualified name bind to a select-list alias in ResolveColumn.
                            flag = (order.X() is Expression2);
                            if (flag)
                            {
                                ResolveExpression((Expression2)order.X(), ResolveMode.OrderBy, select.Th());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the expression's type. Aliased columns resolve each of their U() operands,
        /// column definitions resolve both W() and R(), and a plain column reference is bound by
        /// ResolveColumn. Wildcards and any other Expression2 kinds are left unchecked.
        /// </summary>
        private void ResolveExpression(Expression2 expression, ResolveMode mode, ExpressionList<Expression2> columns)
        {
            bool flag = expression is AliasedColumn;
            if (flag)
            {
                using (ListEnumerator<Expression> enumerator = ((AliasedColumn)expression).U().c())
                {
                    while (enumerator.MoveNext())
                    {
                        Expression argument = enumerator.Current;
                        ResolveOperand(argument, mode, columns);
                    }
                }
            }
            else
            {
                flag = (expression is ColumnDefinition);
                if (flag)
                {
                    ColumnDefinition definition = (ColumnDefinition)expression;
                    ResolveOperand(definition.W(), mode, columns);
                    ResolveOperand(definition.R(), mode, columns);
                }
                else
                {
                    flag = (expression is WildcardExpression);
                    if (flag)
                    {
                        return;
                    }
                    flag = (expression is ColumnReference);
                    if (flag)
                    {
                        ResolveColumn((ColumnReference)expression, mode, columns);
                    }
                }
            }
        }

        /// <summary>
        /// Recursively descends operand trees. Expression2 values go to ResolveExpression, logical
        /// conditions and binary predicates recurse into both sides, and binary operators recurse
        /// into E() and Y(). Anything else, including other predicate kinds and null, is ignored.
        /// </summary>
        private void ResolveOperand(Expression expression, ResolveMode mode, ExpressionList<Expression2> columns)
        {
            bool flag = expression is Expression2;
            if (flag)
            {
                ResolveExpression((Expression2)expression, mode, columns);
            }
            else
            {
                // The BinaryExpression test sits inside the PredicateNode branch, so it only
                // applies to BinaryExpression values that are also predicates.
                flag = (expression is PredicateNode);
                if (flag)
                {
                    flag = (expression is LogicalCondition);
                    if (flag)
                    {
                        ResolveOperand(((LogicalCondition)expression).GetLeft(), mode, columns);
                        ResolveOperand(((LogicalCondition)expression).GetRight(), mode, columns);
                    }
                    else
                    {
                        flag = (expression is BinaryExpression);
                        if (flag)
                        {
                            ResolveOperand(((BinaryExpression)expression).U(), mode, columns);
                            ResolveOperand(((BinaryExpression)expression).N(), mode, columns);
                        }
                    }
                }
                else
                {
                    flag = (expression is BinaryOperator);
                    if (flag)
                    {
                        BinaryOperator binaryOperator = (BinaryOperator)expression;
                        ResolveOperand(binaryOperator.E(), mode, columns);
                        ResolveOperand(binaryOperator.Y(), mode, columns);
                    }
                }
            }
        }

        /// <summary>
        /// Binds one column reference or throws. It searches the nested-source columns of the
        /// candidate sources first, then, for unqualified ORDER BY/GROUP BY names only, the
        /// select's own columns. For example, in SELECT a AS k FROM (SELECT a FROM t) x ORDER BY k,
        /// k is not found in x but is found as a select-list name.
        /// </summary>
        private void ResolveColumn(ColumnReference column, ResolveMode mode, ExpressionList<Expression2> columns)
        {
            ExpressionList<SelectQuery> candidates = new ExpressionList<SelectQuery>();
            using (ListEnumerator<SelectQuery> sourceEnumerator = sources.c())
            {
                while (sourceEnumerator.MoveNext())
                {
                    SelectQuery source = sourceEnumerator.Current;
                    // If any source reports HasNoName, the column is accepted without any check,
                    // because the method returns before the search starts.
                    bool flag = (!source.HasNoName());
                    if (!flag)
                    {
                        return;
                    }
                }
            }
            // A qualified reference only searches sources whose alias matches the qualifier. With
            // an unknown qualifier the candidate list stays empty, so the search loop does nothing
            // and, outside unqualified ORDER BY/GROUP BY, the column is reported unknown.
            bool flag2 = column.TB() != null;
            if (flag2)
            {
                NameNormalizer.Y<SelectQuery>(sources, candidates, new ColumnResolver.ByTableName<SelectQuery>(column.TB().GetAlias()));
            }
            else
            {
                // Unqualified names search every source; the list is shared here rather than
                // copied.
                candidates = sources;
            }
            // Matches accumulate across candidates, and the first candidate that adds any match
            // ends the search successfully.
            ExpressionList<Expression2> matches = new ExpressionList<Expression2>();
            using (ListEnumerator<SelectQuery> candidateEnumerator = candidates.c())
            {
                while (candidateEnumerator.MoveNext())
                {
                    SelectQuery candidate = candidateEnumerator.Current;
                    // A candidate reporting IsEmpty also ends the method with the column accepted
                    // unchecked.
                    bool flag = (!candidate.IsEmpty());
                    if (!flag)
                    {
                        return;
                    }
                    // Candidates without a nested source contribute nothing. ByColumnName also
                    // accepts wildcard items, so a nested SELECT * makes any name bind.
                    bool flag3 = candidate.HasNestedSource();
                    if (flag3)
                    {
                        NameNormalizer.Y<Expression2>(candidate.GetNestedSource().Th(), matches, new ColumnResolver.ByColumnName<Expression2>(column.F()));
                        flag = (matches.l() > 0);
                        if (flag)
                        {
                            return;
                        }
                    }
                }
            }
            // The alias fallback applies only to unqualified names in ORDER BY and GROUP BY; a
            // qualified name such as x.k never looks at select-list aliases.
            bool flag4 = (mode == ResolveMode.OrderBy || mode == ResolveMode.GroupBy) && column.TB() == null;
            if (flag4)
            {
                NameNormalizer.Y<Expression2>(columns, matches, new ColumnResolver.ByColumnName<Expression2>(column.F()));
                flag2 = (matches.l() > 0);
                if (flag2)
                {
                    return;
                }
            }
            // Reached only when no earlier branch returned; the message uses the reference's t()
            // text.
            throw SqlErrors.S("Unknown column '{0}'.", new object[]
            {
                column.t()
            });
        }

        public void VisitNode(Expression2 expression)
        {
        }

        public void VisitClause(PredicateNode predicate)
        {
        }

        public void VisitLiteral(NamedSource source)
        {
        }

        /// <summary>
        /// Rules for the outer collector: they build nested queries tied to the nearest ancestor
        /// that has a nested source.
        /// </summary>
        private sealed class OuterJoinRules : IRecordMatcher
        {
            /// <summary>
            /// Walks up from the query's parent. The first ancestor with a nested source supplies
            /// the query's body, and a root ancestor without one stops the walk. In both the
            /// fallback and the ancestor case, the result keeps the query's own alias.
            /// </summary>
            public SelectQuery Match(SelectQuery query, RuleKind2 kind)
            {
                bool flag = query.HasParent();
                SelectQuery result;
                if (flag)
                {
                    for (SelectQuery parent = query.GetParent(); parent != null; parent = parent.GetParent())
                    {
                        flag = parent.HasNestedSource();
                        if (flag)
                        {
                            result = SelectQuery.StartNestedQuery(parent.GetNestedSource()).W(query.GetAlias()).W();
                            return result;
                        }
                        flag = !parent.HasParent();
                        if (flag)
                        {
                            break;
                        }
                    }
                }
                result = SelectQuery.StartNestedQuery(query.GetNestedSource()).W(query.GetAlias()).W();
                return result;
            }

            /// <summary>
            /// Table kinds always match. Column kinds match only when an ancestor with a nested
            /// source is found before reaching a root or an ancestor with a WHERE; that ancestor is
            /// tested for a nested source before the stop check. Every other kind yields false.
            /// </summary>
            public bool IsMatch(SelectQuery query, RuleKind2 kind)
            {
                bool result;
                bool flag = RuleKind2.Table == kind;
                if (flag)
                {
                    result = true;
                }
                else
                {
                    flag = (RuleKind2.Column == kind);
                    if (flag)
                    {
                        for (SelectQuery parent = query.GetParent(); parent != null; parent = parent.GetParent())
                        {
                            flag = parent.HasNestedSource();
                            if (flag)
                            {
                                result = true;
                                return result;
                            }
                            // Unlike Match, this walk also stops at an ancestor that has a WHERE,
                            // so a nested source above such an ancestor is not considered.
                            bool flag2 = !parent.HasParent() || parent.HasWhere();
                            if (flag2)
                            {
                                break;
                            }
                        }
                    }
                    result = false;
                }
                return result;
            }

            /// <summary>
            /// Only Column kinds count as partial matches.
            /// </summary>
            public bool IsPartialMatch(SelectQuery query, RuleKind2 kind)
            {
                bool result;
                bool flag = RuleKind2.Column == kind;
                if (flag)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Rules for the inner collector: they rebuild a query as a qualified reference by name,
        /// keeping its alias.
        /// </summary>
        private sealed class InnerJoinRules : IRecordMatcher
        {
            /// <summary>
            /// StartQualified receives null for its first two arguments and the query's name for
            /// the third, and the alias is applied with N before S finishes the result.
            /// </summary>
            public SelectQuery Match(SelectQuery query, RuleKind2 kind)
            {
                SelectQuery result = SelectQuery.StartQualified(null, null, query.GetName()).N(query.GetAlias()).S();
                return result;
            }

            /// <summary>
            /// Join, Projection and Condition kinds match; Table and Column do not.
            /// </summary>
            public bool IsMatch(SelectQuery query, RuleKind2 kind)
            {
                bool result = RuleKind2.Join == kind || RuleKind2.Projection == kind || RuleKind2.Condition == kind;
                return result;
            }

            public bool IsPartialMatch(SelectQuery query, RuleKind2 kind)
            {
                bool result;
                bool flag = kind == RuleKind2.Column;
                if (flag)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Filter that selects sources whose alias equals the given table name. The item is cast
        /// through object to SelectQuery, so T must be a SelectQuery at runtime or the cast throws.
        /// </summary>
        private sealed class ByTableName<T> : IValidator<T>
        where T : IVisitorTarget
        {
            public ByTableName(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Returns 0 when StringUtil2.uQ reports the name and the item's alias as equal, and -1
            /// otherwise or for a null item.
            /// </summary>
            public int Validate2222(T item)
            {
                bool flag = null == item;
                int result;
                if (flag)
                {
                    result = -1;
                }
                else
                {
                    flag = StringUtil2.uQ(this.name, ((SelectQuery)((object)item)).GetAlias());
                    if (flag)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = -1;
                    }
                }
                return result;
            }

            private readonly string name;
        }

        /// <summary>
        /// Filter that selects columns by name, used on nested-source column lists and on the
        /// select list.
        /// </summary>
        private sealed class ByColumnName<T> : IValidator<T>
        where T : Expression2
        {

            public ByColumnName(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Returns 0 when the column's t() text matches the name under StringUtil2.uQ, and -1
            /// otherwise or for null.
            /// </summary>
            public int Validate2222(T item)
            {
                bool flag = null == item;
                int result;
                if (flag)
                {
                    result = -1;
                }
                else
                {
                    flag = StringUtil2.uQ(this.name, item.t());
                    if (flag)
                    {
                        result = 0;
                    }
                    else
                    {
                        // A wildcard column accepts every name, since it may expand to any column
                        // of its source.
                        flag = (item is WildcardExpression);
                        if (flag)
                        {
                            result = 0;
                        }
                        else
                        {
                            result = -1;
                        }
                    }
                }
                return result;
            }

            private readonly string name;
        }
    }
    
    /// <summary>
    /// COMMIT statement node that stores an optional work name; visiting it does nothing.
    /// </summary>
    public class CommitStatement : QueryNode
    {
        /// <summary>
        /// Null when COMMIT appeared alone; otherwise the text of the single token after the
        /// keyword.
        /// </summary>
        private string workName;

        public CommitStatement(ConnectionOptions options):base(options)
        {
        }

        public override void Accept(IVisitor visitor)
        {
        }

        /// <summary>
        /// Accepts COMMIT, optionally followed by exactly one token. For example, COMMIT w stores w
        /// as the work name, while COMMIT w x fails on x with "Unexpected token encountered".
        /// </summary>
        public CommitStatement(TokenCursor cursor, ConnectionOptions options):base(options)
        {
            cursor.SkipKeyword("COMMIT");
            Token token = cursor.NextToken();
            bool flag = !token.IsEndOfInput();
            if (flag)
            {
                workName = token.Text;
                token = cursor.NextToken();
                flag = !token.IsEndOfInput();
                if (flag)
                {
                    throw SqlErrors.S("Unexpected token encountered: [{0}].", new object[]
                    {
                        token.Text
                    });
                }
            }
        }

        public string GetWorkName()
        {
            string name = workName;
            return name;
        }

        /// <summary>
        /// Builds an instance with null options and then copies state through CopyFrom, so the base
        /// fields come from the base CopyFrom and not from the constructor.
        /// </summary>
        public override object Clone()
        {
            CommitStatement statement = new CommitStatement(null);
            statement.CopyFrom(this);
            object copy = statement;
            return copy;
        }
        /// <summary>
        /// The argument must be a CommitStatement; the cast throws for any other node type.
        /// </summary>
        protected override void CopyFrom(QueryNode node)
        {
            base.CopyFrom(node);
            CommitStatement other = (CommitStatement)node;
            workName = other.GetWorkName();
        }
    }

    /// <summary>
    /// A named source holding a name, its column names, the node that produces them and a nullable
    /// flag. Visitors receive it through VisitLiteral.
    /// </summary>
    public class NamedSource : IVisitorTarget, IResultHolder
    {
        private readonly string name;

        private readonly ResultList<string> columns;

        private readonly ColumnSetNode source;

        private readonly bool nullable;

        public NamedSource(string name, ResultList<string> columns, ColumnSetNode source, bool nullable)
        {
            this.name = name;
            this.columns = columns;
            this.source = source;
            this.nullable = nullable;
        }

        /// <summary>
        /// Copy constructor used by GetResult; it clones both the column list and the source node,
        /// so the copy shares neither with the original.
        /// </summary>
        private NamedSource(NamedSource other)
        {
            name = other.GetName();
            nullable = other.IsNullable();
            columns = (ResultList<string>)other.GetColumns().Clone();
            source = (ColumnSetNode)other.GetSource().Clone();
        }

        public ColumnSetNode GetSource()
        {
            ColumnSetNode result = source;
            return result;
        }

        public string GetName()
        {
            string result = name;
            return result;
        }

        public ResultList<string> GetColumns()
        {
            ResultList<string> result = columns;
            return result;
        }

        public void Accept(IVisitor visitor)
        {
            visitor.VisitLiteral(this);
        }

        /// <summary>
        /// Returns a new copy on every call rather than this instance, so callers may change the
        /// result without affecting the source.
        /// </summary>
        public object GetResult()
        {
            NamedSource copy = new NamedSource(this);
            object result = copy;
            return result;
        }

        public bool IsNullable()
        {
            bool result = nullable;
            return result;
        }

    }
    
    /// <summary>
    /// Base for condition nodes; strict selects the evaluation mode passed through to
    /// NameNormalizer by subclasses.
    /// </summary>
    public abstract class PredicateNode : Expression, IVisitorTarget
    {
        public abstract bool IsConstant();

        public abstract bool EvaluateTruth(bool strict);

        public abstract SqlValue GetTruthValue(bool strict);

        public abstract void Validate();

        public abstract void Accept(IVisitor visitor);

        /// <summary>
        /// Empty, so detaching a child from a predicate has no effect unless a subclass overrides
        /// it.
        /// </summary>
        protected override void Detach(Expression expression)
        {
        }
    }

    /// <summary>
    /// AND/OR condition over two operands, evaluated with SQL-style three-valued logic.
    /// EvaluateTruth reports whether a value can be decided, and GetTruthValue computes that value.
    /// </summary>
    sealed class LogicalCondition : PredicateNode
    {
        private readonly LogicalOperator logicalOperator;

        private readonly Expression left;

        private readonly Expression right;

        public LogicalCondition(Expression left, LogicalOperator logicalOperator, Expression right)
        {
            this.left = left;
            this.logicalOperator = logicalOperator;
            this.right = right;
        }

        public override bool IsSatisfied()
        {
            bool result = EvaluateTruth(false);
            return result;
        }

        /// <summary>
        /// True when both operands pass NameNormalizer.H, or when only one passes and already
        /// decides the result: false under AND, true under OR. For example, x AND FALSE is
        /// decidable whatever x is, but x AND TRUE is not.
        /// </summary>
        public override bool EvaluateTruth(bool strict)
        {
            bool result;
            // A missing operand makes the condition undecidable.
            bool flag = (left != null && right != null);
            if (flag)
            {
                // The right operand is checked before the left, but the outcome is the same in
                // either order.
                flag = (NameNormalizer.H(right, strict) && NameNormalizer.H(left, strict));
                if (flag)
                {
                    result = true;
                    return result;
                }
                flag = NameNormalizer.H(right, strict);
                if (flag)
                {
                    flag = (LogicalOperator.And == GetKind());
                    if (flag)
                    {
                        result = IsFalse(right, strict);
                        return result;
                    }
                    flag = (LogicalOperator.Or == GetKind());
                    if (flag)
                    {
                        result = IsTrue(right, strict);
                        return result;
                    }
                }
                else
                {
                    flag = NameNormalizer.H(left, strict);
                    if (flag)
                    {
                        flag = (LogicalOperator.And == GetKind());
                        if (flag)
                        {
                            result = IsFalse(left, strict);
                            return result;
                        }
                        flag = (LogicalOperator.Or == GetKind());
                        if (flag)
                        {
                            result = IsTrue(left, strict);
                            return result;
                        }
                    }
                }
            }
            // Also reached when exactly one operand passes H but does not decide the operator, or
            // when the operator is neither And nor Or.
            result = false;
            return result;
        }

        public override SqlValue GetTruth()
        {
            SqlValue result = GetTruthValue(false);
            return result;
        }

        /// <summary>
        /// When EvaluateTruth fails, the result is SqlValue.F(). Under AND, a false operand wins
        /// (MM), then a null operand (F), otherwise Mn. OR mirrors this: a true operand gives Mn,
        /// then a null one gives F, otherwise MM.
        /// </summary>
        public override SqlValue GetTruthValue(bool strict)
        {
            SqlValue result;
            bool flag = EvaluateTruth(strict);
            if (flag)
            {
                flag = (logicalOperator == LogicalOperator.And);
                if (flag)
                {
                    // The false check comes before the null check because under AND a single false
                    // operand decides the result even when the other is null.
                    flag = ((NameNormalizer.H(left, strict) && IsFalse(left, strict)) || (NameNormalizer.H(right, strict) && IsFalse(right, strict)));
                    if (flag)
                    {
                        result = SqlValue.MM();
                        return result;
                    }
                    flag = ((NameNormalizer.H(left, strict) && IsNull(left)) || (NameNormalizer.H(right, strict) && IsNull(right)));
                    if (flag)
                    {
                        result = SqlValue.F();
                        return result;
                    }
                    result = SqlValue.Mn();
                    return result;
                }
                else
                {
                    flag = (logicalOperator == LogicalOperator.Or);
                    if (flag)
                    {
                        flag = ((NameNormalizer.H(left, strict) && IsTrue(left, strict)) || (NameNormalizer.H(right, strict) && IsTrue(right, strict)));
                        if (flag)
                        {
                            result = SqlValue.Mn();
                            return result;
                        }
                        flag = ((NameNormalizer.H(left, strict) && IsNull(left)) || (NameNormalizer.H(right, strict) && IsNull(right)));
                        if (flag)
                        {
                            result = SqlValue.F();
                            return result;
                        }
                        result = SqlValue.MM();
                        return result;
                    }
                    else
                    {
                        // Unreachable for And and Or; any other operator gets the same value as a
                        // false AND.
                        result = SqlValue.MM();
                    }
                }
            }
            else
            {
                result = SqlValue.F();
            }
            return result;
        }

        public override bool IsConstant()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Validates only operands that are predicates themselves; other expression operands are
        /// not checked.
        /// </summary>
        public override void Validate()
        {
            bool flag = left is PredicateNode;
            if (flag)
            {
                ((PredicateNode)left).Validate();
            }
            flag = right is PredicateNode;
            if (flag)
            {
                ((PredicateNode)right).Validate();
            }
        }

        public Expression GetLeft()
        {
            Expression result = left;
            return result;
        }

        public Expression GetRight()
        {
            Expression result = right;
            return result;
        }

        public LogicalOperator GetKind()
        {
            LogicalOperator result = logicalOperator;
            return result;
        }

        /// <summary>
        /// The visitor is never called for this node itself, only passed down to predicate
        /// operands. A tree of AND/OR conditions therefore reaches the visitor only at its
        /// non-logical leaves.
        /// </summary>
        public override void Accept(IVisitor visitor)
        {
            Expression leftOperand = GetLeft();
            Expression rightOperand = GetRight();
            bool flag = leftOperand is PredicateNode;
            if (flag)
            {
                ((PredicateNode)leftOperand).Accept(visitor);
            }
            flag = rightOperand is PredicateNode;
            if (flag)
            {
                ((PredicateNode)rightOperand).Accept(visitor);
            }
        }

        /// <summary>
        /// Deep copy: operands are cloned, and null operands stay null.
        /// </summary>
        public override object Clone()
        {
            Expression leftCopy = (left != null) ? ((Expression)left.Clone()) : null;
            Expression rightCopy = (right != null) ? ((Expression)right.Clone()) : null;
            object result = new LogicalCondition(leftCopy, GetKind(), rightCopy);
            return result;
        }

        /// <summary>
        /// True only when NameNormalizer.G yields a Boolean value whose yc(true) is false. A null
        /// value, a non-Boolean value or any exception gives false.
        /// </summary>
        private static bool IsFalse(Expression expression, bool strict)
        {
            bool result = false;
            try
            {
                SqlValue value = NameNormalizer.G(expression, strict);
                bool flag = value != null;
                if (flag)
                {
                    flag = ValueKind.Boolean == value.c();
                    if (flag)
                    {
                        // Passing true to yc means a value that cannot be read still does not
                        // count as false.
                        result = !value.yc(true);
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Mirror of IsFalse: yc(false) must return true, so an unreadable value never counts as
        /// true.
        /// </summary>
        private static bool IsTrue(Expression expression, bool strict)
        {
            bool result = false;
            try
            {
                SqlValue value = NameNormalizer.G(expression, strict);
                bool flag = value != null;
                if (flag)
                {
                    flag = ValueKind.Boolean == value.c();
                    if (flag)
                    {
                        result = value.yc(false);
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Unlike IsTrue and IsFalse, this ignores strict and reads the operand's own GetTruth. Any
        /// exception is treated as not null.
        /// </summary>
        private static bool IsNull(Expression expression)
        {
            bool result;
            try
            {
                SqlValue value = expression.GetTruth();
                bool flag = value != null;
                if (flag)
                {
                    flag = value.S();
                    if (flag)
                    {
                        result = true;
                        return result;
                    }
                }
            }
            catch (Exception)
            {
            }
            result = false;
            return result;
        }
    }

    /// <summary>
    /// Condition tied to a column-set source whose evaluation never succeeds: IsSatisfied and
    /// EvaluateTruth are false, and both truth getters return SqlValue.F().
    /// </summary>
    sealed class TerminalCondition : PredicateNode
    {
        private readonly ColumnSetNode source;

        public TerminalCondition(ColumnSetNode source)
        {
            this.source = source;
        }

        public override void Accept(IVisitor visitor)
        {
            visitor.VisitClause(this);
        }

        /// <summary>
        /// Unconditionally false, whatever the source contains.
        /// </summary>
        public override bool IsSatisfied()
        {
            bool result = false;
            return result;
        }

        public override bool EvaluateTruth(bool strict)
        {
            bool result = false;
            return result;
        }

        public override SqlValue GetTruth()
        {
            SqlValue result = SqlValue.F();
            return result;
        }

        public override SqlValue GetTruthValue(bool strict)
        {
            SqlValue result = SqlValue.F();
            return result;
        }

        public override bool IsConstant()
        {
            bool result = false;
            return result;
        }

        public override void Validate()
        {
        }

        public ColumnSetNode GetSource()
        {
            ColumnSetNode result = source;
            return result;
        }

        /// <summary>
        /// The source is cloned when present, so the copy never shares it with the original.
        /// </summary>
        public override object Clone()
        {
            ColumnSetNode copy = (source != null) ? ((ColumnSetNode)source.Clone()) : null;
            object result = new TerminalCondition(copy);
            return result;
        }
    }
}
