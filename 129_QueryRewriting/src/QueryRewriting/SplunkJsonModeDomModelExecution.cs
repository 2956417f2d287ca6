/*
 * Rewrites parsed query trees before they are used further. TreeRewriter turns right joins into
 * left joins by first flattening each table's join chain and then swapping the sides of any right
 * join. QueryNormalizer runs a normalizing visitor over a statement and gathers its errors into
 * one connector exception; its static helpers rebind column terms and conditions against a list of
 * select columns. NegationSimplifier wraps operator expressions in EXPR calls and moves NEGATE out
 * of aggregate calls. It relies on ExprWrapVisitor, a subclass of the ExpressionVisitor base,
 * which dispatches on node kind and rebuilds a node only when a child changed.
 * PredicateGuardVisitor is another subclass; it wraps non-condition operands of logical pairs and
 * unary conditions in an IS comparison.
 */
using System;

namespace QueryRewriting {
	internal sealed class TreeRewriter : RewriterBase {
		public TreeRewriter(RewriterBase parent, CacheList<System.Exception> errors) : base(parent, errors) {
		}
		/// <summary>
		/// Statements that are not JobHandle instances are left alone. A ColumnPair is handled by
		/// visiting both of its parts recursively. For any other JobHandle, a ChildRewriter runs
		/// over the builder first, so inner queries are converted before this level's tables. After
		/// that, each table holding a right join is flattened, converted and stored back at the
		/// same index.
		/// </summary>
		public override void Visit(TableStatement statement, VisitContext context) {
			if (!(statement is JobHandle)) {
				return;
			}
			if (statement is ColumnPair) {
				Visit(((ColumnPair)statement).n(), context);
				Visit(((ColumnPair)statement).k(), context);
			} else {
				Builder builder = (Builder)statement;
				ChildRewriter childRewriter = new ChildRewriter(this, ciq, context);
				builder.Accept(childRewriter);
				ItemList<SqlTable> tables = builder.d();
				bool changed = false;
				for (int i = 0; i < tables.V(); i++) {
					SqlTable table = tables.d(i);
					if (!HasRightJoin(table)) {
						continue;
					}
					changed = true;
					SqlTable flattened = FlattenJoins(table);
					SqlTable converted = ConvertRightJoins(flattened);
					tables.t(i, converted);
				}
				// The table list is written back to the builder only when at least one entry was
				// replaced; statements without right joins keep their original list.
				if (changed) {
					builder.L(tables);
				}
			}
		}
		/// <summary>
		/// Returns the table unchanged when it is null or has no join. Otherwise it copies the base
		/// table without its join and walks the chain, where each joined table's own join leads to
		/// the next one. Each joined table is attached through
		/// ExpressionRewriter.AttachJoinPredicate with the join's kind and condition data. For
		/// example, A JOIN B whose B carries JOIN C yields A joined to B, and that result joined to
		/// C.
		/// </summary>
		private static SqlTable FlattenJoins(SqlTable table) {
			SqlTable result;
			if (table == null || table.c() == null) {
				return table;
			} else {
				// The copied base depends on the table's shape. For SV() tables the nested table
				// is used directly, for SH() tables a rebuild from F() and A() is used, and in all
				// other cases a plain copy is used.
				if (table.SV()) {
					result = table.n();
				} else {
					if (table.SH()) {
						result = SqlTable.p(table.F()).d(table.A()).d();
					} else {
						result = SqlTable.k(table.d(), table.H(), table.V()).W(table.A()).k();
					}
				}
				SqlJoin join = table.c();
				do {
					SqlTable right = join.V();
					// The joined table is copied with a null join, so that its own join is not
					// attached twice; that join is followed separately through right.c() on the
					// next pass.
					SqlTable plainRight = SqlTable.k(right.d(), right.H(), right.V()).W(right.A()).A(null).V(right.n()).F(right.F()).b(right.y()).x(right.z()).z(right.Sd()).k();
					// When the accumulated result already carries a join (per SF()), it is wrapped
					// through SqlTable.H(...).fT() before the next join is attached.
					if (result.SF()) {
						result = SqlTable.H(result).fT();
					}
					result = ExpressionRewriter.AttachJoinPredicate(result, plainRight, join.d(), join.n(), join.c(), join.A());
					join = right.c();
				} while (join != null);
				return result;
			}
		}
		/// <summary>
		/// Searches depth-first for a join of kind Right. It looks first inside a nested table
		/// (SV()), then at the table's join, and then recursively at that join's right-hand table.
		/// A null table, or one that is neither SF() nor SV(), yields false.
		/// </summary>
		private static bool HasRightJoin(SqlTable table) {
			bool found = false;
			if (table != null && (table.SF() || table.SV())) {
				if (table.SV()) {
					found = HasRightJoin(table.n());
				}
				if (!found && table.SF()) {
					SqlJoin join = table.c();
					if (JoinKind.Right == join.d()) {
						found = true;
					} else {
						found = HasRightJoin(join.V());
					}
				}
			}
			return found;
		}
		/// <summary>
		/// Converts a right join into the equivalent left join by swapping its sides. For example,
		/// A RIGHT JOIN B ON p becomes B LEFT JOIN A ON p. Nested tables are converted first, and
		/// the table is rebuilt only if the nested result is a different object. Only the join held
		/// directly on this table is inspected here; chains are expected to have been flattened
		/// beforehand.
		/// </summary>
		private static SqlTable ConvertRightJoins(SqlTable table) {
			if (table == null || !table.SF() && !table.SV()) {
				return table;
			} else {
				if (table.SV()) {
					SqlTable nested = table.n();
					SqlTable convertedNested = ConvertRightJoins(nested);
					if (nested != convertedNested) {
						table = SqlTable.k(table.d(), table.H(), table.V()).W(table.A()).A(table.c()).V(convertedNested).F(table.F()).b(table.y()).x(table.z()).z(table.Sd()).k();
					}
				}
				if (table.c() != null) {
					SqlJoin join = table.c();
					if (JoinKind.Right == join.d()) {
						SqlTable swapped = join.V();
						// The right-hand table becomes the new base, so any right joins nested
						// inside it are converted before it takes that place.
						if (swapped.SV()) {
							swapped = ConvertRightJoins(swapped);
						}
						SqlTable newBase = swapped;
						// The former left side is rebuilt without its join so that it can become
						// the joined side. A nested table is wrapped, an SH() table is rebuilt
						// from its parts, an SA() table is rebuilt from its query data, and any
						// other table gets a plain copy.
						if (table.SV()) {
							SqlTable inner = table.n();
							swapped = SqlTable.H(inner).fT();
						} else {
							if (table.SH()) {
								swapped = SqlTable.W(table.V()).F(table.F()).W(table.A()).k();
							} else {
								if (table.SA()) {
									SelectQueryData query = table.y();
									swapped = SqlTable.W(query.A()).b(query).k();
								} else {
									swapped = SqlTable.k(table.d(), table.H(), table.V()).W(table.A()).A(null).V(table.n()).F(table.F()).b(table.y()).x(table.z()).z(table.Sd()).k();
								}
							}
						}
						// The new join keeps the original condition data and only changes its kind
						// to Left with the sides swapped.
						join = new SqlJoin(JoinKind.Left, swapped, join.A(), join.c(), join.n());
						table = SqlTable.k(newBase.d(), newBase.H(), newBase.V()).W(newBase.A()).A(join).V(newBase.n()).F(newBase.F()).b(newBase.y()).x(newBase.z()).z(newBase.Sd()).k();
					}
				}
				SqlTable result = table;
				return result;
			}
		}
	}
	internal sealed class QueryNormalizer {
		public QueryNormalizer() {
		}
		private ConnectorException lastError;
		/// <summary>
		/// Builds a caching metadata provider only when connection parameters are given, and clears
		/// its cache after the single visitor pass. The same statement reference that came in is
		/// returned. Errors collected during the pass are turned into lastError, which GetLastError
		/// then exposes.
		/// </summary>
		public TableStatement Normalize(QueryContext context, TableStatement statement, ConnectionParams connection) {
			CacheList<System.Exception> errors = new CacheList<System.Exception>();
			CachingMetadataProvider metadata = null;
			if (connection != null) {
				metadata = new CachingMetadataProvider(connection);
			}
			NormalizeVisitor visitor = new NormalizeVisitor(context, metadata, errors);
			visitor.m(statement);
			if (metadata != null) {
				metadata.ClearCache();
			}
			TableStatement normalized = statement;
			// The last error is cleared first, so a clean run reports no error.
			lastError = null;
			if (errors.Yq() > 0) {
				lastError = BuildError(errors);
			}
			TableStatement result = normalized;
			return result;
		}
		public System.Exception GetLastError() {
			System.Exception error = lastError;
			return error;
		}
		/// <summary>
		/// Finds non-nullable calls whose name is unique among all call columns and rebuilds each
		/// in place. The count includes the call itself, so a count of 1 means no other call shares
		/// the name (matched with Compare.sm). The new alias is the call's name, except for calls
		/// whose k() equals "UDF", which keep their existing alias.
		/// </summary>
		public static void ResolveAmbiguousColumns(ItemList<ColumnReference2> columns) {
			// All calls are gathered in a first pass so that the uniqueness count in the second
			// pass sees every call, including those placed after the current index.
			CacheList<Call> calls = new CacheList<Call>();
			for (int index = 0; index < columns.V(); index++) {
				ColumnReference2 item = columns.d(index);
				if (item is Call) {
					calls.Add((Call)item);
				}
			}
			for (int index = 0; index < columns.V(); index++) {
				ColumnReference2 item = columns.d(index);
				if (item is Call) {
					Call call = (Call)item;
					if (!call.IsNullable()) {
						int count = 0;
						for (int i = 0; i < calls.Yq(); i++) {
							Call other = calls.ai(i);
							if (Compare.sm(((ColumnReference2)other).GetName(), ((ColumnReference2)call).GetName())) {
								count++;
							}
						}
						if (1 == count) {
							bool isUdf = call.k() != null && Compare.sm("UDF", call.k());
							string alias = isUdf ? call.GetAlias() : ((ColumnReference2)call).GetName();
							Call replacement = null;
							if (call is NamedDerivedTable) {
								replacement = new NamedDerivedTable(((ColumnReference2)call).GetName(), alias, call.I(), true, call.n(), ((NamedDerivedTable)call).d());
							} else {
								replacement = new Call(((ColumnReference2)call).GetName(), alias, call.I(), call.n());
							}
							columns.t(index, replacement);
						}
					}
				}
			}
		}
		/// <summary>
		/// Recursively rebinds a term against the given columns. A call is rebuilt only when one of
		/// its arguments changed, and otherwise the same instance is returned. An Aliased term is
		/// always rebuilt around a new Join with rebound sides. AllColumnsRef terms and any
		/// unlisted kinds pass through unchanged.
		/// </summary>
		public static ColumnReference2 RewriteTerm(ColumnReference2 term, ItemList<ColumnReference2> columns) {
			ColumnReference2 result = term;
			if (term is Call) {
				Call call = (Call)term;
				ItemList<Expression> arguments = new ItemList<Expression>();
				bool changed = false;
				foreach (Expression argument in call.I()) {
					if (argument is ColumnReference2) {
						ColumnReference2 rewritten = RewriteTerm((ColumnReference2)argument, columns);
						arguments.Add(rewritten);
						if (rewritten != argument) {
							changed = true;
						}
					} else {
						if (argument is Condition) {
							Condition rewrittenCondition = RewriteCondition((Condition)argument, columns);
							arguments.Add(rewrittenCondition);
							if (rewrittenCondition != argument) {
								changed = true;
							}
						} else {
							arguments.Add(argument);
						}
					}
				}
				if (changed) {
					if (call is NamedDerivedTable) {
						result = new NamedDerivedTable(((ColumnReference2)call).GetName(), call.GetAlias(), arguments, true, call.n(), ((NamedDerivedTable)call).d());
					} else {
						result = new Call(((ColumnReference2)call).GetName(), call.GetAlias(), arguments, call.n());
					}
				} else {
					ColumnReference2 unchanged = call;
					return unchanged;
				}
			} else {
				if (term is Aliased) {
					Aliased aliased = (Aliased)term;
					Join join = (Join)aliased.GetChild();
					Expression left = join.V();
					Expression right = join.A();
					if (left is ColumnReference2) {
						left = RewriteTerm((ColumnReference2)left, columns);
					}
					if (right is ColumnReference2) {
						right = RewriteTerm((ColumnReference2)right, columns);
					}
					result = new Aliased(aliased.GetAlias(), new Join(join.d(), left, right), aliased.IsNullable());
				} else {
					if (term is AllColumnsRef) {
						// all-columns references stay as they are
					} else {
						if (term is ColumnReference) {
							ColumnReference column = (ColumnReference)term;
							// A nullable column reference is rebuilt as a plain reference with the
							// same table and name, without searching the column list.
							if (column.IsNullable()) {
								result = new ColumnReference(column.GetTable(), column.GetName());
							} else {
								ExpressionComparer comparer = new ExpressionComparer();
								ColumnReference2 match = null;
								// The first column that ExpressionComparer treats as equivalent
								// wins; later equivalent columns are ignored. If nothing matches,
								// the original term is returned.
								foreach (ColumnReference2 candidate in columns) {
									if (comparer.AreColumnsEquivalent(column, candidate)) {
										match = candidate;
										break;
									}
								}
								if (match is ColumnReference) {
									// A column match keeps this reference's own table qualifier
									// when it has one, and takes the match's table only when the
									// reference is unqualified; the name always comes from the
									// match.
									if (column.GetTable() != null) {
										result = new ColumnReference(column.GetTable(), match.GetName());
									} else {
										result = new ColumnReference(match.GetTable(), match.GetName());
									}
								} else {
									// A nullable call match is copied with its flag set to false
									// instead of being returned as the shared instance. Any other
									// match is returned as is.
									if (match is Call && match.IsNullable()) {
										if (match is NamedDerivedTable) {
											result = new NamedDerivedTable(match.GetName(), match.GetAlias(), ((NamedDerivedTable)match).I(), false, ((NamedDerivedTable)match).n(), ((NamedDerivedTable)match).d());
										} else {
											result = new Call(match.GetName(), match.GetAlias(), ((Call)match).I(), false, ((Call)match).n());
										}
									} else {
										if (match != null) {
											result = match;
										}
									}
								}
							}
						}
					}
				}
			}
			ColumnReference2 rewrittenTerm = result;
			return rewrittenTerm;
		}
		/// <summary>
		/// Rebuilds a condition with its column terms rebound. Pair and Binary conditions are
		/// always rebuilt, even when nothing inside them changed. A Unary is rebuilt only when its
		/// operand is itself a condition. Parameters, Wrapper conditions and unknown kinds are
		/// returned as they are.
		/// </summary>
		private static Condition RewriteCondition(Condition condition, ItemList<ColumnReference2> columns) {
			Condition result = condition;
			if (condition is Pair) {
				Pair pair = (Pair)condition;
				Expression left = pair.I();
				Expression right = pair.n();
				if (left is Condition) {
					left = RewriteCondition((Condition)left, columns);
				}
				if (right is Condition) {
					right = RewriteCondition((Condition)right, columns);
				}
				result = new Pair(left, pair.k(), right);
			} else {
				if (condition is Parameter) {
					// parameters are kept as they are
				} else {
					if (condition is Unary) {
						Unary unary = (Unary)condition;
						Expression operand = unary.d();
						if (operand is Condition) {
							Condition rewrittenOperand = RewriteCondition((Condition)operand, columns);
							result = new Unary(rewrittenOperand);
						}
					} else {
						if (condition is Wrapper) {
							// wrapped conditions are kept as they are
						} else {
							if (condition is Binary) {
								Binary binary = (Binary)condition;
								Expression left = binary.s();
								Expression right = binary.O();
								if (left is ColumnReference2) {
									left = RewriteTerm((ColumnReference2)left, columns);
								}
								if (right is ColumnReference2) {
									right = RewriteTerm((ColumnReference2)right, columns);
								}
								result = new Binary(left, binary.V(), binary.H(), right);
							}
						}
					}
				}
			}
			Condition rewritten = result;
			return rewritten;
		}
		/// <summary>
		/// Joins all error texts in order, using the Compare.ayf separator between them. The result
		/// is reported as fatal when any error, or that error's inner exception, passes
		/// IsKnownAmbiguityError; otherwise it is reported as a common error.
		/// </summary>
		private static ConnectorException BuildError(CacheList<System.Exception> errors) {
			SqlBuilder message = new SqlBuilder();
			bool fatal = false;
			foreach (System.Exception error in errors) {
				if (message.k() > 0) {
					message.XX(Compare.ayf);
				}
				message.XX(Compare.le(error));
				if (IsKnownAmbiguityError(error)) {
					fatal = true;
				} else {
					if (IsKnownAmbiguityError(error.InnerException)) {
						fatal = true;
					}
				}
			}
			if (fatal) {
				return ErrorFactory.c("Fatal error on normalization", message.ToString(), new object[0]);
			} else {
				return ErrorFactory.c("Common error on normalization", message.ToString(), new object[0]);
			}
		}
		/// <summary>
		/// Returns true for any ConnectorException whose oM() value is not "Normalization No
		/// Support Exception". The column and table ambiguity checks return true early for those
		/// two values. Null input, and exceptions of any other type, yield false.
		/// </summary>
		public static bool IsKnownAmbiguityError(System.Exception error) {
			if (error is ConnectorException && Compare.sm("Column Ambiguous Exception", ((ConnectorException)error).oM())) {
				return true;
			} else {
				if (error is ConnectorException && Compare.sm("Table Ambiguous Exception", ((ConnectorException)error).oM())) {
					return true;
				} else {
					if (error is ConnectorException && !Compare.sm("Normalization No Support Exception", ((ConnectorException)error).oM())) {
						return true;
					} else {
						return false;
					}
				}
			}
		}
		public static bool Enabled = false;
	}
	internal sealed class NegationSimplifier : QueryRewriter {
		/// <summary>
		/// Reports whether an expression holds an Aliased or Join node at any depth. Calls are
		/// searched through their arguments, skipping null arguments, and the search stops at the
		/// first hit. Conditions are delegated to ConditionContainsOperator. Any other expression
		/// yields false.
		/// </summary>
		private static bool ContainsOperator(Expression expression) {
			bool found = false;
			if (expression is Aliased) {
				found = true;
			} else {
				if (expression is Join) {
					found = true;
				} else {
					if (expression is Call) {
						Call call = (Call)expression;
						foreach (Expression argument in call.I()) {
							if (argument != null) {
								found = ContainsOperator(argument);
								if (found) {
									break;
								}
							}
						}
					} else {
						if (expression is Condition) {
							found = ConditionContainsOperator((Condition)expression);
						}
					}
				}
			}
			return found;
		}
		/// <summary>
		/// Checks a Binary on both operands. For a Pair, it checks the left operand and then the
		/// right one, where each side is searched only when it is a Condition or a Call. Any other
		/// condition kind yields false.
		/// </summary>
		private static bool ConditionContainsOperator(Condition condition) {
			bool found = false;
			if (condition is Binary) {
				Binary binary = (Binary)condition;
				Expression left = binary.s();
				Expression right = binary.O();
				if (ContainsOperator(left) || ContainsOperator(right)) {
					found = true;
				}
			} else {
				if (condition is Pair) {
					Pair pair = (Pair)condition;
					if (pair.I() is Condition) {
						found = ConditionContainsOperator((Condition)pair.I());
					}
					if (!found && pair.I() is Call) {
						found = ContainsOperator(pair.I());
					}
					if (!found && pair.n() is Condition) {
						found = ConditionContainsOperator((Condition)pair.n());
					}
					if (!found && pair.n() is Call) {
						found = ContainsOperator(pair.n());
					}
				}
			}
			bool result = found;
			return result;
		}
		/// <summary>
		/// Rewrites the table's source statement with a fresh NegationSimplifier, and rewrites the
		/// nested table, the joined table and the join predicate recursively. The table is rebuilt
		/// whenever anything reports a change. The source statement itself is rewritten through its
		/// own object, so the rebuilt table reuses the same source reference.
		/// </summary>
		protected override SqlTable RewriteSelectCoreSource(SqlTable table) {
			JobHandle source = table.F();
			SqlTable nested = table.n();
			SqlJoin join = table.c();
			bool changed = false;
			if (source != null) {
				QueryRewriter rewriter = new NegationSimplifier();
				changed = rewriter.Rewrite(new CommandText((TableStatement)source));
			}
			if (nested != null) {
				SqlTable rewrittenNested = RewriteSelectCoreSource(nested);
				if (rewrittenNested != nested) {
					nested = rewrittenNested;
					changed = true;
				}
			}
			if (join != null) {
				SqlTable joinedTable = RewriteSelectCoreSource(join.V());
				Condition joinCondition = RewritePredicate(join.A());
				if (joinedTable != join.V() || joinCondition != join.A()) {
					join = new SqlJoin(join.d(), joinedTable, joinCondition, join.c(), join.n());
					changed = true;
				}
			}
			if (changed) {
				table = SqlTable.k(table.d(), table.H(), table.V()).W(table.A()).A(join).V(nested).F(source).b(table.y()).x(table.z()).z(table.Sd()).k();
			}
			SqlTable result = table;
			return result;
		}
		/// <summary>
		/// Checks three cases in order. A term containing an operator is wrapped entirely. A term
		/// whose operand contains an operator keeps its name and gets the wrapped operand. A call
		/// matching the unsupported-call check with one NEGATE argument has the negation moved
		/// outward. All other terms fall through to the base rewrite.
		/// </summary>
		protected override ColumnReference2 RewriteTableSource(ColumnReference2 term) {
			if (ContainsOperator(term)) {
				ExprWrapVisitor visitor = new ExprWrapVisitor();
				visitor.TryApply((Expression)term);
				return (ColumnReference2)visitor.GetResult();
			} else {
				if (term.GetOperand() != null && ContainsOperator(term.GetOperand())) {
					ExprWrapVisitor visitor = new ExprWrapVisitor();
					visitor.TryApply(term.GetOperand());
					return new ColumnReference(term.GetName(), visitor.GetResult());
				} else {
					if (QueryShapeChecks.ContainsUnsupportedCall(term)) {
						Call call = (Call)term;
						// The negation is moved outside the aggregate: MIN(NEGATE(x)) becomes
						// NEGATE(MAX(x)), MAX(NEGATE(x)) becomes NEGATE(MIN(x)), and any other
						// call such as SUM(NEGATE(x)) becomes NEGATE(SUM(x)). The new calls reuse
						// the existing argument lists and overwrite their first entry in place.
						if (1 == call.I().V() && call.I().d(0) is Call) {
							Call negation = (Call)call.I().d(0);
							if (Compare.sm("NEGATE", ((ColumnReference2)negation).GetName())) {
								Expression operand = negation.I().d(0);
								if (Compare.sm("MIN", ((ColumnReference2)call).GetName())) {
									call = new Call("MAX", call.GetAlias(), call.I());
									call.I().t(0, operand);
								} else {
									if (Compare.sm("MAX", ((ColumnReference2)call).GetName())) {
										call = new Call("MIN", call.GetAlias(), call.I());
										call.I().t(0, operand);
									} else {
										call.I().t(0, operand);
									}
								}
								negation.I().t(0, call);
								negation = new Call("NEGATE", call.GetAlias(), negation.I());
								ColumnReference2 result = negation;
								return result;
							}
							ColumnReference2 rewritten = base.RewriteTableSource(term);
							// A call matching the unsupported-call check whose single argument is
							// not a NEGATE call goes to the base rewrite; so does any other shape.
							return rewritten;
						}
					}
					return base.RewriteTableSource(term);
				}
			}
		}
		/// <summary>
		/// Join expressions are turned into EXPR calls through ExprWrapVisitor; all other
		/// expressions use the base rewrite.
		/// </summary>
		protected override Expression RewriteExpression(Expression expression) {
			if (expression is Join) {
				ExprWrapVisitor visitor = new ExprWrapVisitor();
				visitor.TryApply(expression);
				return visitor.GetResult();
			} else {
				return base.RewriteExpression(expression);
			}
		}
	}
	/// <summary>
	/// A base rewriter that dispatches on node kind. It returns the same instance whenever no child
	/// changed, so callers can detect a change by comparing references. Subclasses override
	/// individual Transform overloads; any kinds not handled are returned unchanged.
	/// </summary>
	internal abstract class ExpressionVisitor {
		protected internal Expression CurrentNode;
		/// <summary>
		/// The mode is recorded only once per visitor, from the first node kind that is seen (Term
		/// or Predicate). It is set temporarily to Argument while a call's arguments are
		/// transformed, and restored afterwards.
		/// </summary>
		protected internal ExpressionVisitor.VisitMode mode;
		private Expression result;
		protected internal ExpressionVisitor() {
			this.mode = ExpressionVisitor.VisitMode.None;
		}
		/// <summary>
		/// Stores the root node and its transformed result for GetResult. It returns true when the
		/// result is a different object from the input.
		/// </summary>
		protected internal bool TryApply(Expression node) {
			this.CurrentNode = node;
			this.result = this.Transform(this.CurrentNode);
			bool changed = this.result != this.CurrentNode;
			return changed;
		}
		protected internal Expression GetResult() {
			Expression current = this.result;
			return current;
		}
		protected internal virtual Expression Transform(Expression node) {
			Expression transformed = node;
			if (node is ColumnReference2) {
				if (this.mode == ExpressionVisitor.VisitMode.None) {
					this.mode = ExpressionVisitor.VisitMode.Term;
				}
				transformed = this.Transform((ColumnReference2)node);
			} else {
				if (node is Condition) {
					if (this.mode == ExpressionVisitor.VisitMode.None) {
						this.mode = ExpressionVisitor.VisitMode.Predicate;
					}
					transformed = this.Transform((Condition)node);
				}
			}
			Expression output = transformed;
			return output;
		}
		protected internal virtual ColumnReference2 Transform(ColumnReference2 term) {
			ColumnReference2 transformed = term;
			if (term is ColumnReference) {
				transformed = this.Transform((ColumnReference)term);
			} else {
				if (term is Call) {
					transformed = this.Transform((Call)term);
				} else {
					if (term is Aliased) {
						transformed = this.Transform((Aliased)term);
					} else {
						if (term is NamedItem) {
							transformed = this.Transform((NamedItem)term);
						} else {
							if (term is PlaceholderItem) {
								transformed = this.Transform((PlaceholderItem)term);
							}
						}
					}
				}
			}
			ColumnReference2 output = transformed;
			return output;
		}
		protected internal virtual ColumnReference2 Transform(ColumnReference column) {
			ColumnReference2 output = column;
			return output;
		}
		protected internal virtual ColumnReference2 Transform(Call call) {
			ItemList<Expression> arguments = new ItemList<Expression>();
			ExpressionVisitor.VisitMode previousMode = this.mode;
			this.mode = ExpressionVisitor.VisitMode.Argument;
			bool changed = false;
			foreach (Expression argument in call.I()) {
				Expression transformed = this.Transform(argument);
				if (transformed != argument) {
					changed = true;
				}
				arguments.Add(transformed);
			}
			this.mode = previousMode;
			// The call is rebuilt only when an argument changed.
			if (!changed) {
				return call;
			}
			ColumnReference2 output;
			if (call is NamedDerivedTable) {
				output = new NamedDerivedTable(((ColumnReference2)call).GetName(), call.GetAlias(), arguments, call.IsNullable(), call.n(), ((NamedDerivedTable)call).d());
			} else {
				output = new Call(((ColumnReference2)call).GetName(), call.GetAlias(), arguments, call.IsNullable(), call.n());
			}
			return output;
		}
		protected internal virtual ColumnReference2 Transform(Aliased aliased) {
			// The child of an Aliased term must be a Join, because the cast fails for any other
			// kind. A new Aliased is created only when either side of the join changed.
			Join join = (Join)aliased.GetChild();
			Join rewrittenJoin = join;
			Expression left = join.V();
			Expression right = join.A();
			Expression newLeft = this.Transform(left);
			Expression newRight = this.Transform(right);
			if (newLeft != left || newRight != right) {
				rewrittenJoin = new Join(join.d(), newLeft, newRight);
			}
			ColumnReference2 output;
			if (rewrittenJoin != join) {
				output = new Aliased(aliased.GetAlias(), rewrittenJoin, aliased.IsNullable());
			} else {
				output = aliased;
			}
			return output;
		}
		protected internal virtual ColumnReference2 Transform(PlaceholderItem placeholder) {
			ColumnReference2 output = placeholder;
			return output;
		}
		protected internal virtual ColumnReference2 Transform(NamedItem item) {
			ColumnReference2 output = item;
			return output;
		}
		/// <summary>
		/// Pair, Binary and Unary conditions are rebuilt only when a transformed operand differs,
		/// and the Binary copy keeps the value of binary.A(). Any other condition, or one with no
		/// change, is returned as the same instance.
		/// </summary>
		protected internal virtual Condition Transform(Condition condition) {
			if (condition is Pair) {
				Pair pair = (Pair)condition;
				Expression left = pair.I();
				Expression newLeft = this.Transform(left);
				Expression right = pair.n();
				Expression newRight = this.Transform(right);
				if (newLeft != left || newRight != right) {
					condition = new Pair(newLeft, pair.k(), newRight);
					return condition;
				}
			} else {
				if (condition is Binary) {
					Binary binary = (Binary)condition;
					Expression left = binary.s();
					Expression newLeft = this.Transform(left);
					Expression right = binary.O();
					Expression newRight = this.Transform(right);
					if (newLeft != left || newRight != right) {
						condition = new Binary(newLeft, binary.V(), binary.H(), newRight, binary.A());
						return condition;
					}
				} else {
					if (condition is Unary) {
						Unary unary = (Unary)condition;
						Expression operand = this.Transform(unary.d());
						if (operand != unary.d()) {
							Condition negated = new Unary(operand);
							return negated;
						}
					}
				}
			}
			Condition output = condition;
			return output;
		}
		protected internal enum VisitMode {
			None,
			Term,
			Argument,
			Predicate,
		}
	}
	/// <summary>
	/// Makes every non-condition operand of a Pair or Unary into an explicit test against a
	/// literal, using the form operand IS "PREDICT TRUE" literal. Because each wrap creates a new
	/// object, a Pair with any non-condition side is always rebuilt. Other condition kinds use the
	/// base transform.
	/// </summary>
	internal sealed class PredicateGuardVisitor : ExpressionVisitor {
		protected internal override Condition Transform(Condition condition) {
			if (condition is Pair) {
				Pair pair = (Pair)condition;
				Expression left = pair.I();
				if (left is Condition) {
					left = this.Transform((Condition)left);
				} else {
					left = new Binary(left, ComparisonOperator.Is, "PREDICT TRUE", (Expression)new Literal(ConstantInfo.H()));
				}
				Expression right = pair.n();
				if (right is Condition) {
					right = this.Transform((Condition)right);
				} else {
					right = new Binary(right, ComparisonOperator.Is, "PREDICT TRUE", (Expression)new Literal(ConstantInfo.H()));
				}
				if (left != pair.I() || right != pair.n()) {
					condition = new Pair(left, pair.k(), right);
					Condition rewritten = condition;
					return rewritten;
				}
			} else {
				if (condition is Unary) {
					Unary unary = (Unary)condition;
					Expression operand = unary.d();
					// A non-condition operand under a Unary is compared with a Boolean TRUE
					// literal built here, while Pair sides use the literal from ConstantInfo.H().
					if (!(operand is Condition)) {
						ConstantInfo trueValue = new ConstantInfo(LiteralKind.Boolean, "TRUE");
						Condition guarded = new Unary(new Binary(operand, ComparisonOperator.Is, "PREDICT TRUE", (Expression)new Literal(trueValue)));
						return guarded;
					}
					Condition inner = this.Transform((Condition)operand);
					if (inner != operand) {
						return new Unary(inner);
					}
				} else {
					Condition transformed = base.Transform(condition);
					return transformed;
				}
			}
			Condition output = condition;
			return output;
		}
		public PredicateGuardVisitor() {
		}
	}
	/// <summary>
	/// Replaces each Join node with a call of the form EXPR(string literal from join.H(), left,
	/// right), with both sides transformed recursively. For example, a join of a and b becomes
	/// EXPR(text, a, b). Other nodes use the base dispatch.
	/// </summary>
	internal sealed class ExprWrapVisitor : ExpressionVisitor {
		protected internal override Expression Transform(Expression node) {
			Join join;
			Expression left;
			Expression right;
			ItemList<Expression> arguments;
			Call call;
			Expression output;
			if (node is Join) {
				join = (Join)node;
				left = join.V();
				right = join.A();
				arguments = new ItemList<Expression>();
				arguments.Add(new Literal(LiteralKind.String, join.H()));
				arguments.Add(this.Transform(left));
				arguments.Add(this.Transform(right));
				call = new Call("EXPR", arguments);
				output = call;
			} else {
				output = base.Transform(node);
			}
			return output;
		}
		protected internal override ColumnReference2 Transform(Aliased aliased) {
			Join join = (Join)aliased.GetChild();
			Call call = (Call)this.Transform((Expression)join);
			ColumnReference2 output;
			// The resulting call keeps the Aliased term's alias only when that term reports
			// IsNullable(); otherwise it is built without an alias.
			if (aliased.IsNullable()) {
				output = new Call(((ColumnReference2)call).GetName(), aliased.GetAlias(), call.I(), call.n());
			} else {
				output = new Call(((ColumnReference2)call).GetName(), call.I(), call.n());
			}
			return output;
		}
		protected internal override ColumnReference2 Transform(Call call) {
			// An EXPR call whose only argument is a Join has that join expanded into its three
			// arguments, while the call's name, alias and n() value are kept. Any other call uses
			// the base argument-by-argument transform.
			if (Compare.sm("EXPR", ((ColumnReference2)call).GetName())) {
				if (1 == call.I().V() && call.I().d(0) is Join) {
					Call inner = (Call)this.Transform(call.I().d(0));
					ColumnReference2 wrapped = new Call(((ColumnReference2)call).GetName(), call.GetAlias(), inner.I(), call.n());
					return wrapped;
				}
			}
			ColumnReference2 output = base.Transform(call);
			return output;
		}
		public ExprWrapVisitor() {
		}
	}
}
