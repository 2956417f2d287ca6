/*
 * Rewrites binary arithmetic into nested function calls named EXPR, whose first argument is the
 * operator symbol as a string literal and whose other two are the rewritten operands. VisitExpr
 * does the conversion recursively. VisitSelect applies it to a wrapped expression and keeps the
 * wrapper's alias. VisitFunction flattens an EXPR call that already holds one binary expression,
 * so the expression is not wrapped twice.
 */
namespace DataProvider {
	internal sealed class ExprTreeWrapper : TreeVisitor {
		protected internal override Expression VisitExpr(Expression expression) {
			if (expression is BinaryExpression) {
				BinaryExpression binary = (BinaryExpression)expression;
				Expression left = binary.GetLeft();
				Expression right = binary.GetRight();
				ItemList2<Expression> arguments = new ItemList2<Expression>();
				// Both operands are visited before the call is built, so nested arithmetic becomes
				// nested EXPR calls; for example a + b becomes EXPR('+', a, b).
				arguments.Add(new ValueExpression(LiteralKind.String, binary.OperatorSymbol()));
				arguments.Add(VisitExpr(left));
				arguments.Add(VisitExpr(right));
				FunctionCall call = new FunctionCall("EXPR", arguments);
				Expression result = call;

				return result;
			} else {
				return base.VisitExpr(expression);
			}
		}

		protected internal override SqlNode VisitSelect(ExpressionWrapper wrapper) {
			BinaryExpression binary = (BinaryExpression)wrapper.GetExpression();
			FunctionCall call = (FunctionCall)VisitExpr(binary);
			SqlNode result;

			if (wrapper.HasAlias()) {
				result = new FunctionCall(call.GetName(), wrapper.GetAlias(), call.GetArguments(), call.GetQualifier());
			} else {
				result = new FunctionCall(call.GetName(), call.GetArguments(), call.GetQualifier());
			}

			return result;
		}

		protected internal override SqlNode VisitFunction(FunctionCall function) {
			if (StringUtil.EqualsIgnoreCase("EXPR", function.GetName())) {
				// An EXPR(a + b) call becomes EXPR('+', a, b) and keeps the outer name, alias and
				// qualifier. Any other EXPR shape falls through to the base visitor.
				if (function.GetArguments().GetCount() == 1 && function.GetArguments().GetAt(0) is BinaryExpression) {
					FunctionCall inner = (FunctionCall)VisitExpr(function.GetArguments().GetAt(0));
					SqlNode result = new FunctionCall(function.GetName(), function.GetAlias(), inner.GetArguments(), function.GetQualifier());

					return result;
				}
			}

			return base.VisitFunction(function);
		}
	}
}
