/*
 * Rewrites SQL expression trees and describes three database dialects. The rewriters subclass
 * ExpressionRewriter and build new nodes for the cases they handle. RuleApplyingRewriter runs a
 * caller-supplied list of IKeyComparer rules, and RuleRegistry holds two such lists.
 * InsertConcatRule is one rule and relies on the node builders and shared integer literals in
 * RuleHelpers. ConstantFolder collapses conditions that evaluate to literal values, while
 * NegationUnwrapper pushes NOT down through AND/OR nodes and comparisons.
 */
using System;
using System.Collections.Generic;

namespace ConnectionProperties
{
	internal sealed class SqliteDialect : DialectBase
	{
		/// <summary>
		/// Passes null to the base constructor where the MySQL and Oracle dialects pass a
		/// type-mapping object, then hands DialectFormat.k.V() to the inherited V.
		/// </summary>
		public SqliteDialect()
			: base(null)
		{
			V(DialectFormat.k.V());
		}

		public override string DialectName()
		{
			string output = "Sqlite";
			return output;
		}

		/// <summary>
		/// Returns a fresh instance on every call, so callers of Create never share one dialect
		/// object.
		/// </summary>
		public override DialectBase Create()
		{
			DialectBase output = new SqliteDialect();
			return output;
		}
	}
}

namespace ConnectionProperties
{
	internal sealed class MySqlDialect : DialectBase
	{
		/// <summary>
		/// Supplies a new MySqlTypeMapping per instance and hands DialectFormat.A.V() to the
		/// inherited V.
		/// </summary>
		public MySqlDialect()
			: base(new MySqlTypeMapping())
		{
			V(DialectFormat.A.V());
		}

		public override string DialectName()
		{
			string output = "MySQL";
			return output;
		}

		public override DialectBase Create()
		{
			DialectBase output = new MySqlDialect();
			return output;
		}
	}
}

namespace ConnectionProperties
{
	internal sealed class OracleDialect : DialectBase
	{
		/// <summary>
		/// Supplies a new OracleTypeMapping per instance and hands DialectFormat.I.V() to the
		/// inherited V.
		/// </summary>
		public OracleDialect()
			: base(new OracleTypeMapping())
		{
			V(DialectFormat.I.V());
		}

		public override string DialectName()
		{
			string output = "Oracle";
			return output;
		}

		public override DialectBase Create()
		{
			DialectBase output = new OracleDialect();
			return output;
		}
	}
}

namespace ConnectionProperties
{
    /// <summary>
    /// Turns equality tests into membership tests. An ApplyNode whose p() is Equal and whose D() is
    /// false becomes an In node, and one whose p() is NotEqual and whose D() is true becomes NOT of
    /// that In node. Every other condition goes to the base rewriter.
    /// </summary>
    internal sealed class BooleanComparisonRewriter : ExpressionRewriter
    {
        protected override Condition Rewrite(Condition factor)
        {
            if (factor is ApplyNode)
            {
                ApplyNode fact = (ApplyNode)factor;
                if ((fact.p() == BinaryOperator.Equal) && (!fact.D()))
                {
                    // The first operand comes from the node viewed as BinaryExpression2 and the
                    // second from the ApplyNode's own G(). The third constructor argument is
                    // passed as false.
                    return new ApplyNode(((BinaryExpression2)fact).G(), fact.G(), false, BinaryOperator.In);
                }
                else if ((fact.p() == BinaryOperator.NotEqual) && (fact.D()))
                {
                    return new NotExpression(new ApplyNode(((BinaryExpression2)fact).G(), fact.G(), false, BinaryOperator.In));
                }
            }

            return base.Rewrite(factor);
        }
    }
    internal sealed class ComparisonFlipper : ExpressionRewriter
    {
        protected override Condition Rewrite(Condition factor)
        {
            return convertINTERVALToNumber(factor);
        }

        private static Condition convertINTERVALToNumber(Condition origFactor)
        {
            Condition result = origFactor;
            // For an AND/OR-style node, both sides are rewritten recursively when they are
            // conditions, and the node is rebuilt with the same k() value. This lets a flip deep
            // inside the tree be reached.
            if (origFactor is BinaryExpression)
            {
                BinaryExpression arith = (BinaryExpression)origFactor;
                IExpression left = arith.j();
                IExpression right = arith.H();

                if (left is Condition)
                {
                    left = convertINTERVALToNumber((Condition)left);
                }

                if (right is Condition)
                {
                    right = convertINTERVALToNumber((Condition)right);
                }

                result = new BinaryExpression(left, arith.k(), right);
            }
            else if (origFactor is BinaryExpression2)
            {
                BinaryExpression2 datetimeField = (BinaryExpression2)origFactor;
                // Only touches a BinaryExpression2 whose u() is a ColumnReference2 and whose G()
                // is a ColumnSpec. The operand order stays u() then G() while the operator
                // direction is reversed, e.g. LessThan becomes GreaterThan. Equal and NotEqual are
                // rebuilt with the same operator. Any other operator leaves the node as it was.
                if ((datetimeField.u() is ColumnReference2) && (datetimeField.G() is ColumnSpec))
                {
                    switch (datetimeField.p())
                    {
                        case BinaryOperator.Equal:
                            {
                                result = new BinaryExpression2(datetimeField.u(), BinaryOperator.Equal, datetimeField.G());
                                break;
                            }
                        case BinaryOperator.LessThan:
                            {
                                result = new BinaryExpression2(datetimeField.u(), BinaryOperator.GreaterThan, datetimeField.G());
                                break;
                            }
                        case BinaryOperator.LessThanOrEqual:
                            {
                                result = new BinaryExpression2(datetimeField.u(), BinaryOperator.GreaterThanOrEqual, datetimeField.G());
                                break;
                            }
                        case BinaryOperator.GreaterThan:
                            {
                                result = new BinaryExpression2(datetimeField.u(), BinaryOperator.LessThan, datetimeField.G());
                                break;
                            }
                        case BinaryOperator.GreaterThanOrEqual:
                            {
                                result = new BinaryExpression2(datetimeField.u(), BinaryOperator.LessThanOrEqual, datetimeField.G());
                                break;
                            }
                        case BinaryOperator.NotEqual:
                            {
                                result = new BinaryExpression2(datetimeField.u(), BinaryOperator.NotEqual, datetimeField.G());
                                break;
                            }
                    }
                }
            }

            // Any other node type is returned as the same instance.
            return (Condition)result;
        }
    }

	internal sealed class RuleApplyingRewriter : ExpressionRewriter
	{
		/// <summary>
		/// Rules are tried in list order, so reordering the list changes which rewrite wins.
		/// </summary>
		private readonly IList<IKeyComparer> rewriters;

		public RuleApplyingRewriter(IList<IKeyComparer> rewriters)
		{
			this.rewriters = rewriters;
		}

		/// <summary>
		/// Only a FunctionCall2 is offered to the rules, and the first RewriteRule whose
		/// MatchesWithContext returns true supplies the result.
		/// </summary>
		protected override IExpression Rewrite(IExpression expr)
		{
			if (expr is FunctionCall2)
			{
				foreach (IKeyComparer rewriter in rewriters)
				{
					if (rewriter is RewriteRule)
					{
                        // A new RuleContext is built for every rule tried, so nothing a rule
                        // stores in it reaches the next rule.
                        RuleContext param = new RuleContext();
                        param.Catalog = aze;
                        
						RewriteRule GittedItem = (RewriteRule)rewriter;
						if (GittedItem.MatchesWithContext((ColumnExpression)expr, param))
						{
							IExpression rewrittenExpr = GittedItem.RewriteWithContext((ColumnExpression)expr, param);
							return rewrittenExpr;
						}
					}
				}
			}

			// Reached when the node is not a FunctionCall2 or no RewriteRule matched. Comparers
			// that are not RewriteRule are ignored in this overload.
			return base.Rewrite(expr);
		}

		/// <summary>
		/// Two kinds of entries are handled here. A matching RewriteRule returns its result at
		/// once, skipping later entries and the base rewrite. Any other IKeyComparer replaces stmt
		/// with GetKey(stmt) when HasKey(stmt) is true, and the loop continues, so later entries
		/// see the replaced node. For example, InsertConcatRule turns an INSERT call into CONCAT
		/// here before the rest of the list runs.
		/// </summary>
		protected override ColumnExpression Rewrite(ColumnExpression stmt) {

			foreach (IKeyComparer rewriter in rewriters)
			{
				if (rewriter is RewriteRule)
				{
                    RuleContext param = new RuleContext();
                    param.Catalog = aze;
                        
					RewriteRule GittedItem = (RewriteRule)rewriter;
					if (GittedItem.MatchesWithContext(stmt, param))
					{
                        ColumnExpression rewrittenStmt = (ColumnExpression)GittedItem.RewriteWithContext(stmt, param);
						return rewrittenStmt;
					}
				}
				else
				{
					// The result of GetKey is cast to ColumnExpression, so a comparer returning
					// any other IExpression throws InvalidCastException here.
					if (rewriter.HasKey(stmt))
						stmt = (ColumnExpression)rewriter.GetKey(stmt);
				}
			}

			return base.Rewrite(stmt);
		}
	}
	/// <summary>
	/// Base for context-aware rules. Every member returns false or null unless overridden, so a
	/// subclass that does not override MatchesWithContext never fires in RuleApplyingRewriter.
	/// </summary>
	internal abstract class RewriteRule : IKeyComparer
	{
		public virtual IExpression GetKey(ColumnExpression expr) {
            IExpression result = null;
            return result;
		}

		public virtual bool HasKey(ColumnExpression stmt) {
            bool result = false;
            return result;
		}

        public virtual IExpression RewriteWithContext(ColumnExpression expr, RuleContext param)
        {
            IExpression result = null;
            return result;
        }
		public virtual bool MatchesWithContext(ColumnExpression stmt, RuleContext param) {
            bool result = false;
            return result;
        }
	}

    /// <summary>
    /// RuleApplyingRewriter creates one of these and fills Catalog before each match and rewrite
    /// call.
    /// </summary>
    internal sealed class RuleContext
    {
        public SchemaProvider Catalog;
    }
	/// <summary>
	/// The static constructor builds both lists once, each with the same six rule types in the same
	/// order. The lists hold separate instances, so altering one list leaves the other intact. The
	/// fields are public and writable, and the private constructor prevents instances.
	/// </summary>
	internal sealed class RuleRegistry
	{
		public static ItemList<IKeyComparer> StandardRules;
		public static ItemList<IKeyComparer> DialectRules;

		static RuleRegistry() {

			StandardRules = new ItemList<IKeyComparer>();
			StandardRules.Add((IKeyComparer) new ArithmeticRewriteRule());
			StandardRules.Add((IKeyComparer) new StringRewriteRule());
			StandardRules.Add((IKeyComparer) new DateRewriteRule());
			StandardRules.Add((IKeyComparer) new LimitRewriteRule());
			StandardRules.Add((IKeyComparer) new SubqueryRewriteRule());
			StandardRules.Add((IKeyComparer) new ConditionRewriteRule());

			DialectRules = new ItemList<IKeyComparer>();
			DialectRules.Add((IKeyComparer) new ArithmeticRewriteRule());
			DialectRules.Add((IKeyComparer) new StringRewriteRule());
			DialectRules.Add((IKeyComparer) new DateRewriteRule());
			DialectRules.Add((IKeyComparer) new LimitRewriteRule());
			DialectRules.Add((IKeyComparer) new SubqueryRewriteRule());
			DialectRules.Add((IKeyComparer) new ConditionRewriteRule());
		}

		private RuleRegistry() {
		}
	}
	internal sealed class
		ConstantFolder :
			ExpressionRewriter {
		/// <summary>
		/// Shared condition with null operands and the AlwaysFalse operator. It is returned
		/// whenever a condition folds to something that is neither a Condition nor ColumnSpec.p().
		/// </summary>
		private static readonly Condition AlwaysFalseCondition;

		static ConstantFolder() {
			AlwaysFalseCondition = new BinaryExpression2((IExpression) null, BinaryOperator.AlwaysFalse, (IExpression) null);
		}

		/// <summary>
		/// Conditions reached through this general overload go to NormalizeIntervals; this is also
		/// the route NormalizeIntervals uses to reach nested operands.
		/// </summary>
		protected override IExpression Rewrite(IExpression expr) {
            IExpression result = null;
            if (expr is Condition) {
                result = NormalizeIntervals(expr);
            }
            else
            {
                result = base.Rewrite(expr);
            }
		    return result;          
		}

		/// <summary>
		/// For a FunctionCall2, every entry of e() is rewritten. The call is rebuilt only when some
		/// entry comes back as a different reference; otherwise the same stmt is returned, so
		/// callers can spot no change by identity. An AggregateFunctionCall is rebuilt as the same
		/// subtype with its extra G() value.
		/// </summary>
		protected override ColumnExpression Rewrite(ColumnExpression stmt) {
            ColumnExpression result = null;
            if (stmt is FunctionCall2) {
                FunctionCall2 select = (FunctionCall2) stmt;
                ExpressionList<IExpression> fields = select.e();
                ExpressionList<IExpression> rewrittenFields = new ExpressionList<IExpression>();
                bool areFieldsRewritten = false;

                using (ColumnEnumerator<IExpression> expressions = fields.N()) {
                    while (expressions.MoveNext()) {
                        IExpression curr = expressions.Current;
                        IExpression rewrittenCurr = Rewrite(curr);

                        if (rewrittenCurr != curr)
                            areFieldsRewritten = true;

                        rewrittenFields.Add(rewrittenCurr);
                    }
                }

                if (areFieldsRewritten) {
                    if (stmt is AggregateFunctionCall) {
                        AggregateFunctionCall sqlCall = (AggregateFunctionCall) stmt;
                        result = new AggregateFunctionCall(
                            sqlCall.V(), ((ColumnExpression)sqlCall).e(), rewrittenFields, 
                            sqlCall.i(), sqlCall.X(), sqlCall.G()
                        );
                    }
                    else {                        
                        result = new FunctionCall2(select.V(), ((ColumnExpression)select).e(), rewrittenFields, select.i(), select.X());
                    }
                }
                else
                {
                    result = stmt;
                }
            }
            else
            {
                result = base.Rewrite(stmt);
            }
		    return result;
		}

		/// <summary>
		/// Null stays null. A folded result equal to ColumnSpec.p() yields null, so the condition
		/// is dropped. A result that is a Condition is kept, and anything else becomes
		/// AlwaysFalseCondition.
		/// </summary>
		protected override Condition Rewrite(Condition factor) {
            Condition result = null;
            if (factor == null)
            {
                result = null;
            }
            else
            {
                IExpression rewrittenExpr = NormalizeIntervals(factor);
                if (rewrittenExpr is Condition)
                {
                    result = (Condition)rewrittenExpr;
                }
                else if (rewrittenExpr == ColumnSpec.p())
                {
                    result = null;
                }
                else
                {
                    result = AlwaysFalseCondition;
                }
            }
            return result;
		}

		/// <summary>
		/// When WW() is true, the expression is replaced by one of three ColumnSpec values chosen
		/// from Wv(): X() when Wv() equals ArgumentExpression.p(), p() when X(false) is true, and
		/// u() otherwise. When WW() is false, AND/OR nodes, BinaryExpression2 and NotExpression are
		/// walked, and other nodes pass through.
		/// </summary>
		private IExpression NormalizeIntervals(IExpression expr) {

			ArgumentExpression literalValue;
			IExpression result;

			if (expr.WW()) {	
				
				literalValue = expr.Wv();

				if (literalValue == ArgumentExpression.p()) {					
					result = ColumnSpec.X();
				}
				else if (literalValue.X(false)) {
					result = ColumnSpec.p();
				}
				else {					
					result = ColumnSpec.u();
				}
			}
			else {

				result = expr;

				if (expr is BinaryExpression) {

					BinaryExpression arith = (BinaryExpression) expr;
					IExpression left = arith.j();
					IExpression right = arith.H();
					IExpression lvalue = NormalizeIntervals(left);
					IExpression rvalue = NormalizeIntervals(right);
                    // For AND, a side that folded to a value with WW() true is dropped when
                    // isDateTimeNumericLiteral accepts it, leaving the other folded side. For
                    // example, an accepted lvalue with an unfolded rvalue gives result = rvalue.
                    // When both or neither side have WW() true, or the check fails, the original
                    // expr is returned.
                    if (BinaryOperator2.And == arith.k())
                    {
						if ((lvalue.WW()) && (!rvalue.WW()))
						{
							if (isDateTimeNumericLiteral(lvalue)) {
								result = rvalue;
							}
						}
						else if ((!lvalue.WW()) && (rvalue.WW()))
						{
							if (isDateTimeNumericLiteral(rvalue)) {
								result = lvalue;
							}
						}
					}
					else if (BinaryOperator2.Or == arith.k())
					{
						if ((lvalue.WW()) && (!rvalue.WW()))
						{
							if (isIntegerLiteral(lvalue)) {
								result = rvalue;
							}
						}
						else if ((!lvalue.WW()) && (rvalue.WW()))
						{
							if (isIntegerLiteral(rvalue)) {
								result = lvalue;
							}
						}
					}
				}
                else if (expr is BinaryExpression2)
                {
                    BinaryExpression2 datetimeField = (BinaryExpression2)expr;
					IExpression nestedExpr = datetimeField.G();
					IExpression field = datetimeField.u();
					// These calls go through Rewrite(IExpression), so nested conditions come back
					// to NormalizeIntervals and other operands take the base rewrite.
					IExpression rewrittenExpr = Rewrite(nestedExpr);
					IExpression rewrittenField = Rewrite(field);

                    // The node is rebuilt only when an operand changed by reference. The
                    // five-argument constructor keeps p(), Q() and S() from the original.
                    if ((nestedExpr != rewrittenExpr) || (field != rewrittenField))
                        result = new BinaryExpression2(rewrittenExpr, datetimeField.p(), datetimeField.Q(), rewrittenField, datetimeField.S());

                }
                else if (expr is NotExpression)
                {
                    NotExpression cast = (NotExpression)expr;
                    IExpression castExpr = cast.o();                    
					IExpression rewrittenCastExpr = Rewrite(castExpr);

                    if (castExpr != rewrittenCastExpr)
                        result = new NotExpression(rewrittenCastExpr);
                }
			}
            return result;
		}

		/// <summary>
		/// True only for a Boolean-kind Wv() whose X(true) is false. A null Wv() or any exception
		/// gives false.
		/// </summary>
		private static bool isIntegerLiteral(IExpression expr) {

			bool result = false;

            try
            {
				ArgumentExpression literalValue = expr.Wv();
				if (literalValue != null) {

					if (LiteralKind.Boolean == literalValue.k())
						result = !literalValue.X(true);
				}
			} 
            catch (Exception e)
            {
            }
            return result;
		}

		/// <summary>
		/// True only for a Boolean-kind Wv() whose X(false) is true. A null Wv() or any exception
		/// gives false.
		/// </summary>
		private static bool isDateTimeNumericLiteral(IExpression expr) {

			bool result = false;

            try
            {
				ArgumentExpression literalValue = expr.Wv();
				if (literalValue != null) {

					if (LiteralKind.Boolean == literalValue.k())
						result = literalValue.X(false);
				}
			} 
            catch (Exception e)
            {
            }
            return result;

		}

	}

    /// <summary>
    /// Pushes NOT toward the leaves. ConvertExpression walks AND/OR-style nodes and hands each NOT
    /// with a Condition operand to ConvertTimestamp, which applies the negation to that operand.
    /// The two methods call each other until the NOT rests on a node that cannot be inverted.
    /// </summary>
    internal sealed class NegationUnwrapper :
        	ExpressionRewriter {
        protected override Condition Rewrite(Condition factor) {
            return ConvertExpression(factor);
        }

        private static Condition ConvertExpression(Condition origFactor) {
            Condition result = origFactor;
            if (origFactor is BinaryExpression) {
                BinaryExpression arith = (BinaryExpression)origFactor;
                IExpression left = arith.j();
                IExpression right = arith.H();

                if (left is Condition) {
                    left = ConvertExpression((Condition)left);
                }

                if (right is Condition) {
                    right = ConvertExpression((Condition)right);
                }

                result = new BinaryExpression(left, arith.k(), right);
            }
            else               
			{
				// A NOT whose operand is not a Condition, and every other node type, is returned
				// unchanged.
				if (origFactor is NotExpression) {
					IExpression castExpr = ((NotExpression)origFactor).o();
					if (castExpr is Condition) {
						result = ConvertTimestamp((Condition)castExpr);
					}
				}          
            }            

            return (Condition)result;
        }

		private static Condition ConvertTimestamp(Condition origFactor) {
			Condition result = origFactor;
			// ApplyNode and PredicateExpression are not inverted, so the NOT is put back around
			// them.
			if (origFactor is ApplyNode) {
				result = new NotExpression(origFactor);
			}
			else if (origFactor is PredicateExpression) {
				result = new NotExpression(origFactor);
			}
			else if (origFactor is BinaryExpression) {
				// De Morgan's law: NOT(a AND b) becomes (NOT a) OR (NOT b), and any other k()
				// value is treated as OR and turns into AND. The new node goes back through
				// ConvertExpression so each new NOT is pushed further down. For example, NOT over
				// an AND of two comparisons ends as an OR of the two inverted comparisons.
				BinaryExpression arith = (BinaryExpression) origFactor;
				IExpression left = arith.j();
				IExpression right = arith.H();
				BinaryOperator2 op;

				if (arith.k() == BinaryOperator2.And) {
					op = BinaryOperator2.Or;
				}
				else
				{
					op = BinaryOperator2.And;
				}
				result = ConvertExpression(new BinaryExpression(new NotExpression(left), op, new NotExpression(right)));
			}
			else if (origFactor is NotExpression) {
				// Double negation: NOT NOT a reduces to a, converted once more. The cast throws
				// InvalidCastException if the inner operand is not a Condition.
				IExpression castExpr = ((NotExpression)origFactor).o();
				result = ConvertExpression((Condition)castExpr);
			}
			else if (origFactor is BinaryExpression2) {
				BinaryExpression2 sqlfunc = (BinaryExpression2)origFactor;
				// The operands are swapped (G first, u second) as well as the operator being
				// inverted. Any operator not listed stays wrapped in NOT.
				switch (sqlfunc.p()) {
					case BinaryOperator.Equal:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.NotEqual, sqlfunc.u());
						break;
					case BinaryOperator.LessThan:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.GreaterThanOrEqual, sqlfunc.u());
						break;
					case BinaryOperator.LessThanOrEqual:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.GreaterThan, sqlfunc.u());
						break;
					case BinaryOperator.GreaterThan:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.LessThanOrEqual, sqlfunc.u());
						break;
					case BinaryOperator.GreaterThanOrEqual:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.LessThan, sqlfunc.u());
						break;
					case BinaryOperator.NotEqual:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.Equal, sqlfunc.u());
						break;
					case BinaryOperator.Like:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.NotLike, sqlfunc.u());
						break;
					case BinaryOperator.NotIn:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.In, sqlfunc.u());
						break;
					case BinaryOperator.In:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.NotIn, sqlfunc.u());
						break;
					case BinaryOperator.NotLike:
						result = new BinaryExpression2(sqlfunc.G(), BinaryOperator.Like, sqlfunc.u());
						break;
					// AlwaysFalse and Exists keep an explicit NOT.
					case BinaryOperator.AlwaysFalse:
					case BinaryOperator.Exists:
						result = new NotExpression(sqlfunc);
						break;
					// Negated is removed by rebuilding with Q() as the operator and the operands
					// swapped.
					case BinaryOperator.Negated:
						result = new BinaryExpression2(sqlfunc.G(), sqlfunc.Q(), sqlfunc.u());
						break;
					default:
						result = new NotExpression(sqlfunc);
						break;
				}
			}
			return (Condition)result;
		}
    }
	internal abstract class RuleHelpers {
		/// <summary>
		/// Matches only a FunctionCall2 with t() true whose V(), with the first two characters cut
		/// off and whitespace trimmed, passes StringHelper.gM against stmtName. Substring(2) throws
		/// if V() has fewer than two characters.
		/// </summary>
		protected internal static bool MatchesFunction(string stmtName, ColumnExpression stmt)
		{
			bool result;
			if (stmt is FunctionCall2 == false) {
				result = false;
			}
			else if (((FunctionCall2) stmt).t() && StringHelper.gM(stmt.V().Substring(2).Trim(), stmtName)) {
				result = true;
			} else {
				result = false;
			}

			return result;

		}

		/// <summary>
		/// When i() is true on the original call, the value of its e(), viewed as ColumnExpression,
		/// is passed on as the field name so the new call keeps it. Otherwise the field name is
		/// null and the two-argument constructor is used.
		/// </summary>
		protected internal static FunctionCall2 CreateFunctionCall(string functionName, ExpressionList<IExpression> args, FunctionCall2 orig) {

			FunctionCall2 result;
			if (orig.i()) {
				result = CreateFunction(functionName, ((ColumnExpression) orig).e(), args);
			} else {
				result = CreateFunction(functionName, null, args);
			}

			return result;
		}

		protected internal static FunctionCall2 CreateFunction(string functionName, string fieldName, ExpressionList<IExpression> args) {
			FunctionCall2 result;
			if (fieldName != null) {
				result = new FunctionCall2(functionName, fieldName, args);
			} else {
				result = new FunctionCall2(functionName, args);
			}
			return result;
		}

		/// <summary>
		/// Follows the same rule as CreateFunctionCall: with i() true the e() value is kept,
		/// otherwise V() is passed along with a false flag.
		/// </summary>
		protected internal static ColumnExpression CreateArithmeticColumn(ArithmeticOperator op, IExpression lvalue, IExpression rvalue, FunctionCall2 stmt) {
			BinaryArithmetic arith = new BinaryArithmetic(op, lvalue, rvalue);
			ColumnExpression result;
			if (stmt.i()) {
				result = new ArithmeticColumn(((ColumnExpression) stmt).e(), arith);
			} else {
				result = new ArithmeticColumn(stmt.V(), arith, false);
			}
			return result;
		}

		/// <summary>
		/// Shared integer literal nodes. The same instance can appear in many rewritten trees, so
		/// these must not be modified.
		/// </summary>
		public static readonly ColumnSpec OneThousand = new ColumnSpec(LiteralKind.Integer, "1000");
		public static readonly ColumnSpec OneMillion = new ColumnSpec(LiteralKind.Integer, "1000000");
		public static readonly ColumnSpec Sixty = new ColumnSpec(LiteralKind.Integer, "60");
		public static readonly ColumnSpec SecondsPerHour = new ColumnSpec(LiteralKind.Integer, "3600");
		public static readonly ColumnSpec Seven = new ColumnSpec(LiteralKind.Integer, "7");
		public static readonly ColumnSpec Four = new ColumnSpec(LiteralKind.Integer, "4");
		public static readonly ColumnSpec Ten = new ColumnSpec(LiteralKind.Integer, "10");
		public static readonly ColumnSpec Two = new ColumnSpec(LiteralKind.Integer, "2");
		public static readonly ColumnSpec Three = new ColumnSpec(LiteralKind.Integer, "3");

	}

	internal sealed class InsertConcatRule :
		RuleHelpers, IKeyComparer {
		private static readonly string FunctionName = "INSERT";

		/// <summary>
		/// Only a four-argument call is rewritten; any other count returns expr itself. The result
		/// is CONCAT(SUBSTRING(values, 1, start - 1), name, SUBSTRING(values, start + length)). For
		/// example, start 2 and length 3 give SUBSTRING(values, 1, 2 - 1) and SUBSTRING(values, 2 +
		/// 3). The same values node is placed in both SUBSTRING calls.
		/// </summary>
		public IExpression GetKey(ColumnExpression expr) {
			ExpressionList<IExpression> fields = ((FunctionCall2) expr).e();
			IExpression result;
			if (fields.i() == 4) {
				IExpression values = fields.r(0);
				IExpression name = fields.r(3);
				IExpression start = fields.r(1);
				IExpression length = fields.r(2);
				ExpressionList<IExpression> subStrArgs1 = new ExpressionList<IExpression>(3);
				subStrArgs1.Add(values);
				subStrArgs1.Add(new ColumnSpec(LiteralKind.Integer, "1"));
				subStrArgs1.Add(new BinaryArithmetic(ArithmeticOperator.Subtract, start, new ColumnSpec(LiteralKind.Integer, "1")));
				FunctionCall2 subStrCall1 = new FunctionCall2("SUBSTRING", subStrArgs1);
				ExpressionList<IExpression> subStrArgs2 = new ExpressionList<IExpression>(2);
				subStrArgs2.Add(values);
				subStrArgs2.Add(new BinaryArithmetic(ArithmeticOperator.Add, start, length));
				FunctionCall2 subStrCall2 = new FunctionCall2("SUBSTRING", subStrArgs2);
				ExpressionList<IExpression> concatArgs = new ExpressionList<IExpression>(3);
				concatArgs.Add(subStrCall1);
				concatArgs.Add(name);
				concatArgs.Add(subStrCall2);
				result = CreateFunctionCall("CONCAT", concatArgs, (FunctionCall2) expr);
			}
			else {
				result = expr;
			}
			return result;
		}

		/// <summary>
		/// Matching is by name only. The argument count is checked later in GetKey, so an INSERT
		/// with other than four arguments still matches but comes back unchanged.
		/// </summary>
		public bool HasKey(ColumnExpression stmt) {
			bool result = MatchesFunction(FunctionName, stmt);
			return result;
		}
	}
}
