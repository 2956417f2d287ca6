/*
 * Parses and prints the DISTINCTROW option and a double-quote token. Each parse method reads the
 * current token and consumes it with V() only when it matches; otherwise it returns null and
 * consumes nothing.
 */
using System.Globalization;

namespace AccessDataProvider
{
    internal sealed class DistinctRowClauseRule : IStatementVisitor
    {
        public override IExpression fa(mKN parser)
        {
            mKT t_ = parser.p();

            IExpression ret_;
            // A token with eas set and text "\"" becomes a kind 2 reference holding its ear value
            // under the current culture.
            if (t_.eas && StringUtil.k("\"", t_.K))
            {
                parser.V();
                ret_ = new IParameterReference((ExpressionKind) 2, t_.ear, CultureInfo.CurrentCulture);
            }
            else
            {
                ret_ = null;
            }

            return ret_;
        }

        public override IExpression fn(mKN parser)
        {
            mKT t_ = parser.p();

            IExpression ret_;
            if (t_.N("DISTINCTROW"))
            {
                parser.V();
                ret_ = new IParameterReference((ExpressionKind) 2, "DISTINCTROW");
            }
            else
            {
                ret_ = null;
            }

            return ret_;
        }

        public override string fv(IExpression optionToken)
        {
            string ret_;
            // This is the inverse of fn: only a parameter reference whose Ja().T("") text is
            // DISTINCTROW prints back.
            if ((optionToken is IParameterReference) && StringUtil.k("DISTINCTROW", optionToken.Ja().T("")))
                ret_ = "DISTINCTROW";
            else
                ret_ = null;

            return ret_;
        }
    }
}
