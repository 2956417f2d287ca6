/*
 * Rewrites SEARCH calls that have more than one argument into a TEXT call on the last argument,
 * and passes every other expression to the base class. The first such call becomes TEXT over a
 * shared Xsj. Each later one prepends the existing text, then a space, to its own text and returns
 * null; e.g. "x" then "y" gives "x y".
 */
namespace dgp220H {
    internal sealed class lNs : XjK {
        protected internal override Xqm AE(Xqq b) {
            XqT ab_ = b.Q();
            if (!(ab_ is XqZ)) {
                return base.AE(b);
            }

            XqZ func = (XqZ)ab_;
            if (!yh.oC("SEARCH", func.K())) {
                return base.AE(b);
            }

            if (func.X().X() <= 1) {
                return base.AE(b);
            }

            int idx = func.X().X();
            XqT lastArg = func.X().K(idx - 1);
            // The collected text lives in the instance, so one instance gathers the SEARCH terms
            // across every expression it visits.
            if (textSearchStr != null) {
                XsT text1 = lastArg.kE();
                XsT text2 = textSearchStr.kE();
                XsT unionedText = new XsT(Xsw.K, text2.v("") + " " + text1.v(""));
                textSearchStr.D(unionedText);
                return null;
            }

            // Only the last argument is kept; the earlier ones are dropped from the new TEXT call.
            textSearchStr = new Xsj(lastArg.kE());
            Xqe<XqT> aParams = new Xqe<XqT>();
            aParams.Add(textSearchStr);
            XqZ retFunc = new XqZ("TEXT", aParams);
            return new Xqq(retFunc, b.T(), b.w(), b.v());
        }

        /// <summary>
        /// keeps only 1 textsearch text; if more then ORed the texts
        /// </summary>
        private Xsj textSearchStr = null;
    }
}
