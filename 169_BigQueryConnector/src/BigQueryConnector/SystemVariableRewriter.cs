/*
 * Turns a ValueExpr holding a Literal whose p() starts with @@ into a SYSTEM_VARIABLE call whose
 * single argument is that name as a String literal.
 */
using System;

namespace BigQueryConnector {
    internal sealed class SystemVariableRewriter : IFunctionRewriter {
        public ConditionOperand Rewrite(ColumnExpr funcExp) {
            Literal idName = (Literal) funcExp.ix();
            ExpressionList<ConditionOperand> StringName = new ExpressionList<ConditionOperand>();
            // The name keeps its @@ prefix, so @@x becomes SYSTEM_VARIABLE('@@x').
            StringName.Add(new Literal(LiteralKind.String, idName.p()));
			ConditionOperand result;
			if(funcExp.y()) {
				result = new FunctionCall("SYSTEM_VARIABLE", funcExp.f(), StringName);
			} else {
				result = new FunctionCall("SYSTEM_VARIABLE", StringName);
			}
            return result;
        }

        public bool CanRewrite(ColumnExpr funcExp) {
            if (!(funcExp is ValueExpr)) {
                return false;
            }
            ValueExpr var = (ValueExpr) funcExp;
            // The Literal cast is made only after ExpressionTypeCheck.D accepts ix(); a null p(),
            // or one without the @@ prefix, gives false.
            if (!ExpressionTypeCheck.D(var.ix())) {
                return false;
            }
            Literal idName = (Literal) var.ix();
            String name = idName.p();
            if ((name != null) && name.StartsWith("@@")) {
                return true;
            }
            return false;
        }
    }
}
