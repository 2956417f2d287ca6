/*
 * Renames a STDDEV call to STDEV, keeping f() and copying the arguments in order after a leading
 * null entry.
 */
namespace BigQueryConnector {
    internal sealed class StdDevRewriter : IFunctionRewriter {
        public ConditionOperand Rewrite(ColumnExpr funcExp) {
            FunctionCall func = (FunctionCall) funcExp;
            ExpressionList<ConditionOperand> stdevArgs = new ExpressionList<ConditionOperand>();
            stdevArgs.Add((ConditionOperand) null);
            using (Cursor2<ConditionOperand> cursor = func.h().O()) {
                while (cursor.MoveNext()) {
                    ConditionOperand arg = cursor.Current;
                    stdevArgs.Add(arg);
                }
            }
            FunctionCall result = new FunctionCall("STDEV", func.f(), stdevArgs);
            return result;
        }

        public bool CanRewrite(ColumnExpr funcExp) {
            // Rewrite does not recheck the name, so this test has to be made first.
            bool result = funcExp is FunctionCall && StringUtils.BY("STDDEV", funcExp.p());
            return result;
        }
    }
}
