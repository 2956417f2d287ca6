/*
 * Rewrites an IF call into a CASE call whose argument list is a leading null entry followed by the
 * IF arguments in their original order.
 */
namespace BigQueryConnector {
    internal sealed class IfRewriter : IFunctionRewriter {
        public ConditionOperand Rewrite(ColumnExpr funcExp) {
            FunctionCall func = (FunctionCall) funcExp;
            ExpressionList<ConditionOperand> whenArgs = new ExpressionList<ConditionOperand>();
            whenArgs.Add((ConditionOperand) null);
            using (Cursor2<ConditionOperand> cursor = func.h().O()) {
                while (cursor.MoveNext()) {
                    ConditionOperand arg = cursor.Current;
                    whenArgs.Add(arg);
                }
            }
            // f() is always passed on here, and Rewrite checks neither the name nor the arguments,
            // leaving that to CanRewrite.
            FunctionCall result = new FunctionCall("CASE", func.f(), whenArgs);
            return result;
        }

        public bool CanRewrite(ColumnExpr funcExp) {
            bool result = funcExp is FunctionCall && StringUtils.BY("IF", funcExp.p());
            return result;
        }
    }
}
