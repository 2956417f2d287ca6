/*
 * Lists sites and walks into their subsites. The first call builds a URL from the input column
 * values with bS.Y, choosing between the "sites/{Id}" and "sites?search=*" patterns. Later calls
 * use rows@next instead. uA sets up the row header once, and ProcessRow then queues more links on
 * the page provider. A row with an id queues that site's subsites. A listing row queues its
 * nextLink plus one subsite link for each value_N_id entry.
 */
using System;

namespace fx200S
{
    /// <summary>
    /// Gets the site informations.
    /// </summary>
    internal class CSp : CSd, EF, FS
    {
        private dXE<string, string> Metad = new dXE<string, string>();
        private dKb section = new dKb();
        private dKb rowhead = null;
        private QX pageProvider;

        public void QQ(dmn connection)
        {
            c(connection);
            pageProvider = (QX)csx.Km("pageprovider");
            if (pageProvider is QQ)
            {
                ((QQ)pageProvider).P(true);
            }
            //When pagesize is -1(all), it is set 100 as default.
            cth = csz.Bg("Pagesize", 100);
            if (cth == -1)
            {
                cth = 100;
            }
            if (!lQ.my(e.KJ("rows@next")))
            {
                e.dy("url", e.KJ("rows@next"));
            }
            else
            {
                dKb meta = p.L();
                string[] paths = { "sites/{Id}", "sites?search=*" };
                string url = CSX.O + bS.Y(ToPairs(meta), paths, true);
                e.dy("url", url);
                e.dy("repeatElementXPath", "/json");
                foreach (XKo col in u.j())
                {
                    bS.T(col, Metad, "OTHER:REALNAME");
                }
            }
            //Must be set be true a retrieve vector item value.
            e.dy("usevectoritem", "true");
            e.dy("requesttype", "GET");
            // A wG thrown by the request is swallowed, so that page produces no rows and raises no
            // error.
            try
            {
                csx.mN(new CSZ(), e, this);
            }
            catch (wG)
            {
            }
        }

        public void uA(djC datareader)
        {
            if (rowhead == null)
            {
                //Get the ToutputColumn value.
                rowhead = (dKb)datareader.ww();
                bS.UD(rowhead, Metad);

                bS.X(rowhead, u, W.c(), section, "OTHER:MIRRORTOOUTPUT");
            }
            var getrow = (dKv)datareader.wH();
            bS.n(rowhead, getrow, section);

            //Get the item of the ToutputColumn.
            ProcessRow(datareader);

        }

        private void ProcessRow(djC datareader)
        {
            // A row with an id is a single site. Otherwise the row is a listing whose items are
            // flattened into value_N_ keys.
            if (!lQ.my(datareader.KJ("id")))
            {
                AddSubsites(datareader);
            }
            else
            {
                AddNextLink(datareader);
                AddValueSubsites(datareader);
            }
        }
        /// <summary>
        /// Gets the udefine rowtype item.
        /// </summary>
        /// <param name="row"></param>

        private void AddValueSubsites(djC row)
        {
            int IR = 0;
            String Prefix = "_";
            djC REDEFINE_obj = csx.wQ();
            // Items are read as value_0_id, value_1_id and so on, stopping at the first index with
            // no id. The loop emits one output row per item.
            while (row.KJ("value" + Prefix + IR + Prefix + "id") != null)
            {
                for (int n = 0; n < ((EI<XKo>)u).j(); n++)
                {
                    XKo ToutputColumn = u.q(n);
                    string Rel = ToutputColumn.Cd("OTHER:REALNAME");
                    // Each output column reads the key produced by lQ.Hn from its OTHER:REALNAME
                    // and the item index IR.
                    REDEFINE_obj.dy(ToutputColumn.P(), row.KJ(lQ.Hn(Rel, IR + "")));
                }
                // Example: item id S1 with cth 100 queues CSX.O + "sites/S1/sites?$top=100".
                object[] objs = { CSX.O, "sites/", row.KJ("value" + Prefix + IR + Prefix + "id"), "/sites?$top=", cth };
                string newlink = string.Concat(objs);
                pageProvider.uZ(newlink);
                csx.wp();
                IR = IR + 1;
            }
        }

        private void AddNextLink(djC row)
        {
            var nextLink = row.KJ("nextLink");
            if (!lQ.my(nextLink))
            {
                pageProvider.uZ(nextLink);
            }
        }

        private void AddSubsites(djC row)
        {
            // Queues the subsite link for this site and emits its row, in the same link format as
            // AddValueSubsites.
            object[] objs = { CSX.O, "sites/", row.KJ("id"), "/sites?$top=", cth };
            var newlink = string.Concat(objs);
            pageProvider.uZ(newlink);
            csx.wp();
        }

        /// <summary>
        /// Converts the columns to name and value pairs.
        /// </summary>
        /// <param name="meta"></param>
        /// <returns></returns>
        private XvA<lU> ToPairs(dKb meta)
        {
            // Every key of meta becomes a name and value pair, with the value cast to string.
            var pairs = new XvA<lU>();
            dKG iterator = meta.j();
            while (iterator.HF())
            {
                string key = (string)iterator.HB();
                string value = (string)meta.I(key);
                pairs.Add(new lU(key, value));
            }
            return pairs;
        }

        public string Ql()
        {
            string link = null;
            return link;
        }
    }
}
