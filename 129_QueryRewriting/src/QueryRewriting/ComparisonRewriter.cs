/*
 * Defines three provider factories that differ only in the argument they pass to the
 * ExpressionFactory base, the QuoteStyle options they hand to b and the name they report, plus
 * several QueryRewriter subclasses that each override RewritePredicate, RewriteExpression or
 * RewriteTableSource to transform a query tree. ComparisonRewriter turns two Wrapper comparison
 * forms into Is checks, ExpressionNormalizer2 rebuilds And/Or trees and remaps operators on
 * column-versus-literal Binary nodes, NegationPusher moves Unary negations down to the
 * comparisons, and SimplificationRewriter folds constant predicates and drops neutral And/Or
 * operands. RuleApplyingRewriter runs a caller-supplied handler list over calls and table sources,
 * checking RewriteRule instances through CanApply/Apply and other handlers through
 * Matches/Rewrite. RuleRegistry holds two static lists filled once with the same six rule types.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Security;
using System.Resources;
using System.Collections;
namespace QueryRewriting
{
    internal sealed class SqliteProvider : ExpressionFactory {
        /// <summary>
        /// Passes null to the base constructor, where the MySQL and Oracle providers pass a Dei or
        /// DeR instance, and then gives b the options from QuoteStyle.Brackets.
        /// </summary>
        public SqliteProvider() : base(null) {
            this.b(QuoteStyle.Brackets.CopyOptions());
        }

        public override string ProviderName()
        {
            string name = "Sqlite";
            return name;
        }

        /// <summary>
        /// Builds a fresh instance through the constructor, so the clone has whatever the
        /// constructor sets up and nothing applied to this instance afterwards.
        /// </summary>
        public override ExpressionFactory Clone()
        {
            ExpressionFactory factory = new SqliteProvider();
            return factory;
        }    }

    internal sealed class MySqlProvider : ExpressionFactory {
        /// <summary>
        /// Same shape as the Sqlite provider, but with a Dei instance for the base and the backtick
        /// quote options.
        /// </summary>
        public MySqlProvider() : base(new Dei()) {
            this.b(QuoteStyle.Backticks.CopyOptions());
        }

        public override string ProviderName()
        {
            string name = "MySQL";
            return name;
        }

        /// <summary>
        /// Like the other providers, cloning goes through the constructor and copies no state from
        /// this instance.
        /// </summary>
        public override ExpressionFactory Clone()
        {
            ExpressionFactory factory = new MySqlProvider();
            return factory;
        }    }

    internal sealed class OracleProvider : ExpressionFactory {
        /// <summary>
        /// Same shape as the other providers, with a DeR instance for the base and the double-quote
        /// options.
        /// </summary>
        public OracleProvider() : base(new DeR()) {
            this.b(QuoteStyle.DoubleQuotes.CopyOptions());
        }

        public override string ProviderName()
        {
            string name = "Oracle";
            return name;
        }

        public override ExpressionFactory Clone()
        {
            ExpressionFactory factory = new OracleProvider();
            return factory;
        }    }

    /// <summary>
    /// Handles only Wrapper predicates and only in the two operator cases below. Every other
    /// predicate, including a Wrapper that matches neither case, goes to the base implementation.
    /// </summary>
    internal sealed class ComparisonRewriter : QueryRewriter {
        protected override Condition RewritePredicate(Condition condition)
        {
            Wrapper wrapper;

            if((object)condition is Wrapper)
            {

                wrapper = (Wrapper)(object)condition;

                // An Equal wrapper whose lZ() is false is replaced by a new wrapper with the same
                // s() and lh() values, false, and the Is operator.
                if(wrapper.V() == ComparisonOperator.Equal && !wrapper.lZ())
                {
                    return new Wrapper (wrapper.s (), wrapper.lh (), false, ComparisonOperator.Is);
                }

                // A NotEqual wrapper whose lZ() is true becomes a Unary around that same kind of
                // Is wrapper, so the result is the negated form of the Equal case.
                if(wrapper.V() == ComparisonOperator.NotEqual && wrapper.lZ())
                {
                    return new Unary(new Wrapper (wrapper.s (), wrapper.lh (), false, ComparisonOperator.Is));
                }

            }

            return base.RewritePredicate(condition);

        }
    }

    /// <summary>
    /// Overrides RewritePredicate without calling the base, so a predicate is handled only by
    /// Normalize and the base traversal never sees it.
    /// </summary>
    internal sealed class ExpressionNormalizer2 : QueryRewriter {
        protected override Condition RewritePredicate(Condition condition)
        {
            Condition result = Normalize (condition);
            return result;
        }

        /// <summary>
        /// Recurses only through Pair nodes, and only into operands that are themselves Conditions.
        /// A Binary nested in a Unary or a Wrapper is therefore never reached, and such conditions
        /// are returned unchanged.
        /// </summary>
        private static Condition Normalize (Condition condition)
        {
            Condition result = condition;

            Pair pair;
            Expression left, right;

            Binary binary;
            if((object)condition is Pair)
            {

                pair = (Pair)(object)condition;
                left = pair.I();
                right = pair.n();

                if((object)left is Condition)
                {
                    left = Normalize((Condition)(object)left);
                }

                if((object)right is Condition)
                {
                    right = Normalize((Condition)(object)right);
                }

                // A new Pair is built even when neither side changed, so the result is never the
                // same object as an input Pair.
                result = new Pair (left, pair.k (), right);

            }
            else
            {
                if((object)condition is Binary)
                {

                    binary = (Binary)(object)condition;

                    // Only a Binary whose O() is a ColumnReference and whose s() is a Literal is
                    // rebuilt. Any other Binary is returned as the same object.
                    if((object)binary.O() is ColumnReference && (object)binary.s() is Literal)
                    {
                        // Each rebuilt Binary takes O() first and s() second. LessThan and
                        // GreaterThan swap, as do LessThanOrEqual and GreaterThanOrEqual, while
                        // Equal and NotEqual keep their operator. For example, a LessThan node
                        // becomes a new node with GreaterThan and the same two operands in that
                        // order.
                        switch (binary.V())
                        {

                        case ComparisonOperator.Equal:
                            result = new Binary (binary.O (), ComparisonOperator.Equal, binary.s());
                            break;

                        case ComparisonOperator.LessThan:
                            result = new Binary (binary.O (), ComparisonOperator.GreaterThan, binary.s());
                            break;

                        case ComparisonOperator.LessThanOrEqual:
                            result = new Binary (binary.O (), ComparisonOperator.GreaterThanOrEqual, binary.s());
                            break;

                        case ComparisonOperator.GreaterThan:
                            result = new Binary (binary.O (), ComparisonOperator.LessThan, binary.s());
                            break;

                        case ComparisonOperator.GreaterThanOrEqual:
                            result = new Binary (binary.O (), ComparisonOperator.LessThanOrEqual, binary.s());
                            break;

                        case ComparisonOperator.NotEqual:
                            result = new Binary (binary.O (), ComparisonOperator.NotEqual, binary.s());
                            break;

                        // Operators not listed leave result as the original Binary.
                        default:
                            break;

                        }
                    }

                }

            }

            return result;

        }
    }

    internal sealed class RuleApplyingRewriter : QueryRewriter {
        /// <summary>
        /// Holds the caller's list itself, not a copy, so later changes to that list change which
        /// handlers run. A null list makes both foreach loops below throw.
        /// </summary>
        private readonly System.Collections.Generic.IList <IFunctionRewriter> handlers;
        public RuleApplyingRewriter (System.Collections.Generic.IList <IFunctionRewriter> extraHandlers)
        {
            handlers = extraHandlers;
        }

        /// <summary>
        /// Only Call expressions are offered to handlers, and only RewriteRule handlers take part
        /// here. Other IFunctionRewriter handlers are skipped for expressions.
        /// </summary>
        protected override Expression RewriteExpression(Expression expression)
        {
            RewriteRule rule;
            RuleContext context;

            if((object)expression is Call)
            {

                // Handlers are tried in list order, and the first rule whose CanApply returns true
                // decides the result. Its Apply result is returned directly, so the base rewrite
                // and any later rules are skipped.
                foreach(IFunctionRewriter handler in handlers)
                {
                    if((object)handler is RewriteRule)
                    {
                        rule = (RewriteRule)(object)handler;
                        // Each rule gets its own new context, with Resolver taken from
                        // CurrentPhase at the time of the call.
                        context = new RuleContext ();
                        context.Resolver = CurrentPhase;

                        if(rule.CanApply((ColumnReference2)(object)expression, context))
                        {
                            return rule.Apply((ColumnReference2)(object)expression, context);
                        }

                    }

                }

            }

            return base.RewriteExpression(expression);

        }

        /// <summary>
        /// Mixes two handler kinds in one pass over the list. A matching RewriteRule ends the
        /// method at once, while a plain handler whose Matches is true replaces source and the loop
        /// goes on with the replaced value.
        /// </summary>
        protected override ColumnReference2 RewriteTableSource (ColumnReference2 source)
        {
            RewriteRule rule;
            RuleContext context;
            foreach (IFunctionRewriter handler in handlers)
            {
                if((object)handler is RewriteRule)
                {
                    rule = (RewriteRule)(object)handler;
                    context = new RuleContext ();
                    context.Resolver = CurrentPhase;

                    // Returning here bypasses base.RewriteTableSource and every later handler,
                    // including rewrites that plain handlers would still have made.
                    if(rule.CanApply (source, context))
                    {
                        return (ColumnReference2)(object)rule.Apply (source, context);
                    }

                }
                else
                {
                    // Later handlers see the source as rewritten by earlier ones. For example,
                    // with a plain handler A followed by a rule B, B's CanApply is called with A's
                    // output.
                    if(handler.Matches (source))
                    {
                        source = (ColumnReference2)(object)handler.Rewrite (source);
                    }

                }

            }

            // Reached only when no rule applied. The base receives the source after all
            // plain-handler rewrites.
            return base.RewriteTableSource (source);

        }
    }

    /// <summary>
    /// Every member has a default that does nothing. A subclass that overrides neither CanApply nor
    /// Matches never fires in RuleApplyingRewriter, because CanApply returns false and this type is
    /// never asked for Matches there.
    /// </summary>
    internal abstract class RewriteRule : IFunctionRewriter {
        public virtual Expression Rewrite (ColumnReference2 source)
        {
            Expression result = null;
            return result;

        }

        public virtual bool Matches (ColumnReference2 source)
        {
            bool result = false;
            return result;

        }

        public virtual Expression Apply (ColumnReference2 source, RuleContext context)
        {
            Expression result = null;
            return result;

        }

        public virtual bool CanApply (ColumnReference2 source, RuleContext context)
        {
            bool result = false;
            return result;

        }
    }

    /// <summary>
    /// Carries the rewriter's CurrentPhase to a rule through the Resolver field. The context is
    /// rebuilt for every rule check.
    /// </summary>
    internal sealed class RuleContext
    {
        public NodeKind Resolver;
    }

    /// <summary>
    /// Static registry only. The static constructor runs once, before first use, and fills both
    /// lists.
    /// </summary>
    internal sealed class RuleRegistry {
        public static CacheList <IFunctionRewriter> Rules;
        public static CacheList <IFunctionRewriter> SecondaryRules;
        static RuleRegistry()
        {
            Rules = new CacheList <IFunctionRewriter> ();
            SecondaryRules = new CacheList <IFunctionRewriter> ();

            // Rules are added in a fixed order. When a list like this is used as handlers for
            // RuleApplyingRewriter, that order decides which matching rule wins.
            Rules.Add (new NullIfRewriter ());
            Rules.Add (new CoalesceRewriter ());
            Rules.Add (new SystemVariableRewriter ());
            Rules.Add (new IifRewriter ());
            Rules.Add (new IfRewriter ());
            Rules.Add (new StdDevRewriter ());

            // SecondaryRules gets its own instances of the same six types, so the two lists share
            // no rule objects.
            SecondaryRules.Add (new NullIfRewriter ());
            SecondaryRules.Add (new CoalesceRewriter ());
            SecondaryRules.Add (new SystemVariableRewriter ());
            SecondaryRules.Add (new IifRewriter ());
            SecondaryRules.Add (new IfRewriter ());
            SecondaryRules.Add (new StdDevRewriter ());

        }

        /// <summary>
        /// The private constructor stops instances from being created. The lists are reached only
        /// through the static fields.
        /// </summary>
        private RuleRegistry()
        {
        }
    }

    internal sealed class SimplificationRewriter : QueryRewriter {
        /// <summary>
        /// A single shared Binary with null operands and the In operator. RewritePredicate returns
        /// this same instance whenever simplification yields a non-Condition value other than
        /// Literal.p().
        /// </summary>
        private static Condition falseCondition = new Binary ((Expression)null, ComparisonOperator.In, (Expression)null);
        /// <summary>
        /// Conditions go to Simplify instead of the base traversal. Because Simplify sends Binary
        /// and Unary operands back through this method, conditions nested in operands are
        /// simplified as well.
        /// </summary>
        protected override Expression RewriteExpression (Expression expression)
        {
            Expression result;
            if((object)expression is Condition)
            {
                result = Simplify (expression);
            }
            else{
                result = base.RewriteExpression (expression);
            }

            return result;

        }

        /// <summary>
        /// For a Call source, each argument is rewritten, and a new node is built only if at least
        /// one argument came back as a different object.
        /// </summary>
        protected override ColumnReference2 RewriteTableSource (ColumnReference2 source)
        {
            Call call;
            ItemList<Expression> arguments, rewrittenArguments;
            bool changed = false;
            Expression argument, rewrittenArgument;
            NamedDerivedTable table;
            ColumnReference2 result;
            ItemEnumerator<Expression> enumerator;
            if((object)source is Call)
            {

                call = (Call)(object)source;
                arguments = call.I();
                rewrittenArguments = new ItemList <Expression> ();
                enumerator = arguments.H();
                // The finally block disposes the enumerator even when RewriteExpression throws
                // partway through the arguments.
                try
                {
                    while(enumerator.MoveNext())
                    {
                        argument = enumerator.Current;

                        rewrittenArgument = RewriteExpression (argument);

                        // The change test compares references, so a rewrite that returns an equal
                        // but newly built node still counts as a change and forces a rebuild.
                        if((object)rewrittenArgument != (object)argument)
                        {

                            changed = true;

                        }

                        rewrittenArguments.Add (rewrittenArgument);
                    }
                }
                finally
                {
                    if(enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                if(changed)
                {
                    // This test sits inside the Call branch, so only a NamedDerivedTable that is
                    // also a Call gets here. It is rebuilt as its own type so that d() is kept,
                    // which the plain Call constructor does not receive.
                    if((object)source is NamedDerivedTable)
                    {
                        table = (NamedDerivedTable)(object)source;
                        result = new NamedDerivedTable (((ColumnReference2)table).GetName (), table.GetAlias (), rewrittenArguments, table.IsNullable (), table.n (), table.d ());

                    }
                    else
                    {
                        result = new Call (((ColumnReference2)call).GetName (), call.GetAlias (), rewrittenArguments, call.IsNullable (), call.n ());

                    }

                }
                else
                {
                    // With no argument changed, the original object is returned and nothing new is
                    // built.
                    result = source;
                }

            }
            else
            {
                result = base.RewriteTableSource (source);
            }

            return result;

        }

        /// <summary>
        /// A null predicate stays null. Otherwise Simplify may return a Literal instead of a
        /// Condition, and this method maps that value back to a Condition or to null.
        /// </summary>
        protected override Condition RewritePredicate (Condition condition)
        {
            Expression simplified;
            Condition result;
            if(condition != null)
            {

                simplified = Simplify (condition);

                if((object)simplified is Condition)
                {
                    result = (Condition)(object)simplified;
                }
                else
                {

                    // Literal.p() is what Simplify returns for a constant whose F(false) is true.
                    // Such a constant means the predicate is dropped, so null is returned.
                    if((object)simplified == (object)Literal.p ())
                    {
                        result = null;
                    }
                    else
                    {

                        // Any other non-Condition result, such as Literal.m() or Literal.O(), is
                        // replaced by the shared falseCondition.
                        result = falseCondition;

                    }

                }

            }
            else
            {
                result = null;
            }

            return result;

        }

        /// <summary>
        /// Constants collapse to one of three Literal values. Pairs may lose an operand, and Binary
        /// and Unary nodes are rebuilt only when an operand comes back as a different object. Any
        /// other expression is returned as it is.
        /// </summary>
        private Expression Simplify (Expression expression)
        {
            ConstantInfo value;

            Pair pair;
            Expression left, right, simplifiedLeft, simplifiedRight;

            Binary binary;

            Unary unary;
            Expression operand, rewrittenOperand;

            Expression result;
            if(expression.IsConstant ())
            {

                value = expression.GetDataType ();
                // This is a reference comparison against ConstantInfo.t(), and it is checked
                // before F, so that value maps to Literal.O() whatever F would give.
                if((object)value == (object)ConstantInfo.t ())
                {
                    result = Literal.O ();

                }
                else{

                    if(value.F (false))
                    {
                        result = Literal.p ();
                    }
                    else
                    {
                        result = Literal.m ();
                    }

                }

            }
            else{

                if((object)expression is Pair)
                {

                    pair = (Pair)(object)expression;
                    left = pair.I ();
                    right = pair.n ();
                    // Both sides are simplified before the And/Or checks, so a side that only
                    // becomes constant after simplification still counts.
                    simplifiedLeft = Simplify (left);
                    simplifiedRight = Simplify (right);

                    if(ConditionKind.And == pair.k ())
                    {
                        // A shortcut applies only when exactly one side is constant. For example,
                        // TRUE AND x>1 returns x>1, while FALSE AND x>1, or two constant sides,
                        // fall through to the end.
                        if(simplifiedLeft.IsConstant () && (simplifiedRight.IsConstant () == false))
                        {
                            if(IsTrueConstant (simplifiedLeft))
                            {
                                return simplifiedRight;
                            }

                        }
                        else
                        {

                            if(simplifiedLeft.IsConstant () == false && (simplifiedRight.IsConstant () == true))
                            {
                                if(IsTrueConstant (simplifiedRight))
                                {
                                    return simplifiedLeft;
                                }

                            }

                        }

                    }
                    else
                    {

                        // Or mirrors the And case: a constant false side is dropped. For example,
                        // x>1 OR FALSE returns x>1.
                        if(ConditionKind.Or == pair.k ())
                        {
                            if(simplifiedLeft.IsConstant () && (simplifiedRight.IsConstant () == false))
                            {
                                if(IsFalseConstant (simplifiedLeft))
                                {
                                    return simplifiedRight;
                                }

                            }
                            else
                            {

                                if(simplifiedLeft.IsConstant () == false && (simplifiedRight.IsConstant () == true))
                                {
                                    if(IsFalseConstant (simplifiedRight))
                                    {
                                        return simplifiedLeft;
                                    }

                                }

                            }

                        }

                    }

                }
                else
                {

                    if((object)expression is Binary)
                    {

                        binary = (Binary)(object)expression;

                        left = binary.s ();
                        right = binary.O ();

                        // Operands go through RewriteExpression rather than Simplify, so a
                        // non-Condition operand also gets the base rewrite.
                        simplifiedLeft = RewriteExpression (left);
                        simplifiedRight = RewriteExpression (right);

                        if((object)left != (object)simplifiedLeft || (object)right != (object)simplifiedRight)
                        {

                            // The rebuild keeps V(), H() and A() from the original node and swaps
                            // in only the rewritten operands.
                            return new Binary (simplifiedLeft, binary.V (), binary.H (), simplifiedRight, binary.A ());

                        }

                    }
                    else
                    {

                        if((object)expression is Unary)
                        {

                            unary = (Unary)(object)expression;
                            operand = unary.d ();
                            rewrittenOperand = RewriteExpression (operand);

                            if((object)operand != (object)rewrittenOperand)
                            {

                                // A Unary is rebuilt only when its operand changed by reference.
                                // Otherwise the same node is returned at the end.
                                return new Unary (rewrittenOperand);

                            }

                        }

                    }

                }

                // Reached when no shortcut or rebuild returned early, so the input object itself
                // is the result.
                result = expression;
            }

            return result;

        }

        /// <summary>
        /// Returns true only for a non-null Boolean-kind constant whose F(true) is false. A null
        /// data type, another literal kind or any thrown exception gives false.
        /// </summary>
        private static bool IsFalseConstant (Expression expression)
        {
            bool result = false;
            ConstantInfo value;
            try{
                value = expression.GetDataType ();
                if(value != null)
                {

                    if(LiteralKind.Boolean == value.x ())
                    {

                        // F is called with true here but with false in IsTrueConstant.
                        result = value.F (true) == false;

                    }

                }

            }
            catch(Exception)
            {
            }

            return result;

        }

        /// <summary>
        /// Mirrors IsFalseConstant: true only for a Boolean-kind value whose F(false) is true, with
        /// any exception swallowed to give false.
        /// </summary>
        private static bool IsTrueConstant (Expression expression)
        {
            bool result = false;
            ConstantInfo value;
            try{
                value = expression.GetDataType ();
                if(value != null)
                {

                    if(LiteralKind.Boolean == value.x ())
                    {

                        result = value.F (false);

                    }

                }

            }
            catch(Exception)
            {
            }

            return result;

        }

    }

    internal sealed class NegationPusher : QueryRewriter {
        /// <summary>
        /// Replaces the base RewritePredicate entirely, so a predicate is handled only by
        /// PushNegations.
        /// </summary>
        protected override Condition RewritePredicate (Condition condition)
        {
            Condition result = PushNegations (condition);
            return result;
        }

        /// <summary>
        /// Walks Pair nodes and stops at the first Unary. A Unary over a Condition is replaced by
        /// Negate of that operand, and a Unary over a non-Condition is left as it is.
        /// </summary>
        private static Condition PushNegations (Condition condition)
        {
            Condition result = condition;

            Pair pair;
            Expression left, right;

            Expression operand;
            if((object)condition is Pair)
            {

                pair = (Pair)(object)condition;
                left = pair.I();
                right = pair.n();

                if((object)left is Condition)
                {
                    left = PushNegations ((Condition)(object)left);
                }

                if((object)right is Condition)
                {
                    right = PushNegations ((Condition)(object)right);
                }

                // Like ExpressionNormalizer2, this always builds a new Pair even when neither side
                // changed.
                result = new Pair (left, pair.k (), right);

            }
            else
            {
                if((object)condition is Unary)
                {
                    operand = ((Unary)(object)condition).d ();
                    if((object)operand is Condition)
                    {
                        result = Negate ((Condition)(object)operand);
                    }
                }

            }

            return result;

        }

        /// <summary>
        /// Pushes a negation one level down. Wrapper and Parameter cannot be inverted here, so they
        /// stay inside a Unary. Pairs are handled with De Morgan's laws, and Binary comparisons
        /// switch to the opposite operator.
        /// </summary>
        private static Condition Negate (Condition condition)
        {
            Condition result = condition;

            Pair pair;
            Expression left, right;

            ConditionKind kind;

            Binary binary;
            if((object)condition is Wrapper)
            {
                result = new Unary (condition);

            }
            else{

                if((object)condition is Parameter)
                {
                    result = new Unary (condition);

                }
                else{

                    if((object)condition is Pair)
                    {

                        pair = (Pair)(object)condition;
                        left = pair.I ();
                        right = pair.n ();

                        // Any kind other than And is treated as Or and turned into And.
                        if(ConditionKind.And == pair.k ())
                        {
                            kind = ConditionKind.Or;
                        }
                        else
                        {
                            kind = ConditionKind.And;
                        }

                        // Each side is wrapped in a Unary and passed through PushNegations, which
                        // calls Negate on it again. For example, NOT (a<5 AND b=1) becomes a>=5 OR
                        // b<>1.
                        result = PushNegations (new Pair (new Unary (left), kind, new Unary (right)));

                    }
                    else
                    {

                        // A double negation cancels: NOT NOT x gives x, which is then normalized
                        // itself. An x that is not a Condition keeps the negation around it.
                        if((object)condition is Unary)
                        {

                            if((object)((Unary)(object)condition).d () is Condition)
                                result = PushNegations ((Condition)(object)((Unary)(object)condition).d ());
                            else
                                result = new Unary (condition);

                        }
                        else
                        {

                            if((object)condition is Binary)
                            {

                                binary = (Binary)(object)condition;

                                // Each comparison is replaced by its logical opposite with the
                                // operands in the same order. For example, NOT (a < 5) becomes a
                                // >= 5, and NOT (x LIKE p) becomes x NOT LIKE p.
                                switch (binary.V())
                                {

                                case ComparisonOperator.Equal:
                                    result = new Binary (binary.s (), ComparisonOperator.NotEqual, binary.O ());
                                    break;

                                case ComparisonOperator.LessThan:
                                    result = new Binary (binary.s (), ComparisonOperator.GreaterThanOrEqual, binary.O ());
                                    break;

                                case ComparisonOperator.LessThanOrEqual:
                                    result = new Binary (binary.s (), ComparisonOperator.GreaterThan, binary.O ());
                                    break;

                                case ComparisonOperator.GreaterThan:
                                    result = new Binary (binary.s (), ComparisonOperator.LessThanOrEqual, binary.O ());
                                    break;

                                case ComparisonOperator.GreaterThanOrEqual:
                                    result = new Binary (binary.s (), ComparisonOperator.LessThan, binary.O ());
                                    break;

                                case ComparisonOperator.NotEqual:
                                    result = new Binary (binary.s (), ComparisonOperator.Equal, binary.O ());
                                    break;

                                case ComparisonOperator.Like:
                                    result = new Binary (binary.s (), ComparisonOperator.NotLike, binary.O ());
                                    break;

                                case ComparisonOperator.IsNot:
                                    result = new Binary (binary.s (), ComparisonOperator.Is, binary.O ());
                                    break;

                                case ComparisonOperator.Is:
                                    result = new Binary (binary.s (), ComparisonOperator.IsNot, binary.O ());
                                    break;

                                case ComparisonOperator.NotLike:
                                    result = new Binary (binary.s (), ComparisonOperator.Like, binary.O ());
                                    break;

                                // In and Exists have no opposite operator here, so the negation
                                // stays as a Unary around the unchanged Binary.
                                case ComparisonOperator.In:
                                case ComparisonOperator.Exists:
                                    result = new Unary (binary);
                                    break;

                                // For Not, the operator is replaced by the value of H() on the
                                // same operands.
                                case ComparisonOperator.Not:
                                    result = new Binary (binary.s (), binary.H (), binary.O ());
                                    break;

                                // Any operator not listed keeps its negation as a Unary wrapper.
                                default:
                                    result = new Unary (binary);
                                    break;

                                }

                            }

                        }

                    }

                }

            }

            return result;

        }

    }
}
