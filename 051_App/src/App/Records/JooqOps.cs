/*
 * Discovers Google Sheets tabs and publishes each one as a catalog table. DiscoverSpreadsheets
 * reads the connection settings into the shared id, name, folder and team-drive lists.
 * ListSpreadsheets turns those lists into spreadsheet ids or Drive file records, searching Drive
 * and walking folder trees when needed. Each spreadsheet's metadata is then fetched, and
 * FetchWithRetry backs off when a request aborts. BuildSheetTables merges the sheets with
 * DefineTables entries, and ApplySheetSettings writes one row per table. SheetsPartitioner
 * separately splits a Sheets select into one query per spreadsheet id.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace App.Records {
	/// <summary>
	/// This class handles schema-level logic, such as retrieving tables.
	/// </summary>
	internal class SheetsDataSource : SourceConnectorBase, ICommandHandler, IResponseHandler {
		
		/// <summary>
		/// Drive paging token, written by ProcessRecord and ProcessFolderPage; the listing loops
		/// keep requesting pages while it is non-null.
		/// </summary>
		private string nextPageToken;
		/// <summary>
		/// Raw Spreadsheet connection value, kept after parsing because the API key check and
		/// ListSpreadsheets read it again.
		/// </summary>
		private string spreadsheetSetting;
		/// <summary>
		/// Drive files query built in steps: DiscoverSpreadsheets sets the trashed filter prefix,
		/// then ListSpreadsheets appends the mime type and parent clauses.
		/// </summary>
		private string driveQuery;
		
		/// <summary>
		/// Settings are parsed first because ListSpreadsheets depends on spreadsheetIds, idsOnly,
		/// the folder lists and hasFolderFilter. Each listed spreadsheet is then fetched without
		/// grid data, and its sheets are collected for BuildSheetTables.
		/// </summary>
		public override void DiscoverSpreadsheets() {
			// The SpreadsheetId setting is checked first; the Spreadsheet setting is parsed only
			// in the other branch, where ParseSpreadsheetList sorts its comma-separated items into
			// ids and names.
			bool check = StringUtil.SM(Connection.Sp("SpreadsheetId"));
			if (!check) {
				spreadsheetIds = StringUtil.LT(StringUtil.FE(Connection.Sp("SpreadsheetId"), ","));
			} else {
				this.spreadsheetSetting = Connection.Sp("Spreadsheet");
				check = StringUtil.SM(spreadsheetSetting);
				if (!check) {
					ParseSpreadsheetList(StringUtil.R(spreadsheetSetting, true, ",", false));
				}
			}
			// Folder, folder name and team drive filters are read only when no spreadsheet ids
			// were collected. Each one present sets hasFolderFilter, which ListSpreadsheets uses
			// to choose between listing all spreadsheets and listing by parent folder.
			check = spreadsheetIds.nF() > 0;
			if (!check) {
				string folderId = Connection.Sp("FolderId");
				string folderName = Connection.Sp("FolderName");
				string teamDrive = Connection.Sp("TeamDrive");
				check = StringUtil.SM(folderId);
				if (!check) {
					folderIds = StringUtil.LT(StringUtil.FE(folderId, ","));
					hasFolderFilter = true;
				}
				check = StringUtil.SM(folderName);
				if (!check) {
					folderNames = StringUtil.LT(StringUtil.FE(folderName, ","));
					hasFolderFilter = true;
				}
				check = StringUtil.SM(teamDrive);
				if (!check) {
					teamDrives = StringUtil.LT(StringUtil.FE(teamDrive, ","));
					hasFolderFilter = true;
				}
			}
			recurseFolders = StringUtil.mQ(Connection.Sp("RecurseFolders"), false);
			bool useSimpleNames = StringUtil.mQ(Connection.Sp("UseSimpleNames"), false);
			Dictionary<string, TableDefinition> definedTables = this.ParseDefinedTables();
			this.Settings.mv("NextPageToken");
			this.Settings.uQ("requesttype", "GET");
			// ShowTrashedFiles decides whether the query starts with the trashed=false clause; the
			// clauses appended later follow the trailing AND.
			driveQuery = StringUtil.mQ(this.Settings.mx("ShowTrashedFiles"), false) ? "" : "trashed=false AND ";
			check = StringUtil.SM(this.Settings.mx("APIKey"));
			// API key access cannot search Drive, so SpreadsheetId or the Spreadsheet setting must be
			// present, and the Spreadsheet setting must hold ids only.
			if (!check) {
				check = !StringUtil.SM(this.spreadsheetSetting) || !StringUtil.SM(Connection.Sp("SpreadsheetId"));
				if (!check) {
					throw ErrorMessages2.CreateException("500", "You must specify at least one Spreadsheet Id while using the APIKey authentication.");
				}
				// ParseSpreadsheetList sets idsOnly to false as soon as one item fails the id
				// pattern.
				check = this.idsOnly;
				if (!check) {
					throw ErrorMessages2.CreateException("500", "You can only specify Ids in Spreadsheet connection property while using the APIKey authentication.");
				}
			}
			// The list holds either id strings or Drive file records. It is null when the folder
			// filters resolve to no folder ids, and then fetching is skipped.
			ObjectList spreadsheets = this.ListSpreadsheets();
			ResultList<SheetTable> sheets = new ResultList<SheetTable>();
			check = spreadsheets == null;
			if (!check) {
				System.Collections.IEnumerator enumerator = spreadsheets.GetEnumerator();
				try {
					while (enumerator.MoveNext()) {
						object current = enumerator.Current;
						string spreadsheetId;
						// Drive file records carry the spreadsheet id in their id field; the other
						// entries are id strings.
						check = !(current is HttpRequest);
						if (!check) {
							spreadsheetId = ((HttpRequest)current).mx("id");
						} else {
							spreadsheetId = StringUtil.SW(current);
						}
						// The two URLs differ only in the trailing key parameter, which is taken
						// from APIKey.
						string url = StringUtil.SM(this.Settings.mx("APIKey")) 
							? "https://sheets.googleapis.com/v4/spreadsheets/" + spreadsheetId + "?includeGridData=false" 
							: "https://sheets.googleapis.com/v4/spreadsheets/" + spreadsheetId + "?includeGridData=false&key=" + this.Settings.mx("APIKey");
						
						// sheets/properties is the repeated element, so each returned record is
						// one sheet. The paired elementpath#/elementname# settings attach the
						// spreadsheet's locale, id and title to every record, under the names read
						// back below.
						this.Settings.uQ("repeatElementXpath", "/json/sheets/properties");
						this.Settings.uQ("elementpath#", "json/properties/locale");
						this.Settings.uQ("elementname#", "__culture");
						this.Settings.uQ("elementpath#", "json/spreadsheetId");
						this.Settings.uQ("elementname#", "__spreadsheetid");
						this.Settings.uQ("elementpath#", "json/properties/title");
						this.Settings.uQ("elementname#", "__title");
						this.Settings.uQ("url", url);
						try {
							// A ConnectorAbortException resets the retry budget from RetryWaitTime
							// and MaximumRequestRetries and retries with backoff. Any other
							// failure stops discovery for all spreadsheets, and the failing id is
							// added to the message.
							this.sheetRecords = Session.Sk(new BatchRequestHandler(), this.Settings);
						} catch (System.Exception ex) {
							check = !(ex is ConnectorAbortException);
							if (!check) {
								this.retryWaitTime = StringUtil.mF(Connection.Sp("RetryWaitTime"), 2000);
								this.retriesLeft = StringUtil.mF(Connection.Sp("MaximumRequestRetries"), 4);
								this.sheetRecords = FetchWithRetry(this.Settings, this.Session);
							} else {
								throw new CommandException("500", StringUtil.Lf(ex) + " SpreadsheetId:" + spreadsheetId);
							}
						}
						// sheetRecords is reused for each spreadsheet, and each of its records
						// becomes one SheetTable.
						check = this.sheetRecords == null;
						if (!check) {
							HttpRequest[] records = this.sheetRecords;
							int index = 0;
							while (index < records.Length) {
								HttpRequest record = records[index];
								SheetTable sheet = new SheetTable();
								sheet.SpreadsheetId = record.mx("__spreadsheetid");
								sheet.SheetId = record.mx("sheetId");
								sheet.SpreadsheetTitle = record.mx("__title");
								sheet.Culture = record.mx("__culture");
								sheet.SheetTitle = record.mx("title");
								sheet.ColumnCount = record.mx("gridProperties.columncount");
								sheet.RowCount = record.mx("gridProperties.rowcount");
								sheets.Add(sheet);
								index++;
							}
						}
					}
				} finally {
					System.IDisposable disposable = enumerator as System.IDisposable;
					check = disposable == null;
					if (!check) {
						disposable.Dispose();
					}
				}
			}
			// This runs even when no spreadsheets were listed, so defined tables are still
			// published.
			BuildSheetTables(useSimpleNames, sheets, definedTables);
		}
		
		/// <summary>
		/// Sleeps before each attempt, and after each abort doubles the wait until retriesLeft
		/// reaches zero. With retryWaitTime 2000 and retriesLeft 4, the attempts follow waits of
		/// 2000, 4000, 8000 and 16000 ms, and the fourth abort throws. Only CommandException is
		/// caught. The wait and the count are fields, so the caller resets them before each retry
		/// sequence, as DiscoverSpreadsheets does.
		/// </summary>
		public HttpRequest[] FetchWithRetry(HttpRequest request, ICommandContext context) {
			System.Threading.Thread.Sleep(this.retryWaitTime);
			this.retriesLeft--;
			try {
				return context.Sk(new BatchRequestHandler(), request);
			}
			catch(CommandException ex) {
				if (ex is ConnectorAbortException) {
					if (this.retriesLeft > 0) {
						this.retryWaitTime *= 2;
						return FetchWithRetry(request, context);
					}
					// Once retries run out, the folderid, foldername and spreadsheet settings
					// decide whether the message suggesting the Spreadsheet or Folder properties
					// is used; otherwise the original error text is kept.
					if (StringUtil.SM(Connection.Sp("folderid")) && StringUtil.SM(Connection.Sp("foldername")) && StringUtil.SM(Connection.Sp("spreadsheet"))) {
						throw new CommandException("500", "Use Spreadsheet/Folder connection property to avoid 429 and list subset of sheets");
					}
					throw new CommandException("500", StringUtil.Lf(ex));
				}
				throw new CommandException("500", StringUtil.Lf(ex));
			}
		}
		
		/// <summary>
		/// Returns the spreadsheets to read. In the branch driven by the Spreadsheet and
		/// SpreadsheetId settings it returns id strings, adding Drive matches for names unless
		/// idsOnly. Otherwise it queries Drive and returns the file records gathered by
		/// ProcessRecord: every spreadsheet when there is no folder filter, or spreadsheets under
		/// the resolved folders, or null when no folder id is resolved.
		/// </summary>
		private ObjectList ListSpreadsheets() {
			bool check = StringUtil.SM(spreadsheetSetting) && StringUtil.SM(Connection.Sp("SpreadsheetId"));
			if (!check) {
				check = idsOnly;
				if (!check) {
					spreadsheetIds.e(this.FindSpreadsheetsByName(spreadsheetNames));
				}
				return this.ToObjectList(spreadsheetIds);
			} else {
				check = this.hasFolderFilter;
				if (!check) {
					// Without folder filters, recursion is turned off so that the single query
					// further down is sent.
					driveQuery += "mimeType='application/vnd.google-apps.spreadsheet'";
					this.recurseFolders = false;
				} else {
					// Team drive names or ids are resolved first, so their ids are searched like
					// folder ids.
					check = this.teamDrives.nF() <= 0;
					if (!check) {
						folderIds.e(this.FindTeamDrives(teamDrives));
					}
					check = folderNames.nF() <= 0;
					if (!check) {
						// With recursion, CollectSubfolders resolves folderNames while it lists
						// every folder; without recursion, only folders matching the names are
						// looked up.
						check = !this.recurseFolders;
						if (!check) {
							CollectSubfolders();
						} else {
							folderIds.e(FindFoldersByName(folderNames));
						}
					}
					check = folderIds.nF() <= 0;
					if (!check) {
						check = !this.recurseFolders;
						if (!check) {
							// Whether CollectSubfolders is called here depends on folderParents,
							// which the name step above may already have filled.
							check = folderParents != null && folderParents.A() != 0;
							if (!check) {
								CollectSubfolders();
							}
						}
						// Parent conditions are packed into batches whose estimated request length
						// stays under 8192. queryPrefix keeps the text before the parent
						// conditions, so every batch starts the same way.
						driveQuery += "mimeType='application/vnd.google-apps.spreadsheet' AND (";
						string parentFormat = "('{0}' in parents) OR ";
						TextBuffer2 parents = new TextBuffer2();
						string queryPrefix = driveQuery;
						int maxLength = 8192;
						int index = 0;
						while (index < folderIds.nF()) {
							// Example with ids a, b and c and no overflow: "('a' in parents) OR "
							// and "('b' in parents) OR " are appended, then c closes the batch as
							// "('c' in parents))".
							string condition = StringUtil.FU(parentFormat, folderIds.bL(index));
							// The length is taken from the SX form of the accumulated conditions
							// plus the new one, and EstimateRequestLength then adds the fixed
							// allowance.
							int length = EstimateRequestLength(StringUtil.SX(parents.ToString() + condition).Length);
							// The current id always goes into the closing batch, so a batch can
							// pass the estimate by one condition.
							check = index == folderIds.nF() - 1 || length > maxLength - 1;
							if (!check) {
								parents.It(condition);
							} else {
								driveQuery = queryPrefix + parents.ToString() + "('" + folderIds.bL(index) + "' in parents))";
								// The recursive path sends each batch as it closes. Otherwise
								// only the last batch's driveQuery is left to be sent once below.
								check = !this.recurseFolders && index == folderIds.nF() - 1;
								if (!check) {
									this.Settings.uQ("query", this.driveQuery);
									QueryDriveFiles();
									// parents is reset after each sent batch so the next batch
									// starts empty.
									parents = new TextBuffer2();
								}
							}
							index++;
						}
					} else {
						return null;
					}
				}
				// Error text containing Invalid Credentials becomes a 401 error; other failures
				// are rethrown.
				try {
					check = this.recurseFolders;
					if (!check) {
						this.Settings.uQ("query", this.driveQuery);
						QueryDriveFiles();
					}
				}
				catch(CommandException ex) {
					bool invalidCredentials = StringUtil.SI(StringUtil.Lf(ex), "Invalid Credentials", true);
					check = !invalidCredentials;
					if (!check) {
						throw new DerivedRecord("401", "Invalid credentials" );
					}
					throw ex;
				}
			}
			ObjectList files = this.spreadsheetFiles;
			return files;
		}
		
		/// <summary>
		/// Adds a fixed 1750 to the query length as an allowance for the rest of the request. For
		/// example, 6000 gives 7750, which stays under the 8191 cut in ListSpreadsheets.
		/// </summary>
		private int EstimateRequestLength(int length) {
			int total = 1750 + length;
			return total;
		}
		
		/// <summary>
		/// Pages through a Drive listing with this instance as the response handler. ProcessRecord
		/// keeps spreadsheet records and updates nextPageToken, and requests repeat with that token
		/// while it is non-null.
		/// </summary>
		private void QueryDriveFiles() {
			this.Settings.uQ("columnFilters", "id,name,mimeType" );
			this.Session.Cw(new ListResourcesOperation(), this.Settings, this);
			while (!(this.nextPageToken == null)) {
				this.Settings.uQ("NextPageToken", this.nextPageToken);
				this.Session.Cw(new ListResourcesOperation(), this.Settings, this);
				// The token setting is cleared after each page request so later requests do not
				// reuse it.
				this.Settings.uQ("NextPageToken", "" );
			}
		}
		
		/// <summary>
		/// Lists every folder page by page, letting ProcessFolderPage record name matches and
		/// child-to-parent links. It then walks the tree below each known folder id and adds every
		/// folder reached to folderIds. For example, with b under a and c under b, starting from a
		/// adds b and c.
		/// </summary>
		private void CollectSubfolders() {
			this.Settings.uQ("columnFilters", "id,name,parents" );
			string query = StringUtil.mQ(this.Settings.mx("ShowTrashedFiles"), false) ? "" : " (trashed=false) and ";
			query += "mimeType='application/vnd.google-apps.folder'" ;
			this.Settings.uQ("query", query);
			HttpRequest[] folders = this.Session.Ck(new ListResourcesOperation(), this.Settings, null);
			this.ProcessFolderPage(folders);
			while (!(this.nextPageToken == null)) {
				this.Settings.uQ("NextPageToken", this.nextPageToken);
				folders = this.Session.Ck(new ListResourcesOperation(), this.Settings, null);
				this.ProcessFolderPage(folders);
			}
			this.Settings.uQ("NextPageToken", "" );
			SequenceEnumerator<string> ids = this.folderIds.P();
			try {
				while (ids.MoveNext()) {
					string folderId = ids.Current;
					AddFolderTree(folderId);
				}
			}
			finally {
				if (ids != null) {
					((System.IDisposable)ids).Dispose();
				}
			}
			// folderIds is extended only after the walk, because it is being enumerated during the
			// walk.
			KeyEnumerator keys = this.folderIndex.d();
			while (keys.pL()) {
				string key = (string)keys.pO();
				string folderId = (string)folderIndex.A(key);
				bool missing = !this.folderIds.Contains(folderId);
				if (missing) {
					folderIds.Add(folderId);
				}
			}
		}
		
		/// <summary>
		/// The next page token comes from the last record of the page, and an empty page yields
		/// null, which ends the paging loop. Folders whose name is in folderNames are added to
		/// folderIds. Folders with parent ids are recorded under their own id in folderParents.
		/// </summary>
		private void ProcessFolderPage(HttpRequest[] page) {
			this.Settings.uQ("NextPageToken", "" );
			nextPageToken = page.Length > 0 ? page[page.Length - 1].mx("nextPageToken") : null;
			bool skip = page.Length <= 0;
			if (!skip) {
				HttpRequest[] items = page;
				int index = 0;
				HttpRequest folder;
				for (; index < items.Length; index++) {
					folder = items[index];
					skip = folderNames.nF() <= 0;
					if (!skip) {
						skip = !folderNames.Contains(folder.mx("name"));
						if (!skip) {
							folderIds.Add(folder.mx("id"));
						}
					}
					skip = StringUtil.SM(folder.mx("parentids"));
					if (!skip) {
						folderParents.M(folder.mx("id"), folder.mx("parentids"));
					}
				}
			}
		}
		
		/// <summary>
		/// Gives folderId the next folderCounter number in folderIndex unless folderIndex.Contains
		/// reports it. It then recurses into every folderParents entry whose parent value matches
		/// folderId. Each level rescans all of folderParents, and the recursion is as deep as the
		/// folder tree.
		/// </summary>
		private void AddFolderTree(string folderId) {
			string childId;
			string parentId;
			bool check = folderIndex.Contains(folderId);
			if (!check) {
				folderCounter++;
				folderIndex.M(folderCounter + "", folderId);
			}
			KeyEnumerator children = folderParents.d();
			while (children.pL()) {
				childId = (string)children.pO();
				parentId = (string)folderParents.A(childId);
				check = !StringUtil.mK(folderId, parentId);
				if (!check) {
					AddFolderTree(childId);
				}
			}
		}
		
		/// <summary>
		/// Runs one Drive query built from the names with the folder flag set. It returns only
		/// folder ids not already in folderIds, so appending the result adds no duplicates. The
		/// query setting is removed afterwards so that later listings set their own.
		/// </summary>
		private IRowSink<string> FindFoldersByName(IRowSink<string> names) {
			this.Settings.uQ("query", BuildDriveQuery(names, driveQuery, true));
			this.Settings.uQ("skipChildren", "true" );
			HttpRequest[] folders = this.Session.Ck(new ListResourcesOperation(), this.Settings, null);
			this.Settings.mv("query" );
			IRowSink<string> result = new IRowSink<string>();
			bool skip = folders.Length <= 0;
			if (!skip) {
				HttpRequest[] items = folders;
				int index = 0;
				HttpRequest folder;
				for (; index < items.Length; index++) {
					folder = items[index];
					skip = folderIds.Contains(folder.mx("id"));
					if (!skip) {
						result.Add(folder.mx("id"));
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Lists team drives once, then for each configured name collects the drives whose name or
		/// id matches it, skipping drives already in folderIds. A drive matched by two names
		/// appears twice in the result.
		/// </summary>
		private IRowSink<string> FindTeamDrives(IRowSink<string> names) {
			HttpRequest[] drives = this.Session.Sk(new ListTeamDrivesOperation(), this.Settings);
			IRowSink<string> result = new IRowSink<string>();
			bool skip = drives.Length <= 0;
			if (!skip) {
				SequenceEnumerator<string> nameEnumerator = names.P();
				try {
					while (nameEnumerator.MoveNext()) {
						string name = nameEnumerator.Current;
						HttpRequest[] items = drives;
						int index = 0;
						HttpRequest drive;
						while (index < items.Length) {
							drive = items[index];
							skip = folderIds.Contains(drive.mx("id"));
							if (!skip) {
								skip = !StringUtil.mK(name, drive.mx("name"));
								if (!skip) {
									result.Add(drive.mx("id"));
								} else {
									skip = !StringUtil.mK(name, drive.mx("id"));
									if (!skip) {
										result.Add(drive.mx("id"));
									}
								}
							}
							index++;
						}
					}
				}
				finally {
					if (nameEnumerator != null) {
						((System.IDisposable)nameEnumerator).Dispose();
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Searches Drive with a query built from the names and returns file ids not already in
		/// spreadsheetIds; ListSpreadsheets appends them to spreadsheetIds.
		/// </summary>
		private IRowSink<string> FindSpreadsheetsByName(IRowSink<string> names) {
			this.Settings.uQ("query", BuildDriveQuery(names, driveQuery, false));
			this.Settings.uQ("columnFilters", "id,name,driveId,mimeType" );
			HttpRequest[] files = this.Session.Ck(new ListResourcesOperation(), this.Settings, null);
			this.Settings.mv("query" );
			IRowSink<string> result = new IRowSink<string>();
			bool skip = files.Length <= 0;
			if (!skip) {
				HttpRequest[] items = files;
				int index = 0;
				HttpRequest file;
				for (; index < items.Length; index++) {
					file = items[index];
					skip = spreadsheetIds.Contains(file.mx("id"));
					if (!skip) {
						result.Add(file.mx("id"));
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// An item containing a whole word of 33 or 44 letters, digits, hyphens or underscores goes
		/// to spreadsheetIds. Any other item goes to spreadsheetNames and clears idsOnly. For
		/// example, the value Budget counts as a name, so API key access is then refused.
		/// </summary>
		private void ParseSpreadsheetList(string[] values) {
			string[] items = values;
			int index = 0;
			string value;
			for (; index < items.Length; index++) {
				value = items[index];
				bool isId = System.Text.RegularExpressions.Regex.Match(value,"\\b([a-zA-Z0-9-_]{33})\\b|\\b([a-zA-Z0-9-_]{44})\\b").Success;
				if (!isId) {
					isId = !idsOnly;
					if (!isId) {
						idsOnly = false;
					}
					spreadsheetNames.Add(value);
				} else {
					spreadsheetIds.Add(value);
				}
			}
		}
		
		/// <summary>
		/// Publishes tables in two passes. The first pass matches each DefineTables entry against
		/// the first sheet whose SpreadsheetTitle_SheetTitle or SpreadsheetId_SheetTitle compares
		/// equal to its target. A match is published under the defined name with its range, and a
		/// definition with no match is published as a table with only its name. The second pass
		/// renames every sheet to SpreadsheetTitle_SheetTitle and publishes it unless its
		/// lowercased name is in rangedTables.
		/// </summary>
		protected internal void BuildSheetTables(bool useSimpleNames, ResultList<SheetTable> sheets, Dictionary<string, TableDefinition> definedTables) {
			Dictionary<string, SheetTable> rangedTables = new Dictionary<string, SheetTable>();
			bool skip;
			bool matched;
			string tableName;
			TableDefinition definition;
			skip = definedTables.h() <= 0;
			if (!skip) {
				KeyEnumerator names = definedTables.W();
				while (names.pL()) {
					matched = false;
					tableName = (string)names.pO();
					definition = definedTables.e(tableName);
					System.Collections.IEnumerator sheetEnumerator = sheets.GetEnumerator();
					try {
						while (sheetEnumerator.MoveNext()) {
							SheetTable sheet = (SheetTable)sheetEnumerator.Current;
							skip = !StringUtil.mK(definition.TableName, sheet.SpreadsheetTitle + "_" + sheet.SheetTitle) && !StringUtil.mK(definition.TableName, sheet.SpreadsheetId + "_" + sheet.SheetTitle);
							if (!skip) {
								matched = true;
								sheet.TableName = tableName;
								sheet.IsUserDefined = true;
								sheet.Range = definition.Range;
								ApplySheetSettings(useSimpleNames, sheet);
								// The definition's range decides whether the sheet's lowercased
								// default name goes into rangedTables, which stops the second pass
								// from publishing it. A matched sheet left out of rangedTables is
								// published in both passes.
								skip = StringUtil.SM(definition.Range);
								if (!skip) {
									rangedTables.U((sheet.SpreadsheetTitle + "_" + sheet.SheetTitle).ToLower(), sheet);
								}
								// Only the first matching sheet takes the definition.
								break;
							}
						}
					} finally {
						System.IDisposable disposable = sheetEnumerator as System.IDisposable;
						skip = disposable == null;
						if (!skip) {
							disposable.Dispose();
						}
					}
					skip = matched;
					if (!skip) {
						ApplySheetSettings(useSimpleNames, new SheetTable(tableName));
					}
				}
			}
			System.Collections.IEnumerator enumerator = sheets.GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					SheetTable sheet = (SheetTable)enumerator.Current;
					sheet.TableName = sheet.SpreadsheetTitle + "_" + sheet.SheetTitle;
					skip = rangedTables.ContainsKey(sheet.TableName.ToLower());
					if (!skip) {
						ApplySheetSettings(useSimpleNames, sheet);
					}
				}
			} finally {
				System.IDisposable disposable = enumerator as System.IDisposable;
				skip = disposable == null;
				if (!skip) {
					disposable.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Writes one catalog row for the sheet through Session. Each call registers its table name
		/// in tableNameCounts, so names repeated across spreadsheets get numeric suffixes. With
		/// UseIdAsTableName the name becomes SpreadsheetId_SheetId, and MakeUniqueTableName is not
		/// used.
		/// </summary>
		protected internal void ApplySheetSettings(bool useSimpleNames, SheetTable sheet) {
			Session.SS("BaseCatalogName", Connection.uS() );
			Session.SS("BaseSchemaName", Connection.uu() );
			Session.SS("other:SheetName", sheet.SheetTitle);
			Session.SS("TableName", StringUtil.mQ(Connection.Sp("UseIdAsTableName"), false) ? sheet.SpreadsheetId + "_" + sheet.SheetId : MakeUniqueTableName(sheet.TableName, tableNameCounts, useSimpleNames));
			Session.SS("other:RowCount", sheet.RowCount);
			Session.SS("other:ColumnCount", sheet.ColumnCount);
			Session.SS("other:SpreadsheetId", sheet.SpreadsheetId);
			Session.SS("other:SheetId", sheet.SheetId);
			Session.SS("other:Culture", sheet.Culture);
			Session.SS("other:Range", sheet.Range);
			Session.SS("other:IsUserDefine", StringUtil.Sj(sheet.IsUserDefined));
			Session.SS("TableType", "TABLE" );
			Session.vH();
		}
		
		/// <summary>
		/// Parses DefineTables as comma-separated Name=Target entries into definitions keyed by
		/// Name. A target containing ! (otherwise #) is split at the last separator into a table
		/// name and a range, so Sales=Budget_Q1!A1:D20 gives table Budget_Q1 with range A1:D20. If
		/// building RangeAddress from the range part throws, the whole target becomes the table
		/// name with an empty range.
		/// </summary>
		private Dictionary<string, TableDefinition> ParseDefinedTables() {
			Dictionary<string, TableDefinition> tables = new Dictionary<string, TableDefinition>();
			string setting = Connection.Sp("DefineTables");
			bool skip = StringUtil.SM(setting);
			if (!skip) {
				string[] entries = StringUtil.R(setting, true, ",", true);
				skip = entries.Length <= 0;
				if (!skip) {
					string[] items = entries;
					int index = 0;
					for (; index < items.Length; index++) {
						string entry = items[index];
						string[] parts = StringUtil.R(entry, false, "=", true);
						TableDefinition definition = null;
						skip = parts.Length != 2 || StringUtil.SM(parts[0]) || StringUtil.SM(parts[1]);
						if (!skip) {
							skip = !parts[1].Contains("!") && !parts[1].Contains("#");
							if (!skip) {
								try {
									string separator = "!";
									skip = parts[1].Contains("!");
									if (!skip) {
										separator = "#";
									}
									RangeAddress address = new RangeAddress(parts[1].Substring(parts[1].LastIndexOf(separator) + 1));
									definition =
										new TableDefinition(parts[1].Substring(0, parts[1].LastIndexOf(separator)),
											parts[1].Substring(parts[1].LastIndexOf(separator) + 1));
								}
								catch(System.Exception) {
									definition = new TableDefinition(parts[1],"");
								}
							} else {
								definition = new TableDefinition(parts[1],"");
							}
						}
						tables.U(parts[0],definition);
					}
				}
			}
			return tables;
		}
		
		/// <summary>
		/// Keys are lowercased, so names that differ only by case collide. A new name is registered
		/// with 0. A repeated name gets the value cast from counts under its key, plus one,
		/// appended; that value is stored back, and the suffixed name is registered as well.
		/// </summary>
		private string MakeUniqueTableName(string name, RowData counts, bool simplify) {
			bool keep = !simplify;
			if (!keep) {
				name = StringUtil.TI(name);
			}
			string key = name.ToLower();
			keep = !counts.ContainsKey(key);
			if (!keep) {
				int count = (int)counts.A(key) + 1;
				name = name + count;
				counts.M(key, count);
			}
			counts.M(name.ToLower(), 0);
			string result = name;
			return result;
		}
		/// <summary>
		/// Copies the ids into the ObjectList type that DiscoverSpreadsheets iterates.
		/// </summary>
		private ObjectList ToObjectList(IRowSink<string> values) {
			ObjectList list = new ObjectList();
			SequenceEnumerator<string> enumerator = values.P();
			try {
				while (enumerator.MoveNext()) {
					string value = enumerator.Current;
					list.Add(value);
				}
			}
			finally {
				if (enumerator != null) {
					((System.IDisposable)enumerator).Dispose();
				}
			}
			ObjectList result = list;
			return result;
		}
		
		/// <summary>
		/// Maps a child folder id to its parentids value; filled by ProcessFolderPage and read by
		/// AddFolderTree.
		/// </summary>
		private RowData folderParents = new RowData();
		
		/// <summary>
		/// Folder ids reached by AddFolderTree, stored under string keys taken from folderCounter.
		/// </summary>
		private RowData folderIndex = new RowData();
		
		/// <summary>
		/// Drive spreadsheet records collected by ProcessRecord during QueryDriveFiles.
		/// </summary>
		private ObjectList spreadsheetFiles = new ObjectList();
		
		/// <summary>
		/// Lowercased table names handed out so far, with their suffix counters; shared by every
		/// ApplySheetSettings call.
		/// </summary>
		private RowData tableNameCounts = new RowData();
		
		private IRowSink<string> folderIds = new IRowSink<string>();
		
		private IRowSink<string> folderNames = new IRowSink<string>();
		
		private IRowSink<string> teamDrives = new IRowSink<string>();
		
		private IRowSink<string> spreadsheetNames = new IRowSink<string>();
		
		private IRowSink<string> spreadsheetIds = new IRowSink<string>();
		
		private bool hasFolderFilter = false;
		
		/// <summary>
		/// Stays true until ParseSpreadsheetList meets a value that is not an id; API key access
		/// requires it to be true.
		/// </summary>
		private bool idsOnly = true;
		
		private bool recurseFolders = false;
		
		/// <summary>
		/// Backoff state for FetchWithRetry, reset from the connection settings before each retry
		/// sequence.
		/// </summary>
		private int retryWaitTime = 2000;
		
		private int retriesLeft = 4;
		
		public string GetEmptyQueryFilter() {
			string filter = null; return filter;
		}
		
		/// <summary>
		/// Called for each Drive record during QueryDriveFiles. Every record overwrites
		/// nextPageToken, so the last record decides whether another page is requested, and only
		/// spreadsheet mime types are kept.
		/// </summary>
		public override void ProcessRecord(HttpRequest record) {
			this.nextPageToken = record.mx("NextPageToken");
			bool skip = !StringUtil.mK(record.mx("mimetype") ,"application/vnd.google-apps.spreadsheet");
			if (!skip) {
				spreadsheetFiles.Add(record);
			}
		}
		
		private HttpRequest[] sheetRecords = null;

		public override void Initialize()
		{
		}

		/// <summary>
		/// Last number handed out by AddFolderTree; it is incremented before use, so keys start at
		/// 1.
		/// </summary>
		private int folderCounter = 0;

		/// <summary>
		/// One DefineTables target: the sheet reference plus an optional range.
		/// </summary>
		public sealed class TableDefinition {
			public string TableName;
			public string Range;
			internal static char[] separators;
			public TableDefinition(string tableName, string range) {
				TableName = tableName;
				Range = range;
			}
		}

		/// <summary>
		/// Metadata of one sheet tab from the spreadsheet request; TableName, Range and
		/// IsUserDefined are filled while tables are built.
		/// </summary>
		public sealed class SheetTable {
			public string SpreadsheetId;
			public string SheetId;
			public string Culture;
			public string SpreadsheetTitle;
			public string SheetTitle;
			public string RowCount;
			public string ColumnCount;
			public string Range;
			public string TableName;
			public bool IsUserDefined;
			public SheetTable() {
			}
			public SheetTable(string tableName) {
				TableName = tableName;
			}
		}
	}
	/// <summary>
	/// Passes each request to RowProcessor before execution and again when its response is
	/// processed.
	/// </summary>
	internal class SheetsRowHandler : SheetOperationExecutor {
		
		protected internal override void OnBeforeExecute(HttpRequest request) {
			RowProcessor.o(request);
		}
		
		protected internal override void OnProcessResponse(HttpRequest request) {
			RowProcessor.X(request);
		}
	}
	/// <summary>
	/// This class splits a query on Sheets into one partition per spreadsheet id.
	/// </summary>
	internal class SheetsPartitioner : PartitionerBase {
		
		/// <summary>
		/// The connection argument is not used; partitions come from the query alone.
		/// </summary>
		public QueryPartition[] GetPartitions(ServiceConnection connection, QueryPartition partition) {
			QueryPartition[] partitions = BuildPartitions(partition);
			QueryPartition[] result = partitions;
			return result;
		}
		
		/// <summary>
		/// Produces partitions only for a SELECT on Sheets whose WHERE clause yields SpreadSheetId
		/// values; any other query returns null. Each id becomes SELECT * FROM Sheets WHERE
		/// SpreadSheetId='id' with single quotes doubled, so ab'c becomes 'ab''c', and a null id
		/// becomes an empty literal.
		/// </summary>
		private QueryPartition[] BuildPartitions(QueryPartition partition) {
			QueryPartition[] partitions = null;
			Query query = partition.h();
			bool skip = query.A() != QueryType.Select || !StringUtil.mK(partition.h().B().nb() ,"Sheets");
			if (!skip) {
				QueryClause clause = partition.h().Y();
				skip = clause.ng() == null;
				if (!skip) {
					IRowSink<string> ids = new IRowSink<string>();
					NodeHelper.e((QueryNode)clause.ng(), ids, "SpreadSheetId");
					skip = ids.nF() <= 0;
					if (!skip) {
						partitions = new QueryPartition[ids.nF()];
						int index = 0;
						while (index < ids.nF()) {
							partitions[index] = new QueryPartition(Query.K("SELECT * FROM Sheets WHERE SpreadSheetId='" + (ids.bL(index) ?? "").Replace("'", "''") + "'"), 1);
							index++;
						}
						return partitions;
					}
				}
			}
			return null;
		}
	}
}
