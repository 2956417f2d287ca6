/*
 * Runs a search SELECT. Uk either resumes from a "rows@next" value or builds a fresh URL from
 * U.P(). It then stores the request details in S and hands them to dbu.AG along with this
 * procedure. qU copies the pairs in q to dbu and copies settings across under the names dbw maps
 * them to. It then calls dbu.JA().
 */
using System;

namespace bl160i
{
    internal class bl160iSelectProcedure : CaQ, mp, VCK
    {
        /// <summary>
        /// Executes a search query.
        /// </summary>
        /// <param name="o">Collection of inputs for this procedure.</param>
        public void Uk(Vsm o)
        {
            this.Q(o);
            string url = "";
            string resultsSoFar = "0";
            int limit = ((VtJ)dbv.r()).x(); //number of requested results
            string[] tempvals;

            // A "rows@next" value has the form "url|count": the URL to continue from and the
            // number of results already returned. On this path authset is marked true.
            if (!Lg.Qe(dbu.ln("rows@next")))
            {
                tempvals = Lg.UI(dbu.ln("rows@next"), "|");
                resultsSoFar = tempvals[1];
                url = tempvals[0];
                S.Un("authset", "true");
            }
            else
            {
                // Without a continuation, the URL comes from U.P(), and isbyid below reads U.O()
                // after that call.
                url = U.P();
            }

            S.Un("CustomSearchId",     n.pX("CustomSearchId"));
            S.Un("ApiKey",             n.pX("ApiKey"));
            S.Un("query:table",        N);
            S.Un("isbyid",             U.O() ? "true" : "false");
            S.Un("url",                url);
            S.Un("resultsSoFar",       resultsSoFar);
            S.Un("limit",              limit.ToString());
            S.Un("requesttype",        "GET");

            this.h();

            dbu.AG(new CKY(), S, this);
        }

        /// <summary>
        /// Passes the collected values and the renamed settings on.
        /// </summary>
        /// <param name="settings">Settings that receive the values.</param>
        public void qU(CEs settings)
        {
            for (int i = 0; i < q.v(); i++)
            {
                string[] pair = q.B(i);
                dbu.Gi(pair[0], pair[1]);
            }

            CJJ keys = dbw.f();
            while (keys.JD())
            {
                string key = (string)keys.JH();
                // Only keys with a non-empty setting are copied, and each value is stored under
                // the name dbw holds for that key.
                if (!Lg.Qe(settings.eq(key)))
                {
                    settings.Un((string)dbw.T(key), settings.eq(key));
                }
            }
            dbu.JA();
        }

        /// <summary>
        /// Returns the schema of this procedure.
        /// </summary>
        /// <returns></returns>
        public String US()
        {
            CJU responsestring = new CJU();

            responsestring.eZ("<rsb:info                     desc='Executes a request against GoogleSearch.'>");
            responsestring.eZ("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            responsestring.eZ("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            responsestring.eZ("</rsb:info>");

            return responsestring.ToString();
        }
    }
}
