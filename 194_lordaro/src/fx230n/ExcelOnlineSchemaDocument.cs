/*
 * Builds the table list for an Excel Online schema request. Every worksheet of every workbook
 * found becomes one table row, preceded by any tables named in the DefineTables setting. Execute
 * finds workbook files in the configured drive or site list and, when enabled, in the user's
 * shared-with-me items, then submits one SchemaTask per file to a TaskPool. Each task reports back
 * through Completed or Failed, which store its sheets in tableOrder under the file's sequence
 * number and advance tableseq. WaitForCompletion polls until tableseq reaches seq, and SetupTables
 * then emits tables in file order rather than finish order.
 */
using System;
using System.Threading;

namespace fx230n
{
    internal class ExcelOnlineSchemaDocument : GraphTableDocument, IScopedTask, ITaskListener
    {
        private string catalogName;

        private string schemaName;

        /// <summary>
        /// Passed to MakeTableName on every AddTable call, so it carries naming state across all
        /// tables of one request.
        /// </summary>
        private HashMap sheetmap = new HashMap();

        /// <summary>
        /// Sheets found per file, keyed by the file's sequence number. Pool threads fill it through
        /// Completed, and SetupTables reads it by key from 0 upward.
        /// </summary>
        private readonly OrderedMap<int, ItemList<Extract>> tableOrder = new OrderedMap<int, ItemList<Extract>>();

        /// <summary>
        /// Count of finished file tasks, incremented atomically in Completed; WaitForCompletion
        /// compares it with seq.
        /// </summary>
        private int tableseq = 0;

        /// <summary>
        /// First failure reported by any file task; it is rethrown only after all tables have been
        /// set up.
        /// </summary>
        private Exception extractionException = null;

        /// <summary>
        /// Count of submitted file tasks; each HandleFile call takes the next number, starting at
        /// 0.
        /// </summary>
        private int seq = 0;

        public string GetLabel()
        {
            return null;
        }

        public void Execute(IExecutionScope scope)
        {
            // Only schema requests are handled; any other request returns before Setup runs.
            if (!RequestHelper.IsSchemaRequest(scope)) // Not schema request
            {
                return;
            }
            Setup(scope);

            catalogName = Settings.GetCatalogName();
            schemaName = Options.Get("SchemaName");
            if (Utils.IsNullOrBlank(schemaName))
            {
                schemaName = Settings.GetSchemaName();
            }

            if (Utils.SameText(schemaName, "ExcelOnline"))
            {
                return; // ExcelOnline schema requested -> Skip
            }

            // Get table Metadata
            bool siteScoped = IsSiteScoped(Settings);
            string driveId = null;
            string listId = null;
            string siteId = null;
            TableModel tableModel = null;
            try
            {
                tableModel = RequestHelper.GetTableModel(scope, catalogName, schemaName);
                if (tableModel != null)
                {
                    bool usersOneDrive = Utils.ToBoolean(tableModel.Get("IsUsersOneDrive"), false);
                    bool overrideDrive = !Utils.IsNullOrBlank(Options.Get("Drive"));
                    // Drive, list and site ids are taken only when the settings are site-scoped,
                    // or when the model is not the user's OneDrive and a Drive or SharepointURL
                    // option is given. In every other case they stay null.
                    if (siteScoped || (!usersOneDrive && (overrideDrive || !Utils.IsNullOrBlank(Options.Get("SharepointURL")))))
                    {
                        driveId = tableModel.Get("DriveId");
                        listId = tableModel.Get("ListId");
                        siteId = tableModel.Get("SiteId");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any metadata failure is rethrown as a RequestException that keeps the caught
                // exception's inner exception.
                throw new RequestException("ExcelOnlineTableMetadata", Utils.Message(ex), ex.InnerException);
            }

            RecordList<DataMap> files = new RecordList<DataMap>();
            // Options serves as the request template for the listing calls below; url and
            // repeatelementxpath are replaced before each one.
            Options.Put("requesttype", "GET");

            // Get personal document libraries
            if (siteScoped && !Utils.IsNullOrBlank(siteId) && !Utils.IsNullOrBlank(listId))
            {
                Options.Put("url", MakeSiteListUrl(siteId, listId));
                Options.Put("repeatelementxpath", "/json/value/driveItem");
            }
            else
            {
                // The drive search returns its rows directly under /json/value, whereas the site
                // list wraps each one in driveItem.
                Options.Put("url", Endpoint(driveId) + "/root/search(q='.xls')");
                Options.Put("repeatelementxpath", "/json/value");
            }

            // Without a table model nothing is listed here. OnlyListSharedDocs set to true also
            // skips this listing, which leaves only shared-with-me files.
            if (tableModel != null && !Utils.ToBoolean(tableModel.Get("OnlyListSharedDocs"), false))
            {
                GetSharedDocuments(files, false);
            }

            // Get shared with me libraries
            RecordList<DataMap> remoteFiles = new RecordList<DataMap>();
            Options.Put("repeatelementxpath", "/json/value");
            // Shared-with-me items are read only for a model marked as the user's OneDrive;
            // ExternalSharing adds allowexternal=true to the query.
            if (ListSharedWithMe && tableModel != null && Utils.ToBoolean(tableModel.Get("IsUsersOneDrive"), false))
            {
                string externalsharing = ExternalSharing ? "?allowexternal=true" : "";
                Options.Put("url", GraphEndpoints.BaseUrl + "me/drive/sharedWithMe" + externalsharing);
                GetSharedDocuments(remoteFiles, true);
            }

            // Name of the field that holds each file's item id; files from the drive listing use
            // id.
            string server = "id";
            // Up to MaxThreads tasks (5 by default) fetch worksheet lists in parallel.
            int maxThreads = Utils.ToInt(Settings.Get("MaxThreads"), 5);
            TaskPool stp = new TaskPool(this, maxThreads);
            try
            {
                foreach (DataMap file in files)
                {
                    HandleFile(file, driveId, server, stp, seq++, null);
                }
                // Every drive file must be counted as finished before any shared file is
                // submitted.
                WaitForCompletion();

                string remoteDriveId = driveId;
                foreach (DataMap file in remoteFiles)
                {
                    // A shared item from another drive is addressed by its remote drive id and
                    // remoteItem_id. Both values stay set for later files that lack a remote drive
                    // id; before the first such file, driveId and id are used.
                    if (file.Get("remoteItem_parentReference_driveId") != null)
                    {
                        remoteDriveId = file.Get("remoteItem_parentReference_driveId");
                        server = "remoteItem_id";

                        // With external sharing, GetTenantForFile updates Options before
                        // HandleFile copies them. Each such file is then awaited on its own before
                        // the next one is submitted.
                        if (ExternalSharing)
                        {
                            HandleFile(file, remoteDriveId, server, stp, seq++, GetTenantForFile(file));
                            WaitForCompletion();
                            continue;
                        }
                    }
                    HandleFile(file, remoteDriveId, server, stp, seq++, null);
                }
                WaitForCompletion();

                // Tables are emitted only after all tasks have ended, so a failed task still lets
                // the other files' tables be added before its exception is thrown.
                SetupTables();
                // Crash on exception
                if (this.extractionException != null)
                {
                    throw Errors.Wrap(this.extractionException);
                }
            }
            finally
            {
                stp.Shutdown();
            }
        }

        // Gets Metadata about each file in the GraphAPI or returns workbooks from list of ids
        private void GetSharedDocuments(RecordList<DataMap> documents, bool remote)
        {
            // A WorkbookID setting skips listing altogether. Each comma-separated id becomes a
            // stub entry whose name is the id itself, and no name lookup follows.
            string wbids = Settings.Get("WorkbookID");
            if (!Utils.IsNullOrBlank(wbids))
            {
                string[] wbidsList = Utils.Split(wbids, ",");
                foreach (string wbid in wbidsList)
                {
                    DataMap wbFile = Scope.NewMap();
                    wbFile.Put("id", wbid);
                    wbFile.Put("name", wbid); // Get Real Name later
                    documents.Add(wbFile);
                }
            }
            else
            {
                // Search for wb in drive, ignore name for now
                string wbname = Settings.Get("Workbook");
                GraphRequest request = new GraphRequest();
                RecordList<DataMap> wbDocuments;
                try
                {
                    // Uses the url and repeatelementxpath that the caller placed in Options.
                    wbDocuments = GetList(Scope, Options, request);
                }
                catch (Exception ex)
                {
                    string message = Utils.Message(ex);
                    // Listing failures are reported as a 500 message carrying the underlying error
                    // text.
                    throw Errors.NewMessage("500", "Error while listing workbooks for drive: {0}", new object[] { message });
                }

                if (!Utils.IsNullOrBlank(wbname)) // Filter
                {
                    // Keyed by item id, so a document matched by several names, or by both its
                    // name and its id, is added only once. The output order follows the map's key
                    // order.
                    HashMap byNameId = new HashMap();
                    string[] names = Utils.Split(wbname, ",");
                    foreach (DataMap doc in wbDocuments)
                    {
                        string docName = doc.Get("name");
                        // Shared-with-me entries carry their item id in remoteItem_id.
                        string docId = doc.Get(remote ? "remoteItem_id" : "id");
                        foreach (string name in names)
                        {
                            if (Utils.SameText(name, docName) || Utils.SameText(name, docId))
                            {
                                byNameId.Put(docId, doc);
                            }
                        }
                    }

                    KeyIterator keys = byNameId.Keys();
                    while (keys.HasNext())
                    {
                        documents.Add((DataMap)byNameId.Get(keys.Next()));
                    }
                }
                else
                {
                    documents.AddAll(wbDocuments);
                }

                // Get real Names
                SetListElementValues(documents, remote);
            }
        }

        /// <summary>
        /// Reads DefineTables, a comma-separated list of alias=reference entries, into a map keyed
        /// by alias. Entries without exactly two non-blank parts are ignored. A reference that
        /// fails to parse throws, and a reference qualified with another catalog or schema is
        /// dropped.
        /// </summary>
        private OrderedMap<string, DefinedTable> ParseDefinedTables()
        {
            OrderedMap<string, DefinedTable> maps = new OrderedMap<string, DefinedTable>();
            string defineTables = Settings.Get("DefineTables");
            if (!Utils.IsNullOrBlank(defineTables))
            {
                string[] defTables = Utils.SplitTrimmed(defineTables, true, ",", true);
                if (defTables.Length > 0)
                {
                    foreach (string s in defTables)
                    {
                        string[] table = Utils.SplitTrimmed(s, false, "=", true);
                        DefinedTable extract = null;
                        if (table.Length == 2 && !Utils.IsNullOrBlank(table[0]) && !Utils.IsNullOrBlank(table[1]))
                        {
                            TableReference finder;
                            try
                            {
                                finder = TableNameParser.Parse(new TextSource(table[1]));
                            }
                            catch (Exception ex)
                            {
                                throw new RequestException("DefineTables", Utils.Message(ex));
                            }
                            if (finder != null)
                            {
                                if ((Utils.IsNullOrBlank(finder.GetCatalog()) || Utils.SameText(finder.GetCatalog(), catalogName)) && (Utils.IsNullOrBlank(finder.GetSchema()) || Utils.SameText(finder.GetSchema(), schemaName)))
                                {
                                    string name;
                                    // An unqualified reference keeps the full right-hand text,
                                    // including any range suffix.
                                    if (Utils.IsNullOrBlank(finder.GetCatalog()) && Utils.IsNullOrBlank(finder.GetSchema()))
                                    {
                                        name = table[1];
                                    }
                                    else
                                    {
                                        name = (Utils.IsNullOrBlank(finder.GetName()) ? table[1] : finder.GetName());
                                    }
                                    // Split at the last ! (or at the last # when there is no !).
                                    // For example, "Book_Sheet1!A1:C10" gives tab "Book_Sheet1"
                                    // and range "A1:C10". If the split fails, the whole name is
                                    // kept with no range.
                                    if (name.Contains("!") || name.Contains("#"))
                                    {
                                        try
                                        {
                                            string delimiter = "!";
                                            if (!name.Contains("!"))
                                            {
                                                delimiter = "#";
                                            }
                                            string namerange = Strings.Substring(name, name.LastIndexOf(delimiter) + 1);
                                            extract = new DefinedTable(Strings.Substring(name, 0, name.LastIndexOf(delimiter)), namerange);
                                        }
                                        catch (Exception)
                                        {
                                            extract = new DefinedTable(name, "");
                                        }
                                    }
                                    else
                                    {
                                        extract = new DefinedTable(name, "");
                                    }
                                    maps.Put(table[0], extract);
                                }
                            }
                            else
                            {
                                throw Errors.NewMessage("DefineTables", "Error while parsing specification for DefineTables", new object[0]);
                            }
                        }
                    }
                }
            }
            return maps;
        }

        /// <summary>
        /// Runs one Graph list request described by the options in file and returns its rows. The
        /// response is closed in finally, whether the request succeeded or threw. SchemaTask calls
        /// this from pool threads.
        /// </summary>
        protected internal static RecordList<DataMap> GetList(IExecutionScope scope, DataMap file, GraphRequest request)
        {
            try
            {
                GraphListDocument request_util = new GraphListDocument(scope, file, request);
                request_util.Process();
                return request_util.GetDocument();
            }
            finally
            {
                if (request.Response != null)
                {
                    request.Response.Close();
                }
            }
        }

        /// <summary>
        /// Resolves the tenant of a shared file from its SharePoint site URL. When that tenant is
        /// known and differs from the user's, Options gets externalTenantId and PrepareRequest runs
        /// again. Otherwise externalToken is cleared and null is returned, meaning the user's own
        /// tenant.
        /// </summary>
        public string GetTenantForFile(DataMap file)
        {
            string siteUrl = file.Get("remoteItem_sharepointIds_siteUrl");
            string tenantDomain = GetTenantDomain(siteUrl);
            string fileTenant = GetFileTenantId(tenantDomain);
            string userTenant = GetUserTenantId();
            if (!Utils.SameText(fileTenant, userTenant) && !Utils.IsNullOrBlank(fileTenant))
            {
                Options.Put("externalTenantId", fileTenant);
                PrepareRequest(Options, null);
            }
            else
            {
                fileTenant = null;
                Options.Put("externalToken", null);
            }
            return fileTenant;
        }

        /// <summary>
        /// The user's tenant id is cached in the state store. A blank cached value triggers a new
        /// lookup through the root site URL, so a failed lookup is tried again on the next call.
        /// </summary>
        private string GetUserTenantId()
        {
            string tenantId = (string)RequestHelper.GetState((StateStore)Scope.Get("statestore"), "userTenantId");
            if (Utils.IsNullOrBlank(tenantId))
            {
                string rootUrl = GetRootSiteUrl();
                string tenantDomain = GetTenantDomain(rootUrl);
                tenantId = LookupTenantId(tenantDomain);
                RequestHelper.SetState((StateStore)Scope.Get("statestore"), "userTenantId", tenantId);
            }
            return tenantId;
        }

        /// <summary>
        /// Tenant ids per domain are cached in a map in the state store; the map is written back
        /// only when a domain not yet in it is looked up, and the lookup result is stored even when
        /// it is null.
        /// </summary>
        private string GetFileTenantId(string tenantDomain)
        {
            StateStore store = RequestHelper.GetStateStore(Scope);
            HashMap tenants = (HashMap)RequestHelper.GetState(store, "fileTenantData");
            string tenantId;
            if (tenants == null)
            {
                tenants = new HashMap();
            }
            if (!tenants.ContainsKey(tenantDomain))
            {
                tenantId = LookupTenantId(tenantDomain);
                tenants.Put(tenantDomain, tenantId);
                RequestHelper.SetState(store, "fileTenantData", tenants);
            }
            else
            {
                tenantId = (string)tenants.Get(tenantDomain);
            }
            return tenantId;
        }

        /// <summary>
        /// Fetches the Graph root site with the bearer token from Options and returns its webUrl. A
        /// failed request is rethrown as a 500 RequestException, while a body that cannot be parsed
        /// yields null.
        /// </summary>
        private string GetRootSiteUrl()
        {
            HttpRequest request = RequestHelper.NewHttpRequest((Connection)Scope.Get("connection"));
            request.SetUrl(GraphEndpoints.BaseUrl + "sites/root");
            request.SetAccept("application/json");
            request.SetAuthorization("Bearer " + Options.Get("token"));
            HttpStream stream = new HttpStream(request);
            string response = null;
            try
            {
                try
                {
                    response = new HttpFetcher().Send(stream, "GET");
                }
                catch (RequestException ex)
                {
                    throw new RequestException("500", Utils.Message(ex));
                }
            }
            finally
            {
                stream.Close();
            }
            JsonParser parser = new JsonParser();
            parser.SetOptions("StringProcessingOptions=3");
            string webUrl = null;
            try
            {
                parser.Parse(response);
                parser.Select("/json/webUrl");
                webUrl = parser.Value();
            }
            catch (Exception)
            {
            }
            return webUrl;
        }

        private string GetTenantDomain(string siteUrl)
        {
            string tenant = null;
            if (!Utils.IsNullOrBlank(siteUrl) && siteUrl.Length > 8)
            {
                string host = Strings.Substring(siteUrl, "https://".Length);
                string[] parts = Utils.SplitAt(host, true, ".sharepoint.com");
                if (parts != null && parts.Length > 0)
                {
                    tenant = parts[0];
                    string[] personal = Utils.SplitAt(tenant, true, "-my");
                    if (personal != null && personal.Length > 0)
                    {
                        tenant = personal[0];
                    }
                }
            }
            if (!Utils.IsNullOrBlank(tenant))
            {
                tenant += ".onmicrosoft.com";
            }
            return tenant;
        }

        /// <summary>
        /// Reads the OpenID configuration for the tenant domain and returns the third element that
        /// Utils.SplitAt yields when splitting its issuer at /. Errors from the request and from
        /// parsing are both swallowed, which gives null.
        /// </summary>
        private string LookupTenantId(string tenantDomain)
        {
            HttpRequest request = RequestHelper.NewHttpRequest((Connection)Scope.Get("connection"));
            request.SetUrl("https://login.microsoftonline.com/" + tenantDomain + "/.well-known/openid-configuration");
            request.SetAccept("application/json");
            HttpStream stream = new HttpStream(request);
            string response = null;
            try
            {
                try
                {
                    response = new HttpFetcher().Send(stream, "GET");
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                stream.Close();
            }
            JsonParser parser = new JsonParser();
            parser.SetOptions("StringProcessingOptions=3");
            string tenantId = null;
            try
            {
                parser.Parse(response);
                parser.Select("/json/issuer");
                string issuer = parser.Value();
                string[] parts = Utils.SplitAt(issuer, true, "/");
                if (parts != null && parts.Length > 2)
                {
                    tenantId = parts[2];
                }
            }
            catch (Exception)
            {
            }
            return tenantId;
        }

        // From File, create requests to read each "Sheet" on Excel
        private void HandleFile(DataMap file, string driveid, string server, TaskPool stp, int fileSeq, string tenantId)
        {
            // Each task gets its own ConnectionScope, built from a copy of the request context,
            // plus its own copy of Options, instead of this document's scope and Options.
            ConnectionScope connectionScope = (ConnectionScope)Scope;
            RequestContext context = connectionScope.GetContext();
            RequestContext fileContext = context.CopyFor(context.GetOptions(), null, null, null);
            ConnectionScope fileScope = new ConnectionScope(fileContext);
            DataMap fileOptions = SysUtils.NewMap();
            Utils.CopyOptions(Options, fileOptions, false);
            // Worksheet listing URL for the item; the item's id is read from the field named by
            // server.
            fileOptions.Put("url", Endpoint(driveid) + "/items/" + file.Get(server) + "/workbook/worksheets");
            stp.Submit(new SchemaTask(fileScope, fileOptions, file, server, Utils.ToText(fileSeq), tenantId, driveid));
        }

        /// <summary>
        /// Polls with short sleeps until tableseq reaches seq. Only Completed advances tableseq,
        /// and Failed calls it as well.
        /// </summary>
        private void WaitForCompletion()
        {
            do
            {
                Utils.Sleep(new object(), 20);
            } while (this.tableseq < seq);
        }

        public void Committed(Node node0)
        {
        }

        public void Cancelled(Node node0)
        {
        }

        public void Completed(Node node0)
        {
        }

        public void Cancelled(Node node0, IWorkItem task_0)
        {
        }

        public void Completed(Node node0, IWorkItem task_0)
        {
            // Stores the task's sheets under its numeric sequence so that SetupTables can emit
            // them in submission order, then counts the task as done.
            SchemaTask schemaTask = (SchemaTask)task_0;
            tableOrder.Put(int.Parse(schemaTask.GetSeq()), schemaTask.GetTables());
            Interlocked.Increment(ref this.tableseq);
        }

        public void Failed(Node node0, IWorkItem task_0, Exception exception)
        {
            // Only the first reported exception is kept; any later ones are dropped.
            if (exception != null && extractionException == null)
            {
                extractionException = exception;
            }
            // A failed task is still counted, and any sheets it collected before failing are
            // stored.
            Completed(node0, task_0);
        }

        /// <summary>
        /// Emits the tables: defined tables first, in DefineTables order, then every discovered
        /// sheet in file sequence order. It reads tableOrder for keys 0 to seq-1, all of which
        /// exist once WaitForCompletion has returned.
        /// </summary>
        protected internal void SetupTables()
        {
            bool useSimpleNames = Utils.ToBoolean(Settings.Get("UseSimpleNames"), false);
            OrderedMap<string, DefinedTable> table = ParseDefinedTables();

            // Do the Defined tables first
            if (table.Count() > 0)
            {
                KeyIterator names = table.Keys();
                while (names.HasNext())
                {
                    bool found = false;
                    string name = (string)names.Next();
                    DefinedTable extract = table.Get(name);
                    for (int i = 0; i < seq; i++)
                    {
                        ItemList<Extract> extracts = tableOrder.Get(i);
                        foreach (Extract xtract in extracts)
                        {
                            // A defined table matches a sheet written as shortname_sheet or
                            // workbookid_sheet, for example Budget_Sheet1. The break only leaves
                            // the current file's list, so later files are still searched.
                            if (Utils.SameText(extract.Tab, xtract.Shortname + "_" + xtract.Sheet) || Utils.SameText(extract.Tab, xtract.Wbid + "_" + xtract.Sheet))
                            {
                                found = true;
                                // The alias becomes the table name, keeping the sheet's workbook,
                                // shortname, sheet and id and adding the defined range.
                                Extract userExtract = new Extract(name, xtract.Wbid, xtract.Shortname, xtract.Sheet, xtract.Id, extract.Rng, true);
                                AddTable(useSimpleNames, userExtract);
                                break;
                            }
                        }
                    }
                    // Add Table name
                    if (!found)
                    {
                        // A definition that matched no sheet is still listed, under its alias
                        // alone.
                        AddTable(useSimpleNames, new Extract(name));
                    }
                }
            } // Add non-user-defined Tables

            // for each extract list in tableOrder
            for (int i = 0; i < seq; i++)
            {
                foreach (Extract extract in tableOrder.Get(i))
                {
                    // Discovered sheets are named shortname_sheet; for example, sheet Sheet1 of
                    // Budget.xlsx becomes Budget_Sheet1.
                    extract.SchemaName = extract.Shortname + "_" + extract.Sheet;
                    AddTable(useSimpleNames, extract);
                }
            }
        }

        /// <summary>
        /// Writes one table row into the scope: each column property is set first, then AddElement
        /// emits the row. other:shareddocument is True when a drive id is present and False
        /// otherwise, and a blank tenant is written as an empty string.
        /// </summary>
        protected internal void AddTable(bool useSimpleNames, Extract table)
        {
            string name = MakeTableName(table.SchemaName, sheetmap, useSimpleNames);
            Scope.SetStringProperty("TableName", name);
            Scope.SetStringProperty("BaseCatalogName", catalogName);
            Scope.SetStringProperty("BaseSchemaName", schemaName);
            Scope.SetStringProperty("other:SheetName", table.Sheet);
            Scope.SetStringProperty("other:sheetid", table.Id);
            Scope.SetStringProperty("other:workbookid", table.Wbid);
            Scope.SetStringProperty("other:range", table.Range);
            Scope.SetStringProperty("other:isuserdefine", Utils.FormatBoolean(table.Userdefine));
            Scope.SetStringProperty("other:driveid", table.DriveID);
            Scope.SetStringProperty("other:shareddocument", (!Utils.IsNullOrBlank(table.DriveID)).ToString());
            Scope.SetStringProperty("other:tenantid", !Utils.IsNullOrBlank(table.TenantID) ? table.TenantID : "");
            Scope.SetStringProperty("TableType", "TABLE");
            Scope.AddElement();
        }

        /// <summary>
        /// One DefineTables entry: Tab is the workbook_sheet text to match, and Rng is the range,
        /// empty when none was given.
        /// </summary>
        public sealed class DefinedTable
        {
            public string Tab;
            public string Rng;

            public DefinedTable(string tab, string rng)
            {
                this.Tab = tab;
                this.Rng = rng;
            }
        }
    }
}
