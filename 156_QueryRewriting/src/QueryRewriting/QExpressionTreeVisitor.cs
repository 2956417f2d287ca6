/*
 * Four SqlTreeRewriter subclasses each change one aspect of a parsed SQL tree by overriding
 * RewriteCondition, RewriteOperand or RewriteExpression, and they hand every node kind they do not
 * handle to the base class. EscapeRewriter turns a Like comparison that passes TextUtil's checks
 * into an Equal or NotEqual test. ScopeRewriter replaces each subtree for which NameNormalizer.H
 * holds with a VariableExpression sentinel, and drops neutral Boolean constants from And and Or
 * nodes. GuardedRewriter returns null in place of ORDER BY items whose value is integer zero.
 * NegationPusher moves NOT inward. EscapeRewriter and ScopeRewriter return the very same node when
 * nothing changed, and their callers compare by reference to decide whether to rebuild a parent.
 */
using System;

namespace QueryRewriting
{
		internal sealed class EscapeRewriter:SqlTreeRewriter
		{
				/// <summary>
				/// Dispatches by node kind. A negation goes to RewriteNegation so that a negated
				/// LIKE can become NotEqual, and a plain BinaryExpression may become Equal.
				/// AbstractTerm and all other kinds use the base rewrite.
				/// </summary>
				protected override PredicateNode RewriteCondition (PredicateNode condition)
				{
						PredicateNode result;
						if (condition is WrapperNode) {
								result = this.RewriteNegation ((WrapperNode)condition);
						} else if (condition is AbstractTerm) {
								result = base.RewriteCondition (condition);
						} else if (condition is BinaryExpression) {
								result = this.RewriteLike ((BinaryExpression)condition, ConditionOperator.Equal);
						} else {
								result = base.RewriteCondition (condition);
						}
						return result;
				}

				/// <summary>
				/// Turns NOT (x LIKE p) into a single NotEqual node and drops the wrapper, because
				/// the operator already carries the negation. For any other inner predicate it
				/// rewrites the inner node and builds a new wrapper only when a different object
				/// came back.
				/// </summary>
				private PredicateNode RewriteNegation (WrapperNode wrapper)
				{
						PredicateNode inner = (PredicateNode)wrapper.E ();
						PredicateNode result;
						if (inner is BinaryExpression) {
								PredicateNode rewritten = this.RewriteLike ((BinaryExpression)inner, ConditionOperator.NotEqual);
								// RewriteLike returns its own argument when it declines, so
								// reference equality means nothing changed and the original
								// wrapper can be reused.
								if (object.ReferenceEquals (rewritten, inner)) {
										result = wrapper;
								} else {
										result = rewritten;
								}
						} else {
								PredicateNode rewrittenInner = base.RewriteCondition (inner);
								if (object.ReferenceEquals (rewrittenInner, inner)) {
										result = wrapper;
								} else {
										result = new WrapperNode (rewrittenInner);
								}
						}
						return result;
				}

				/// <summary>
				/// Returns the comparison unchanged unless G() is Like, TextUtil.k reports
				/// SearchResult.None for the pattern, and the text from TextUtil.U can be used.
				/// Otherwise it builds a comparison that keeps the U() side, uses the replacement
				/// operator and puts that text into the N() side.
				/// </summary>
				private BinaryExpression RewriteLike (BinaryExpression comparison, ConditionOperator replacement)
				{
						if (comparison.G () != ConditionOperator.Like) {
								return comparison;
						}
						char[] escapeChars = this.GetEscapeChars (comparison.W ());
						string pattern = comparison.N ().Ta ().c ("");
						TextUtil.SearchResult search = TextUtil.k (pattern, escapeChars);
						if (search != TextUtil.SearchResult.None) {
								return comparison;
						}
						string text = TextUtil.U (pattern, escapeChars);
						// Only a VariableExpression gets its text replaced by ReplaceLiteral. Any
						// other operand is reused as it is, so the rewrite goes ahead only when
						// TextUtil.U returned the pattern unchanged.
						if (!(comparison.N () is VariableExpression) && text != pattern) {
								return comparison;
						}
						// Gets Equal from RewriteCondition and NotEqual from RewriteNegation. This
						// is the three-argument constructor, so the W() operand of the old
						// comparison is not passed on.
						return new BinaryExpression (comparison.U (), replacement, this.ReplaceLiteral (comparison.N (), text));
				}

				/// <summary>
				/// Builds a new VariableExpression with the same name and a SqlValue whose c() and
				/// X() parts are copied from the old value while only the text changes.
				/// Non-variable operands are returned as they are.
				/// </summary>
				private Expression ReplaceLiteral (Expression operand, string text)
				{
						VariableExpression literal = operand as VariableExpression;
						if (literal == null) {
								return operand;
						}
						SqlValue value = literal.GetScope ();
						return new VariableExpression (literal.GetName (), new SqlValue (value.c (), text, value.X ()));
				}

				/// <summary>
				/// Always yields exactly one character. Backslash is used when no operand is given,
				/// when its text is not exactly one character long, or when reading it throws. For
				/// example, text "!" gives '!' and "!!" gives '\\'.
				/// </summary>
				private char[] GetEscapeChars (Expression escape)
				{
						if (escape == null) {
								return new char[] { '\\' };
						}
						try {
								string text = escape.Ta ().c ("");
								if (text.Length == 1) {
										return new char[] { text[0] };
								}
						} catch (Exception) {
						}
						return new char[] { '\\' };
				}
		}

		internal sealed class ScopeRewriter:SqlTreeRewriter
		{
				/// <summary>
				/// Passed to every NameNormalizer call, so the same tree can fold differently
				/// depending on the constructor argument.
				/// </summary>
				private bool useScope;

				public ScopeRewriter (bool d)
				{
						useScope = d;
				}

				/// <summary>
				/// Predicate operands, such as comparison sides or column items, go through
				/// Simplify so that nested conditions fold too. Other operands use the base
				/// rewrite.
				/// </summary>
				protected override Expression RewriteOperand (Expression operand)
				{
						Expression result;
						if (operand is PredicateNode) {
								result = this.Simplify (operand);
						} else {
								result = base.RewriteOperand (operand);
						}
						return result;
				}

				/// <summary>
				/// Each item of an AliasedColumn is rewritten in order. If none came back as a
				/// different object, the original expression is returned, so an unchanged column
				/// keeps its identity.
				/// </summary>
				protected override Expression2 RewriteExpression (Expression2 expression)
				{
						if (!(expression is AliasedColumn)) {
								return base.RewriteExpression (expression);
						}
						AliasedColumn column = (AliasedColumn)expression;
						ExpressionList<Expression> items = column.U ();
						ExpressionList<Expression> rewrittenItems = new ExpressionList<Expression> ();
						bool changed = false;
						using (ListEnumerator<Expression> enumerator = items.c ()) {
								while (enumerator.MoveNext ()) {
										Expression item = enumerator.Current;
										Expression rewritten = this.RewriteOperand (item);
										if (!object.ReferenceEquals (rewritten, item)) {
												changed = true;
										}
										rewrittenItems.Add (rewritten);
								}
						}
						if (!changed) {
								return expression;
						}
						// AggregateWithContext is tested before the generic rebuild, so an
						// aggregate keeps its own type and its extra constructor values.
						if (expression is AggregateWithContext) {
								AggregateWithContext aggregate = (AggregateWithContext)expression;
								return new AggregateWithContext (((Expression2)aggregate).F (), aggregate.t (), rewrittenItems, ((Expression2)aggregate).A (), aggregate.F (), aggregate.A ());
						}
						return new AliasedColumn (((Expression2)column).F (), column.t (), rewrittenItems, column.A (), column.F ());
				}

				/// <summary>
				/// Maps the folded result back to a condition. A predicate is returned as it is and
				/// the missing sentinel becomes null. The empty or anonymous sentinel, or any other
				/// non-predicate, becomes the shared BinaryExpression.M.
				/// </summary>
				protected override PredicateNode RewriteCondition (PredicateNode condition)
				{
						if (condition == null) {
								return null;
						}
						Expression simplified = this.Simplify (condition);
						if (simplified is PredicateNode) {
								return (PredicateNode)simplified;
						}
						if (object.ReferenceEquals (simplified, VariableExpression.GetMissing ())) {
								return null;
						}
						return BinaryExpression.M;
				}

				private Expression Simplify (Expression node)
				{
						// When H holds, the whole node is replaced. A value that is
						// reference-equal to SqlValue.F() gives the empty sentinel, a value for
						// which yc(false) is true gives the missing sentinel, and anything else
						// gives the anonymous one.
						if (NameNormalizer.H (node, this.useScope)) {
								SqlValue value = NameNormalizer.G (node, this.useScope);
								if (object.ReferenceEquals (value, SqlValue.F ())) {
										return VariableExpression.GetEmpty ();
								}
								if (value.yc (false)) {
										return VariableExpression.GetMissing ();
								}
								return VariableExpression.GetAnonymous ();
						}

						Expression result = node;
						if (node is LogicalCondition) {
								LogicalCondition logical = (LogicalCondition)node;
								Expression oldLeft = logical.GetLeft ();
								Expression oldRight = logical.GetRight ();
								Expression left = this.Simplify (oldLeft);
								Expression right = this.Simplify (oldRight);
								// For And, a side that is a true constant is dropped, so TRUE AND
								// x becomes x. This is tried only when exactly one side satisfies
								// H. When neither side or both sides satisfy H, the node is
								// rebuilt if a child changed.
								if (logical.GetKind () == LogicalOperator.And) {
										if (NameNormalizer.H (left, this.useScope) && !NameNormalizer.H (right, this.useScope)) {
												if (IsTrueConstant (left, this.useScope)) {
														return right;
												}
										} else if (!NameNormalizer.H (left, this.useScope) && NameNormalizer.H (right, this.useScope)) {
												if (IsTrueConstant (right, this.useScope)) {
														return left;
												}
										} else if (!(object.ReferenceEquals (oldLeft, left) && object.ReferenceEquals (oldRight, right))) {
												result = new LogicalCondition (left, LogicalOperator.And, right);
										}
								} else if (logical.GetKind () == LogicalOperator.Or) {
										if (NameNormalizer.H (left, this.useScope) && !NameNormalizer.H (right, this.useScope)) {
												if (IsFalseConstant (left, this.useScope)) {
														return right;
												}
										} else if (!NameNormalizer.H (left, this.useScope) && NameNormalizer.H (right, this.useScope)) {
												if (IsFalseConstant (right, this.useScope)) {
														return left;
												}
										} else if (!(object.ReferenceEquals (oldLeft, left) && object.ReferenceEquals (oldRight, right))) {
												result = new LogicalCondition (left, LogicalOperator.Or, right);
										}
								}
						} else if (node is BinaryExpression) {
								BinaryExpression comparison = (BinaryExpression)node;
								Expression oldLeft = comparison.U ();
								Expression oldRight = comparison.N ();
								// The operands go through RewriteOperand so that nested predicates
								// are simplified. The rebuild keeps G(), H() and W(), so only the
								// operands differ.
								Expression left = this.RewriteOperand (oldLeft);
								Expression right = this.RewriteOperand (oldRight);
								if (!(object.ReferenceEquals (oldLeft, left) && object.ReferenceEquals (oldRight, right))) {
										return new BinaryExpression (left, comparison.G (), comparison.H (), right, comparison.W ());
								}
						} else if (node is WrapperNode) {
								WrapperNode wrapper = (WrapperNode)node;
								Expression inner = wrapper.E ();
								// A negation is rebuilt only when its inner operand changed.
								Expression rewritten = this.RewriteOperand (inner);
								if (!object.ReferenceEquals (inner, rewritten)) {
										return new WrapperNode (rewritten);
								}
						}
						return result;
				}

				/// <summary>
				/// An exception from G, a null value or a non-Boolean value all give false, so an
				/// operand that cannot be read as a Boolean constant is never dropped from an Or.
				/// </summary>
				private static bool IsFalseConstant (Expression operand, bool useScope)
				{
						bool result = false;
						try {
								SqlValue value = NameNormalizer.G (operand, useScope);
								if (value != null && value.c () == ValueKind.Boolean) {
										result = !value.yc (true);
								}
						} catch (Exception) {
						}
						return result;
				}

				/// <summary>
				/// Uses the same guards as IsFalseConstant. A true result lets the And branch of
				/// Simplify drop this operand.
				/// </summary>
				private static bool IsTrueConstant (Expression operand, bool useScope)
				{
						bool result = false;
						try {
								SqlValue value = NameNormalizer.G (operand, useScope);
								if (value != null && value.c () == ValueKind.Boolean) {
										result = value.yc (false);
								}
						} catch (Exception) {
						}
						return result;
				}
		}

		internal sealed class GuardedRewriter:SqlTreeRewriter
        {
			private readonly ISourceProvider sourceProvider;
			/// <summary>
			/// Built lazily by GetContext and reused by every later evaluation in this instance.
			/// </summary>
			private ContextBase context;
			private readonly IConnectionHost host;
			public GuardedRewriter (IConnectionHost d)
			{
					this.sourceProvider = FormulaFactory.I;
					host = d;
			}

			protected override Expression RewriteOperand (Expression operand)
			{
					Expression result;
					// Outside ORDER BY, or when Tw() is false, the base rewrite applies. Inside
					// ORDER BY, an operand whose Ta() value is integer zero becomes null, and any
					// other operand is kept without going through the base rewrite.
					bool inOrderBy = this.IsOrderBy () && operand.Tw ();
					if (!inOrderBy) {
							result = base.RewriteOperand (operand);
					} else {
							SqlValue value = operand.Ta ();
							if (this.IsZeroInteger (value)) {
									result = null;
							} else {
									result = operand;
							}
					}
					return result;
			}

			protected override Expression2 RewriteExpression (Expression2 expression)
			{
					// In ORDER BY, an AliasedColumn is executed only when GetExpression succeeds,
					// the result is not constant and uQ(text, "EXPR") holds. An int result of 0
					// then yields null in place of the column.
					if (this.IsOrderBy () && expression is AliasedColumn) {
							IQueryExecutor executor = this.sourceProvider.GetSource (expression);
							IExpression evaluated = null;
							// A failure in GetExpression leaves evaluated null, which keeps the
							// expression. Execute below is outside the try, so its exceptions
							// reach the caller.
							try {
									evaluated = executor.GetExpression (this.GetContext ());
							} catch (Exception) {

							}
							bool isExpression = evaluated != null && !evaluated.IsConstant () && StringUtil2.uQ (evaluated.GetText (), "EXPR");
							if (!isExpression) {
									return expression;
							}
							object value = executor.Execute (this.GetContext (), null);
							// Only a boxed int that equals 0 matches. A long 0 or the string "0"
							// fails the int test, and the expression is kept.
							if (value is int && (int)value == 0) {
									return null;
							}
					}
					return expression;
			}

			private bool IsOrderBy ()
			{
					bool result = this.clauseKind == ResolveMode.OrderBy;
					return result;
			}

			private bool IsZeroInteger (SqlValue value)
			{
					// The kind is checked first, so N(0L) is read only for Integer values. An
					// Integer 0 gives true, an Integer 5 gives false, and any non-integer value
					// gives false.
					bool result = this.IsInteger (value) && value.N (0L) == 0L;
					return result;
			}

			private bool IsInteger (SqlValue value)
			{
					bool result = value.c () == ValueKind.Integer;
					return result;
			}

			private ContextBase GetContext ()
			{
					// Creates the context on first use from host, which must be a ConnectionBase
					// for the cast to succeed, and from parentNode as it is at that moment. Later
					// calls reuse it even if parentNode has changed.
					if (this.context == null) {
							this.context = new QueryContext ((ConnectionBase)this.host, this.parentNode, null);
					}
					return this.context;
			}
		}

		internal sealed class NegationPusher:SqlTreeRewriter
		{
				protected override PredicateNode RewriteCondition (PredicateNode condition)
				{
						PredicateNode result = Push (condition);
						return result;
				}

				/// <summary>
				/// Always builds a new LogicalCondition from pushed children, and replaces a
				/// negated predicate with its Negate result. A non-predicate child or wrapper
				/// content is left as it is, and other node kinds are returned unchanged.
				/// </summary>
				private static PredicateNode Push (PredicateNode node)
				{
						PredicateNode result = node;
						if (node is LogicalCondition) {
								LogicalCondition logical = (LogicalCondition)node;
								Expression left = logical.GetLeft ();
								Expression right = logical.GetRight ();
								if (left is PredicateNode) {
										left = Push ((PredicateNode)left);
								}
								if (right is PredicateNode) {
										right = Push ((PredicateNode)right);
								}
								result = new LogicalCondition (left, logical.GetKind (), right);
						} else if (node is WrapperNode) {
								Expression inner = ((WrapperNode)node).E ();
								if (inner is PredicateNode) {
										result = Negate ((PredicateNode)inner);
								}
						}
						return result;
				}

				private static PredicateNode Negate (PredicateNode node)
				{
						PredicateNode result = node;
						// Terms and terminal conditions have no inverse form here, so they get a
						// wrapper.
						if (node is AbstractTerm) {
								result = new WrapperNode (node);
						} else if (node is TerminalCondition) {
								result = new WrapperNode (node);
						} else if (node is LogicalCondition) {
								LogicalCondition logical = (LogicalCondition)node;
								Expression left = logical.GetLeft ();
								Expression right = logical.GetRight ();
								LogicalOperator kind;
								// De Morgan: any kind other than And becomes And, and And becomes
								// Or, with each side wrapped. Push then negates each side, so NOT
								// (x = 1 AND y < 2) ends as x <> 1 OR y >= 2.
								if (logical.GetKind () == LogicalOperator.And) {
										kind = LogicalOperator.Or;
								} else {
										kind = LogicalOperator.And;
								}
								result = Push (new LogicalCondition (new WrapperNode (left), kind, new WrapperNode (right)));
						} else if (node is WrapperNode) {
								// Double negation cancels: NOT NOT x becomes x, still pushed. An x that
								// is not a PredicateNode keeps the negation around it.
								if (((WrapperNode)node).E () is PredicateNode) {
										result = Push ((PredicateNode)((WrapperNode)node).E ());
								} else {
										result = new WrapperNode (node);
								}
						} else if (node is BinaryExpression) {
								BinaryExpression comparison = (BinaryExpression)node;
								// Each listed operator maps to its complement; for example, NOT (a
								// < b) becomes a >= b. The new node is built from U() and N()
								// only.
								switch (comparison.G ()) {
								case ConditionOperator.Equal:
										result = new BinaryExpression (comparison.U (), ConditionOperator.NotEqual, comparison.N ());
										break;

								case ConditionOperator.LessThan:
										result = new BinaryExpression (comparison.U (), ConditionOperator.GreaterOrEqual, comparison.N ());
										break;

								case ConditionOperator.LessOrEqual:
										result = new BinaryExpression (comparison.U (), ConditionOperator.GreaterThan, comparison.N ());
										break;

								case ConditionOperator.GreaterThan:
										result = new BinaryExpression (comparison.U (), ConditionOperator.LessOrEqual, comparison.N ());
										break;

								case ConditionOperator.GreaterOrEqual:
										result = new BinaryExpression (comparison.U (), ConditionOperator.LessThan, comparison.N ());
										break;

								case ConditionOperator.NotEqual:
										result = new BinaryExpression (comparison.U (), ConditionOperator.Equal, comparison.N ());
										break;

								case ConditionOperator.IsNull:
										result = new BinaryExpression (comparison.U (), ConditionOperator.IsNotNull, comparison.N ());
										break;

								case ConditionOperator.NotIn:
										result = new BinaryExpression (comparison.U (), ConditionOperator.In, comparison.N ());
										break;

								case ConditionOperator.In:
										result = new BinaryExpression (comparison.U (), ConditionOperator.NotIn, comparison.N ());
										break;

								case ConditionOperator.IsNotNull:
										result = new BinaryExpression (comparison.U (), ConditionOperator.IsNull, comparison.N ());
										break;

								case ConditionOperator.Between:
										result = new BinaryExpression (comparison.U (), ConditionOperator.NotBetween, comparison.N ());
										break;

								case ConditionOperator.NotBetween:
										result = new BinaryExpression (comparison.U (), ConditionOperator.Between, comparison.N ());
										break;

								case ConditionOperator.Match:
								// Like and Match have no complement operator here, so the NOT
								// stays around them.
								case ConditionOperator.Like:
										result = new WrapperNode (comparison);
										break;

								// A custom comparison has no known inverse, so the NOT stays
								// around it.
								case ConditionOperator.Custom:
										result = new WrapperNode (comparison);
										break;

								default:
										// Any other operator keeps its NOT wrapper.
										result = new WrapperNode (comparison);
										break;
								}
						}
						return result;
				}
		}
}
