/*
 * Rewrites a NULLIF call into a CASE call with three condition/value pairs and a final entry. The
 * conditions are Is and NotEqual comparisons against a Literal built from LiteralData.v().
 */
using System;

namespace BigQueryConnector {
    internal sealed class NullIfRewriter : IFunctionRewriter {
        public ConditionOperand Rewrite(ColumnExpr funcExp) {
            ConditionOperand result;
            if (!(StringUtils.BY("NULLIF", funcExp.p()))) {
                result = funcExp;
            } else {
                FunctionCall func = (FunctionCall) funcExp;
                ExpressionList<ConditionOperand> dif = new ExpressionList<ConditionOperand>();
                dif.Add((ConditionOperand) null);
                // Order matters. If both operands are Is lit, the result is lit; if either one is,
                // it is D(0); if D(0) is NotEqual D(1), it is D(0). The final entry, lit, covers
                // the rest.
                dif.Add(new CompositeCondition(new Comparison(func.h().D(0), ComparisonOp.Is,
                        new Literal(LiteralData.v())), LogicalOperator.And,
                        new Comparison(func.h().D(1), ComparisonOp.Is, new Literal(LiteralData
                                .v()))));
                dif.Add(new Literal(LiteralData.v()));
                dif.Add(new CompositeCondition(new Comparison(func.h().D(0), ComparisonOp.Is,
                        new Literal(LiteralData.v())), LogicalOperator.Or,
                        new Comparison(func.h().D(1), ComparisonOp.Is, new Literal(LiteralData
                                .v()))));
                dif.Add(func.h().D(0));
                dif.Add(new Comparison(func.h().D(0), ComparisonOp.NotEqual, func.h().D(1)));
                dif.Add(func.h().D(0));
                dif.Add(new Literal(LiteralData.v()));
				// f() is carried onto the CASE call only when y() holds.
				if(funcExp.y()) {
					result = new FunctionCall("CASE", func.f(), dif);
				} else {
					result = new FunctionCall("CASE", dif);
				}
            }
            return result;
        }
        public bool CanRewrite(ColumnExpr funcExp) {
            bool result;
            if (!(funcExp is FunctionCall)) {
                result = false;
            } else {
                FunctionCall func = (FunctionCall) funcExp;
                // Rewrite reads D(0) and D(1) and checks only the name, so the test that h().t()
                // equals 2 is made only here.
                result = StringUtils.BY("NULLIF", func.p()) && 2 == func.h().t();
            }
            return result;
        }
    }
}
