/*
 * Produces the connection's table list. Ln fetches the site's lists through uY with rxs and this
 * object as the callback, and to stores each returned row's W() in dzc. f then writes one TABLE
 * row per list. When the showversionviews option is on and lV.TI allows it, a second fetch lets G
 * write one VIEW row per list, named with a "_Versions" suffix. Each row carries the internal
 * name, base template, version flag and original name keys that rHF.Ln reads from its table
 * lookup.
 */
namespace renreVex
{
    internal class rHx : rHw, ob, FU
    {
        public void Ln(pQU query)
        {
            T(query);
            if ((lV.To(query)))
            {
                // Cleared before each fetch because to only appends.
                this.dzc.Clear();
                ((pQI)(query)).uY(new rxs(), base.h, this);

                this.f();
            }
            bool showVersionViews = dze.Md("showversionviews", false);
            if (((showVersionViews) && (lV.TI(query))))
            {
                // dzc is emptied and refilled by a fresh fetch before G reads it.
                this.dzc.Clear();
                ((pQI)(query)).uY(new rxs(), base.h, this);

                this.G();
            }
        }


        public void f()
        {
            pmD usedNames = new pmD();
            bool useSimpleNames = bw.YE(dze.uM("usesimplenames"), false);
            int index;
            for (index = 0; (index < this.dzc.G()); index++)
            {
                psb list = ((psb)(this.dzc.C(index)));
                string tableName = "";
                if ((useSimpleNames))
                {
                    tableName = bw.LI(list.D("title"));
                }
                else
                {
                    tableName = bw.Lb(list.D("title"));
                }
                // rHw.a receives the names used so far in this pass; f and G each start their own
                // set.
                tableName = rHw.a(tableName, usedNames);
                dzd.Kc("tablename", tableName);
                dzd.Kc("TableType", "TABLE");
                // Ordinary tables have no original table and are not version views.
                dzd.Kc("originaltablename", "");
                dzd.Kc("isversionview", "false");
                dzd.Kc("originaltableid", list.D("id"));
                // The raw title stays as the internal name, while tablename carries the converted
                // form.
                dzd.Kc("internaltablename", list.D("title"));
                dzd.Kc("itemcount", list.D("itemcount"));
                // Null basetemplate and defaultviewurl values are written as empty strings.
                if ((list.D("basetemplate") != null))
                {
                    dzd.Kc("basetemplate", list.D("basetemplate"));
                }
                else
                {
                    dzd.Kc("basetemplate", "");
                }
                if ((list.D("defaultviewurl") != null))
                {
                    dzd.Kc("defaultviewurl", list.D("defaultviewurl"));
                }
                else
                {
                    dzd.Kc("defaultviewurl", "");
                }
                dzd.Kc("BaseCatalogName", dze.ut());
                dzd.Kc("BaseSchemaName", dze.uK());
                dzd.Fz();
            }
        }


        public void G()
        {
            pmD usedNames = new pmD();
            bool useSimpleNames = bw.YE(dze.uM("usesimplenames"), false);
            int index;
            for (index = 0; (index < this.dzc.G()); index++)
            {
                psb list = ((psb)(this.dzc.C(index)));
                string tableName;
                if ((useSimpleNames))
                {
                    tableName = bw.LI(list.D("title"));
                }
                else
                {
                    tableName = bw.Lb(list.D("title"));
                }
                tableName = rHw.a(tableName, usedNames);
                dzd.Kc("internaltablename", list.D("title"));
                // Example: a list titled "Tasks" whose converted name is "Tasks" becomes the view
                // "Tasks_Versions", with "Tasks" as both its internal and original name.
                dzd.Kc("tablename", (tableName + "_Versions"));
                // rHF.Ln uses originaltablename and isversionview to fetch a version view against
                // its source list.
                dzd.Kc("originaltablename", list.D("title"));
                dzd.Kc("isversionview", "true");
                dzd.Kc("originaltableid", list.D("id"));
                dzd.Kc("TableType", "VIEW");
                dzd.Kc("itemcount", list.D("itemcount"));
                if ((list.D("basetemplate") != null))
                {
                    dzd.Kc("basetemplate", list.D("basetemplate"));
                }
                else
                {
                    dzd.Kc("basetemplate", "");
                }
                if ((list.D("defaultviewurl") != null))
                {
                    dzd.Kc("defaultviewurl", list.D("defaultviewurl"));
                }
                else
                {
                    dzd.Kc("defaultviewurl", "");
                }
                dzd.Kc("BaseCatalogName", dze.ut());
                dzd.Kc("BaseSchemaName", dze.uK());
                dzd.Fz();
            }
        }


        public string tV()
        {
            string result = "";
            return result;
        }


        public void to(pJw row)
        {
            psb list = ((pJn)(row)).W();
            this.dzc.Add(list);
        }
    }
}
