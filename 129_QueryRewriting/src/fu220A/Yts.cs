/*
 * Lists the views exposed as tables by paging through up to three listings on the service: saved
 * searches, data models, and indexes when f.rx("includeindexes", true) holds. mG calls SetMode
 * before each loader. Each loader sends one request through C with a new YgI, and Yl turns each
 * returned entry into a TableEntry kept in tables by name. A loader repeats with a larger offset
 * while a page comes back full, and Kx finally writes one VIEW row per stored entry.
 */
namespace fu220A
{
    class Yts : YXg
    {
        /// <summary>
        /// Counts every entry on the current page before any filtering, so a page made entirely of
        /// metric indexes still counts as full.
        /// </summary>
        int pageCount = 0;
        int offset = 0;
        SourceKind mode;
        string authScheme = "Basic";
        enum SourceKind { IndexType, SavedSearch, Model };

        cXs<string, TableEntry> tables = null;
        TableEntry current = null;
        /// <summary>
        /// Holds one table's path, description and other: properties until Kx writes them out.
        /// </summary>
        public sealed class TableEntry
        {
            public string Path = null;
            public string Description = null;
            public cXs<string, string> Properties = null;
            public TableEntry()
            {
                Properties = new cXs<string, string>();
            }
            public void Add(string key, string value)
            {
                Properties.em(key, value);
            }
        }
        public override void Yl(cQJ row)
        {
            pageCount++;
            current = new TableEntry();
            current.Description = row.id("Description");
            // Metric indexes are dropped after being counted. Any other index becomes a search
            // index="<name>" view over services/search/jobs.
            if (this.mode == SourceKind.IndexType)
            {
                if (pf.vH(row.id("content_datatype"), "metric"))
                {
                    return;
                }
                current.Add("other:isIndex", "true");
                string path = "services/search/jobs";
                current.Add("other:search", "search index=\"" + row.id("name") + "\"");
                current.Path = path;
                tables.em(row.id("name"), current);
            }
            else if (this.mode == SourceKind.SavedSearch)
            {
                // Each content_ field named by YpM.S whose value pf.DY does not reject is copied
                // into an other: property.
                cvc keys = YpM.S.R();
                while (keys.tm())
                {
                    string key = (string)keys.tt();
                    string value = row.id("content_" + YpM.S.f(key));
                    if (!pf.DY(value))
                    {
                        current.Add("other:" + key, value);
                    }
                }
                // With author user1, app search and the Basic scheme, this gives
                // servicesNS/user1/search/search/jobs.
                string path = YtQ.I(row.id("author"), this.authScheme) + row.id("acl_app") + "/search/jobs";
                current.Path = path;
                // Only entries with neither an alerts link nor a reschedule link are flagged as
                // saved searches.
                if (row.id("links_alerts") == null && row.id("links_reschedule") == null)
                {
                    current.Add("other:savedsearch", "true");
                }
                tables.em(row.id("name"), current);
            }
            else if (this.mode == SourceKind.Model)
            {
                string objectNames = row.id("objectnamelist");
                if (!pf.DY(objectNames))
                {
                    string path = YtQ.I(dii.id("user"), this.authScheme) + "search/search/jobs";
                    // A model whose object list is exactly RootObject becomes one table named
                    // after the model. Otherwise each listed object becomes its own table, so
                    // object Users in model Web gives UsersInWeb.
                    if (pf.vH(objectNames, "RootObject"))
                    {
                        current.Add("other:search", "| from datamodel " + row.id("modelname"));
                        current.Path = path;
                        tables.em(row.id("modelname"), current);
                    }
                    else
                    {
                        string[] names = pf.dU(objectNames, ",");
                        foreach (string name in names)
                        {
                            // Each object gets a fresh entry because each is stored separately.
                            current = new TableEntry();
                            current.Description = row.id("Description");
                            current.Add("other:search", "| datamodel " + row.id("modelname") + " " + name + " search ");
                            current.Path = path;
                            tables.em(name + "In" + row.id("modelname"), current);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes one row to L with the name, base schema and catalog, type VIEW, path and
        /// description, plus every stored property as an extra column.
        /// </summary>
        void AddTable(string name, TableEntry entry)
        {
            L.dG().iK(null);
            L.jS("TableName", name);
            L.jS("BaseSchemaName", f.Qr());
            L.jS("BaseCatalogName", f.QF());
            L.jS("TableType", "VIEW");
            L.jS("OTHER:TABLEPATH", entry.Path);
            L.jS("other:tablename", name);
            L.jS("Description", entry.Description);
            foreach (string key in entry.Properties.X())
            {
                L.jS(key, entry.Properties.f(key));
            }
            L.dU();
        }
        /// <summary>
        /// Sets the mode and restarts paging at offset 0 for the next listing.
        /// </summary>
        void SetMode(SourceKind kind)
        {
            mode = kind;
            pageCount = 0;
            offset = 0;
        }
        /*  Request Functions */
        public override void mG()
        {
            tables = new cXs<string, TableEntry>();
            base.g = "get";
            authScheme = dii.id("");
            SetMode(SourceKind.SavedSearch);
            LoadSavedSearches();
            SetMode(SourceKind.Model);
            LoadDataModels();
            if (f.rx("includeindexes", true))
            {
                SetMode(SourceKind.IndexType);
                LoadIndexes();
            }
        }
        public override void ma()
        {
        }
        void LoadSavedSearches()
        {
            din = new YgI();
            r = l + YtQ.I(dii.id("user"), authScheme);
            r += "-/saved/searches";
            r += "?count=" + F;
            r += "&offset=" + offset;
            r += "&output_mode=json";
            r += "&f=dispatch.latest_time&f=dispatch.earliest_time&f=qualifiedSearch";
            base.p.pe(r);
            base.p.C().Clear();
            base.p.td("/json/entry");
            dii.bY("requesttype", "get");
            C((QY)din, dii, (vD)this, base.p);
            // A full page may not be the last, so the loader calls itself with the offset advanced
            // by the page size; with F = 100 a full first page moves the offset from 0 to 100.
            // Each extra page adds one level of recursion.
            if (pageCount >= F)
            {
                offset += pageCount;
                pageCount = 0;
                LoadSavedSearches();
            }
        }
        void LoadDataModels()
        {
            din = new YgI();
            r = l + YtQ.I(dii.id("user"), authScheme);
            r += "-/datamodel/model?count=" + F + "&offset=" + offset + "&output_mode=json";
            dii.bY("requesttype", "get");
            // Set to true for the model listing and back to false by LoadIndexes; saved searches
            // run before either value is set.
            dii.bY("ISSUBTABLE", "true");
            r += "&concise=0";
            base.p.pe(r);
            base.p.C().Clear();
            // Model rows are taken at /json/entry/content, whereas the other two listings use
            // /json/entry.
            base.p.td("/json/entry/content");
            C((QY)din, dii, (vD)this, base.p);
            if (pageCount >= F)
            {
                offset += pageCount;
                pageCount = 0;
                LoadDataModels();
            }
        }
        void LoadIndexes()
        {
            din = new YgI();
            // The index listing has no user or app prefix and asks for datatype=all; metric
            // entries are removed later in Yl.
            r = l + "services/data/indexes?count=" + F + "&offset=" + offset + "&output_mode=json" + "&datatype=all";
            dii.bY("requesttype", "get");
            dii.bY("ISSUBTABLE", "false");
            base.p.pe(r);
            base.p.C().Clear();
            base.p.td("/json/entry");
            C((QY)din, dii, (vD)this, base.p);
            if (pageCount >= F)
            {
                offset += pageCount;
                pageCount = 0;
                LoadIndexes();
            }
        }
        public override void Kx()
        {
            // Runs after the listings and emits tables in the order pf.eT yields their names.
            cvc names = pf.eT(tables);
            while (names.tm())
            {
                string name = (string)names.tt();
                AddTable(name, tables.f(name));
            }
        }
        /*  End of Request Functions */
    }
}
