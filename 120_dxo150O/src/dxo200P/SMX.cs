/*
 * Reads per-table slice metadata through wv.D and uses it to rewrite or split SELECT statements.
 * The five static readers each fetch one metadata key and return false or null when a vx is
 * thrown. X adds an IN filter built from a table's slice template to the statement's WHERE for
 * each qualifying table, using HasFilter to skip tables already filtered on a key. SG splits a
 * SELECT into one single-value SELECT per slice-column value found in its WHERE.
 */
namespace dxo200P
{
    using System;

    internal class SMx : HG
    {
        private static readonly string SliceColumnKey = "other:sliceColumn";
        private static readonly string SliceTemplateKey = "other:sliceTemplate";
        private static readonly string AlwaysSliceKey = "other:alwaysSlice";
        private static readonly string AutoSliceKey = "other:autoSlice";

        /// <summary>
        /// X and SG use this as the test for whether table c is sliced at all.
        /// </summary>
        public static bool Y(yy a, string c)
        {
            try
            {
                return !Fe.Dq(wv.D(a, null, null, c, true, true).yj(SliceColumnKey));
            }
            catch (vx)
            {
                return false;
            }
        }

        public static string d(yy a, string c)
        {
            try
            {
                return wv.D(a, null, null, c, true, true).yj(SliceColumnKey);
            }
            catch (vx)
            {
                return null;
            }
        }

        public static string V(yy a, string c)
        {
            try
            {
                return wv.D(a, null, null, c, true, true).yj(SliceTemplateKey);
            }
            catch (vx)
            {
                return null;
            }
        }

        public static bool u(yy a, string c)
        {
            try
            {
                return Fe.hn(wv.D(a, null, null, c, true, true).yj(AlwaysSliceKey), false);
            }
            catch (vx)
            {
                return false;
            }
        }

        public static bool C(yy a, string c)
        {
            try
            {
                return Fe.hn(wv.D(a, null, null, c, true, true).yj(AutoSliceKey), false);
            }
            catch (vx)
            {
                return false;
            }
        }

        public static void X(yy a, OyN c, bool e)
        {
            // Nothing is added when the main table's d() is @slicetemplate. The main table and the
            // joined tables are gathered into one array, whose slot 0 may be null. A sliced table
            // qualifies only if it always slices, or if it auto-slices and e is true.
            if ((c.yN() == null) || !c.yN().d().Equals("@slicetemplate"))
            {
                Oxc<OaN> gc = c.Gc();
                OGO[] ogoArray = new OGO[1 + gc.K()];
                ogoArray[0] = c.yN();
                int num = 0;
                while (num < gc.K())
                {
                    ogoArray[num + 1] = gc.o(num).C();
                    num++;
                }
                for (int i = 0; i < ogoArray.Length; i++)
                {
                    if (ogoArray[i] == null)
                    {
                        continue;
                    }
                    string tableName = ogoArray[i].C();
                    bool isFilesAssociation = Fe.hW(a.SM("Schema"), "Files") && Fe.hW(tableName, "Associations");
                    if (Y(a, tableName))
                    {
                        if (!(u(a, tableName) || (C(a, tableName) && e)))
                        {
                            continue;
                        }
                        string sliceColumn = d(a, tableName);
                        OxU filter = c.yb();
                        // A table already constrained by = or IN on its slice column, on Id, or on
                        // ObjectId for Associations under the Files schema, is left alone.
                        if (filter != null)
                        {
                            if (HasFilter(filter, ogoArray[i].d(), sliceColumn))
                            {
                                continue;
                            }
                            if (HasFilter(filter, ogoArray[i].d(), "Id"))
                            {
                                continue;
                            }
                            if (isFilesAssociation && HasFilter(filter, ogoArray[i].d(), "ObjectId"))
                            {
                                continue;
                            }
                        }
                        // For table T with qualifier t, slice column K and template TPL, this
                        // builds SELECT * FROM [T] WHERE [t].[K] IN (TPL). The text is parsed by
                        // OyD.s, and its WHERE tree is passed to c.ac.
                        RDM textBuilder = new RDM();
                        textBuilder.lb("SELECT * FROM [").lb(tableName).lb("]");
                        textBuilder.lb(" WHERE [").lb(ogoArray[i].d()).lb("]");
                        textBuilder.lb(".[").lb(sliceColumn).lb("]");
                        textBuilder.lb(" IN (").lb(V(a, tableName)).lb(")");
                        OyD gf2 = OyD.s(textBuilder.ToString());
                        c.ac(gf2.i().yb());
                    }
                }
            }
        }

        /// <summary>
        /// True when an AND chain under a holds an = or IN whose f() or p(), taken from the side
        /// holding the Oac, passes Fe.hW against e, with the column qualified by c. A column with a
        /// null GR() counts as qualified by c. OR nodes are not searched, so a key compared only
        /// inside an OR does not count.
        /// </summary>
        private static bool HasFilter(OxU a, string c, string e)
        {
            if (a is OxT)
            {
                OxT logical = (OxT) a;
                Oak lv = logical.V();
                if (lv == Oak.And)
                {
                    return (HasFilter(logical.X(), c, e) || HasFilter(logical.L(), c, e));
                }
            }
            else if (a is OxZ)
            {
                OxZ comparison = (OxZ) a;
                OFF o2 = comparison.i();
                Oac column = null;
                string str = null;
                if (comparison.C() is Oac)
                {
                    column = (Oac) comparison.C();
                    str = comparison.f();
                }
                else if (comparison.g() is Oac)
                {
                    column = (Oac) comparison.g();
                    str = comparison.p();
                }
                if (column != null)
                {
                    string str2;
                    if (column.GR() == null)
                    {
                        str2 = c;
                    }
                    else
                    {
                        str2 = column.GR().d();
                    }
                    bool flag = (o2 == OFF.In) || (o2 == OFF.Equal);
                    if ((Fe.hW(str2, c) && Fe.hW(str, e)) && flag)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null unless c is a SELECT on a sliced table and wv.r collects at least one
        /// slice-column value from its WHERE. Otherwise it returns one ODZ per value, each built
        /// from SELECT * FROM T WHERE K = 'v'.
        /// </summary>
        public ODZ[] SG(cj a, ODZ c)
        {
            OyD gf = c.i();
            if (gf.V() != OGP.Select)
            {
                return null;
            }
            OyN i = gf.i();
            string str = ((OxS) i).L();
            if (!Y(a, str))
            {
                return null;
            }
            string schemaColumn = d(a, str);
            OMl<string> data = new OMl<string>();
            wv.r(i.yb(), data, schemaColumn);
            if (data.yw() == 0)
            {
                return null;
            }
            ODZ[] zArray = new ODZ[data.yw()];
            for (int j = 0; j < data.yw(); j++)
            {
                string value = data.xk(j);
                // Single quotes are doubled, so it's becomes 'it''s'. A null value joins as empty
                // text, giving K = ''.
                string[] textArray1 = new string[] { " WHERE ", schemaColumn, " = '", (value == null) ? null : value.Replace("'", "''"), "'" };
                string str3 = string.Concat(textArray1);
                zArray[j] = new ODZ(OyD.s("SELECT * FROM " + str + str3), 1);
            }
            return zArray;
        }
    }
}
