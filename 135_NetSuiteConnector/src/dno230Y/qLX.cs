namespace dno230Y
{
    using System;

    /// <summary>
    /// Lots of helper functions.
    /// </summary>
    internal class qLX
    {
        /// <summary>
        /// Get the SuiteQL url for a page of rows.
        /// </summary>
        public static string X(string a, int d, int f)
        {
            qqX sb = new qqX(200);
            if (!wn.sT(a))
            {
                a = a.ToLower().Replace('_', '-');
            }
            sb.yi("").yi(a).yi(".suitetalk.api.netsuite.com/services/rest/query/v1/suiteql?limit=").yi(d).yi("&offset=").yi(f);
            string url = sb.ToString();
            return url;
        }

        /// <summary>
        /// Set up the REST API for a POST.
        /// </summary>
        public static void Y(qeR a, cq d, string f)
        {
            a.PQ("header:name", "prefer");
            a.PQ("header:value", "transient");
            wn.tx(a, qLD.A, qLD.dly);
            a.PP("repeatpath", "/json/items");
            a.PP("postdata", f);
            a.PP("httpmethod", "POST");
            a.PP("client_id", d.oG("oauthclientid"));
            a.PP("client_secret", d.oG("oauthclientsecret"));
            a.PP("token", d.oG("oauthaccesstoken"));
            a.PP("token_secret", d.oG("oauthaccesstokensecret"));
        }

        /// <summary>
        /// Get an authorization header based on the version.
        /// </summary>
        protected internal static string v(hKf a, qeR d, string f)
        {
            cq h = (cq)a.jU("connection");
            string authstring;

            // oauth authentication
            if (wn.er(qmq.e(h), "1.0") && !wn.sT(a.wm("client_id")))
            {
                qRR oauthparams = qRR.gY(d);
                oauthparams.gU(a);
                oauthparams.jY("HMAC-SHA256");
                string accountid = qmf.a(a.wm("accountid"));
                authstring = qRn.f(oauthparams, f, a.wm("url")) + ",realm=\"" + accountid + "\"";
            }
            else
            {
                // NetSuite supports Bearer in the request header.
                if (!wn.sT(h.oG("oauthaccesstoken")))
                {
                    authstring = "Bearer " + h.oG("oauthaccesstoken");
                }
                else
                {
                    authstring = "";
                }
            }
            return authstring;
        }

        /// <summary>
        /// In a HashMap of existing String objects, return a String that probably does not conflict
        /// with anything already in the map.
        /// </summary>
        public static string g(hXJ<string, string> a, string d)
        {
            string base_ = d;
            int suffix = 2;
            while (true)
            {
                if (a.ContainsKey(base_.ToLower()))
                {
                    base_ = "" + d + suffix;
                    suffix++;
                }
                else
                {
                    a.H(base_, "");
                    break;
                }
            }
            string r = base_;
            return r;
        }

        /// <summary>
        /// Process the query joins.
        /// </summary>
        public static Auq b(Auq a)
        {
            string joinTableName = (a.b() != null ? a.b().ToString() : a.ty().ToString());
            Auq qu = Auq.f(joinTableName);
            if (a.b() != null)
            {
                qu.b().W(a.b().d());
                qu.b().QB(a.b().hm());
            }
            if (a.ty() != null)
            {
                string[] date = qJc.q(a.ty().hm(), "lastmodifieddate");
                string tableid = a.ty().hV().v().ToLower();
                if (date == null)
                {
                    qu = Auq.f("SELECT name AS entityid FROM deletedrecord WHERE recordtypeid = '" + EscapeLiteral(tableid) + "'");
                }
                else
                {
                    qu = Auq.f("SELECT name AS entityid FROM deletedrecord WHERE recordtypeid = '" + EscapeLiteral(tableid) + "' AND DeletedDate " + date[0] + " '" + EscapeLiteral(date[1]) + "'");
                }
            }

            qu.b().d(null);
            qu.b().t((Ame)null);

            if (s(qu.b().hA()) && qu.b().BD().H() == 0 && qu.b().hm() == null)
            {
                qu.b().BD().Add(new Ayt(new Ayq(Ayf.Number, "1")));
            }

            return qu;
        }

        /// <summary>
        /// Double the quotes in a value placed inside a SQL string literal.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// A helper function to determine if a column is an aggregate.
        /// </summary>
        public static bool s(ARI<AmA> a)
        {
            bool aggre = false;
            foreach (AmA d in a)
            {
                if (d is AmK && (wn.er("MAX", d.W()) || wn.er("MIN", d.W()) || wn.er("AVG", d.W()) || wn.er("MEDIAN", d.W()) || wn.er("SUM", d.W()) || wn.er("COUNT", d.W())))
                {
                    aggre = true;
                    break;
                }
            }
            return aggre;
        }

        /// <summary>
        /// Get the query limit prop.
        /// </summary>
        public static int O(uo a)
        {
            int countlimit = 100000;
            if (a != null)
            {
                countlimit = a.im("_countlimit", countlimit);
            }

            return countlimit;
        }

        /// <summary>
        /// Get the sets per request amount.
        /// </summary>
        public static int k(uo a)
        {
            int setsPerRequest = 100;
            if (a != null)
            {
                setsPerRequest = a.im("_maxUnionStatementsPerRequest", setsPerRequest);
            }

            return setsPerRequest;
        }

        /// <summary>
        /// Store the labels in a string for later retrieval.
        /// </summary>
        public static string O(string a, int d, bool f)
        {
            string result = a + "_evdefen_separator_" + d + "_evdefen_separator_" + f;
            return result;
        }
    }
}
