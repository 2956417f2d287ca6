#if !netstandard
using System.Web;
#endif
namespace bs160q {
    /// <summary>
    /// Evaluates a mathematical expression.
    /// </summary>
    internal class LUi : Ze {
        /// <summary>
        /// Evaluates an expression.
        /// </summary>
        /// <param name="ignore">We ignore this attribute.</param>
        /// <param name="args">The expression to evaluate.</param>
        /// <returns>The expression value.</returns>
        public string sQ(string[] ignore, string[] args) {
            if (args.Length < 1) {
                throw new Lva(LBL.gV(this),
                    "You must set one parameter.");
            }

            string expression = args[0];
            if (LBL.BH(expression)) {
                return expression;
            }
            try {
                LpS expr = LpS.p(expression);
                return expr.u(null);
            } catch (LpU pe) {
                string errmsg = "Invalid expression syntax.";
                if (pe.l() > 0) {
                    errmsg = errmsg + LBL.ceg + expression + LBL.ceg;
                    for (int i = 0; i < pe.l() - 1; ++i) {
                        errmsg += " ";
                    }
                    errmsg += "^";
                }
                throw new Lpa(errmsg);
            }
        }
        /// <summary>
        /// Returns documentation of the formatter.
        /// </summary>
        /// <returns>String containing documentation on the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | expr(expression)]' " +
                    "desc='Evaluates the mathematical expression.'>" +
                    "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                    "<input name='expression' desc='The expression.'/>" +
                    "<output desc='The value of the expression.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
