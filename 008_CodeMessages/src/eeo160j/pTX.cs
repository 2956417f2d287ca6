/*
 * Static registry for this provider. The static constructor fills cwj with connection settings,
 * including a pTT instance, a list of names and a date format pattern. It also fills R with the
 * mapping from operation names to the classes that carry them out: pTY, pTD, pTl, pTV, pTB and
 * pTc. F builds a chain of four Siw objects, each wrapping the previous one, and returns the
 * outermost.
 */
using System;
using System.Web;

namespace eeo160j {
    internal class pTX {
        public static SBZ<string, Type> R;
        public static SBZ<string, Type> x;
        public static Scw cwj;

        public static Siw F(Sic assembly) {
            // From inner to outer the chain is SJX, SJl, SBS, SSi; callers receive the SSi
            // instance.
            Siw pToken = new SJX(null);
            Siw pDollarPlace = new SJl(pToken);
            Siw pParameterizedSQLRulesManager = new SBS(pDollarPlace);
            Siw pRuleBase = new SSi(pParameterizedSQLRulesManager);
            Siw pp = pRuleBase;
            return pp;
        }

        static pTX() {
            R = new SBZ<string, Type>();
            x = null;


            #region Connection Variables

            // Settings are stored by ScQ key, so a later w call with the same key may replace an
            // earlier value.
            cwj = new Scw();
            cwj.w(ScQ.LxxB, true);
            cwj.w(ScQ.Le, SGa.E);
            cwj.w(ScQ.Lay1, SSc.R);
            cwj.w(ScQ.La, new pTT());
            cwj.w(ScQ.Li, true);
            cwj.w(ScQ.LBB, "FullSchema");
            cwj.w(ScQ.LBA, new string[] { "FILTER", "COMMON", "MATCH", "MATCH_PHRASE", "MATCH_PHRASE_PREFIX", "TERM", "AVG", "COUNT", "COUNT_DISTINCT", "MIN", "MAX", "SUM" });
            cwj.w(ScQ.LBz, new string[] { "yyyy-MM-dd'T'HH:mm:sszzz" });
            #endregion

            #region Class Types
            R.n("MELMETRO.ELASTICSEARCHADOOPS.SYSSCHEMAS", typeof(pTY));
            R.n("MELMETRO.ELASTICSEARCHADOOPS.SYSTABLES", typeof(pTD));
            R.n("MELMETRO.ELASTICSEARCHADOOPS.SYSTABLECOLUMNS", typeof(pTl));
            R.n("MELMETRO.ELASTICSEARCHADOOPS.SYSDATA", typeof(pTV));
            R.n("MELMETRO.ELASTICSEARCHADOOPS.TESTCONNECTION", typeof(pTB));
            R.n("MELMETRO.ELASTICSEARCHADOOPS.DISCONNECT", typeof(pTc));
            #endregion
        }

    }
}
