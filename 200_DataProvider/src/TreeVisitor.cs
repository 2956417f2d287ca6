/*
 * Base class for rewriting expression trees. Apply stores the input, visits it, and reports
 * whether the result is a different instance. VisitExpr sends terms to VisitTerm and predicates to
 * VisitPredicate, which dispatch by node kind to virtual methods that subclasses override. The
 * default methods return the same instance when no child changed, and that is what lets Apply and
 * the subclasses detect change by reference.
 */
namespace DataProvider {
	internal abstract partial class TreeVisitor {
		protected internal Expression Input;

		/// <summary>
		/// Leaves None on the first term or predicate visited and then records that kind; it is set
		/// to Argument while function arguments are visited.
		/// </summary>
		protected internal VisitState state;

		private Expression result;

		protected internal TreeVisitor() {
			state = VisitState.None;
		}

		protected internal bool Apply(Expression expression) {
			Input = expression;
			result = VisitExpr(Input);
			// Change is detected by reference, not by content.
			bool changed = result != Input;

			return changed;
		}

		protected internal Expression GetResult() {
			Expression current = result;
			return current;
		}

		protected internal virtual Expression VisitExpr(Expression expression) {
			Expression visited = expression;

			// Expressions that are neither terms nor predicates come back unchanged.
			if (expression is SqlNode) {
				if (state == VisitState.None) {
					state = VisitState.Term;
				}

				visited = VisitTerm((SqlNode)expression);
			} else if (expression is Predicate) {
				if (state == VisitState.None) {
					state = VisitState.Predicate;
				}

				visited = VisitPredicate((Predicate)expression);
			}

			return visited;
		}

		/// <summary>
		/// Dispatch follows the order shown; a term of any other kind is returned unchanged.
		/// </summary>
		protected internal virtual SqlNode VisitTerm(SqlNode node) {
			SqlNode visited = node;

			if (node is ColumnExpression) {
				visited = VisitRef((ColumnExpression)node);
			} else if (node is FunctionCall) {
				visited = VisitFunction((FunctionCall)node);
			} else if (node is ExpressionWrapper) {
				visited = VisitSelect((ExpressionWrapper)node);
			} else if (node is ConstantWrapper) {
				visited = VisitConstant((ConstantWrapper)node);
			} else if (node is ColumnItem) {
				visited = VisitLeaf((ColumnItem)node);
			}

			return visited;
		}

		protected internal virtual SqlNode VisitRef(ColumnExpression column) {
			SqlNode visited = column;

			return visited;
		}

		protected internal virtual SqlNode VisitFunction(FunctionCall function) {
			ItemList2<Expression> arguments = new ItemList2<Expression>();
			// The previous state is restored after the arguments, so a visit inside an argument
			// leaves the caller's state as it was.
			VisitState previous = state;
			state = VisitState.Argument;

			bool argumentChanged = false;

			foreach (Expression argument in function.GetArguments()) {
				Expression visited = VisitExpr(argument);
				if (visited != argument) {
					argumentChanged = true;
				}
				arguments.Add(visited);
			}

			state = previous;
			SqlNode rebuilt;

			// Functions are rebuilt only when an argument changed; otherwise the same instance
			// is returned.
			if (!argumentChanged) {
				return function;
			}

			if (function is NamedColumn) {
				rebuilt = new NamedColumn(function.GetName(), function.GetAlias(), arguments, function.HasAlias(), function.GetQualifier(), ((NamedColumn)function).GetOwner());
			} else {
				rebuilt = new FunctionCall(function.GetName(), function.GetAlias(), arguments, function.HasAlias(), function.GetQualifier());
			}

			return rebuilt;
		}

		/// <summary>
		/// The wrapped expression must be a BinaryExpression. A new wrapper with the same alias and
		/// alias flag is built only when either side changed.
		/// </summary>
		protected internal virtual SqlNode VisitSelect(ExpressionWrapper wrapper) {
			BinaryExpression original = (BinaryExpression)wrapper.GetExpression();
			BinaryExpression updated = original;
			Expression left = original.GetLeft();
			Expression right = original.GetRight();
			Expression newLeft = VisitExpr(left);
			Expression newRight = VisitExpr(right);

			if (newLeft != left || newRight != right) {
				updated = new BinaryExpression(original.GetOperatorKind(), newLeft, newRight);
			}

			SqlNode visited;

			if (updated != original) {
				visited = new ExpressionWrapper(wrapper.GetAlias(), updated, wrapper.HasAlias());
			} else {
				visited = wrapper;
			}

			return visited;
		}

		protected internal virtual SqlNode VisitLeaf(ColumnItem item) {
			SqlNode visited = item;

			return visited;
		}

		protected internal virtual SqlNode VisitConstant(ConstantWrapper constant) {
			SqlNode visited = constant;

			return visited;
		}

		protected internal virtual Predicate VisitPredicate(Predicate predicate) {
			if (predicate is BinaryPredicate) {
				BinaryPredicate binary = (BinaryPredicate)predicate;
				Expression left = binary.GetLeft();
				Expression newLeft = VisitExpr(left);
				Expression right = binary.GetRight();
				Expression newRight = VisitExpr(right);

				if (newLeft != left || newRight != right) {
					return new BinaryPredicate(newLeft, binary.GetOperator(), newRight);
				}
			} else if (predicate is ComparePredicate) {
				ComparePredicate compare = (ComparePredicate)predicate;
				Expression left = compare.GetLeft();
				Expression newLeft = VisitExpr(left);
				Expression right = compare.GetRight();
				Expression newRight = VisitExpr(right);

				if (newLeft != left || newRight != right) {
					// The modifier is carried over, so the rebuilt comparison matches the original
					// apart from its operands.
					return new ComparePredicate(newLeft, compare.GetOperator(), compare.GetOperatorText(), newRight, compare.GetModifier());
				}
			} else if (predicate is PredicateWrapper2) {
				PredicateWrapper2 wrapper = (PredicateWrapper2)predicate;
				Expression inner = VisitExpr(wrapper.GetInner());

				if (inner != wrapper.GetInner()) {
					return new PredicateWrapper2(inner);
				}
			}

			// Any other predicate kind, and any predicate whose parts did not change, is returned
			// as given.
			return predicate;
		}
	}
}
