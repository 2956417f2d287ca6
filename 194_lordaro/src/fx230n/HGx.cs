using System;
using System.IO;
using CyORMb;
using CI;

namespace fx230n
{
    internal class HGx : HGb, iJ, sWZ
    {

        sbZ pageProvider;

        /// <summary>
        /// Maps each base schema name to the last numeric suffix handed out for it. wb uses it to
        /// keep schema names unique across rows. vH seeds it with "ExcelOnline" before any row
        /// arrives.
        /// </summary>
        private readonly avF<string, int> schemaNames = new avF<string, int>();
        public HGx() : base()
        {
        }

        /// <summary>
        /// Built lazily from the first row wb sees, then reused for every later row.
        /// </summary>
        HHa outputMap;

        /// <summary>
        /// Lets wb hand nextLink to pageProvider only once, from the first row that carries one.
        /// </summary>
        bool firstPage = true;

        string catalogName;

        bool isWorkbooks = false;

        bool listSharedDocuments = false;

        /// <summary>
        /// Set when the worksheets workbook id comes from the connection value rather than the
        /// WHERE clause, so wb copies it into each row.
        /// </summary>
        bool workbookFromConnection = false;

        bool retrievePersonalDrive = false;

        bool useListItems = false;

        string workbookId;

        /// <summary>
        /// Makes a new request, based on how the table is structure and what criteria
        /// is specified in the WHERE clause
        /// </summary>
        public void vH(aDt request)
        {
            // Runs before any other step, because catalogName, criteria and the table checks below
            // read state that base.d sets.
            base.d(request);

            catalogName = OO.hd(request.cR("CatalogName"), eiy.LN());

            // When a continuation URL is present, it replaces the built URL further down, so
            // BuildUrl is skipped for follow-up pages.
            string nextUrl = I.Aj("rows@next");

            pageProvider = (sbZ)request.co("pageprovider");

            if (pageProvider is sxK)
            {
                ((sxK)pageProvider).a(true);
            }

            // True only when OO.Bg holds for both "Drive" and "user" and fails for
            // "SharepointURL". In that case GetDrivePath produces a sites/.../drives URL, which
            // returns a collection of drives.
            bool multipleDrives = OO.Bg(I.Aj("Drive")) && OO.Bg(I.Aj("user")) && !OO.Bg(I.Aj("SharepointURL"));

            useListItems = HLy.V(eiy);

            isWorkbooks = OO.hj(ejr, "workbooks");

            retrievePersonalDrive = OO.hR(I.Aj("RetrievePersonalDrive"), false);

            workbookId = I.Aj("Workbook");

            // A tracker passed in through the request replaces W only while W.GK() returns 0. This
            // lets separate listing calls share the same set of drive ids.
            if (W.GK() == 0 && request.co("driveidtracker") != null)
            {
                W = (svD<string>)request.co("driveidtracker");
            }
            HHa criteria = new HHa();

            // Schema calls keep the empty criteria map. Only data calls take their criteria from
            // eja.
            if (!ejp)
            {
                criteria = eja.W();
            }

            string driveId = null;

            // The two returns in this block end vH before a URL is built or D.LR runs, so those
            // workbook requests produce no rows.
            if (OO.hj(ejr, "workbooks"))
            {
                sxt cache = eiy.sR();

                HGU personalDrive = (HGU)cache.SA("PersonalDriveId");
                string personalDriveId = "";

                driveId = (string)criteria.n("driveid");
                bool listingShared = OO.hR(I.Aj("ListingSharedDocuments"), false);

                if (personalDrive != null)
                {
                    personalDriveId = personalDrive.F();
                    // Skips the request when the cached personal drive matches the requested drive
                    // id, its C() flag is set, and shared documents are not being listed.
                    if (OO.hj(personalDriveId, driveId) && personalDrive.C() && !listingShared)
                    {
                        return;
                    }
                }

                // Listing shared documents proceeds only for the cached personal drive.
                // listSharedDocuments must be set here, before BuildUrl runs, because BuildUrl
                // switches to the sharedWithMe path when it is set.
                if (listingShared)
                {
                    if (!OO.Bg(personalDriveId) && OO.hj(personalDriveId, driveId))
                    {
                        listSharedDocuments = true;
                    }
                    else
                    {
                        return;
                    }
                }
            }

            string url = (OO.Bg(nextUrl)) ? BuildUrl(ejp, ejr, criteria, driveId) : nextUrl;
           


            // The worksheets URL from BuildUrl carries a {0} placeholder. The workbook id is
            // passed to OO.NE with it, taken first from the WHERE clause and then from the
            // connection's "Workbook" value.
            if (ejr.Equals("worksheets"))
            {
                if (criteria.ContainsKey("workbookid"))
                {
                    url = OO.NE(url, new string[] { OO.BC(criteria.n("workbookid")) });
                }
                else if (!OO.Bg(workbookId))
                {
                    url = OO.NE(url, new string[] { workbookId });
                    workbookFromConnection = true;
                }
                else
                {
                    throw HGK.n("500", "[{0}] column is required in the WHERE clause in order to perform this operation", "WorkbookId");
                }

                if (multipleDrives)
                {
                    throw HGK.n("500", "Connection properties or query WHERE clause must point to a single drive.", new object[0]);
                }
            }

            I.EE("tableName", ejr);
            I.EE("usevectoritem", "true");
            I.EE("requesttype", "GET");

            I.EE("url", url);

            bool isDrives = OO.hj(ejr, "drives");

            // The two mapping sets differ only by the "/value" level. A /value/ prefix is used
            // when the URL returns a collection (site drives, or the multiple-drives form), and a
            // bare /json/ prefix when it returns a single drive object, as with drives filtered by
            // id or the personal drive.
            if (ejp || isDrives)
            {
                if ((multipleDrives || criteria.ContainsKey("siteid")) && !retrievePersonalDrive && !(isDrives && criteria.ContainsKey("id")))
                {
                    if (!isDrives)
                    {//set the listingelement mapping
                        // Each index pairs a JSON path with the column name it fills; indexes 0 to
                        // 4 give five such pairs.
                        I.LH("elementpath", "/json/value/name", 0);
                        I.LH("elementname", "BaseSchemaName", 0);
                        I.LH("elementpath", "/json/value/id", 1);
                        I.LH("elementname", "DriveId", 1);
                        I.LH("elementpath", "/json/value/driveType", 2);
                        I.LH("elementname", "DriveType", 2);
                        I.LH("elementpath", "/json/value/list/id", 3);
                        I.LH("elementname", "ListId", 3);
                        I.LH("elementpath", "/json/value/list/parentReference/siteId", 4);
                        I.LH("elementname", "SiteId", 4);
                    }

                    I.EE("repeatElementXPath", "/json/value/");
                }
                else
                {
                    if (!isDrives)
                    {//set the listingelement mapping
                        I.LH("elementpath", "/json/name", 0);
                        I.LH("elementname", "BaseSchemaName", 0);
                        I.LH("elementpath", "/json/id", 1);
                        I.LH("elementname", "DriveId", 1);
                        I.LH("elementpath", "/json/driveType", 2);
                        I.LH("elementname", "DriveType", 2);
                        I.LH("elementpath", "/json/list/id", 3);
                        I.LH("elementname", "ListId", 3);
                        I.LH("elementpath", "/json/list/parentReference/siteId", 4);
                        I.LH("elementname", "SiteId", 4);
                    }

                    I.EE("repeatElementXPath", "/json/");
                }
            }
            else if (OO.hj(ejr, "workbooks") && useListItems)
            {
                I.EE("repeatElementXPath", "/json/value/driveItem/");
            }
            else
            {
                I.EE("repeatElementXPath", "/json/value/");
            }
            if (!ejp)
            {
                string repeatPath = I.Aj("repeatElementXPath");

                // A column's "other:realname" may hold several comma-separated JSON names. Each
                // one is mapped to the same column under the repeat path, and columns without a
                // real name get no mapping.
                foreach (sZN column in eiz.W())
                {
                    string realName = column.Pb("other:realname");
                    if (OO.Bg(realName))
                        continue;

                    string[] names = OO.Xa(realName, true, ",");
                    foreach (string name in names)
                    {
                        I.EP("elementpath", repeatPath + name);
                        I.EP("elementname", column.u());
                    }
                }
            }
            else
            {
                I.EE("isSchemaCall", "true");
            }
            // Reserves "ExcelOnline" so a data row whose schema name collides with it is renamed
            // in wb, for example to "ExcelOnline_1".
            schemaNames.i("ExcelOnline", 0);

            try
            {

                D.LR(new HGE(), I, this);
            }
            catch (tt ex)
            {
                // sxq and RK propagate unchanged. Other tt errors are rethrown as "500" unless
                // their message contains the access-denied text; in that case the error is dropped
                // and vH continues to the rows below.
                if ((ex is sxq || ex is RK))
                {
                    throw;
                }

                string message = OO.lQ(ex);
                if (!OO.Xl(message, "[accessDenied] Access denied", true))
                {
                    throw new tt("500", message);
                }
            }
            // Schema calls end with one extra row naming the catalog and the "ExcelOnline" schema.
            // A drives call with "pushpersonaldrive" in the criteria instead ends with one
            // placeholder row whose Id is "Internal_PersonalDrive".
            if (ejp && !retrievePersonalDrive)
            {
                D.SU("BaseCatalogName", catalogName);
                D.SU("BaseSchemaName", "ExcelOnline");
                D.fP();
            }
            else if (isDrives && criteria.ContainsKey("pushpersonaldrive"))
            {
                D.SU("Id", "Internal_PersonalDrive");
                D.fP();
            }
        }

        public void wb(HWG row)
        {
            if (firstPage && !OO.Bg(row.Aj("nextLink")))
            {
                pageProvider.jN(row.Aj("nextLink"));
                firstPage = false;
            }

            // For workbooks, a row is dropped when Pv returns true for it.
            if (!isWorkbooks || !Pv(row, listSharedDocuments))
            {
                // Personal-drive listings drop drives whose id is already in W. Other listings add
                // their drive ids to W, so a later personal-drive listing sharing the same tracker
                // does not repeat them.
                if (retrievePersonalDrive)
                {
                    if (OO.hj(ejr, "Drives"))
                    {
                        // The first Drives row seen becomes the cached personal drive, stored
                        // together with ejq. vH later reads it back to decide whether a workbook
                        // request is skipped.
                        sxt cache = eiy.sR();

                        HGU personalDrive = (HGU)cache.SA("PersonalDriveId");
                        if (personalDrive == null)
                            cache.Lb("PersonalDriveId", new HGU(row.Aj("id"), ejq));

                        if (W.Contains(row.Aj("id")))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (W.Contains(row.Aj("DriveId")))
                        {
                            return;
                        }
                    }
                }
                else
                {
                    if (!ejp)
                    {
                        W.Add(row.Aj("DriveId"));
                    }
                    else if (OO.hj(ejr, "Drives"))
                    {
                        W.Add(row.Aj("id"));
                    }
                }
                if (outputMap == null)
                {
                    outputMap = new HHa();
                    if (!ejp)
                    {
                        // Only data calls fill the map from the columns marked
                        // "other:mirrortooutput". Schema calls keep an empty map.
                        FJ.a((HHa)row.fA(), eiz, eix.r(), outputMap, "other:mirrortooutput");
                    }
                }
                if (!ejp)
                {
                    D.SU("BaseCatalogName", catalogName);
                    string schemaName = OO.hd(row.Aj("BaseSchemaName"), "Drive");
                    string driveType = OO.hd(row.Aj("DriveType"), "");

                    if (OO.hj(driveType, "personal"))
                    {
                        schemaName = "Personal";
                    }


                    // Worked example, assuming i(key) returns the stored counter. The first
                    // "Documents" row is not yet in the map, so it stores 0 and keeps its name. A
                    // second "Documents" row starts the suffix at 0, finds "Documents" taken, and
                    // moves to 1. It becomes "Documents_1", stores Documents→1 and Documents_1→0.
                    // A third row becomes "Documents_2".
                    if (OO.hj(schemaName, "ExcelOnline") || schemaNames.ContainsKey(schemaName))
                    {
                        string uniqueName = schemaName;
                        int suffix = (schemaNames.ContainsKey(schemaName)) ? schemaNames.i(schemaName) : 0;

                        while (schemaNames.ContainsKey(uniqueName))
                        {
                            suffix++;
                            uniqueName = schemaName + "_" + suffix;

                        }
                        schemaNames.i(schemaName, suffix);

                        if (!OO.hg(uniqueName, schemaName))
                        {
                            schemaNames.i(uniqueName, 0);
                        }

                        D.SU("BaseSchemaName", uniqueName);

                    }
                    else
                    {
                        schemaNames.i(schemaName, 0);
                        // A schema name already written to the current output row is kept.
                        if (OO.Bg(D.fw().Aj("BaseSchemaName")))
                        {
                            D.SU("BaseSchemaName", schemaName);
                        }
                    }
                }


                if (workbookFromConnection)
                {
                    D.SU("WorkbookId", workbookId);
                }

                if (retrievePersonalDrive)
                {
                    D.SU("IsUsersOneDrive", "True");
                    D.SU("OnlyListSharedDocs", "True");
                }
                else if (OO.Bg(I.Aj("Drive")) && OO.Bg(I.Aj("SharepointURL")) && !t)
                {
                    D.SU("IsUsersOneDrive", "True");
                }

                HaF target = (HaF)row.ff();

                FJ.V((HHa)row.fA(), target, outputMap);

                // Workbook rows without a DriveId take the connection's "user" value, or failing
                // that its "Drive" value.
                if (OO.hj(ejr, "workbooks") && OO.Bg(D.fw().Aj("DriveId")))
                {
                    if (!OO.Bg(eiy.Lw("user")))
                    {
                        D.SU("DriveId", eiy.Lw("user"));
                    }
                    else if (!OO.Bg(eiy.Lw("Drive")))
                    {
                        D.SU("DriveId", eiy.Lw("Drive"));
                    }
                }

                D.fP();
            }
        }



        /// <summary>
        /// Returns null on every call.
        /// </summary>
        public string wR()
        {
            string wT = null;
            return wT;
        }

        private string BuildUrl(bool isSchemaCall, string tableName, HHa criteria, string driveId)
        {
            // The drive-specific prefix from p(driveId) is used only for data calls that are not
            // listing shared documents, have no siteid criterion, and are not on the Drives or
            // SharedDocuments tables. Every other case starts from HLG.K.
            bool useDrivePath = (!isSchemaCall && !listSharedDocuments && !criteria.ContainsKey("siteid") && !OO.Xg(new string[] { "Drives", "SharedDocuments" }, ejr, true));
            string url = (useDrivePath) ? p(driveId) : HLG.K;

            HHa tableUrls = HLy.n();

            if (tableUrls.ContainsKey(tableName))
            {
                // The external flag is appended only to the sharedWithMe URLs below.
                string externalParam = (ejo) ? "?allowexternal=true" : "";

                if (tableName.Equals("workbooks"))
                {
                    if(listSharedDocuments)
                    {            
                        url = url + "me/drive/sharedWithMe" + externalParam;
                    }
                    else if (useListItems)
                    {
                        // Falls back to the connection's Drive value when no drive id came from
                        // the criteria. It then looks up that drive's SiteId and ListId and
                        // returns the list URL from HLy.PQ directly, skipping the suffix logic
                        // below.
                        driveId = OO.hd(driveId, I.Aj("Drive"));

                        avF<string, string> options = new avF<string, string>();

                        options.i(OO.BQ("ShowSharedDocuments"), OO.BW(false));

                        // Doubles single quotes so the id stays one literal in the query; for
                        // example, a'b becomes a''b.
                        string quotedDriveId = (driveId == null) ? null : driveId.Replace("'", "''");

                        HWG[] drives = HLy.u(eiy, options, "SELECT * FROM Drives WHERE Id='" + quotedDriveId + "'");

                        return HLy.PQ(drives[0].Aj("SiteId"), drives[0].Aj("ListId"));
                    }
                    else
                    {
                        url = url + "/root/search(q='.xls')";
                    }
                }
                else if (tableName.Equals("shareddocuments"))
                {
                    url = url + "me/drive/sharedWithMe" + externalParam;
                }
                else if (tableName.Equals("worksheets"))
                {
                    url = url + "/items/{0}/workbook/worksheets/";
                }
                else if (tableName.Equals("drives"))
                {
                    // A siteid criterion takes precedence over id. Both are ignored when the
                    // personal drive is requested, which falls through to GetDrivePath.
                    if (!retrievePersonalDrive && criteria.ContainsKey("siteid"))
                    {
                        url = url + "sites/" + criteria.n("siteid") + "/drives?expand=list";
                    }
                    else if (!retrievePersonalDrive && criteria.ContainsKey("id"))
                    {
                        url = url + "drives/" + criteria.n("id") + "?expand=list";
                    }
                    else
                    {
                        url = url + GetDrivePath() + "?expand=list";
                    }
                }
            }
            else
            {
                // Tables not in HLy.n() read the drive resolved by GetDrivePath, expanded with its
                // list only when list items are in use.
                url = url + GetDrivePath();
                if (useListItems)
                {
                    url = url + "?expand=list";
                }
            }

            return url;
        }

        /// <summary>
        /// Resolves which drive to read, in order: the personal drive, the User value, the Drive
        /// value, the SharepointURL site, the OAuth client drive when t is false, and finally
        /// me/drive.
        /// </summary>
        private string GetDrivePath()
        {
            if (retrievePersonalDrive)
            {
                return "me/drive";
            }
            else if (!OO.Bg(I.Aj("User")))
            {
                return "users/" + I.Aj("User") + "/drive";
            }
            else if (!OO.Bg(I.Aj("Drive")))
            {
                return "drives/" + I.Aj("Drive");
            }
            else if (!OO.Bg(I.Aj("SharepointURL")))
            {
                OR site = HLy.s(I.Aj("SharepointURL"));
                string host = site.i();
                string sitePath = OO.VP(OO.XM(site.n(), '/'));
                // Uses the sites/{host}:/{path}:/drives form when a site path remains after
                // processing site.n(), and sites/{host}/drives otherwise.
                return (!OO.Bg(sitePath)) ? "sites/" + host + ":/" + sitePath + ":/drives" : "sites/" + host + "/drives";
            }
            else if (!t)
            {
                string clientId = eiy.Lw("oauthclientid");

                return (OO.Bg(clientId)) ? "drive" : eiy.Lw("OAuthClientId") + "/drive";
            }
            else
            {
                return "me/drive";
            }
        }

    }

    /// <summary>
    /// Cached record of the personal drive: the drive id that wb saw first and the flag it was
    /// stored with. vH reads both through F() and C() to decide whether to skip a workbook request.
    /// </summary>
    internal sealed class HGU : FN
    {
        private string driveId;

        /// <summary>
        /// Holds the ejq value passed in by wb. vH requires it to be true before it skips a request
        /// for this drive.
        /// </summary>
        private bool flag;

        internal HGU(string driveId, bool flag)
        {
            this.driveId = driveId;
            this.flag = flag;
        }
        public string F()
        {
            return this.driveId;
        }

        public bool C()
        {
            return flag;
        }
        public void vH()
        {

        }
    }
}
