/*
 * Rewrites IIF calls accepted by CanRewrite into CASE calls whose argument list is null followed
 * by D(0), D(1) and D(2).
 */
namespace BigQueryConnector {
    internal sealed class IifRewriter : IFunctionRewriter {
        public ConditionOperand Rewrite(ColumnExpr funcExp) {
            ConditionOperand result;
            if (!(StringUtils.BY("IIF", funcExp.p()))) {
                result = funcExp;	// Nothing needed.
            } else {
                FunctionCall func = (FunctionCall) funcExp;
                ExpressionList<ConditionOperand> whenArgs = new ExpressionList<ConditionOperand>();
                whenArgs.Add((ConditionOperand) null);
                // Rewrite checks only the name, so the requirement that h().t() equals 3 is tested
                // only in CanRewrite.
                whenArgs.Add(func.h().D(0));
                whenArgs.Add(func.h().D(1));
                whenArgs.Add(func.h().D(2));
				// Unlike IfRewriter, this carries f() over only when y() holds.
				if(funcExp.y()) {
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
                result = StringUtils.BY("IIF", func.p()) && 3 == func.h().t();
            }
            return result;
        }
    }
}
