/*
 * Turns a COALESCE call into a CASE call whose argument list starts with a null entry. One
 * condition/value pair follows for each argument except the last, and the last argument closes the
 * list.
 */
using System;

namespace BigQueryConnector {
    internal sealed class CoalesceRewriter : IFunctionRewriter {
        public ConditionOperand Rewrite(ColumnExpr funcExp) {
            ConditionOperand result;
            if (!(StringUtils.BY("COALESCE", funcExp.p()))) {
                result = funcExp;
            } else {
                ExpressionList<ConditionOperand> whenArgs = new ExpressionList<ConditionOperand>();
                whenArgs.Add((ConditionOperand) null); // Placeholder for case expression.
                FunctionCall func = (FunctionCall) funcExp;
                // For COALESCE(a, b, c) the loop runs for a and b, giving [null, a IsNot lit, a, b
                // IsNot lit, b], and the next step appends c; lit is the Literal built from
                // LiteralData.v().
                for (int i = 0; i < func.h().t() - 1; i++) {
                    ConditionOperand nextArg = func.h().D(i);
                    Comparison newWhen = new Comparison(nextArg, ComparisonOp.IsNot,
                            new Literal(LiteralData.v()));
                    whenArgs.Add(newWhen);
                    whenArgs.Add(nextArg);
                }
                whenArgs.Add(func.h().D(func.h().t() - 1));
                // When y() holds, f() is passed on to the CASE call.
                if (func.y()) {
                    result = new FunctionCall("CASE", func.f(), whenArgs);
                } else {
                    result = new FunctionCall("CASE", whenArgs);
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
                // With h().t() above 1 the loop in Rewrite runs at least once; Rewrite itself
                // checks only the name.
                result = StringUtils.BY("COALESCE", func.p()) && (func.h().t() > 1);
            }
            return result;
        }
    }
}
