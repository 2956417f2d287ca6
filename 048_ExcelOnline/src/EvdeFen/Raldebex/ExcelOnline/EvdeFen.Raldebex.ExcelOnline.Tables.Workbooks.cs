/*
 * Builds the table catalog for Excel workbooks: one metadata row for each worksheet, plus the
 * tables named in the DefineTables setting. On a new request, unless the schema is ExcelOnline, it
 * gets workbooks from a drive search for ".xls" or from the WorkBookID list, and may add items
 * shared with the user. It then fetches each workbook's worksheets with WorkbookPageFetcher and
 * PageRunner, which follow nextLink pages. For a shared item from another tenant, the tenant id is
 * resolved from the SharePoint site host through the OpenID configuration endpoint and cached in
 * state stores. All calls share one request row and overwrite its url, repeatElementXPath and
 * tenant values, so the order of steps matters.
 */
using System;

namespace EvdeFen.Raldebex.ExcelOnline {
	internal class WorkbooksProvider : ExcelOnlineProviderBase, IPageProvider, IChunkCallback {
		private string nextLink;
		private string catalog;
		private string schema;
		private ConnectionInfo connectionInfo;
		private DynamicList<Row> rowResults = new DynamicList<Row>();
		/// <summary>
		/// Passed to GetTableName on every Push, so naming can see all the tables already pushed in
		/// this listing.
		/// </summary>
		private DynamicTable foundTables = new DynamicTable();
		private bool tempNextLink = true;
		/// <summary>
		/// Error messages for which a failed worksheet fetch skips that workbook instead of failing
		/// the whole listing.
		/// </summary>
		private static readonly string[] ERROR_IDS_TO_IGNORE = { "Invalid Id or Not Found" };

		public string Field1Value() {
			string s = null;
			return s;
		}

		public void GetData(QueryEngine context) {
			// Only a new request does any work; later calls on the same request push nothing.
			if (ProviderHelper.IsNewRequest(context)) {
				Initialize(context);
				catalog = settings.GetCatalog();
				schema = request.GetString("schemaname");
				if (String.IsNullOrEmpty(schema)) {
					schema = settings.GetSchema();
				}
				if (!StringUtility.AreEqual(schema, "ExcelOnline")) {
					string driveId = null;
					try {
						connectionInfo = ProviderHelper.GetConnectionInfo(context, catalog, schema);
						// driveId stays null (passed to GetDriveUrl as null) for the connection's
						// own OneDrive, with no connection info, or when neither Drive nor
						// SharepointURL was given. Otherwise the connection's DriveId is used.
						if (connectionInfo == null || StringUtility.ToBoolean(connectionInfo.GetProperty("IsUsersOneDrive"), false) || String.IsNullOrEmpty(request.GetString("Drive")) && String.IsNullOrEmpty(request.GetString("SharepointURL"))) {
							driveId = null;
						} else {
							driveId = connectionInfo.GetProperty("DriveId");
						}
					} catch (Exception ex) {
						throw new ProviderException("ExcelOnlineTableMetadata", StringUtility.GetMessage(ex), ex.InnerException);
					}
					request.Put("requesttype", "GET");
					// The name of the workbook-row field that holds the item id. It switches to
					// remoteItem_id for shared items that live in another drive.
					string resourceId = "id";
					string searchUrl = GetDriveUrl(driveId) + "/root/search(q='.xls')";
					request.Put("url", searchUrl);
					request.Put("repeatElementXPath", "/json/value");
					bool useSimpleNames = StringUtility.ToBoolean(settings.Get("UseSimpleNames"), false);
					LinkedHashMap<string, MetadataProperties> userProps = GetUserProps();
					DynamicList<Row> workbooks = new DynamicList<Row>();
					// OnlyListSharedDocs leaves out the connection's own drive and lists only
					// shared items.
					if (!StringUtility.ToBoolean(connectionInfo.GetProperty("OnlyListSharedDocs"), false)) {
						AddWorkbooks(workbooks, false);
					}
					// Shared items are listed only for the user's own OneDrive. This replaces the
					// search URL with the sharedWithMe endpoint, and allowexternal also returns
					// items from other tenants.
					if (includeSharedDocuments && connectionInfo != null && StringUtility.ToBoolean(connectionInfo.GetProperty("IsUsersOneDrive"), false)) {
						string externalQuery = allowExternal ? "?allowexternal=true" : "";
						request.Put("url", GraphConstants.BaseUrl + "me/drive/sharedWithMe" + externalQuery);
						AddWorkbooks(workbooks, true);
					}
					ArrayList<TableProperties> worksheetTables = new ArrayList<TableProperties>();
					RawPageProvider provider = new RawPageProvider();
					foreach (Row workbook in workbooks) {
						// Reset for each workbook because the fetch of the previous workbook
						// rewrote the shared request.
						request.Put("repeatElementXPath", "/json/value");
						string workbookDriveId = driveId;
						string tenantId = null;
						// Without shared documents, resourceId stays "id" and every workbook uses
						// the connection's drive.
						if (includeSharedDocuments) {
							if (workbook.GetString("remoteItem_parentReference_driveId") != null) {
								workbookDriveId = workbook.GetString("remoteItem_parentReference_driveId");
								resourceId = "remoteItem_id";
								// A non-null tenantId marks the workbook as coming from an
								// external tenant. Its fetch failures are skipped below, and the
								// pushed row records the tenant.
								if (allowExternal) {
									tenantId = GetTenantId(workbook);
								}
							} else {
								resourceId = "id";
							}
						}
						// For drive d and item ABC this is GetDriveUrl(d) +
						// "/items/ABC/workbook/worksheets".
						request.Put("url", GetDriveUrl(workbookDriveId) + "/items/" + workbook.GetString(resourceId) + "/workbook/worksheets");
						DynamicList<Row> worksheets = new DynamicList<Row>();
						try {
							WorkbookPageFetcher fetcher = new WorkbookPageFetcher(provider, engine, request);
							PageRunner runner = new PageRunner(settings, fetcher);
							runner.Run();
							DynamicList<PageError> errors = runner.GetErrors();
							DynamicList<Row> results = runner.GetResults();
							if (errors.Size() == 0) {
								worksheets = results;
							} else {
								// When pages fail, the last recorded error is rethrown and handled
								// in the catch below.
								throw errors.Get(errors.Size() - 1);
							}
						} catch (Exception ex) {
							string exMsg = StringUtility.GetMessage(ex);
							// An error counts as ignorable only if the provider recorded a last
							// error. IsErrorToIgnore then checks it against ERROR_IDS_TO_IGNORE.
							bool isIgnorable = provider.LastError != null && IsErrorToIgnore(exMsg, provider.LastError.GetCode(), request, ERROR_IDS_TO_IGNORE);
							bool isExternal = !String.IsNullOrEmpty(tenantId);
							// ignore certain server errors or invalid native tables in a shared document
							if (isIgnorable || isExternal) {
								continue;
							}
							throw new ProviderException("500", exMsg + " WorksheetId:" + workbook.GetString("id"));
						}
						foreach (Row worksheet in worksheets) {
							// "Sales.xlsx" and "Sales.xlsm" both become "Sales"; other names are
							// kept as they are.
							string workbookName = StringUtility.Replace(workbook.GetString("name"), ".xlsx", "");
							workbookName = StringUtility.Replace(workbookName, ".xlsm", "");
							TableProperties table = new TableProperties();
							table.WorkbookID = workbook.GetString(resourceId);
							table.Name = workbookName;
							table.SheetName = worksheet.GetString("name");
							// Braces are percent-encoded so the id can go into a URL path: "{ABC}"
							// becomes "%7BABC%7D".
							table.WorksheetID = worksheet.GetString("id").Replace("{", "%7B").Replace("}", "%7D");
							table.DriveId = workbookDriveId;
							table.TenantId = tenantId;
							worksheetTables.Add(table);
						}
					}
					PushTables(useSimpleNames, worksheetTables, userProps);
				}
			}
		}

		/// <summary>
		/// Returns the file's tenant id only when it was resolved and differs from the user's
		/// tenant. In that case externalTenantId is set and PrepareRequest prepares the shared
		/// request for that tenant. Otherwise externalToken is cleared and null is returned, so the
		/// workbook is treated as internal.
		/// </summary>
		private string GetTenantId(Row workbook) {
			string siteUrl = workbook.GetString("remoteItem_sharepointIds_siteUrl");
			string tenantDomain = GetTenantDomain(siteUrl);
			string tenantId = GetFileTenantId(tenantDomain);
			string userTenantId = GetUserTenantId();
			if (!StringUtility.AreEqual(tenantId, userTenantId)) {
				if (!String.IsNullOrEmpty(tenantId)) {
					request.Put("externalTenantId", tenantId);
					PrepareRequest(request, null);
				} else {
					tenantId = null;
					request.Put("externalToken", (string)null);
				}
			} else {
				tenantId = null;
				request.Put("externalToken", (string)null);
			}
			return tenantId;
		}

		private string GetUserTenantId() {
			// The user's tenant id is looked up once per state store (root site URL, then tenant
			// domain, then OpenID lookup) and reused after that.
			string tenantId = (string)ProviderHelper.GetValue((StateStore)engine.Get("StateStore"), "userTenantId");
			if (String.IsNullOrEmpty(tenantId)) {
				string rootSiteUrl = GetRootSiteUrl();
				string tenantDomain = GetTenantDomain(rootSiteUrl);
				tenantId = LookupTenantId(tenantDomain);
				ProviderHelper.SetValue((StateStore)engine.Get("StateStore"), "userTenantId", tenantId);
			}
			return tenantId;
		}

		private string GetFileTenantId(string tenantDomain) {
			// The connection store keeps a table from tenant domain to tenant id, so each domain
			// is looked up only once per connection.
			StateStore store = ProviderHelper.GetConnectionStore(engine);
			DynamicTable tenants = (DynamicTable)ProviderHelper.GetValue(store, "fileTenantData");
			string tenantId;
			if (tenants == null) {
				tenants = new DynamicTable();
			}
			if (!tenants.ContainsKey(tenantDomain)) {
				tenantId = LookupTenantId(tenantDomain);
				tenants.Put(tenantDomain, tenantId);
				ProviderHelper.SetValue(store, "fileTenantData", tenants);
			} else {
				tenantId = (string)tenants.Get(tenantDomain);
			}
			return tenantId;
		}

		/// <summary>
		/// Reads webUrl from the Graph root-site resource, using the bearer token on the request. A
		/// failed request raises an error, while a response that cannot be parsed gives null.
		/// </summary>
		private string GetRootSiteUrl() {
			HttpRequestSettings httpSettings = ProviderHelper.CreateHttpRequest((IConnection)engine.Get("connection"));
			httpSettings.SetUrl(GraphConstants.BaseUrl + "sites/root");
			httpSettings.SetAccept("application/json");
			httpSettings.SetAuthorization("Bearer " + request.GetString("token"));
			HttpClientRequest httpRequest = new HttpClientRequest(httpSettings);
			string response = null;
			try {
				response = new HttpExecutor().Execute(httpRequest, "GET");
			} catch (ProviderException ex) {
				throw new ProviderException("500", StringUtility.GetMessage(ex));
			} finally {
				httpRequest.Close();
			}
			JsonReader reader = new JsonReader();
			reader.SetOption("StringProcessingOptions=3");
			string webUrl = null;
			try {
				reader.Parse(response);
				reader.Select("/json/webUrl");
				webUrl = reader.GetValue();
			} catch (Exception) {
			}
			return webUrl;
		}

		private string GetTenantDomain(string siteUrl) {
			string tenant = null;
			if (!String.IsNullOrEmpty(siteUrl) && siteUrl.Length > 8) {
				string host = TextUtility.Substring(siteUrl, "https://".Length);
				string[] hostParts = StringUtility.Split(host, true, ".sharepoint.com");
				if (hostParts != null && hostParts.Length > 0) {
					tenant = hostParts[0];
					string[] tenantParts = StringUtility.Split(tenant, true, "-my");
					if (tenantParts != null && tenantParts.Length > 0) {
						tenant = tenantParts[0];
					}
				}
			}
			if (!String.IsNullOrEmpty(tenant)) {
				tenant += ".onmicrosoft.com";
			}
			return tenant;
		}

		private string LookupTenantId(string tenantDomain) {
			HttpRequestSettings httpSettings = ProviderHelper.CreateHttpRequest((IConnection)engine.Get("connection"));
			// The OpenID configuration for the tenant domain holds an issuer URL that contains the
			// tenant id.
			httpSettings.SetUrl("https://login.microsoftonline.com/" + tenantDomain + "/.well-known/openid-configuration");
			httpSettings.SetAccept("application/json");
			HttpClientRequest httpRequest = new HttpClientRequest(httpSettings);
			string response = null;
			try {
				// A failed request is ignored and leaves response null, so the parse below fails
				// and null is returned.
				response = new HttpExecutor().Execute(httpRequest, "GET");
			} catch (Exception) {
			} finally {
				httpRequest.Close();
			}
			JsonReader reader = new JsonReader();
			reader.SetOption("StringProcessingOptions=3");
			string tenantId = null;
			try {
				reader.Parse(response);
				reader.Select("/json/issuer");
				string issuer = reader.GetValue();
				// The tenant id is taken as the third "/"-separated piece of the issuer.
				string[] issuerParts = StringUtility.Split(issuer, true, "/");
				if (issuerParts != null && issuerParts.Length > 2) {
					tenantId = issuerParts[2];
				}
			} catch (Exception) {
			}
			return tenantId;
		}

		private void AddWorkbooks(DynamicList<Row> workbooks, bool shared) {
			// A WorkBookID list skips listing and filtering: each id becomes a stub row whose name
			// is also the id.
			if (!String.IsNullOrEmpty(settings.Get("WorkBookID"))) {
				string[] workbookIds = StringUtility.Split(settings.Get("WorkBookID"), ",");
				foreach (string workbookId in workbookIds) {
					Row workbook = engine.CreateRow();
					workbook.Put("id", workbookId);
					workbook.Put("name", workbookId);
					workbooks.Add(workbook);
				}
			} else {
				foreach (Row workbook in ListWorkbooks(shared)) {
					workbooks.Add(workbook);
				}
			}
		}

		/// <summary>
		/// Runs the paged fetch against whatever URL the request currently holds (the drive search
		/// or sharedWithMe), then narrows the results by the Workbook setting and
		/// ApplyWorkbookFilters.
		/// </summary>
		private DynamicList<Row> ListWorkbooks(bool shared) {
			string workbookFilter = settings.Get("Workbook");
			RawPageProvider provider = new RawPageProvider();
			try {
				WorkbookPageFetcher fetcher = new WorkbookPageFetcher(provider, engine, request);
				PageRunner runner = new PageRunner(settings, fetcher);
				runner.Run();
				DynamicList<PageError> errors = runner.GetErrors();
				DynamicList<Row> results = runner.GetResults();
				if (errors.Size() == 0) {
					// rowResults is replaced, so workbooks from a previous listing are not carried
					// into this one.
					rowResults = results;
				} else {
					throw errors.Get(errors.Size() - 1);
				}
			} catch (Exception ex) {
				string exMsg = StringUtility.GetMessage(ex);
				throw new ProviderException("500", "Error while listing workbooks for drive: " + exMsg);
			}
			DynamicList<Row> selected = new DynamicList<Row>();
			if (!String.IsNullOrEmpty(workbookFilter)) {
				// Matches are keyed by id, so a workbook that matches both its name and its id is
				// selected only once. For shared items the id is remoteItem_id.
				DynamicTable matches = new DynamicTable();
				string[] wantedWorkbooks = StringUtility.Split(workbookFilter, ",");
				foreach (Row workbook in rowResults) {
					string name = workbook.GetString("name");
					string id = workbook.GetString(shared ? "remoteItem_id" : "id");
					foreach (string wanted in wantedWorkbooks) {
						if (StringUtility.AreEqual(wanted, name) || StringUtility.AreEqual(wanted, id)) {
							matches.Put(id, workbook);
						}
					}
				}
				IIterator keys = matches.KeyIterator();
				while (keys.HasNext()) {
					selected.Add((Row)matches.Get(keys.Next()));
				}
			} else {
				selected = rowResults;
			}
			ApplyWorkbookFilters(selected, shared);
			return selected;
		}

		/// <summary>
		/// Pushes DefineTables entries first. Each entry is matched by OriginalName against
		/// "Name_Sheet" or "WorkbookID_Sheet", and the first match is pushed with the entry's
		/// range. An entry with no match is pushed with only its name. After that, every worksheet
		/// is pushed as "Name_Sheet", for example "Sales_Q1".
		/// </summary>
		protected internal void PushTables(bool useSimpleNames, ArrayList<TableProperties> worksheetTables, LinkedHashMap<string, MetadataProperties> userProps) {
			if (userProps.Size() > 0) {
				IIterator keys = userProps.KeyIterator();
				while (keys.HasNext()) {
					bool found = false;
					string tableName = (string)keys.Next();
					MetadataProperties props = userProps.Get(tableName);
					foreach (TableProperties worksheet in worksheetTables) {
						if (StringUtility.AreEqual(props.OriginalName, worksheet.Name + "_" + worksheet.SheetName) || StringUtility.AreEqual(props.OriginalName, worksheet.WorkbookID + "_" + worksheet.SheetName)) {
							found = true;
							TableProperties userTable = new TableProperties(tableName, worksheet.WorkbookID, worksheet.Name, worksheet.SheetName, worksheet.WorksheetID, props.TableName, true);
							Push(useSimpleNames, userTable);
							break;
						}
					}
					if (!found) {
						Push(useSimpleNames, new TableProperties(tableName));
					}
				}
			}
			foreach (TableProperties worksheet in worksheetTables) {
				worksheet.VirtualTableName = worksheet.Name + "_" + worksheet.SheetName;
				Push(useSimpleNames, worksheet);
			}
		}

		protected internal void Push(bool useSimpleNames, TableProperties table) {
			engine.Put("TableName", GetTableName(table.VirtualTableName, foundTables, useSimpleNames));
			engine.Put("BaseCatalogName", catalog);
			engine.Put("BaseSchemaName", schema);
			engine.Put("other:SheetName", table.SheetName);
			engine.Put("other:SheetId", table.WorksheetID);
			engine.Put("other:WorkbookId", table.WorkbookID);
			engine.Put("other:Range", table.Range);
			engine.Put("other:IsUserDefine", StringUtility.ValueOf(table.IsUserDefine));
			engine.Put("other:DriveId", table.DriveId);
			// A table counts as a shared document whenever it has a DriveId.
			engine.Put("other:SharedDocument", "" + !String.IsNullOrEmpty(table.DriveId));
			engine.Put("other:tenantId", !String.IsNullOrEmpty(table.TenantId) ? table.TenantId : "");
			engine.Put("TableType", "TABLE");
			engine.PushRow();
		}

		/// <summary>
		/// Gets the defined tables specified in the DefineTables connection property
		/// and parses the values
		/// </summary>
		/// <returns>A listing of the defined tables</returns>
		private LinkedHashMap<string, MetadataProperties> GetUserProps() {
			LinkedHashMap<string, MetadataProperties> dynTable = new LinkedHashMap<string, MetadataProperties>();
			string tables = settings.Get("DefineTables");
			if (!String.IsNullOrEmpty(tables)) {
				string[] parms = StringUtility.Split(tables, true, ",", true);
				if (parms.Length > 0) {
					foreach (string parm in parms) {
						string[] vals = StringUtility.Split(parm, false, "=", true);
						MetadataProperties workbookValue = null;
						// An entry that does not split into exactly two non-empty sides of "=" is
						// ignored without an error.
						if (vals.Length == 2 && !String.IsNullOrEmpty(vals[0]) && !String.IsNullOrEmpty(vals[1])) {
							SheetRange sr;
							try {
								sr = SheetRangeParser.Parse(new MutableString(vals[1]));
							} catch (Exception wrongRange) {
								throw new ProviderException("DefineTables", StringUtility.GetMessage(wrongRange));
							}
							if (sr != null) {
								// Entries whose catalog or schema names a different connection are
								// skipped.
								if ((String.IsNullOrEmpty(sr.GetCatalog()) || StringUtility.AreEqual(sr.GetCatalog(), catalog)) && (String.IsNullOrEmpty(sr.GetSchema()) || StringUtility.AreEqual(sr.GetSchema(), schema))) {
									string foundname;
									// If the catalog and schema are not set, that means that this is a variable of the form Workbook=Sheet
									// Otherwise, if the schema and catalog are set, that means that this is a variable of the form Workbook.Schema.Sheet
									if (String.IsNullOrEmpty(sr.GetCatalog()) && String.IsNullOrEmpty(sr.GetSchema())) {
										foundname = vals[1];
									} else {
										foundname = String.IsNullOrEmpty(sr.GetSheetName()) ? vals[1] : sr.GetSheetName();
									}
									// "Sales_Q1!A1:C10" gives OriginalName "Sales_Q1" and range
									// "A1:C10". "#" is used only when there is no "!", and the
									// last separator always decides the split.
									if (foundname.Contains("!") || foundname.Contains("#")) {
										try {
											string separator = "!";
											if (!foundname.Contains("!"))
												separator = "#";
											string range = TextUtility.Substring(foundname, foundname.LastIndexOf(separator) + 1);
											workbookValue = new MetadataProperties(TextUtility.Substring(foundname, 0, foundname.LastIndexOf(separator)), range);
										} catch (Exception) {
											workbookValue = new MetadataProperties(foundname, "");
										}
									} else {
										workbookValue = new MetadataProperties(foundname, "");
									}
									// A later entry with the same table name replaces the earlier
									// one.
									dynTable.Put(vals[0], workbookValue);
								}
							} else {
								throw new ProviderException("DefineTables", "Error while parsing specification for DefineTables");
							}
						}
					}
				}
			}
			return dynTable;
		}

		/// <summary>
		/// Callback for rows from the engine; it appends them to rowResults.
		/// </summary>
		public void Push(Row r) {
			if (tempNextLink && !String.IsNullOrEmpty(r.GetString("nextLink"))) {
				nextLink = r.GetString("nextlink");
				tempNextLink = false;
			}
			rowResults.Add(r);
		}

		// OtherInfo for real columns in native tables
		public sealed class MetadataProperties {
			public MetadataProperties(string originalname, string tablename) {
				OriginalName = originalname;
				TableName = tablename;
			}

			public string OriginalName { get; set; }
			public string TableName { get; set; }
		}

		// OtherInfo for virtual tables
		public sealed class TableProperties {
			public TableProperties() { }
			public TableProperties(string tableName) {
				VirtualTableName = tableName;
			}

			public TableProperties(string tableName, string workbookID, string name, string foundname, string worksheetID, string range, bool isusertable) {
				VirtualTableName = tableName;
				WorkbookID = workbookID;
				Name = name;
				SheetName = foundname;
				WorksheetID = worksheetID;
				Range = range;
				IsUserDefine = isusertable;
			}

			public string WorkbookID { get; set; } // WorkbookId
			public string Name { get; set; } // Workbook Name
			public string SheetName { get; set; } // SheetName
			public string WorksheetID { get; set; }
			public string VirtualTableName { get; set; } // VTable
			public string Range { get; set; }
			public bool IsUserDefine { get; set; }
			public string DriveId { get; set; }
			public string TenantId { get; set; }
		}

		/// <summary>
		/// Fetches pages until a page brings no new nextLink: either no page row carries one, or it
		/// repeats the previous link. It overwrites the request's url with each nextLink, so
		/// callers set the url again before the next fetch.
		/// </summary>
		public sealed class WorkbookPageFetcher : PageTask {
			private RawPageProvider provider;
			private bool firstLink;
			private string nextLink;
			private Row request;
			private QueryEngine engine;
			private DynamicList<Row> rows = new DynamicList<Row>();
			private string previousLink = "";

			public WorkbookPageFetcher(RawPageProvider provider, QueryEngine engine, Row request) {
				this.provider = provider;
				this.engine = engine;
				this.request = request;
			}

			public void Run() {
				bool hasMore;
				do {
					Row[] page = engine.Fetch(provider, request);
					previousLink = nextLink;
					firstLink = true;
					foreach (Row row in page) {
						rows.Add(row);
						if (firstLink && !String.IsNullOrEmpty(row.GetString("nextLink"))) {
							nextLink = row.GetString("nextlink");
							request.Put("url", nextLink);
							firstLink = false;
						}
					}
					// If page 1 gives link L1 and page 2 gives no link, nextLink stays L1 and
					// equals previousLink, so the loop ends.
					hasMore = nextLink != null && !StringUtility.AreEqual(previousLink, nextLink);
				} while (hasMore);
			}

			public DynamicList<Row> GetResults() {
				return rows;
			}
		}
	}
}
