namespace dno230Y
{
    /// <summary>
    /// A connector version of IAGetSchemaTables.
    /// </summary>
    internal class qLb : qmf, Vc, Aey
    {
        /// <summary>
        /// NetSuite doesn't return metadata.
        /// </summary>
        public string GD()
        {
            string str = "";
            return str;
        }

        /// <summary>
        /// Get the schema results.
        /// </summary>
        protected override void TE(hKf query)
        {
        }

        /// <summary>
        /// Get schema data and create file when complete.
        /// </summary>
        public void FE(hKf query)
        {
            // initialize the metadata file
            J(query);

            // skip retrieval if only tables are requested
            if (d(query.yP()))
            {
                return;
            }

            // should names be used instead of labels
            if (!((base.N.iA(qyP.aD, true)) || !base.N.iA("LabelBypass", false)))
            {
                this.useNames = false;
            }

            string[] fixedtablenames = wn.cf(wn.sm(qLu.dmn.q(AZJ.FixedTableNames, "")), ",");

            // get the internal record list
            KK lib = new KK(base.N, null);
            try
            {
                AXI<qeR> resdata = lib.M();
                bool isfixedtable = false;
                bool hidesynctables = base.N.iA("hidesynctables", false);

                foreach (qeR qu in resdata)
                {
                    string rsdname = qu.jQ("rsb:filename").ToLower();
                    if (rsdname.EndsWith("_internal.rsd"))
                    {
                        // check whether the table is in the fixed tables list
                        if (hidesynctables)
                        {
                            AXI<qeR> rsdlist = lib.s(lib.l(rsdname));
                            foreach (qeR entry in rsdlist)
                            {
                                if (!wn.sT(entry.jQ("info:name")) && wn.ea(fixedtablenames, entry.jQ("info:name").ToLower()))
                                {
                                    isfixedtable = true;
                                    break;
                                }
                            }
                        }

                        // get display name
                        AXI<qeR> res = lib.s(lib.l(rsdname));
                        string reclabel = null;
                        foreach (qeR rec in res)
                        {
                            if (!wn.sT(rec.jQ("info:name")))
                            {
                                reclabel = rec.jQ("info:name");
                                break;
                            }
                        }
                        rsdname = qqw.W(rsdname, 0, rsdname.Length - 13);
                        reclabel = (reclabel != null ? reclabel : rsdname);

                        // add the table
                        if (isfixedtable || !hidesynctables)
                        {
                            f(base.N, base.c, false, reclabel, "The " + reclabel + " table.", null, null, this.uniqueNames);
                            isfixedtable = false;
                        }
                    }

                    // add record name
                    this.uniqueNames.H(rsdname, "");
                }
            }
            catch (System.Exception)
            {
            }

            // retrieve the custom records and lists from SuiteQL
            string reqstring = "";
            if (base.N.iA(qyP.dky, false))
            {
                reqstring = "{\"q\":" + wn.Uf("SELECT internalid, name, description, scriptid FROM customlist WHERE isinactive = 'F' ORDER BY name ASC") + "}";
                RunQuery(query, reqstring);
            }
            if (base.N.iA(qyP.C, true))
            {
                reqstring = "{\"q\":" + wn.Uf("SELECT internalid, name, description, scriptid FROM customrecordtype WHERE isinactive = 'F' ORDER BY name ASC") + "}";
                RunQuery(query, reqstring);
            }
        }

        /// <summary>
        /// Make calls to NetSuite using paging.
        /// </summary>
        private void RunQuery(hKf query, string reqstring)
        {
            qLX.Y(dhh, base.N, reqstring);

            // SuiteQL query setup
            int qlimit = base.N.im(qyP.j, 1000);
            if (qlimit <= 0 || qlimit > 1000)
            {
                qlimit = 1000;
            }
            int qoffset = 0;
            bool run = true;
            while (run)
            {
                dhh.PP("url", qLX.X(base.N.oG(qyP.T), qlimit, qoffset));
                qLw lib = new qLw();
                this.d((Vc)lib, query, dhh, (Aey)this);
                if (lib.W() && lib.f() > 0)
                {
                    qoffset += qlimit;
                }
                else
                {
                    run = false;
                }
            }
        }

        /// <summary>
        /// Are only tables requested?
        /// </summary>
        public static bool d(qeR h)
        {
            bool g;
            if (h.jh("tabletype") == 1 && wn.er("TABLE", h.jQ("tabletype")))
            {
                g = true;
            }
            else
            {
                g = false;
            }

            return g;
        }

        /// <summary>
        /// Handle a NetSuite record.
        /// </summary>
        public void GT(qeR qu)
        {
            f(base.N, this.c, this.useNames, qu.jQ("name"), qu.jQ("description"), qu.jQ("scriptid"), qu.jQ("internalid"), this.uniqueNames);
        }

        /// <summary>
        /// Add a table to the metadata file.
        /// </summary>
        private static void f(cq conn, hKf row, bool usenames, string label, string description, string scriptid, string internalid, hXJ<string, string> uniqueNames)
        {
            row.NB("BaseCatalogName", conn.oc());
            row.NB("BaseSchemaName", conn.oD());
            if (usenames)
            {
                row.NB("TableName", scriptid);
            }
            else
            {
                row.NB("TableName", qLX.g(uniqueNames, label));
            }
            if (!wn.sT(scriptid))
            {
                row.NB(N, scriptid);
            }
            row.NB("TableType", "VIEW");
            row.NB("Description", description);
            row.NB(x, internalid);
            row.yK();
        }

        /// <summary>
        /// Used to pair labels and names.
        /// </summary>
        hXJ<string, string> uniqueNames = new hXJ<string, string>();
        /// <summary>
        /// Are the script ids used as table names?
        /// </summary>
        bool useNames = true;

        /// <summary>
        /// The scriptid column name.
        /// </summary>
        public static string N = "other:scriptid";
        /// <summary>
        /// The internalid column name.
        /// </summary>
        public static string x = "other:internalid";
    }
}
