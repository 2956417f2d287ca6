/*
 * Lists Excel Online worksheets as tables of the ExcelOnline schema, one metadata row per table.
 * Qm takes a drive id from the schema metadata and collects workbook items: either from the
 * WorkBookID list or from a drive search, plus the sharedWithMe list when d holds and the drive is
 * the user's OneDrive. For each workbook, the GH reader pages through its worksheets, and each
 * worksheet becomes a Gt. k then emits DefineTables entries matched to those worksheets, followed
 * by every worksheet, each through O. Shared items from another tenant get a tenant id through
 * ResolveExternalTenant, which caches lookups in the state store.
 */
using System;
using EvdeFen.DataProviders;
using EvdeFen.DataProviders.State;
using EvdeFen.DataProviders.Providers;
using EvdeFen.CCLib.ExceptionUtilities;
using EvdeFen.DataProviders.Data;
using EvdeFen.DataProviders.Converters;
using EvdeFen.CCLib.CustomFormatter;
using EvdeFen.CCLib.SettingsUtilities;
using EvdeFen.CCLib.StreamHandling;
using EvdeFen.DataProviders.StorageDatabase;
using EvdeFen.DataProviders.Util.Json;



namespace fx220J
{
	class ODf : OWp, ry, iM
	{
#region Methods

    public string YA()
    {
       	string ret = null;
			
        return ret;
    }

    /// <summary>
    /// Replaced by ListWorkbooks with the reader's rows, and appended to by Yu.
    /// </summary>
    private HvO<JrZ> workbookItems = new HvO<JrZ>();

    public void Qm(Jgl context)
    {
        //Decide on interaction with the schema
        if (!uK.Ts(context))
        {
            return;
        }

        U(context);

        //Properties we will use throughout
        catalogName = h.vW();
        // Falls back to h.vc() when the setting is empty. Any schema other than ExcelOnline
        // produces no rows.
        schemaName = dcc.hS("schemaname");
        if (Ts.Jz(schemaName))
        {
            schemaName = h.vc();
        }
        if (!Ts.yE(schemaName, "ExcelOnline"))
        {
            return;
        }

        //retrieve specific table metadata
        string drive = null;
        try
        {
            // The metadata drive id is used only for a drive that is not the user's OneDrive and
            // when Drive or SharepointURL is set. Otherwise the drive is null and q(null) builds
            // the URL. Any failure here is rethrown as an ExcelOnlineTableMetadata yl.
            metadata = uK.a(context, catalogName, schemaName);
            if (metadata != null && !Ts.yU(metadata.ER("IsUsersOneDrive"), false) && (!Ts.Jz(dcc.hS("Drive")) || !Ts.Jz(dcc.hS("SharepointURL"))))
            {
                drive = metadata.ER("DriveId");
            }
            else
            {
                drive = null;
            }

        }
        catch (System.Exception ex2)
        {
            throw new yl("ExcelOnlineTableMetadata", Ts.ud(ex2), ex2.InnerException);
        }

        dcc.NY("requesttype", "GET");

        // This is the item key holding the workbook id. For shared items it switches to
        // remoteItem_id, and it is reset per item only while d holds.
        string worksheetId = "id";
        //get JSON values to query
        string jsonRequest = q(drive) + "/root/search(q='.xls')";
        dcc.NY("url", jsonRequest);
        // Each entry of the response's value array becomes one row.
        dcc.NY("repeatElementXPath", "/json/value");
        bool useSimpleNames = Ts.yU(h.Ku("UseSimpleNames"), false);

        // This must run after catalogName and schemaName are set, because ParseDefinedTables keeps
        // only entries for this catalog and schema.
        JfH<string, Gy> workbooks = ParseDefinedTables();

        HvO<JrZ> workbookJsons = new HvO<JrZ>();

        // With OnlyListSharedDocs true, the own-drive search is skipped and only the shared list
        // below can add workbooks.
        if (!Ts.yU(metadata.ER("OnlyListSharedDocs"), false))
        {
            AddWorkbooks(workbookJsons, false);
        }

        //add shared with me
        if (d && metadata != null && Ts.yU(metadata.ER("IsUsersOneDrive"), false))
        {
            string externalFilter = o ? "?allowexternal=true" : "";
            dcc.NY("url", OWr.Q + "me/drive/sharedWithMe" + externalFilter);
            AddWorkbooks(workbookJsons, true);
        }

        JiJ<Gt> files = new JiJ<Gt>();
        ODq ws = new ODq();
        foreach (JrZ item in workbookJsons)
        {
            dcc.NY("repeatElementXPath", "/json/value");
            string configdrive = drive;
            string externalToken = null;
            if (d)
            {
                // An item with a remote parent drive lives on another drive. Its worksheets are
                // read through that drive with the remote item id.
                if (item.hS("remoteItem_parentReference_driveId") != null)
                {
                    configdrive = item.hS("remoteItem_parentReference_driveId");
                    worksheetId = "remoteItem_id";
                    if (o)
                    {
                        externalToken = ResolveExternalTenant(item);
                    }
                }
                else
                {
                    worksheetId = "id";
                }

            }
            // Builds the worksheet list URL, for example
            // q(drive)/items/{itemId}/workbook/worksheets. dcc is shared, so each iteration
            // overwrites the url before reading.
            dcc.NY("url", q(configdrive) + "/items/" + item.hS(worksheetId) + "/workbook/worksheets");
            HvO<JrZ> worksheetJsons = new HvO<JrZ>();
            try
            {
                // GH follows nextLink pages. If HfN reports errors, the last one is thrown into
                // the catch below.
                ODf.GH provider = new ODf.GH(ws, g, dcc);
                HfN pageReader = new HfN(h, provider);
                pageReader.Nf();
                HvO<TH> exs = pageReader.k();
                HvO<JrZ> data = pageReader.Nl();
                if (exs.dp() == 0)
                {
                    worksheetJsons = data;
                }
                else
                {
                    throw exs.Nf(exs.dp() - 1);
                }
            }
            catch (System.Exception ex2)
            {
                string exMessage = Ts.ud(ex2);
                // A workbook is skipped instead of failing the whole listing when its error
                // matches IgnoredErrors through OWp.V, or when an external tenant id was resolved
                // for it.
                bool supressException = ws.f != null && OWp.V(exMessage, ws.f.a(), dcc, IgnoredErrors);
                bool hasToken = !Ts.Jz(externalToken);
                if (!(supressException || hasToken))
                {
                    throw new yl("500", exMessage + " WorksheetId:" + item.hS("id"));
                }
                else
                {
                    continue;
                }

            }

            foreach (JrZ worksheetPage in worksheetJsons)
            {
                // For example, "Sales.xlsx" and "Sales.xlsm" both become "Sales". This name is
                // joined with the sheet name to form the table name.
                string name2 = item.hS("name");
                name2 = Ts.CJ(name2, ".xlsx", "");
                name2 = Ts.CJ(name2, ".xlsm", "");
                Gt file = new Gt();
                file.v = item.hS(worksheetId);
                file.E = name2;
                file.U = worksheetPage.hS("name");
                // Braces in the sheet id are percent-encoded, so "{1A}" is stored as "%7B1A%7D" in
                // other:SheetId.
                file.x = worksheetPage.hS("id").Replace("{", "%7B").Replace("}", "%7D");
                file.a = configdrive;
                file.s = externalToken;
                files.Add(file);
            }
        }

        k(useSimpleNames, files, workbooks);
    }

    /// <summary>
    /// Returns a tenant id only when the file's tenant differs from the user's tenant and the
    /// lookup succeeded. In that case externalTenantId is set on dcc before q(dcc, null) runs. In
    /// the other cases externalToken is cleared and null is returned, which Qm stores as the Gt's s
    /// value.
    /// </summary>
    private string ResolveExternalTenant(JrZ item)
    {
        string str = item.hS("remoteItem_sharepointIds_siteUrl");

        string hostname = this.GetTenantHost(str);

        string knownHostResult = GetFileTenantId(hostname);

        string userKnownHostResult = GetUserTenantId();

        if (!Ts.yE(knownHostResult, userKnownHostResult))
        {
            if(!Ts.Jz(knownHostResult))
            {
                dcc.NY("externalTenantId", knownHostResult);
                q(dcc, (HXf)null);
            }
            else
            {
                knownHostResult = null;
                dcc.NY("externalToken", (string)null);
            }
        }
        else
        {
            knownHostResult = null;
            dcc.NY("externalToken", (string)null);
        }

        return knownHostResult;
    }

    /// <summary>
    /// The first call resolves the tenant from the root site's webUrl and caches it under
    /// userTenantId. Later calls read only the cache.
    /// </summary>
    private string GetUserTenantId()
    {
        string user_tid = (string)uK.Tj((HHg)this.g.hY("StateStore"), "userTenantId");

        if (Ts.Jz(user_tid))
        {
            string url = this.GetRootSiteUrl();
            string hostname = this.GetTenantHost(url);
            user_tid = LookupTenantId(hostname);
            uK.cB((HHg)this.g.hY("StateStore"), "userTenantId", user_tid);
        }

        return user_tid;
    }

    /// <summary>
    /// Caches tenant ids per host in a Jif stored under fileTenantData, so each host is looked up
    /// once per state store.
    /// </summary>
    private string GetFileTenantId(string hostname)
    {
        HHg stateStore = uK.TC(this.g);
        Jif tidats = (Jif)uK.Tj(stateStore, "fileTenantData");
        if (tidats == null)
        {
            tidats = new Jif();
        }
        string tid;
        if (!tidats.ContainsKey(hostname))
        {
            tid = LookupTenantId(hostname);
            tidats.b(hostname, tid);
            uK.cB(stateStore, "fileTenantData", tidats);
        }
        else
        {
            tid = (string)tidats.s(hostname);
        }
        return tid;


    }

    /// <summary>
    /// A GET to the root site with the stored bearer token. /json/webUrl is read from the response,
    /// and a parse failure leaves the result null.
    /// </summary>
    private string GetRootSiteUrl()
    {
        ON httpHost = uK.TF((eH)this.g.hY("connection"));

        httpHost.bt(OWr.Q + "sites/root");
        httpHost.xP("application/json");
        httpHost.xG("Bearer " + dcc.hS("token"));
        JW httpStream = new JW(httpHost);
        string result = null;

        try
        {
            result = new JC().D(httpStream, "GET");
        }
        catch (yl ex)
        {
            throw new yl("500", Ts.ud(ex));
        }
        finally
        {
            httpStream.V();
        }

        JJ ms = new JJ();
        ms.a("StringProcessingOptions=3");
        string msResult = null;
        try
        {
            ms.p(result);
            ms.H("/json/webUrl");
            msResult = ms.j();
        }
        catch(System.Exception){}

        return msResult;
    }

    private string GetTenantHost(string url)
    {
        string hostname = null;

        if (!Ts.Jz(url) && url.Length > "https://".Length)
        {
            string webUrl = Jig.k(url, "https://".Length);
            string[] domainMap = Ts.Cr(webUrl, true, ".sharepoint.com");

            if (domainMap != null && domainMap.Length > 0)
            {
                hostname = domainMap[0];

                string[] mymap = Ts.Cr(hostname, true, "-my");
                if (mymap != null && mymap.Length > 0)
                {
                    hostname = mymap[0];
                }
            }
        }

        if(!Ts.Jz(hostname)){
            hostname = hostname + ".onmicrosoft.com";
        }

        return hostname;
    }

    /// <summary>
    /// Reads the issuer from the login service's OpenID configuration for the host, and keeps the
    /// third element from Ts.Cr(issuer, "/") as the tenant id. A failed request or parse leaves the
    /// result null.
    /// </summary>
    private string LookupTenantId(string hostname)
    {
        ON httpHost = uK.TF((eH)this.g.hY("connection"));

        httpHost.bt("https://login.microsoftonline.com/" + hostname + "/.well-known/openid-configuration");
        httpHost.xP("application/json");
        JW httpStream = new JW(httpHost);
        string result = null;

        try
        {
            result = new JC().D(httpStream, "GET");
        }
        catch (System.Exception ex)
        {}
        finally
        {
            httpStream.V();
        }

        JJ ms = new JJ();
        ms.a("StringProcessingOptions=3");
        string msResult = null;
        try
        {
            ms.p(result);
            ms.H("/json/issuer");
            string issuer = ms.j();

            string[] tidMap = Ts.Cr(issuer, true, "/");

            if (tidMap != null && tidMap.Length > 2)
            {
                msResult = tidMap[2];
            }
        }
        catch(System.Exception ex1){}

        return msResult;
    }

    /// <summary>
    /// Each WorkBookID entry becomes a row from g.uo() whose id and name are both that entry. The
    /// items are then not searched or filtered by name.
    /// </summary>
    private void AddWorkbooks(HvO<JrZ> workbookJsons, bool shared)
    {
        if (!Ts.Jz(h.Ku("WorkBookID")))
        {
            string[] workbookIds = Ts.Lr(h.Ku("WorkBookID"), ",");
            foreach (string workbookid in workbookIds)
            {
                JrZ workbook = g.uo();
                workbook.NY("id", workbookid);
                workbook.NY("name", workbookid);
                workbookJsons.Add(workbook);
            }
        }
        else
        {
            HvO<JrZ> listed = ListWorkbooks(shared);
            foreach (JrZ workbook in listed)
            {
                workbookJsons.Add(workbook);
            }
        }
    }

        /// <summary>
        /// Reads every page of the current dcc url. With a Workbook filter such as "Budget,01ABC",
        /// it keeps items whose name or id (remoteItem_id when shared) matches an entry. Matches
        /// are keyed by id, so an item matching two entries appears once.
        /// </summary>
        private HvO<JrZ> ListWorkbooks(bool shared)
        {
            string workbookFilter = h.Ku("Workbook");
            ODq ws = new ODq();
            try
            {
                ODf.GH provider = new ODf.GH(ws, g, dcc);
                HfN pageReader = new HfN(h, provider);
                pageReader.Nf();
                HvO<TH> exs = pageReader.k();
                HvO<JrZ> data = pageReader.Nl();
                if (exs.dp() == 0)
                {
                    workbookItems = data;
                }
                else
                {
                    throw exs.Nf(exs.dp() - 1);
                }
            }
            catch (System.Exception ex2)
            {
                string message = Ts.ud(ex2);
                throw new yl("500", "Error while listing workbooks for drive: " + message);
            }

            HvO<JrZ> selected = new HvO<JrZ>();
            if (!Ts.Jz(workbookFilter))
            {
                Jif matches = new Jif();
                string[] filters = Ts.Lr(workbookFilter, ",");

                foreach (JrZ workbook in workbookItems)
                {
                    string name = workbook.hS("name");
                    string id = workbook.hS(shared ? "remoteItem_id" : "id");
                    foreach (string filter in filters)
                    {
                        if (Ts.yE(filter, name) || Ts.yE(filter, id))
                        {
                            matches.b(id, workbook);
                        }
                    }
                }

                Jiy entry = matches.F();
                while (entry.pl())
                {
                    selected.Add((JrZ)matches.s(entry.pf()));
                }
            }
            else
            {
                selected = workbookItems;
            }

            this.X(selected, shared);

            return selected;
        }

        /// <summary>
        /// DefineTables entries come first. Each one looks for a worksheet whose
        /// "workbookName_sheet" or "workbookId_sheet" equals the definition's M. A match gives a
        /// user-defined Gt carrying the range b. With no match, a Gt with only the table name is
        /// emitted. Every worksheet is then emitted again as "workbookName_sheetName", so a defined
        /// sheet also appears under its own name.
        /// </summary>
        protected internal void k(bool useSimpleNames, JiJ<Gt> files, JfH<string, Gy> map)
        {
            if (map.s() > 0)
            {
                Jiy entry = map.q();
                while (entry.pl())
                {
                    bool matched = false;
                    string tableName = (string)entry.pf();
                    Gy definition = map.V(tableName);
                    foreach (Gt candidate in files)
                    {
                        if (Ts.yE(definition.M, candidate.E + '_' + candidate.U) || Ts.yE(definition.M, candidate.v + '_' + candidate.U))
                        {
                            matched = true;
                            Gt file = new Gt(tableName, candidate.v, candidate.E, candidate.U, candidate.x, definition.b, true);
                            O(useSimpleNames, file);
                            break;
                        }
                    }

                    if (!matched)
                    {
                        O(useSimpleNames, new Gt(tableName));
                    }
                }
            }

            foreach (Gt file2 in files)
            {
                file2.h = file2.E + '_' + file2.U;
                O(useSimpleNames, file2);
            }
        }

        /// <summary>
        /// Sets every column on g and then calls g.uZ(). SharedDocument is the bool text "True" or
        /// "False" depending on whether a drive id is present. tenantId is written as "" when none
        /// is present.
        /// </summary>
        protected internal void O(bool useSimpleNames, Gt file)
        {
            g.gE("TableName", k(file.h, tableNames, useSimpleNames));
            g.gE("BaseCatalogName", catalogName);
            g.gE("BaseSchemaName", schemaName);
            g.gE("other:SheetName", file.U);
            g.gE("other:SheetId", file.x);
            g.gE("other:WorkbookId", file.v);
            g.gE("other:Range", file.K);
            g.gE("other:IsUserDefine", Ts.JX(file.H));
            g.gE("other:DriveId", file.a);
            g.gE("other:SharedDocument", (!Ts.Jz(file.a)).ToString());
            g.gE("other:tenantId", !Ts.Jz(file.s) ? file.s : "");
            g.gE("TableType", "TABLE");
            g.uZ();
        }

        /// <summary>
        /// Parses DefineTables entries such as "MyTable=Sales_Sheet1!A1:D20" into key MyTable and
        /// Gy("Sales_Sheet1", "A1:D20"). Entries not of the form name=spec are skipped. A spec that
        /// fails to parse throws a DefineTables yl. Specs for another catalog or schema are
        /// ignored.
        /// </summary>
        private JfH<string, Gy> ParseDefinedTables()
        {
            JfH<string, Gy> definedTables = new JfH<string, Gy>();
            string definitions = h.Ku("DefineTables");
            if (!Ts.Jz(definitions))
            {
                string[] entries = Ts.B(definitions, true, ",", true);
                if (entries.Length > 0)
                {
                    foreach (string entry in entries)
                    {
                        string[] parts = Ts.B(entry, false, "=", true);
                        Gy definition = null;
                        if (parts.Length == 2 && !Ts.Jz(parts[0]) && !Ts.Jz(parts[1]))
                        {
                            Hsg parsedName;
                            try
                            {
                                parsedName = HgO.a(new HsX(parts[1]));
                            }
                            catch (System.Exception e)
                            {
                                throw new yl("DefineTables", Ts.ud(e));
                            }

                            if (parsedName != null)
                            {
                                if ((Ts.Jz(parsedName.O()) || Ts.yE(parsedName.O(), catalogName)) && (Ts.Jz(parsedName.y()) || Ts.yE(parsedName.y(), schemaName)))
                                {
                                    string tableName;
                                    if (Ts.Jz(parsedName.O()) && Ts.Jz(parsedName.y()))
                                    {
                                        tableName = parts[1];
                                    }
                                    else
                                    {
                                        // For an unqualified spec the whole text is kept.
                                        // Otherwise the parsed table part is used, or the whole
                                        // text if that part is empty.
                                        tableName = (Ts.Jz(parsedName.U()) ? parts[1] : parsedName.U());
                                    }

                                    if (tableName.Contains("!") || tableName.Contains("#"))
                                    {
                                        try
                                        {
                                            string separator = "!";
                                            if (!tableName.Contains("!"))
                                            {
                                                separator = "#";
                                            }

                                            // Splits at the last "!", or at the last "#" when no
                                            // "!" appears. If splitting fails, the whole name is
                                            // kept with an empty range.
                                            string range = Jig.k(tableName, tableName.LastIndexOf(separator) + 1);
                                            definition = new Gy(Jig.T(tableName, 0, tableName.LastIndexOf(separator)), range);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            definition = new Gy(tableName, "");
                                        }
                                    }
                                    else
                                    {
                                        definition = new Gy(tableName, "");
                                    }

                                    definedTables.b(parts[0], definition);
                                    continue;
                                }

                                continue;
                            }

                            throw new yl("DefineTables", "Error while parsing specification for DefineTables");
                        }
                    }
                }
            }

            return definedTables;
        }

        /// <summary>
        /// Reads all pages by calling target.gS with the same settings row, appending every row to
        /// one list.
        /// </summary>
        public sealed class GH : HNg
        {
            public GH(ODq ws, Jgl target, JrZ config)
            {
                worksheetProvider = ws;
                this.target = target;
                this.settings = config;
            }

            public void Nf()
            {
                do
                {
                    JrZ[] page = target.gS(worksheetProvider, settings);
                    previousLink = nextLink;
                    firstRow = true;
                    foreach (JrZ row in page)
                    {
                        rows.Add(row);
                        // Only the first row with a nextLink updates the url. A page without one
                        // leaves nextLink unchanged, so it equals previousLink and the loop ends.
                        // A repeated link also ends the loop.
                        if (firstRow && !Ts.Jz(row.hS("nextLink")))
                        {
                            nextLink = row.hS("nextlink");
                            settings.NY("url", nextLink);
                            firstRow = false;
                        }
                    }
                }
                while (nextLink != null && !Ts.yE(previousLink, nextLink));
            }

            public HvO<JrZ> Nl()
            {
                // Returns the reader's own list, not a copy.
                HvO<JrZ> result = rows;
                return result;
            }

            private ODq worksheetProvider;

            private bool firstRow;

            private string nextLink;

            private JrZ settings;

            private Jgl target;

            private HvO<JrZ> rows = new HvO<JrZ>();

            private string previousLink = "";
        }

		/// <summary>
		/// Keeps the first nextLink seen and collects every row into workbookItems.
		/// </summary>
		public void Yu(JrZ row)
		{
			if (firstPage && !Ts.Jz(row.hS("nextLink")))
			{
				nextLink = row.hS("nextlink");
				firstPage = false;
			}
			workbookItems.Add(row);
		}

		
		#endregion

        /// <summary>
        /// M is the "workbook_sheet" text that k matches against, and b is the range, which may be
        /// empty.
        /// </summary>
        public sealed class Gy
        {
            public Gy(string M, string b)
            {
                this.M = M;
                this.b = b;
            }

            public string M;

            public string b;
        }

        /// <summary>
        /// v is the workbook id, E the workbook name without extension, U the sheet name, x the
        /// encoded sheet id, h the table name, K the range, H the user-defined flag, a the drive id
        /// and s the external tenant id.
        /// </summary>
        public sealed class Gt
        {
            public Gt()
            {
            }

            public Gt(string h)
            {
                this.h = h;
            }

            public Gt(string h, string v, string E, string U, string x, string K, bool H)
            {
                this.h = h;
                this.v = v;
                this.E = E;
                this.U = U;
                this.x = x;
                this.K = K;
                this.H = H;
            }

            public string v;

            public string E;

            public string U;

            public string x;

            public string h;

            public string K;

            public bool H;
            public string a;
            public string s;
        }

      
#region Properties

        public ODf() { }

        /// <summary>
        /// Passed with each table name to k in O.
        /// </summary>
        private Jif tableNames = new Jif();

        private string emptyText = "";

      
        private string nextLink;

        private string catalogName;

        private string schemaName;

        private bool firstPage = true;

        /// <summary>
        /// Worksheet errors matching these texts through OWp.V skip the workbook instead of failing
        /// the listing.
        /// </summary>
        private static string[] IgnoredErrors = new string[]{
			"Invalid Id or Not Found"
		};

        private HXO metadata;

        #endregion

    }
}
