/*
 * Supplies three SQL dialects and several ExpressionRewriter subclasses that reshape boolean
 * filter trees. Each dialect passes a formatter (none for SQLite) to SqlDialect and then
 * configures itself from its DialectRegistry entry. The rewriters override Rewrite overloads for
 * BoolNode, LogicNode or ColumnEntry and handle the node shapes they recognise. Other nodes go to
 * the base implementation, or, in NegationPusher and NotPushdownRewriter, come back unchanged.
 * RuleSetRewriter applies a list of IRewriteRule objects, such as the two static lists in
 * RuleSets, and gives each context-aware rule a fresh EvaluationContext carrying the rewriter's
 * Context. ExpressionNormalizer drops neutral literals from AND and OR, and NotPushdownRewriter
 * moves negations down onto comparisons.
 */
namespace App.Interop {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// SQLite dialect: the base constructor receives a null formatter, unlike the MySQL and Oracle
    /// dialects, and options come from DialectRegistry.Sqlite.
    /// </summary>
    internal sealed class SqliteDialect : SqlDialect {

        public SqliteDialect() : 
                base(null) {
            Configure(DialectRegistry.Sqlite.CreateOptions());
        }

        public override string GetProviderName() {
            string name = "Sqlite";
            return name;
        }

        /// <summary>
        /// Returns a new instance rather than this one, so the constructor runs Configure again and
        /// the caller gets its own dialect state.
        /// </summary>
        public override SqlDialect CreateNew() {
            SqlDialect dialect = new SqliteDialect();
            return dialect;
        }
    }
    
    /// <summary>
    /// MySQL dialect with a MySqlFormatter and the MySql registry options; otherwise built the same
    /// way as SqliteDialect.
    /// </summary>
    internal sealed class MySqlDialect : SqlDialect {

        public MySqlDialect() : 
                base(new MySqlFormatter()) {
            Configure(DialectRegistry.MySql.CreateOptions());
        }

        public override string GetProviderName() {
            string name = "MySQL";
            return name;
        }

        public override SqlDialect CreateNew() {
            SqlDialect dialect = new MySqlDialect();
            return dialect;
        }
    }
    
    /// <summary>
    /// Oracle dialect with an OracleFormatter and the Oracle registry options.
    /// </summary>
    internal sealed class OracleDialect : SqlDialect {

        public OracleDialect() : 
                base(new OracleFormatter()) {
            Configure(DialectRegistry.Oracle.CreateOptions());
        }

        public override string GetProviderName() {
            string name = "Oracle";
            return name;
        }

        public override SqlDialect CreateNew() {
            SqlDialect dialect = new OracleDialect();
            return dialect;
        }
    }
    
    /// <summary>
    /// Turns a non-negated equality comparison, and a negated inequality, into an IS NULL
    /// comparison on the same left operand; every other node goes to the base rewriter.
    /// </summary>
    internal sealed class BooleanRewriter : ExpressionRewriter {

        protected override BoolNode Rewrite(BoolNode node) {
            ComparisonNode comparison;
            bool skip = !(node is ComparisonNode);
            if (!skip) {
                comparison = (ComparisonNode)node;
                // Stays true unless the operator is Equal and IsNegated() is false, so only a
                // plain "a = 5" style node passes this test.
                skip = !((comparison.GetOperator() == NodeKind.Equal) && !comparison.IsNegated());

                if (!skip) {
                    // The left operand is read through a cast to ComparisonExpr, so the node must
                    // also be a ComparisonExpr or the cast throws. The value is kept, the negation
                    // flag becomes false and the kind becomes IsNull.
                    return new ComparisonNode(((ComparisonExpr)comparison).GetLeft(), comparison.GetValue(), false, NodeKind.IsNull);
                }

                // A negated NotEqual is read as a positive equality. It becomes x IS NULL here,
                // the same as a plain equality.
                skip = !((comparison.GetOperator() == NodeKind.NotEqual) && comparison.IsNegated());

                if (!skip) {
                    return new ComparisonNode(((ComparisonExpr)comparison).GetLeft(), comparison.GetValue(), false,
                        NodeKind.IsNull);
                }
            }

            // Non-comparison nodes, and comparisons with any other operator and negation
            // combination, fall through to here.
            return base.Rewrite(node);
        }
    }
    
    /// <summary>
    /// Puts the column on the left of comparisons that have a boolean literal on the left,
    /// recursing through BinaryNode trees. Rewrite does not call the base rewriter, so any other
    /// node kind comes back unchanged.
    /// </summary>
    internal sealed class NegationPusher : ExpressionRewriter {

        protected override BoolNode Rewrite(BoolNode node) {
            BoolNode result = NormalizeOrder(node);
            return result;
        }

        /// <summary>
        /// Recurses into both sides of a BinaryNode. For a ComparisonExpr with a BooleanLiteral on
        /// the left and a ColumnItem on the right, it swaps the operands and mirrors the operator:
        /// "true &lt; col" becomes "col &gt; true", and "true &gt;= col" becomes "col &lt;= true".
        /// Equal and NotEqual keep their operator because they are symmetric.
        /// </summary>
        private static BoolNode NormalizeOrder(BoolNode node) {
            BoolNode result = node;
            BinaryNode binary;
            LogicNode left;
            LogicNode right;
            ComparisonExpr comparison;
            BoolNode normalized;
            bool skip = !(node is BinaryNode);
            if (!skip) {
                binary = (BinaryNode)node;
                left = binary.GetLeft();
                right = binary.GetRight();
                // A side that is not a BoolNode is kept as it is.
                skip = !(left is BoolNode);
                if (!skip) {
                    left = NormalizeOrder((BoolNode)left);
                }

                skip = !(right is BoolNode);
                if (!skip) {
                    right = NormalizeOrder((BoolNode)right);
                }

                // A new BinaryNode is built every time, even when neither side changed, so the
                // result is never the same reference as the input.
                result = new BinaryNode(left, binary.GetOperator(), right);
            }
            else {
                skip = !(node is ComparisonExpr);
                if (!skip) {
                    comparison = (ComparisonExpr)node;
                    // Only the literal-left, column-right shape is swapped; "col = true" and "true
                    // = 1" stay as they are.
                    skip = !((comparison.GetRight() is ColumnItem) && (comparison.GetLeft() is BooleanLiteral));
                    if (!skip) {
                        // An operator not listed, such as Like, leaves result as the original
                        // node.
                        switch (comparison.GetOperator()) {
                            case NodeKind.Equal:
                                result = new ComparisonExpr(comparison.GetRight(), NodeKind.Equal, comparison.GetLeft());
                                break;
                            case NodeKind.LessThan:
                                result = new ComparisonExpr(comparison.GetRight(), NodeKind.GreaterThan, comparison.GetLeft());
                                break;
                            case NodeKind.LessOrEqual:
                                result = new ComparisonExpr(comparison.GetRight(), NodeKind.GreaterOrEqual, comparison.GetLeft());
                                break;
                            case NodeKind.GreaterThan:
                                result = new ComparisonExpr(comparison.GetRight(), NodeKind.LessThan, comparison.GetLeft());
                                break;
                            case NodeKind.GreaterOrEqual:
                                result = new ComparisonExpr(comparison.GetRight(), NodeKind.LessOrEqual, comparison.GetLeft());
                                break;
                            case NodeKind.NotEqual:
                                result = new ComparisonExpr(comparison.GetRight(), NodeKind.NotEqual, comparison.GetLeft());
                                break;
                        }
                    }
                }
            }

            normalized = result;
            return normalized;
        }
    }
    
    /// <summary>
    /// Applies a caller-supplied list of rules in list order. Rules deriving from RewriteRule go
    /// through their context-aware methods, and the first match wins. Other IRewriteRule objects
    /// use Matches and Transform.
    /// </summary>
    internal sealed class RuleSetRewriter : ExpressionRewriter {
        
        /// <summary>
        /// Stores the list reference as given, so later changes the caller makes to that list are
        /// seen by the next Rewrite call.
        /// </summary>
        private readonly IList<IRewriteRule> rules;

        public RuleSetRewriter(IList<IRewriteRule> ruleList) : 
                base() {
            rules = ruleList;
        }

        /// <summary>
        /// Only CompositeQuery nodes are offered to the rules here, and only RewriteRule rules are
        /// consulted; plain IRewriteRule entries are skipped in this overload.
        /// </summary>
        protected override LogicNode Rewrite(LogicNode node) {
            IRewriteRule rule;
            RewriteRule contextRule;
            EvaluationContext context;
            bool matched = node is CompositeQuery;
            if (matched) {
                IEnumerator<IRewriteRule> enumerator = rules.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        rule = enumerator.Current;
                        matched = rule is RewriteRule;
                        if (matched) {
                            contextRule = (RewriteRule)rule;
                            // A fresh context per rule, so nothing one rule puts in it reaches the
                            // next; Environment carries this rewriter's Context.
                            context = new EvaluationContext();
                            context.Environment = Context;
                            // The node is handed over as a ColumnEntry, so the cast needs the
                            // CompositeQuery to also be a ColumnEntry.
                            matched = contextRule.MatchesWithContext((ColumnEntry)node, context);
                            if (matched) {
                                // The first matching rule's result is returned as it is, without
                                // visiting its children through the base rewriter.
                                return contextRule.TransformWithContext((ColumnEntry)node, context);
                            }
                        }
                    }
                } finally {
                    // Disposes the enumerator whether the loop finishes, returns early or throws.
                    matched = enumerator != null;
                    if (matched) {
                        enumerator.Dispose();
                    }
                }
            }

            // With no matching rule, or for a node that is not a CompositeQuery, the base rewriter
            // continues.
            return base.Rewrite(node);
        }

        /// <summary>
        /// A matching RewriteRule ends the loop and returns its result. A matching plain rule
        /// replaces entry and the loop goes on, so later plain rules see the transformed entry.
        /// With plain rules A then B that both match, B.Matches receives A's output, and B's output
        /// then goes to the base rewriter.
        /// </summary>
        protected override ColumnEntry Rewrite(ColumnEntry entry) {
            IRewriteRule rule;
            RewriteRule contextRule;
            EvaluationContext context;
            IEnumerator<IRewriteRule> enumerator = rules.GetEnumerator();
            bool matched;
            try {
                while (enumerator.MoveNext()) {
                    rule = enumerator.Current;
                    matched = rule is RewriteRule;
                    if (matched) {
                        contextRule = (RewriteRule)rule;
                        context = new EvaluationContext();
                        context.Environment = Context;
                        matched = contextRule.MatchesWithContext(entry, context);
                        if (matched) {
                            // A null transform result passes through the cast and is returned as
                            // null; a result that is not a ColumnEntry makes the cast throw.
                            return (ColumnEntry)contextRule.TransformWithContext(entry, context);
                        }
                    } else {
                        matched = rule.Matches(entry);
                        if (matched) {
                            // The same cast applies to plain rules, and the loop continues with
                            // the new entry.
                            entry = (ColumnEntry)rule.Transform(entry);
                        }
                    }
                }
            } finally {
                matched = enumerator != null;
                if (matched) {
                    enumerator.Dispose();
                }
            }

            // Reached only when no RewriteRule matched; entry may already hold the output of plain
            // rules.
            return base.Rewrite(entry);
        }
    }
    
    /// <summary>
    /// Base for context-aware rules. Every method answers "no match" or null, so a subclass must
    /// override MatchesWithContext and TransformWithContext to take part. RuleSetRewriter never
    /// calls Matches or Transform on a RewriteRule.
    /// </summary>
    internal abstract class RewriteRule : IRewriteRule {

        public virtual LogicNode Transform(ColumnEntry entry) {
            LogicNode result = null;
            return result;
        }

        public virtual bool Matches(ColumnEntry entry) {
            bool result = false;
            return result;
        }

        public virtual LogicNode TransformWithContext(ColumnEntry entry, EvaluationContext context) {
            LogicNode result = null;
            return result;
        }

        public virtual bool MatchesWithContext(ColumnEntry entry, EvaluationContext context) {
            bool result = false;
            return result;
        }
    }
    
    /// <summary>
    /// Passed to a single rule call; RuleSetRewriter fills Environment from its own Context.
    /// </summary>
    internal sealed class EvaluationContext {
        public ExecutionContext Environment;
    }

    /// <summary>
    /// Static holder of two rule lists, built once in the static constructor.
    /// </summary>
    internal sealed class RuleSets {
        
        /// <summary>
        /// Public, static and writable: any code may replace or modify this list, and every user
        /// shares the same one.
        /// </summary>
        public static HeaderList<IRewriteRule> PrimaryRules;

        public static HeaderList<IRewriteRule> SecondaryRules;

        /// <summary>
        /// Both lists get the same six rule types in the same order, but as separate instances, so
        /// no rule object is shared between the lists. Order matters because RuleSetRewriter stops
        /// at the first matching context-aware rule.
        /// </summary>
        static RuleSets() {
            PrimaryRules = new HeaderList<IRewriteRule>();
            SecondaryRules = new HeaderList<IRewriteRule>();
            PrimaryRules.Add(new DoubleNegationRule());
            PrimaryRules.Add(new ConstantFoldRule());
            PrimaryRules.Add(new CommutativeRule());
            PrimaryRules.Add(new AbsorptionRule());
            PrimaryRules.Add(new IdempotentRule());
            PrimaryRules.Add(new DistributiveRule());
            SecondaryRules.Add(new DoubleNegationRule());
            SecondaryRules.Add(new ConstantFoldRule());
            SecondaryRules.Add(new CommutativeRule());
            SecondaryRules.Add(new AbsorptionRule());
            SecondaryRules.Add(new IdempotentRule());
            SecondaryRules.Add(new DistributiveRule());
        }

        /// <summary>
        /// The private constructor keeps the class from being instantiated outside itself.
        /// </summary>
        private RuleSets() {
        }
    }
    
    /// <summary>
    /// Simplifies boolean trees by folding literals and removing neutral AND and OR operands, and
    /// rebuilds composite queries whose items change. Unchanged input comes back as the same
    /// reference, and Rewrite(ColumnEntry) relies on that to decide whether to rebuild.
    /// </summary>
    internal sealed class ExpressionNormalizer : ExpressionRewriter {

        /// <summary>
        /// A BoolNode goes straight to Simplify, and everything else goes to the base rewriter.
        /// Simplify calls this method for comparison and negation operands, so the two methods
        /// recurse into each other.
        /// </summary>
        protected override LogicNode Rewrite(LogicNode node) {
            LogicNode result;
            bool skip = !(node is BoolNode);
            if (!skip) {
                result = Simplify(node);
            }
            else {
                result = base.Rewrite(node);
            }

            return result;
        }

        protected override ColumnEntry Rewrite(ColumnEntry entry) {
            CompositeQuery query;
            ItemCollection<LogicNode> items;
            ItemCollection<LogicNode> rewrittenItems;
            bool changed;
            LogicNode item;
            LogicNode rewrittenItem;
            QueryStatement statement;
            ColumnEntry result;
            // Entries that are not composite go to the base rewriter without any work from this
            // class.
            bool skip = !(entry is CompositeQuery);
            if (!skip) {
                query = (CompositeQuery)entry;
                items = query.GetItems();
                rewrittenItems = new ItemCollection<LogicNode>();
                changed = false;
                ExprEnumerator<LogicNode> enumerator = items.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        item = enumerator.Current;
                        // Each item goes through the LogicNode overload, so boolean items are
                        // simplified and the rest are handled by the base.
                        rewrittenItem = Rewrite(item);
                        // A change is detected by reference identity only, so an equal but newly
                        // built item still counts as a change.
                        skip = (object)rewrittenItem == (object)item;
                        if (!skip) {
                            changed = true;
                        }

                        rewrittenItems.Add(rewrittenItem);
                    }
                }
                finally {
                    skip = enumerator != null;
                    if (skip) {
                        ((System.IDisposable)(enumerator)).Dispose();
                    }
                }

                skip = !changed;
                if (!skip) {
                    // A QueryStatement is rebuilt as a QueryStatement so its limit is kept; any
                    // other CompositeQuery is rebuilt without one. Head, target, filter and
                    // ordering pass through unchanged, and only the items are rewritten.
                    skip = !(entry is QueryStatement);
                    if (!skip) {
                        statement = (QueryStatement)entry;
                        result = new QueryStatement(statement.GetHead(), statement.GetTarget(), rewrittenItems, statement.GetFilter(), statement.GetOrdering(), statement.GetLimit());
                    }
                    else {
                        result = new CompositeQuery(query.GetHead(), query.GetTarget(), rewrittenItems, query.GetFilter(), query.GetOrdering());
                    }
                }
                else {
                    // No item changed, so the original entry is returned and the caller can tell
                    // by reference that nothing happened.
                    result = entry;
                }
            }
            else {
                result = base.Rewrite(entry);
            }

            return result;
        }

        /// <summary>
        /// Returns null for null input. A simplified result that is a BoolNode is returned as it
        /// is. Otherwise the TrueValue instance gives null and any other result gives the shared
        /// NeverMatches node.
        /// </summary>
        protected override BoolNode Rewrite(BoolNode node) {
            LogicNode simplified;
            BoolNode result;
            bool present = !(node == null);
            if (!present) {
                result = null;
            }
            else {
                simplified = Simplify(node);
                present = !(simplified is BoolNode);
                if (!present) {
                    result = (BoolNode)simplified;
                }
                else {
                    // Only the very object returned by TrueValue() matches here, not some other
                    // true literal.
                    present = !((object)simplified == (object)BooleanLiteral.TrueValue());
                    if (!present) {
                        result = null;
                    }
                    else {
                        result = NeverMatches;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reduces a node bottom-up. Literals map to the NullValue, TrueValue or FalseValue
        /// singletons. For AND, a true literal on exactly one side is dropped, so "TRUE AND x"
        /// gives x. For OR, a false literal on exactly one side is dropped, so "x OR FALSE" gives
        /// x. Comparisons and negations are rebuilt only when an operand changed.
        /// </summary>
        private LogicNode Simplify(LogicNode node) {
            LiteralInfo literal;
            BinaryNode binary;
            LogicNode left;
            LogicNode right;
            LogicNode simplifiedLeft;
            LogicNode simplifiedRight;
            ComparisonExpr comparison;
            NegationNode negation;
            LogicNode operand;
            LogicNode rewrittenOperand;
            LogicNode result;
            bool skip = !node.IsLiteral();
            if (!skip) {
                literal = node.GetLiteral();
                // Null is recognised by identity with the NullLiteral instance, before any truth
                // test.
                skip = !((object)literal == (object)LiteralInfo.NullLiteral());
                if (!skip) {
                    result = BooleanLiteral.NullValue();
                }
                else {
                    // Any other literal whose ToBoolean(false) is false folds to FalseValue, so
                    // only the true and false singletons come out of this branch.
                    skip = !literal.ToBoolean(false);
                    if (!skip) {
                        result = BooleanLiteral.TrueValue();
                    }
                    else {
                        result = BooleanLiteral.FalseValue();
                    }
                }
            }
            else {
                skip = !(node is BinaryNode);
                if (!skip) {
                    binary = (BinaryNode)node;
                    left = binary.GetLeft();
                    right = binary.GetRight();
                    // Both sides are simplified before the operator is checked, even when neither
                    // side will be dropped.
                    simplifiedLeft = Simplify(left);
                    simplifiedRight = Simplify(right);
                    skip = !(BinaryOperator.And == binary.GetOperator());
                    if (!skip) {
                        // Exactly one side must be a literal; when both are literals, as in "TRUE
                        // AND FALSE", nothing is folded.
                        skip = !(simplifiedLeft.IsLiteral() && !simplifiedRight.IsLiteral());
                        if (!skip) {
                            skip = !IsTrueLiteral(simplifiedLeft);
                            if (!skip) {
                                return simplifiedRight;
                            }
                        }
                        else {
                            skip = !(!simplifiedLeft.IsLiteral() && simplifiedRight.IsLiteral());
                            if (!skip) {
                                skip = !IsTrueLiteral(simplifiedRight);
                                if (!skip) {
                                    return simplifiedLeft;
                                }
                            }
                        }
                    }
                    else {
                        skip = !(BinaryOperator.Or == binary.GetOperator());
                        if (!skip) {
                            skip = !(simplifiedLeft.IsLiteral() && !simplifiedRight.IsLiteral());
                            if (!skip) {
                                skip = !IsFalseLiteral(simplifiedLeft);
                                if (!skip) {
                                    return simplifiedRight;
                                }
                            }
                            else {
                                skip = !(!simplifiedLeft.IsLiteral() && simplifiedRight.IsLiteral());
                                if (!skip) {
                                    skip = !IsFalseLiteral(simplifiedRight);
                                    if (!skip) {
                                        return simplifiedLeft;
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    skip = !(node is ComparisonExpr);
                    if (!skip) {
                        comparison = (ComparisonExpr)node;
                        left = comparison.GetLeft();
                        right = comparison.GetRight();
                        // Operands go through Rewrite(LogicNode), so a boolean operand is
                        // simplified and any other operand reaches the base rewriter.
                        simplifiedLeft = Rewrite(left);
                        simplifiedRight = Rewrite(right);
                        // When both operands come back as the same references, the original
                        // comparison is kept.
                        skip = ((object)left == (object)simplifiedLeft) && ((object)right == (object)simplifiedRight);
                        if (!skip) {
                            // The rebuild keeps the operator, modifier and escape, and changes
                            // only the operands.
                            return new ComparisonExpr(simplifiedLeft, comparison.GetOperator(), comparison.GetModifier(), simplifiedRight, comparison.GetEscape());
                        }
                    }
                    else {
                        skip = !(node is NegationNode);
                        if (!skip) {
                            negation = (NegationNode)node;
                            operand = negation.GetOperand();
                            rewrittenOperand = Rewrite(operand);
                            skip = (object)operand == (object)rewrittenOperand;
                            if (!skip) {
                                return new NegationNode(rewrittenOperand);
                            }
                        }
                    }
                }
                // Every case not returned above, including "FALSE AND x", "TRUE OR x" and binary
                // nodes with two literals, yields the original node, not one built from the
                // simplified children.
                result = node;
            }

            return result;
        }

        /// <summary>
        /// True only for a Boolean-kind literal whose value is false. An exception from GetLiteral
        /// or ToBoolean is swallowed and gives false, so a node that fails to report a literal
        /// counts as not false.
        /// </summary>
        private static bool IsFalseLiteral(LogicNode node) {
            bool isFalse = false;
            LiteralInfo literal;
            bool result;
            try {
                literal = node.GetLiteral();
                bool present = literal != null;
                if (present) {
                    present = LiteralKind.Boolean == literal.GetKind();
                    if (present) {
                        isFalse = !literal.ToBoolean(true);
                    }
                }
            } catch (System.Exception) {
            }

            result = isFalse;
            return result;
        }

        /// <summary>
        /// Mirror of IsFalseLiteral: true only for a Boolean-kind literal whose ToBoolean(false) is
        /// true, and an exception gives false.
        /// </summary>
        private static bool IsTrueLiteral(LogicNode node) {
            bool isTrue = false;
            LiteralInfo literal;
            bool result;
            try {
                literal = node.GetLiteral();
                bool present = literal != null;
                if (present) {
                    present = LiteralKind.Boolean == literal.GetKind();
                    if (present) {
                        isTrue = literal.ToBoolean(false);
                    }
                }
            } catch (System.Exception) {
            }

            result = isTrue;
            return result;
        }
        /// <summary>
        /// AlwaysFalse comparison with null operands. Rewrite(BoolNode) returns it when a filter
        /// simplifies to something other than a BoolNode or TrueValue. Being static, it is a single
        /// instance shared by all normalizers.
        /// </summary>
        private static BoolNode NeverMatches = new ComparisonExpr((LogicNode)null, NodeKind.AlwaysFalse, (LogicNode)null);
    }
    
    /// <summary>
    /// Moves NOT down a BoolNode tree using De Morgan's laws and operator inversion, so negations
    /// end up on comparisons or atomic nodes. Rewrite does not call the base rewriter.
    /// </summary>
    internal sealed class NotPushdownRewriter : ExpressionRewriter {

        protected override BoolNode Rewrite(BoolNode node) {
            BoolNode result = PushDown(node);
            return result;
        }

        /// <summary>
        /// Walks the children of each BinaryNode and replaces any NegationNode whose operand is a
        /// BoolNode with the negated form of that operand. Other nodes, including null, come back
        /// as given.
        /// </summary>
        private static BoolNode PushDown(BoolNode node) {
            BoolNode result = node;
            BinaryNode binary;
            LogicNode left;
            LogicNode right;
            LogicNode operand;
            BoolNode pushed;
            // As in NegationPusher, a binary node is always recreated, even when its children are
            // unchanged.
            bool skip = !(node is BinaryNode);
            if (!skip) {
                binary = (BinaryNode)node;
                left = binary.GetLeft();
                right = binary.GetRight();
                skip = !(left is BoolNode);
                if (!skip) {
                    left = PushDown((BoolNode)left);
                }

                skip = !(right is BoolNode);
                if (!skip) {
                    right = PushDown((BoolNode)right);
                }

                result = new BinaryNode(left, binary.GetOperator(), right);
            }
            else {
                skip = !(node is NegationNode);
                if (!skip) {
                    operand = ((NegationNode)node).GetOperand();
                    // A negation whose operand is not a BoolNode is left as it stands.
                    skip = !(operand is BoolNode);
                    if (!skip) {
                        result = Negate((BoolNode)operand);
                    }
                }
            }

            pushed = result;
            return pushed;
        }

        /// <summary>
        /// Returns the negation of node, pushing it inward where possible. For NOT (a &lt; 5 AND b
        /// = 1), with both sides ComparisonExpr values that are not ComparisonNode, De Morgan gives
        /// (NOT a &lt; 5) OR (NOT b = 1). PushDown then turns the parts into "a &gt;= 5" and "b
        /// &lt;&gt; 1".
        /// </summary>
        private static BoolNode Negate(BoolNode node) {
            BoolNode result = node;
            BinaryNode binary;
            LogicNode left;
            LogicNode right;
            BinaryOperator inverse;
            ComparisonExpr comparison;
            BoolNode negated;
            // ComparisonNode is tested first, so such a node is only wrapped and never reaches the
            // operator switch below.
            bool skip = !(node is ComparisonNode);
            if (!skip) {
                result = new NegationNode(node);
            }
            else {
                skip = !(node is AtomicNode);
                if (!skip) {
                    result = new NegationNode(node);
                }
                else {
                    skip = !(node is BinaryNode);
                    if (!skip) {
                        binary = (BinaryNode)node;
                        left = binary.GetLeft();
                        right = binary.GetRight();
                        // Every operator other than And, not only Or, is mapped to And.
                        skip = binary.GetOperator() != BinaryOperator.And;
                        if (!skip) {
                            inverse = BinaryOperator.Or;
                        }
                        else {
                            inverse = BinaryOperator.And;
                        }

                        // PushDown on the new tree negates each wrapped side in turn, so the
                        // rewrite reaches leaves at any depth.
                        result = PushDown(new BinaryNode(new NegationNode(left), inverse, new NegationNode(right)));
                    }
                    else {
                        skip = !(node is NegationNode);
                        if (!skip) {
                            // A double negation cancels. An inner operand that is not a BoolNode
                            // keeps the negation around it.
                            if (((NegationNode)node).GetOperand() is BoolNode) {
                                result = PushDown((BoolNode)((NegationNode)node).GetOperand());
                            }
                            else {
                                result = new NegationNode(node);
                            }
                        }
                        else {
                            skip = !(node is ComparisonExpr);
                            if (!skip) {
                                comparison = (ComparisonExpr)node;
                                // Each operator maps to its complement, with the operands kept on
                                // their sides: < with >=, <= with >, = with <>, LIKE with NOT
                                // LIKE, and IS NULL with IS NOT NULL.
                                switch (comparison.GetOperator()) {
                                    case NodeKind.Equal:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.NotEqual, comparison.GetRight());
                                        break;
                                    case NodeKind.LessThan:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.GreaterOrEqual, comparison.GetRight());
                                        break;
                                    case NodeKind.LessOrEqual:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.GreaterThan, comparison.GetRight());
                                        break;
                                    case NodeKind.GreaterThan:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.LessOrEqual, comparison.GetRight());
                                        break;
                                    case NodeKind.GreaterOrEqual:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.LessThan, comparison.GetRight());
                                        break;
                                    case NodeKind.NotEqual:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.Equal, comparison.GetRight());
                                        break;
                                    case NodeKind.Like:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.NotLike, comparison.GetRight());
                                        break;
                                    case NodeKind.IsNotNull:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.IsNull, comparison.GetRight());
                                        break;
                                    case NodeKind.IsNull:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.IsNotNull, comparison.GetRight());
                                        break;
                                    case NodeKind.NotLike:
                                        result = new ComparisonExpr(comparison.GetLeft(), NodeKind.Like, comparison.GetRight());
                                        break;
                                    // AlwaysFalse, In and any unlisted operator have no complement
                                    // here, so they are wrapped in a NegationNode.
                                    case NodeKind.AlwaysFalse:
                                    case NodeKind.In:
                                    default:
                                        result = new NegationNode(comparison);
                                        break;
                                    // Rebuilt from the left side, the modifier and the right side.
                                    case NodeKind.Custom:
                                        result = new ComparisonExpr(comparison.GetLeft(), comparison.GetModifier(), comparison.GetRight());
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            negated = result;
            return negated;
        }
    }
}
