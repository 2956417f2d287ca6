/*
 * Rewrites select items, value expressions and table expressions. Binary arithmetic is handed to
 * ExprTreeWrapper to become EXPR calls, and an aggregate over NEGATE is turned into NEGATE over
 * the aggregate, with MIN and MAX swapped. HasComputedPart and PredicateHasComputedPart decide
 * which items need the wrapper. RewriteTableExpression recurses through subqueries, parent chains
 * and join conditions, and rebuilds a table name only when one of those parts changed.
 */
namespace DataProvider {
	internal sealed class NegationRewriter : QueryRewriterBase {
		/// <summary>
		/// Returns true for a wrapped or bare binary expression, for a function call with such an
		/// argument at any depth, and for a predicate that holds one. Null arguments are skipped,
		/// and the scan stops at the first hit.
		/// </summary>
		private static bool HasComputedPart(Expression expression) {
			bool found = false;

			if (expression is ExpressionWrapper) {
				found = true;
			} else if (expression is BinaryExpression) {
				found = true;
			} else if (expression is FunctionCall) {
				FunctionCall function = (FunctionCall)expression;

				foreach (Expression argument in function.GetArguments()) {
					if (argument == null) {
						continue;
					}

					found = HasComputedPart(argument);

					if (found) {
						break;
					}
				}
			} else if (expression is Predicate) {
				found = PredicateHasComputedPart((Predicate)expression);
			}

			return found;
		}

		private static bool PredicateHasComputedPart(Predicate predicate) {
			bool found = false;

			if (predicate is ComparePredicate) {
				ComparePredicate compare = (ComparePredicate)predicate;
				Expression left = compare.GetLeft();
				Expression right = compare.GetRight();

				if (HasComputedPart(left) || HasComputedPart(right)) {
					found = true;
				}
			} else if (predicate is BinaryPredicate) {
				BinaryPredicate binary = (BinaryPredicate)predicate;

				// Only predicate and function-call operands are searched; operands of other kinds
				// count as having no computed part.
				if (binary.GetLeft() is Predicate) {
					found = PredicateHasComputedPart((Predicate)binary.GetLeft());
				}

				if (!found && binary.GetLeft() is FunctionCall) {
					found = HasComputedPart(binary.GetLeft());
				}

				if (!found && binary.GetRight() is Predicate) {
					found = PredicateHasComputedPart((Predicate)binary.GetRight());
				}

				if (!found && binary.GetRight() is FunctionCall) {
					found = HasComputedPart(binary.GetRight());
				}
			}

			return found;
		}

		protected override QualifiedName RewriteTableExpression(QualifiedName table) {
			SelectStatement source = table.GetSource();
			QualifiedName parent = table.GetParent();
			Projection join = table.GetCondition();
			bool changed = false;

			if (source != null) {
				// A fresh rewriter handles the subquery. Its result only marks the table as
				// changed, and the rebuilt name reuses the same source object.
				QueryRewriterBase rewriter = new NegationRewriter();
				changed = rewriter.VisitNode(new ParsedStatement(source));
			}

			if (parent != null) {
				QualifiedName rewrittenParent = RewriteTableExpression(parent);

				if (rewrittenParent != parent) {
					parent = rewrittenParent;
					changed = true;
				}
			}

			if (join != null) {
				QualifiedName joinedTable = RewriteTableExpression(join.GetTable());
				Predicate condition = RewriteCondition(join.GetCondition());

				// The join keeps its kind and both options but must carry the rewritten table or
				// condition, so a new Projection is built.
				if (joinedTable != join.GetTable() || condition != join.GetCondition()) {
					join = new Projection(join.GetKind(), joinedTable, condition, join.HasFirstOption(), join.HasSecondOption());
					changed = true;
				}
			}

			if (changed) {
				// Every part of the old name is copied into the rebuilt one, together with the
				// possibly replaced join and parent.
				table = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).WithAlias(table.GetAlias()).WithJoin(join).WithParent(parent).WithSource(source).WithOptions(table.GetOptions()).WithOrdering(table.GetOrdering()).WithHint(table.GetHint()).Build();
			}

			QualifiedName result = table;

			return result;
		}

		protected override SqlNode RewriteSelectItem(SqlNode node) {
			if (HasComputedPart(node)) {
				ExprTreeWrapper wrapper = new ExprTreeWrapper();
				wrapper.Apply(node);
				return (SqlNode)wrapper.GetResult();
			}

			// An item with no computed part of its own, but with one in its inner expression,
			// keeps its name and gets a column expression over the rewritten inner tree.
			if (node.GetInnerExpression() != null && HasComputedPart(node.GetInnerExpression())) {
				ExprTreeWrapper wrapper = new ExprTreeWrapper();
				wrapper.Apply(node.GetInnerExpression());

				return new ColumnExpression(node.GetName(), wrapper.GetResult());
			}

			if (QueryShapeChecks.HasFunctionCall(node)) {
				// The cast assumes HasFunctionCall returned true only for a function call.
				FunctionCall outer = (FunctionCall)node;

				if (1 == outer.GetArguments().GetCount() && outer.GetArguments().GetAt(0) is FunctionCall) {
					FunctionCall inner = (FunctionCall)outer.GetArguments().GetAt(0);

					// Since MIN(-x) equals -MAX(x) and MAX(-x) equals -MIN(x), the aggregate is
					// swapped and moved under NEGATE; for example MIN(NEGATE(price)) AS m becomes
					// NEGATE(MAX(price)) AS m. Any other one-argument aggregate keeps its name and
					// only changes places with NEGATE.
					if (StringUtil.EqualsIgnoreCase("NEGATE", inner.GetName())) {
						Expression operand = inner.GetArguments().GetAt(0);

						if (StringUtil.EqualsIgnoreCase("MIN", outer.GetName())) {
							outer = new FunctionCall("MAX", outer.GetAlias(), outer.GetArguments());
							outer.GetArguments().SetAt(0, operand);
						} else if (StringUtil.EqualsIgnoreCase("MAX", outer.GetName())) {
							outer = new FunctionCall("MIN", outer.GetAlias(), outer.GetArguments());
							outer.GetArguments().SetAt(0, operand);
						} else {
							outer.GetArguments().SetAt(0, operand);
						}

						inner.GetArguments().SetAt(0, outer);
						// The new NEGATE takes the outer alias, so the select column keeps its
						// name.
						inner = new FunctionCall("NEGATE", outer.GetAlias(), inner.GetArguments());

						return inner;
					} else {
						return base.RewriteSelectItem(node);
					}
				}
			}

			return base.RewriteSelectItem(node);
		}

		protected override Expression RewriteValueExpression(Expression expression) {
			// Binary expressions in value positions are turned into EXPR calls as well.
			if (expression is BinaryExpression) {
				ExprTreeWrapper wrapper = new ExprTreeWrapper();
				wrapper.Apply(expression);

				return wrapper.GetResult();
			} else {
				return base.RewriteValueExpression(expression);
			}
		}
	}
}
