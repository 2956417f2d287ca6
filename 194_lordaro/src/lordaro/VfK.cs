/*
 * Lists the worksheets of the workbooks on a drive and registers each one as a table row. wn reads
 * the table metadata and sets the listing URL in y. It gathers the user's own workbooks and, when
 * enabled, shared ones through QueryWorkbooks, then queues one VfC per workbook on a UYT pool. LS,
 * which D also calls, stores each VfC's sheet list in sheetResults under its request index and
 * counts it as completed. Join polls until that count reaches requestCount. Only then does a emit
 * the DefineTables entries and every sheet through Y. The first stored async exception is rethrown
 * afterwards, and the pool's r runs in the finally block.
 */
#pragma warning disable 1591

namespace lordaro
{
	using System;
	using System.Collections.Generic;
	
	
	
	internal class VfK : VfU, mH, WN
	{
		
		// Worksheets found by each workbook request, keyed by the request index.
		private readonly AKV<int, VgH<Vfm>> sheetResults = new AKV<int, VgH<Vfm>>();
		
		// Used to track how many worksheet requests have completed
		private int completedRequests = 0;
		
		// Used to track any exceptions which might be thrown asynchronously
		// during the retrieval of the worksheets.
		private System.Exception asyncException = null;
		
		// Used to track how many total requests are sent out. This
		// is needed for us to know if we should be waiting on requests.
		private int requestCount = 0;

		private string catalog;
		private string schema;
		
		/// <summary>
		/// Shared by every Y call on this instance and passed to t with each table name.
		/// </summary>
		private VgJ tableNameMap = new VgJ();
		
		// Returns the catalog name for the connection
		public string wm() {
			string catalogName = null;
			return catalogName;
		} // wm

		// Retrieve the available tables
		public void wn(VAz cnc) {
			// Get the catalog name and schema name based on configuration and cursor location
			if (!Jf.UI(cnc)) {
				return;
			}
			
			U(cnc);
			catalog = this.G.mZ();
			schema = base.y.of("SchemaName");
			// SchemaName from the request is used first, and G.Bf() supplies the schema when dN.mo
			// holds for it.
			if (dN.mo(schema))
				schema = this.G.Bf();
			
			// A schema that dN.Md matches against "ExcelOnline" produces no tables.
			if (dN.Md(schema, "ExcelOnline"))
				return;
			
			bool isSharepointOnline = VfU.F(this.G);
			
			string driveId = null;
			string siteId = null;
			string listId = null;
			AVe etableMetadata = null;

			try {
				// Query the eTable for the metadata
				etableMetadata = Jf.g(cnc, catalog, schema);

			    if (etableMetadata != null)
			    {
			        // Determine if this is based on Sharepointonline
			        bool isUsersOneDrive = dN.Me(etableMetadata.yH("IsUsersOneDrive"), false);
			        bool hasDrive = !dN.mo(this.y.of("Drive"));
			        
			        // The drive, list and site ids are read only for SharePoint connections, or
			        // when the drive is not the user's own and Drive or SharepointURL is given.
			        // Otherwise driveId stays null and is passed to M as null.
			        if (isSharepointOnline || (!isUsersOneDrive && (hasDrive || !dN.mo(this.y.of("SharepointURL")))))
			        {
			            driveId = etableMetadata.yH("DriveId");
			            listId = etableMetadata.yH("ListId");
			            siteId = etableMetadata.yH("SiteId");
			        }
			    }
			} catch (System.Exception e) {
				// The new gO carries the caught exception's InnerException, not the caught
				// exception itself.
				throw new gO("ExcelOnlineTableMetadata", dN.XE(e), e.InnerException);
			}

			// Query for all of the workbooks for the drive
			USz<VId> workbooks = new USz<VId>();
			y.JT("requesttype", "GET");
			
			// The list-item URL needs both site and list ids. Without either, the drive URL with X
			// appended is used.
			if (isSharepointOnline && !dN.mo(siteId) && !dN.mo(listId))
			{
				y.JT("url", VfU.N(siteId, listId));
				y.JT("repeatelementxpath", "/json/value/driveItem");
			}
			else
			{
				y.JT("url", M(driveId) + this.X);
				y.JT("repeatelementxpath", "/json/value");
			}
			
			// Own workbooks are not queried when the metadata is null or OnlyListSharedDocs passes
			// dN.Me; workbooks then stays empty.
			if (etableMetadata != null && !dN.Me(etableMetadata.yH("OnlyListSharedDocs"), false)) 
			{
				this.QueryWorkbooks(workbooks, false);
			}
			
			USz<VId> workbooksSharedWithMe = new USz<VId>();
			
			// Reset because the shared listing is read from /json/value even after the SharePoint
			// branch set driveItem.
			y.JT("repeatelementxpath", "/json/value");
			
			// Shared workbooks are queried only when dze is set and IsUsersOneDrive is in the
			// metadata. H adds allowexternal=true to the URL.
			if (dze && etableMetadata != null && dN.Me(etableMetadata.yH("IsUsersOneDrive"), false))
			{
				string allowExternal = (this.H ? "?allowexternal=true" : "");
			
				y.JT("url", VfN.g + "me/drive/sharedWithMe" + allowExternal);
				this.QueryWorkbooks(workbooksSharedWithMe, true);
			}
			
			string workbookTableColName = "id";
			
			// The pool size comes from MaxThreads through dN.Mr, with 5 as its second argument.
			int maxThreads = dN.Mr(this.G.BB("MaxThreads"), 5);
			UYT threadPool = new UYT(this, maxThreads);
			
			try {
				// Add the tables
				using (Vgm<VId> workbookEnumerator = workbooks.U()) {
					while (workbookEnumerator.MoveNext()) {
						// requestCount++ hands over the value before the increment, so the indexes
						// run 0, 1, 2 in queue order.
						AddTables(driveId, workbookTableColName, threadPool, this.requestCount++, workbookEnumerator.Current);
					}
				}
				
				// The user's own workbooks are waited for before any shared workbook is queued.
				Join();
				
				string tableDriveId = driveId;
				
				using (Vgm<VId> sharedEnumerator = workbooksSharedWithMe.U()) {
					while (sharedEnumerator.MoveNext()) {
						VId workbookData = sharedEnumerator.Current;
						
						// A remote drive id switches the drive and the id column. Neither is
						// reset, so later items without a remote drive id keep the last values.
						if (workbookData.of("remoteItem_parentReference_driveId") != null)
						{
							tableDriveId = workbookData.of("remoteItem_parentReference_driveId");
							workbookTableColName = "remoteItem_id";
							
							if (this.H)
							{
								// v writes tenant values into y, and AddTables reads them through
								// dN.nZ. Join then waits for this request before the next item
								// changes y.
								AddTables(tableDriveId, workbookTableColName, threadPool, this.requestCount++, workbookData, v(workbookData));
								Join();
								
								continue;
							}
						}
						
						AddTables(tableDriveId, workbookTableColName, threadPool, this.requestCount++, workbookData);
					}
				}
				
				Join();
				
				// important to make sure we wait for all the worksheets to resolve before
				// we can build the full table details.
				a();
				
				// Raised only after a has already registered tables from every result; the stored
				// exception is passed through VpI.U.
				if (asyncException != null) {
					throw VpI.U(asyncException);
				}
			} finally {
				// The pool's r runs even when an exception leaves the method.
				threadPool.r();
			}
		} // wn

		// Query the workbooks and add them to the workbooks collection
		private void QueryWorkbooks(USz<VId> workbooks, bool sharedWithYou) {
			// Check to see if we have a list of workbook ids
			string workbookIds = G.BB("WorkbookID");
			// WorkbookID values become stub workbooks whose id and name are both the given id,
			// with no listing request. This path never applies to shared queries, and C is not
			// called on it.
			if (!dN.mo(workbookIds) && !sharedWithYou) {
				foreach (string workbookId in dN.Ue(workbookIds, ",")) {
					// the name maps to the id as well
					VId workbook = dyr.VX();
					workbook.JT("id", workbookId);
					workbook.JT("name", workbookId);
					workbooks.Add(workbook);
				}
				
				return;
			}

			string workbookNames = G.BB("Workbook");
			Vpe cancellationToken = new Vpe();
			USz<VId> allWorkbooks;
			try {
				// d uses y as wn last set it, so the url and repeatelementxpath chosen there
				// decide what is listed.
				allWorkbooks = d(dyr, base.y, cancellationToken);
			} catch(System.Exception e) {
				string exceptionString = dN.XE(e);
				// A listing failure becomes a 500 error carrying the exception text.
				throw VpI.t("500", "Error while listing workbooks for drive: {0}", new object[] { exceptionString });
			}

			if (!dN.mo(workbookNames) || !dN.mo(workbookIds))
			{
				VgJ matchedWorkbooks = new VgJ();

				// The Workbook names list is used unless dN.mo holds for it, in which case the
				// WorkbookID list is used. Given the earlier return, WorkbookID reaches this point
				// only for shared queries.
				string[] workbookIdsOrNamesArr = dN.mo(workbookNames) ? dN.Ue(workbookIds, ",") : dN.Ue(workbookNames, ",");

				using (Vgm<VId> workbookEnumerator = allWorkbooks.U())
				{
					while (workbookEnumerator.MoveNext())
					{
						VId workbook = workbookEnumerator.Current;
						string realName = workbook.of("name");
						// Shared items are identified by remoteItem_id, and the user's own items
						// by id.
						string workbookId = workbook.of(sharedWithYou ? "remoteItem_id" : "id");

						// With no names configured, an id match is taken directly. Otherwise
						// either the name or the id may match an entry.
						if (dN.mo(workbookNames) && dN.LD(workbookIdsOrNamesArr, workbookId, true)) 
						{
							matchedWorkbooks.s(workbookId, workbook);
							continue;
						}

						if (dN.LD(workbookIdsOrNamesArr, realName, true) || dN.LD(workbookIdsOrNamesArr, workbookId, true))
						{ // found a workbook with the target name
							matchedWorkbooks.s(workbookId, workbook);
						}
					}
				}

				VgR matchedIds = matchedWorkbooks.g();
				while (matchedIds.qL())
				{
					workbooks.Add((VId)matchedWorkbooks.oo(matchedIds.qf()));
				}
			} 
			else 
			{ 
				// Without filters, every listed workbook is taken.
				workbooks.Y((ICollection<VId>)allWorkbooks);
			}
			
			// C runs on the gathered list on both the filtered and the unfiltered path.
			C(workbooks, sharedWithYou);
		} // QueryWorkbooks

		// Read the DefineTables property into a map of table name to sheet and range
		private AKV<string, VfK.QC> GetTableNamesPerWorkbook()
		{
			AKV<string, VfK.QC> tableNamesPerWorkbook = new AKV<string, VfK.QC>();

			string defineTables = G.BB("DefineTables");
			if (!dN.mo(defineTables)) {
				string[] defineTableSpecsArrays = dN.N(defineTables, true, ",", true); // reads ',' delimitted table names

				if (defineTableSpecsArrays.Length <= 0) {
					return tableNamesPerWorkbook;
				}

				foreach (string defineTableSpec in defineTableSpecsArrays) {
					// Each entry must split on = into exactly two non-blank parts, the table name
					// on the left and its source on the right. Other entries are skipped without
					// error.
					string[] defineTableSpecArray = dN.N(defineTableSpec, false, "=", true);
					VfK.QC sheetSpec = null;

					if (defineTableSpecArray.Length != 2 
					    || dN.mo(defineTableSpecArray[0]) 
					    || dN.mo(defineTableSpecArray[1])) {
					    continue; // Skip processing invalid table entries
					}

					// Read the right side of the defineTable as a qualified name
					UzB qualifiedName;
					try {
						qualifiedName = AUY.l(new Uzp(defineTableSpecArray[1]));
					} catch (System.Exception e) {
						// A parse failure stops the whole read with a DefineTables gO. A null
						// result is also an error, not a skip.
						throw new gO("DefineTables", dN.XE(e));
					}

					if (qualifiedName == null) {
						throw VpI.t("DefineTables", "Error while parsing specification for DefineTables", new object[0]);
					}

					// Skip definitions that belong to another catalog or schema
					if ((!dN.mo(qualifiedName.N()) && !dN.Md(qualifiedName.N(), this.catalog))
					    || (!dN.mo(qualifiedName.U()) && !dN.Md(qualifiedName.U(), this.schema))) {
						continue;
					}

					string tableNameAndSheetSpec;
					// For an unqualified right side, the raw text is kept unless b reports a
					// bracketed name, in which case the parsed W is used. A qualified side uses W
					// unless dN.mo holds for it.
					if (dN.mo(qualifiedName.N()) && dN.mo(qualifiedName.U())) {
						tableNameAndSheetSpec = b(defineTableSpecArray[1]) ? qualifiedName.W() : defineTableSpecArray[1];
					} else {
						tableNameAndSheetSpec = dN.mo(qualifiedName.W()) ? defineTableSpecArray[1] : qualifiedName.W();
					}

					// The text is split at the last ! (or at # when there is no !) into the sheet
					// and range parts for QC. Any exception while splitting falls back to the
					// whole text as the sheet, with an empty range.
					if (tableNameAndSheetSpec.Contains("!") || tableNameAndSheetSpec.Contains("#")) {
						try {
							string sheetDelimiter = "!";
							if (!tableNameAndSheetSpec.Contains("!")) {
								sheetDelimiter = "#";
							}

							string rangeSpec = VSV.p(tableNameAndSheetSpec, tableNameAndSheetSpec.LastIndexOf(sheetDelimiter) + 1);
							sheetSpec = new VfK.QC(VSV.l(tableNameAndSheetSpec, 0, tableNameAndSheetSpec.LastIndexOf(sheetDelimiter)), rangeSpec);
						}
						catch (System.Exception) {
							sheetSpec = new VfK.QC(tableNameAndSheetSpec, "");
						}
					}
					else {
						sheetSpec = new VfK.QC(tableNameAndSheetSpec, "");
					}

					// Entries are keyed by the left-hand table name, which a looks up again by
					// key.
					tableNamesPerWorkbook.g(defineTableSpecArray[0], sheetSpec);
				}
			}

			return tableNamesPerWorkbook;
		} // GetTableNamesPerWorkbook

		/// <summary>
		/// Besides the checks made through dN.LA and dN.Lu, the first ] must be the last character.
		/// For example, [Orders] passes, while [A]B] fails because its first ] is at index 2 of 5.
		/// </summary>
		protected internal bool b(string name) {
			bool IsTableName = false;
			if ( dN.LA(name,"[",true) && dN.Lu(name,"]",true) && name.IndexOf("]") == name.Length-1){
				IsTableName = true;
			}
			return IsTableName;
		} // b
		
		/// <summary>
		/// Both VfC.LE and QueryWorkbooks call this method. The finally block calls U on duc
		/// whenever the reader set one, whether or not the read failed.
		/// </summary>
		protected internal static USz<VId> d(VAz connection, VId request, Vpe cancellationToken)
		{
			try
			{
				Vff reader = new Vff(connection, request, cancellationToken);
				reader.s();
				return reader.g();
			} // try
			finally
			{
				if (cancellationToken.duc != null)
				{
					cancellationToken.duc.U();
				} // if
			} // finally
		} // d
		
		/// <summary>
		/// Returns the shared file's tenant id only when it differs from the user's tenant and is
		/// not blank. Then it sets externalTenantId in y and calls Q. In every other case it sets
		/// externalToken to null and returns null.
		/// </summary>
		public string v(VId workbookData) {
			var siteUrl = workbookData.of("remoteItem_sharepointIds_siteUrl");
			var tenantDomain = GetTenantDomain(siteUrl);
			var extracteTenantId = GetFileTenantId(tenantDomain);

			var token = GetUserTenantId();
			if (!dN.Md(extracteTenantId, token))
			{
				if (!dN.mo(extracteTenantId)) {
					y.JT("externalTenantId", extracteTenantId);
					
					Q(y, null);
				}
				else {
					extracteTenantId = null;
					y.JT("externalToken", (string)null);
				}
			} else {
				extracteTenantId = null;
				y.JT("externalToken", (string)null);
			}

			return extracteTenantId;
		} // v

		/// <summary>
		/// Cached in the connection's statestore under userTenantId. On a miss, the id is derived
		/// from the root site URL and stored.
		/// </summary>
		private string GetUserTenantId() {
			var userTenantId = (string) Jf.UT((UVA)dyr.cV("statestore"), "userTenantId");
			if (dN.mo(userTenantId)) {
				var driveURL = GetRootSiteUrl();
				var tenantDomain = GetTenantDomain(driveURL);
				userTenantId = DiscoverTenantId(tenantDomain);
				
				Jf.UU((UVA)dyr.cV("statestore"), "userTenantId", userTenantId);
			}
			return userTenantId;
		} // GetUserTenantId
		
		/// <summary>
		/// The per-domain map lives in the global state, so discovery runs only for a domain the
		/// map does not already contain.
		/// </summary>
		private string GetFileTenantId(string tenantDomain) {
			UVA globalState = Jf.UX(dyr);
			VgJ fileTenantData = (VgJ) Jf.UT(globalState, "fileTenantData");
			if (fileTenantData == null) {
				fileTenantData = new VgJ();
			}

			string tenantId;
			if (!fileTenantData.ContainsKey(tenantDomain)) {
				// Only need to discover this once per domain
				tenantId = DiscoverTenantId(tenantDomain);
				fileTenantData.s(tenantDomain, tenantId);
				// Put it into the global statestore
				Jf.UU(globalState, "fileTenantData", fileTenantData);
			} else {
				tenantId = (string)fileTenantData.oo(tenantDomain);
			}

			return tenantId;
		} // GetFileTenantId

		// Retrieve the web url of the root site
		private string GetRootSiteUrl() {

            // A failed request becomes a 500 gO, and the request's U runs in every case. Any
            // exception while reading /json/webUrl from the response yields null.
            VB request = Jf.Ug((JS)dyr.cV("connection"));
            request.YR(VfN.g + "sites/root");
            request.qV("application/json");
            request.qq("Bearer " + y.of("token"));

            VI httpRequest = new VI(request);

            string responseString = null;
            try
            {
                try
                {
                    responseString = new VQ().Y(httpRequest, "GET");
                }
                catch (gO e)
                {
                    throw new gO("500", dN.XE(e));
                }
            }
            finally
            {
                httpRequest.U();
            }

            AY parser = new AY();
            parser.Y("StringProcessingOptions=3");
            
            string responseUrl = null;
            try
            {
                parser.A(responseString);
                parser.g("/json/webUrl");
                
                responseUrl = parser.d();
            }
            catch (System.Exception) {
            }
            
            return responseUrl;
		} // GetRootSiteUrl
		
        // Convert the friendly site url to the domain name required for discovery
        private string GetTenantDomain(string webURL) {
            string tenantDomain = null;
            if (!dN.mo(webURL) && webURL.Length > "https://".Length) {
                string trimmed = VSV.p(webURL, "https://".Length); 
                string[] domainParts = dN.nX(trimmed, true, ".sharepoint.com");
                if (domainParts != null && domainParts.Length > 0) {
                    tenantDomain = domainParts[0];
                    var subdomainParts = dN.nX(tenantDomain, true, "-my");
                    if (subdomainParts != null && subdomainParts.Length > 0) { // users one drive
                        tenantDomain = subdomainParts[0];
                    }
                }
            }

            if (!dN.mo(tenantDomain)) {
                tenantDomain = tenantDomain + ".onmicrosoft.com";
            }
            return tenantDomain;
        } // GetTenantDomain
        
        /// <summary>
        /// Reads the issuer from the domain's OpenID configuration and returns the part at index 2
        /// of dN.nX's result for /. Any failure in the request or in parsing gives null.
        /// </summary>
        private string DiscoverTenantId(string tenantDomain) {

            VB request = Jf.Ug((JS)dyr.cV("connection"));
            request.YR("https://login.microsoftonline.com/" + tenantDomain + "/.well-known/openid-configuration");
            request.qV("application/json");

            VI httpRequest = new VI(request);
            string tenantDataResponse = null;
            try
            {
                tenantDataResponse = new VQ().Y(httpRequest, "GET");
            }
            catch (System.Exception)
            {
            }
            finally {
                httpRequest.U();
            }
            
            AY parser = new AY();
            parser.Y("StringProcessingOptions=3");

            string tenant = null;
            try {
                parser.A(tenantDataResponse);
                parser.g("/json/issuer");
                
                string issuer = parser.d();
                string[] issuerParts = dN.nX(issuer, true, "/");
                
                if (issuerParts != null && issuerParts.Length > 2) {
                    tenant = issuerParts[2];
                }
            } catch (System.Exception) {
            }

            return tenant;
        } // DiscoverTenantId

        // Queues a request for the worksheets of the workbook
        private void AddTables(string driveId, string workbookTableIdCol, UYT threadPool, int index, VId workbookData, string tenantId = null) {
            // Each VfC gets a new VVN built from a copy of the current settings rather than dyr
            // itself. The index is passed as text and parsed back in LS.
            VVN connection = (VVN) this.dyr;
            VII settings = connection.I();
            VII settingsCopy = settings.U(settings.r(), null, null, null);
            VVN requestConnection = new VVN(settingsCopy);
            
            // Update a copy of the original
            VId request = UST.I();
            dN.nZ(this.y, request, false);
            request.JT("url", M(driveId) + "/items/" + workbookData.of(workbookTableIdCol) + "/workbook/worksheets");
            threadPool.h(new VfC(requestConnection, request, workbookData, workbookTableIdCol, dN.mE(index), tenantId, driveId));
        } // AddTables 

        // Wait for all requests to sheets finish    
        private void Join() {
            // Waits through dN.M with 20 as its second argument until completedRequests reaches
            // requestCount. The do-while always runs at least one wait.
            do {
                dN.M(new object(), 20);
            } while (this.completedRequests < this.requestCount);
        } // Join
        
        /// <summary>
        /// These notifications need no work here.
        /// </summary>
        public void LH(UVe context) {}

        public void Ly(UVe context) {}

        public void LS(UVe context) {}

        public void Ly(UVe context, WU runnable) {}

        /// <summary>
        /// The sheet list is stored before the counter rises, so Join does not see a count whose
        /// result is still missing.
        /// </summary>
        public void LS(UVe context, WU runnable) {
            VfC worksheetRequest = (VfC)runnable;
            this.sheetResults.g(int.Parse(worksheetRequest.u()), worksheetRequest.p());
            System.Threading.Interlocked.Increment(ref this.completedRequests);
        } // LS
        
        /// <summary>
        /// Only the first non-null exception is kept. The request is then completed through LS, so
        /// a failed VfC still counts toward Join and its partial sheet list is stored.
        /// </summary>
        public void D(UVe context, WU runnable, System.Exception exception) {
            // Keep the first exception
            if (exception != null && this.asyncException == null) {
                this.asyncException = exception;
            }
            LS(context, runnable);
        } // D
        
        // Iterate over the workbook worksheets and add them as tables
        protected internal void a()
        {

            bool simpleTableNames = dN.Me(G.BB("UseSimpleNames"), false);
            AKV<string, VfK.QC> definedTables = GetTableNamesPerWorkbook();

            if (definedTables.t() > 0)
            {
                VgR definedTableNames = definedTables.d();

                while (definedTableNames.qL())
                {

                    bool found = false;
                    string tableName = (string)definedTableNames.qf();
                    VfK.QC sheetSpec = definedTables.d(tableName);

                    for (int i = 0; i < this.requestCount; i++)
                    {
                        foreach (Vfm sheet in this.sheetResults.d(i))
                        {

                            if (dN.Md(sheetSpec.E, sheet.U + "_" + sheet.A) || dN.Md(sheetSpec.E, sheet.N + "_" + sheet.A))
                            {
                                found = true;
                                Vfm definedSheet = new Vfm(tableName, sheet.N, sheet.U, sheet.A, sheet.V, sheetSpec.N, true);
                                Y(simpleTableNames, definedSheet);
                                break;
                            }
                        }

                    }

                    if (!found)
                    {
                        Y(simpleTableNames, new Vfm(tableName));
                    }

                }
            }

            // Every sheet, including ones already emitted for DefineTables, is then emitted with W
            // set to U_A.
            for (int i = 0; i < this.requestCount; i++)
            {
                foreach (Vfm sheet in this.sheetResults.d(i))
                {
                    sheet.W = sheet.U + "_" + sheet.A;
                    Y(simpleTableNames, sheet);
                }
            }
        }

        /*
         * Building Blocks for Dynamic Tables
         */
        protected internal void Y(bool simpleTableNames, Vfm tableMetadata) {
            string tableName = t(tableMetadata.W, this.tableNameMap, simpleTableNames);

            base.dyr.Jf("TableName", tableName);
            base.dyr.Jf("BaseCatalogName", catalog);
            base.dyr.Jf("BaseSchemaName", schema);
            base.dyr.Jf("other:SheetName", tableMetadata.A);
            base.dyr.Jf("other:sheetid", tableMetadata.V);
            base.dyr.Jf("other:workbookid", tableMetadata.N);
            base.dyr.Jf("other:range", tableMetadata.I);
            base.dyr.Jf("other:isuserdefine", dN.mS(tableMetadata.y));

            base.dyr.Jf("other:driveid", tableMetadata.e);
            base.dyr.Jf("other:shareddocument", string.Concat(!dN.mo(tableMetadata.e)));
            base.dyr.Jf("other:tenantid", !dN.mo(tableMetadata.g) ? tableMetadata.g : "");

            base.dyr.Jf("TableType", "TABLE");
            base.dyr.Vw();
        } // Y
        
        /// <summary>
        /// Holds the sheet part E and the range part N of one DefineTables entry. a compares E with
        /// sheet keys and passes N into the defined Vfm.
        /// </summary>
        public sealed class QC
        { 
          public string E;
          public string N;
          
          public QC(string sheet, string range)
          { 
            E = sheet;
            this.N = range;
          }
        }
    }
}
