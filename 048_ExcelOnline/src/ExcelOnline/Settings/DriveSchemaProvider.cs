/*
 * Builds the drive, workbook, worksheet and shared-document listings. Execute picks a request path
 * from the source name, query columns and connection settings, maps JSON fields to output columns
 * on RequestNode, and passes the request to ODataRequestHandler with this object as the response
 * handler. ProcessPage receives each row, forwards the first nextLink to the page provider, drops
 * filtered or already-seen rows, gives drives unique schema names and fills extra columns before
 * emitting. DriveIdTracker, shared through the context, carries drive ids between the first pass
 * and the personal-drive pass.
 */
using System;
using System.IO;

namespace ExcelOnline.Settings {
    using System;
    using System.Linq;

    internal class DriveSchemaProvider : DriveSchemaBase, IExecutor, IResponseHandler {
        private ColumnIndexMap<string, string> additionalQueryColumns = new ColumnIndexMap<string, string>();
        private ColumnNameGenerator metaInfo = new ColumnNameGenerator();
        /// <summary>
        /// Taken from the first row in ProcessPage and reused for every later row.
        /// </summary>
        private ColumnNameGenerator validColumns = null;
        private PageProvider pageProvider;
        /// <summary>
        /// Starts true and turns false after the first row carrying a nextLink, so only one next
        /// link per call reaches the page provider.
        /// </summary>
        private bool noNextLinkForPaging=true;
        private bool listingWorkbooks=false;
        private bool listingSharedDocuments=false;
        private bool workbookidorname=false;
        private bool suppressDefaultRow=false;
        private bool getVecotrItem = false;
        /// <summary>
        /// Records each base schema name handed out, together with the numeric suffix counter for
        /// that name. Execute seeds it with ExcelOnline, so the default row's name cannot be taken
        /// by a drive.
        /// </summary>
        private ColumnIndexMap<string, int> schemaNameCounts = new ColumnIndexMap<string, int>();
        private bool isPersonalDrive = false;
        private string workbook_name;
        internal static byte[] cachedBytes;

        public void Execute(ConnectorContext s) {
            this.Initialize(s);
            pageProvider = (PageProvider)s.lv("PageProvider");
            if (pageProvider is PageCursor) {
                ((PageCursor)pageProvider).L(true);
            }
            string next = RequestNode.lB("rows@next");

            listingWorkbooks = ValueHelper.Iv(this.LowerSourceName, "workbooks");
            // True on the second pass that DriveSchemaBase starts by setting RetrievePersonalDrive
            // on the request.
            isPersonalDrive = ValueHelper.IP(RequestNode.lB("RetrievePersonalDrive"), false);
            // Together with !isPersonalDrive, this selects the /json/value row layout. A
            // worksheets listing rejects it.
            getVecotrItem = ValueHelper.kV(RequestNode.lB("Drive")) && ValueHelper.kV(RequestNode.lB("User")) && !ValueHelper.kV(RequestNode.lB("SharepointURL"));
            workbook_name = RequestNode.lB("workbook");
            ColumnNameGenerator validColumnsValue = new ColumnNameGenerator();
            // A fresh provider adopts the tracker that DriveSchemaBase stored under
            // "driveidtracker", so ids recorded in one pass are filtered in the next.
            if(this.DriveIdTracker.hJ()==0 && s.lv("driveidtracker")!=null){
                DriveIdTracker = (IssueList<string>)s.lv("driveidtracker");
            }

            // getting real names for additional columns to add in schema
            if (this.IsQueryPrepared) {
                validColumnsValue = SqlBuilder.W();
                FieldDescriptor[] columns = foo.G();
                foreach (FieldDescriptor column in columns) {
                    if (ValueHelper.kV(column.pU("OTHER:REALNAME"))) {
                        continue;
                    }
                    string[] realNames = ValueHelper.im(column.pU("OTHER:REALNAME"), true, ",");
                    foreach (string rn in realNames) {
                        // For Drives, outside the site or vector-item layout, the response is a
                        // single JSON object, so fields sit at /json/<name>. Otherwise they sit
                        // under /json/value. For example, a real name "id" maps to /json/id or
                        // /json/value/id.
                        if (ValueHelper.Iv(this.LowerSourceName, "Drives") && !((getVecotrItem || validColumnsValue.ContainsKey("siteid")) && !isPersonalDrive)) {
                            RequestNode.FY("elementpath", "/json/" + rn);
                        } else {
                            RequestNode.FY("elementpath", "/json/value/" + rn);
                        }
                        RequestNode.FY("elementname", column.f());
                    }
                }
            } else {
                RequestNode.FT("isSchemaCall", "true");
            }
            
            // handling picking shareddocument properly
            string pushedsitepath = null;
            // Workbook passes are gated on the saved PersonalDriveId, and pushedsitepath is the
            // driveid value from the query columns.
            if (ValueHelper.Iv(this.LowerSourceName, "workbooks")) {
                ConnectionSettings JsonConfigurationdata = Connection.OP();
                DriveIdentifier userPersonalDriveId = (DriveIdentifier)JsonConfigurationdata.IZ("PersonalDriveId");
                string driveid = "";
                pushedsitepath = (string)validColumnsValue.t("driveid");
                if (userPersonalDriveId != null) {
                    driveid = userPersonalDriveId.GetDriveId();
                    // The listing ends with no rows when the saved id and pushedsitepath pass the
                    // Iv check, IsPersonal is true and this is not the shared-documents pass.
                    if (ValueHelper.Iv(driveid, pushedsitepath) && userPersonalDriveId.IsPersonal() && !ValueHelper.IP(RequestNode.lB("ListingSharedDocuments"), false)) {
                        return;
                    }
                }
                if (ValueHelper.IP(RequestNode.lB("ListingSharedDocuments"), false)) {
                    // In the shared-documents pass, listingSharedDocuments is set only when this
                    // check holds; otherwise no request is made. The flag switches the suffix to
                    // sharedWithMe and is passed to IsWorkbookFile.
                    if (!ValueHelper.kV(driveid) && ValueHelper.Iv(driveid, pushedsitepath)) {
                        this.listingSharedDocuments = true;
                    } else {
                        return;
                    }
                }
            }
            // The base is GetDrivePath(pushedsitepath) only for prepared queries without siteid on
            // sources other than drives and shareddocuments, and outside the shared pass.
            // Otherwise it is SheetsRequestBuilder.BaseUrl. For example, drives with siteid abc
            // gives BaseUrl + "sites/abc/drives".
            string defaultnextlink = ((this.IsQueryPrepared && !validColumnsValue.ContainsKey("siteid") && !ValueHelper.Iv(this.LowerSourceName, "drives") && !ValueHelper.Iv(this.LowerSourceName, "shareddocuments") && !listingSharedDocuments) ? GetDrivePath(pushedsitepath) : SheetsRequestBuilder.BaseUrl) + FetchV0ReqObjFromKVDic(this.LowerSourceName, validColumnsValue);

            // The worksheets suffix carries a {0} slot. It is passed to mW with the WorkbookId
            // column value, or else with the workbook request value, which also marks rows to get
            // a WorkbookId column.
            if (this.LowerSourceName.Equals("worksheets")) {
            	if (validColumnsValue.ContainsKey("workbookid")) {
            		defaultnextlink = ValueHelper.mW(defaultnextlink, new string[] {ValueHelper.kt(validColumnsValue.t("workbookid"))});
				} else if (!ValueHelper.kV(workbook_name)) {
					defaultnextlink = ValueHelper.mW(defaultnextlink, new string[] {workbook_name});
					this.workbookidorname = true;
				} else {
					throw ErrorMessages.CreateError("500", "[{0}] column is required in the WHERE clause in order to perform this operation", new object[] {"WorkbookId"});
				}
            	if (getVecotrItem) {
            		throw new ConnectorException("500", "Connection properties or query WHERE clause must point to a single drive.");
				}
			}

            // A rows@next value from the pager is used in place of the URL built above.
            string next1 = ValueHelper.kV(next) ? defaultnextlink : next;

            RequestNode.FT("tableName", this.LowerSourceName);
            RequestNode.FT("usevectoritem", "true");
            RequestNode.FT("requesttype", "GET");
            RequestNode.FT("url", next1);

            // Sets where repeated rows start. For non-drives sources, indexes 0 to 2 map name, id
            // and driveType to BaseSchemaName, DriveId and DriveType, which ProcessPage reads.
            if (this.IsQueryPrepared && !ValueHelper.Iv(this.LowerSourceName, "drives")) {
                RequestNode.FT("repeatElementXPath", "/json/value");
            } else if ((getVecotrItem || validColumnsValue.ContainsKey("siteid")) && !isPersonalDrive) {
                if (!ValueHelper.Iv(this.LowerSourceName, "drives")) {
                    RequestNode.Kc("elementpath", "/json/value/name", 0);
                    RequestNode.Kc("elementname", "BaseSchemaName", 0);
                    RequestNode.Kc("elementpath", "/json/value/id", 1);
                    RequestNode.Kc("elementname", "DriveId", 1);
                    RequestNode.Kc("elementpath", "/json/value/driveType", 2);
                    RequestNode.Kc("elementname", "DriveType", 2);
                }
                RequestNode.FT("repeatElementXPath", "/json/value");
            } else {
                if (!ValueHelper.Iv(this.LowerSourceName, "drives")) {
                    RequestNode.Kc("elementpath", "/json/name", 0);
                    RequestNode.Kc("elementname", "BaseSchemaName", 0);
                    RequestNode.Kc("elementpath", "/json/id", 1);
                    RequestNode.Kc("elementname", "DriveId", 1);
                    RequestNode.Kc("elementpath", "/json/driveType", 2);
                    RequestNode.Kc("elementname", "DriveType", 2);
                }
                RequestNode.FT("repeatElementXPath", "/json");
            }

            // Reserves the name of the default row emitted at the end of Execute.
            this.schemaNameCounts.n("ExcelOnline", 0);
            try {
                Context.Ks(new ODataRequestHandler(), RequestNode, this);
            } catch (ConnectorException ex) {
                // Server and auth failures propagate unchanged. Any other ConnectorException is
                // rethrown as a 500, unless the C check against the access-denied text passes;
                // then the call goes on with whatever rows were already emitted.
                if (ex is ServerException || ex is AuthException) {
                    throw;
                }
                string message = ValueHelper.Wg(ex);
                if (!ValueHelper.C(message, "[accessDenied] Access denied", true)) {
                    throw new ConnectorException("500", ValueHelper.Wg(ex));
                }
            }
            // A schema listing, with no prepared query and outside the personal pass, ends with
            // one extra ExcelOnline row. suppressDefaultRow is never set in this class.
            if (!this.IsQueryPrepared && !suppressDefaultRow && !isPersonalDrive) {
                Context.Dr("BaseSchemaName", "ExcelOnline");
                Context.Dr("BaseCatalogName", "EvdeFen");
                Context.ag();
            } else if (ValueHelper.Iv(this.LowerSourceName, "drives") && validColumnsValue.ContainsKey("pushpersonaldrive")) {
                Context.Dr("Id", "Internal_PersonalDrive");
                Context.ag();
            }
        }

        public void ProcessPage(RowData row) {
            // Only the first row with a nextLink is forwarded, so later rows on the same page
            // cannot overwrite it.
            if(noNextLinkForPaging){
                if (!ValueHelper.kV(row.lB("nextLink"))) {
                    pageProvider.vU(row.lB("nextLink"));
                    noNextLinkForPaging = false;
                }
            }
            // skip entries filtered out while listing workbooks
            if (listingWorkbooks && this.IsWorkbookFile(row, listingSharedDocuments)) {
                return;
            }
            // In the personal pass, a drive already recorded by the first pass is skipped, so the
            // personal drive is not listed twice. The first personal drive row also saves
            // PersonalDriveId when none exists.
            if (isPersonalDrive) {
                if (ValueHelper.Iv(this.LowerSourceName, "Drives")) {
                    ConnectionSettings JsonConfigurationdata = Connection.OP();
                    DriveIdentifier userPersonalDriveId = (DriveIdentifier)JsonConfigurationdata.IZ("PersonalDriveId");
                    if ((userPersonalDriveId == null)) {
                        JsonConfigurationdata.Kl("PersonalDriveId", new DriveIdentifier(row.lB("id"), this.HasDriveTarget));
                    }
                    if (DriveIdTracker.Contains(row.lB("id"))) {
                        return;
                    }
                } else {
                    if (DriveIdTracker.Contains(row.lB("driveid"))) {
                        return;
                    }
                }
            } else {
                // Outside the personal pass, ids are recorded here: driveid for schema listings
                // and id for prepared Drives queries.
                if (!this.IsQueryPrepared) {
                    DriveIdTracker.Add(row.lB("driveid"));
                } else if (ValueHelper.Iv(this.LowerSourceName, "Drives")) {
                    DriveIdTracker.Add(row.lB("id"));
                }
            }
            // The column set of the first row fixes validColumns. For prepared queries,
            // QueryRewriter.L runs once against it with the OTHER:MIRRORTOOUTPUT marker.
            if (this.validColumns == null) {
                this.validColumns = (ColumnNameGenerator)row.aD();
                if (this.IsQueryPrepared) {
                    QueryRewriter.L(validColumns, foo, Query.k(), metaInfo, "OTHER:MIRRORTOOUTPUT");
                }
            }

            // generating unique schema names for drives
            if (!this.IsQueryPrepared) {
                string basename = ValueHelper.Ig(row.lB("BaseSchemaName"), "Drive");
                string drivetype = ValueHelper.Ig(row.lB("DriveType"), "");

                // if PersonalDrive
                if (ValueHelper.Iv(drivetype, "personal")) {
                    basename = "Personal";
                }

                // Repeated names get a suffix. A second drive named Docs, with its counter at 0,
                // tries Docs, then takes Docs_1. Docs_1 is also recorded, so a later drive
                // literally named Docs_1 is suffixed too.
                if (ValueHelper.Iv(basename, "ExcelOnline") || schemaNameCounts.ContainsKey(basename)) {
                    string s; int i;
                    s = basename;
                    if (schemaNameCounts.ContainsKey(basename)) {
                        i = schemaNameCounts.E(basename);
                    } else {
                        i = 0;
                    }
                    while (schemaNameCounts.ContainsKey(s)) {
                        ++i;
                        s = basename + "_" + i;
                    }
                    schemaNameCounts.n(basename, i);
                    if (!ValueHelper.Ik(s, basename)) {
                        schemaNameCounts.n(s, 0);
                    }
                    Context.Dr("BaseSchemaName", s);
                } else {
                    // A first-seen name is written only under the kV check on the current output
                    // row's BaseSchemaName. It is recorded with counter 0 in either case.
                    if (ValueHelper.kV(Context.UZ().lB("BaseSchemaName"))) {
                        Context.Dr("BaseSchemaName", basename);
                    }
                    schemaNameCounts.n(basename, 0);
                }
            }

            if (this.workbookidorname) {
                Context.Dr("WorkbookId", workbook_name);
            }

            // Personal-pass rows are flagged as the user's OneDrive and as shared-docs-only. Other
            // rows get IsUsersOneDrive only under the Drive and SharepointURL checks and without
            // client credentials.
            if (isPersonalDrive) {
                Context.Dr("IsUsersOneDrive", "True");
                Context.Dr("OnlyListSharedDocs", "True");
            } else {
                if (ValueHelper.kV(RequestNode.lB("Drive")) && ValueHelper.kV(RequestNode.lB("SharepointURL")) && !this.IsClientCredentials) {
                    Context.Dr("IsUsersOneDrive", "True");
                }
            }

            if (!this.IsQueryPrepared) {
                Context.Dr("BaseCatalogName", "EvdeFen");
            }

            ColumnList json = (ColumnList)row.aF();
            QueryRewriter.H(validColumns, json, metaInfo);
            // Workbook rows whose driveid fails the kV check take one from the connection's user
            // setting, with drive tried after user.
            if (ValueHelper.Iv(this.LowerSourceName, "workbooks")) {
			    if (ValueHelper.kV(Context.UZ().lB("driveid"))) {
					if (!ValueHelper.kV(Connection.DQ("user"))) {
			    		Context.Dr("driveid", Connection.DQ("user"));
					}else if(!ValueHelper.kV(Connection.DQ("drive"))){
			    		Context.Dr("driveid", Connection.DQ("drive"));
					}
			    }
            }
            Context.ag();
        }

        /// <summary>
        /// Returns only the path suffix that is appended to the base in Execute. Names missing from
        /// BuildSourceKeys fall back to DefaultNextLink, and known names not handled below give
        /// null.
        /// </summary>
        private string FetchV0ReqObjFromKVDic(string tableName, ColumnNameGenerator keyValueDic) {
            ColumnNameGenerator defaultkeysvalues = WorkbookReader.BuildSourceKeys();
            if (!defaultkeysvalues.ContainsKey(tableName)) {
                return DefaultNextLink(this.IsQueryPrepared);
            }
            string allowexternal = this.ShowExternalSharedDocuments ? "?allowexternal=true" : "";
            if (tableName.Equals("workbooks")) {
                if (listingSharedDocuments) {
                    return "me/drive/sharedWithMe" + allowexternal;
                } else {
                    // Outside the shared pass, workbooks are found with a search on the default
                    // drive path.
                    return "/root/search(q='.xls')";
                }
            }
            if (tableName.Equals("shareddocuments")) {
                return "me/drive/sharedWithMe" + allowexternal;
            }
            if (tableName.Equals("worksheets")) {
                return "/items/{0}/workbook/worksheets/";
            }
            // Drives under a site use that site's drives collection. Otherwise the drive is chosen
            // from the connection settings.
            if (tableName.Equals("drives")) {
                if (keyValueDic.ContainsKey("siteid")) {
                    return "sites/" + keyValueDic.t("siteid") + "/drives";
                }
                return DefaultNextLink(true);
            }
            return null;
        }

        /// <summary>
        /// The drive path is picked in a fixed order: personal pass, User, Drive, SharepointURL,
        /// then the OAuth grant type.
        /// </summary>
        private string DefaultNextLink(bool includeSP) {
            string retString;
            if (isPersonalDrive) {
                retString = "me/drive";
            } else {
                if (!ValueHelper.kV(RequestNode.lB("User"))) {
                    retString = "users/" + RequestNode.lB("User") + "/drive";
                } else if (!ValueHelper.kV(RequestNode.lB("Drive"))) {
                    retString = "drives/" + RequestNode.lB("Drive");
                } else if(!ValueHelper.kV(RequestNode.lB("SharepointURL"))) {
                    // When ParseSharePointUrl yields more than two parts, entries 1 and 2 are
                    // joined as sites/<1>:<2>:/drives. Otherwise only entry 1 is used.
                    IssueList<string> spUrls = WorkbookReader.ParseSharePointUrl(RequestNode.lB("SharepointURL"));
                    if(spUrls.hJ()>2){
                        retString = "sites/" + spUrls.BU(1)+":"+ spUrls.BU(2) + ":/drives";
                    } else {
                        retString = "sites/" + spUrls.BU(1) + "/drives";
                    }
                } else {
                    if (ValueHelper.Iv(Connection.DQ("oauthgranttype"), "CLIENT") || ValueHelper.Iv(Connection.DQ(""), "azureServicePrincipal")) {
                        string userClientId = Connection.DQ("oauthclientid");
                        retString = ValueHelper.kV(userClientId) ? "drive" : Connection.DQ("OAuthClientId") + "/drive";
                    } else {
                        retString = "me/drive";
                    }
                }
            }
            return retString;
        }

        public string GetLabel() {
            String str = null;
            return str;
        }
    }
}
