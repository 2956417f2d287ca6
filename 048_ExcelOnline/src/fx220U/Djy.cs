/*
 * Builds and runs paged GET requests that list drives, workbooks, worksheets or shared documents,
 * and turns each JSON result row into an output row. DriveCatalogExecutor runs a
 * DriveCatalogRequest for the ordinary listing, then may run or queue extra passes flagged by
 * RetrievePersonalDrive or ListingSharedDocuments. DriveCatalogRequest picks the URL and JSON
 * element mapping in Hu, passes itself to fvt.aQ, and Hs filters, de-duplicates and names each
 * returned row. Both classes share one DriveIds list through the context key driveidtracker, and
 * the personal drive id sits in a cache entry under PersonalDriveId, so later passes can skip
 * drives and workbooks already returned.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web;

namespace fx220U
{
 internal class DriveCatalogExecutor : Djy, aii
 {
  /// <summary>
  /// When rows@next holds one of the two marker strings, this is a follow-up pass: the matching
  /// flag is set and rows@next is cleared, because the request otherwise uses any non-empty
  /// rows@next as its URL. Otherwise the normal request runs, and then fwi, fwk, fwj and the table
  /// name decide whether a personal-drive request runs at once, a marker goes to the page provider,
  /// or the first drive id is cached.
  /// </summary>
  public void Hu(Cwv context)
  {
   bool check;
   this.w(context);
   string nextPage = fvs.Gb("rows@next");
   check = !aEk.Wx(nextPage, "ListingSharedDocuments");
   if (!check)
   {
    fvs.mu("ListingSharedDocuments", "true");
    fvs.mu("rows@next", "");
    context.Fa(new DriveCatalogRequest(), base.fvs);
   }
   else
   {
    check = !aEk.Wx(nextPage, "RetrievePersonalDrive");
    if (!check)
    {
     fvs.mu("RetrievePersonalDrive", "true");
     fvs.mu("rows@next", "");
     context.Fa(new DriveCatalogRequest(), base.fvs);
    }
    else
    {
     // Publishing the list first lets the request adopt this same instance, so the ids it adds are
     // visible here afterwards, for example in DriveIds.bv(0) below.
     context.Fi("driveidtracker", DriveIds);
     context.Fa(new DriveCatalogRequest(), base.fvs);
     check = !base.fwi;
     if (!check)
     {
      // The first branch is taken when fwk is set and either fwj is off or the table is Drives.
      check = !fwk || (fwj && !aEk.Wx(base.l, "Drives"));
      if (!check)
      {
       check = fwj;
       if (!check)
       {
        // This second request reuses the tracker list, so Hs in that pass skips drives the first
        // request already collected.
        fvs.mu("RetrievePersonalDrive", "true");
        context.Fa(new DriveCatalogRequest(), base.fvs);
       }
       else
       {
        // The marker is given to the page provider only when rows@next is empty; it is one of the
        // strings checked at the top of this method.
        check = !aEk.Wx(base.l, "Drives") || !aEk.FU(nextPage);
        if (!check)
        {
         sCC pageProvider = (sCC)context.Gr("PageProvider");
         pageProvider.rv("RetrievePersonalDrive");
        }
       }
      }
      else
      {
       check = !aEk.Wx(base.l, "Drives") && !aEk.Wx(base.l, "Workbooks");
       if (!check)
       {
        sCG cache = fvw.bF();
        PersonalDriveEntry personalDrive = (PersonalDriveEntry)cache.kZ("PersonalDriveId");
        check = !aEk.Wx(base.l, "Drives");
        if (!check)
        {
         // bv(0) is the first id collected by the request; an existing cache entry is never
         // replaced, and the new one stores fwk as its owned flag.
         string driveId = DriveIds.bv(0);
         check = personalDrive != null;
         if (!check)
         {
          cache.aG("PersonalDriveId", new PersonalDriveEntry(driveId, fwk));
         }
        }
        else
        {
         check = !aEk.Wx(base.l, "Workbooks") || !aEk.FU(nextPage);
         if (!check)
         {
          sCC sharedPageProvider = (sCC)context.Gr("PageProvider");
          sharedPageProvider.rv("ListingSharedDocuments");
         }
        }
       }
      }
     }
    }
   }
  }

  public string HZ()
  {
   string result = null;
   return result;
  }

  /// <summary>
  /// Drive ids seen so far; a request may swap its own list for the one published under
  /// driveidtracker, after which both objects add to the same list.
  /// </summary>
  protected internal srQ<string> DriveIds = new srQ<string>();

 }

 internal class DriveCatalogRequest : DriveCatalogExecutor, aii, azk
 {
  public void Hu(Cwv context)
  {
   bool check;
   this.w(context);
   string nextPage = fvs.Gb("rows@next");
   this.pageProvider = (sCC)context.Gr("PageProvider");
   check = !(this.pageProvider is sCz);
   if (!check)
   {
    ((sCz)this.pageProvider).f(true);
   }
   this.isWorkbooksTable = aEk.Wx(base.l, "workbooks");
   this.retrievePersonalDrive = aEk.Wl(fvs.Gb("RetrievePersonalDrive"), false);
   // True only when just a SharePoint URL is set: Drive and User empty with SharepointURL present
   // gives true, while any Drive or User value gives false.
   this.sharePointSiteOnly = (aEk.FU(fvs.Gb("Drive")) && aEk.FU(fvs.Gb("User")) && !aEk.FU(fvs.Gb("SharepointURL")));
   this.workbookId = fvs.Gb("workbook");
   Czs filters = new Czs();
   // An empty list plus a published tracker means the list from DriveCatalogExecutor is adopted by
   // reference.
   check = (DriveIds.es() != 0 || context.Gr("driveidtracker") == null);
   if (!check)
   {
    DriveIds = (srQ<string>)context.Gr("driveidtracker");
   }
   // With fwj the output columns drive the JSON mapping: each comma-separated name in
   // OTHER:REALNAME gets its own elementpath, each paired with the column's elementname.
   check = !fwj;
   if (!check)
   {
    filters = v.J();
    sQQ[] columns = fvx.q();
    for (int i = 0; i < columns.Length; i++)
    {
     sQQ column = columns[i];
     check = aEk.FU(column.jv("OTHER:REALNAME"));
     if (!check)
     {
      string[] realNames = aEk.Ie(column.jv("OTHER:REALNAME"), true, ",");
      for (int j = 0; j < realNames.Length; j++)
      {
       string realName = realNames[j];
       // A Drives listing of a single drive is read as one JSON object, so paths start at /json/;
       // site-wide listings and other tables are read from the value array.
       check = (!aEk.Wx(base.l, "Drives") || ((this.sharePointSiteOnly || filters.ContainsKey("siteid")) && !this.retrievePersonalDrive));
       if (!check)
       {
        fvs.mt("elementpath", "/json/" + realName);
       }
       else
       {
        fvs.mt("elementpath", "/json/value/" + realName);
       }
       fvs.mt("elementname", column.x());
      }
     }
    }
   }
   else
   {
    fvs.mu("isSchemaCall", "true");
   }
   string driveId = null;
   // For workbooks the cached personal drive gates the pass. Example: cache holds owned drive A,
   // filter driveid is A, not the shared pass, so the method returns before any request. In the
   // shared pass, sharedWithMe is used only when driveid equals the cached id; otherwise,
   // including an empty cache, it returns.
   check = !aEk.Wx(base.l, "workbooks");
   if (!check)
   {
    sCG cache = fvw.bF();
    PersonalDriveEntry personalDrive = (PersonalDriveEntry)cache.kZ("PersonalDriveId");
    string personalDriveId = "";
    driveId = (string)filters.S("driveid");
    check = (personalDrive == null);
    if (!check)
    {
     personalDriveId = personalDrive.GetDriveId();
     check = (!aEk.Wx(personalDriveId, driveId) || !personalDrive.IsOwned() || aEk.Wl(fvs.Gb("ListingSharedDocuments"), false));
     if (!check)
     {
      return;
     }
    }
    check = !aEk.Wl(fvs.Gb("ListingSharedDocuments"), false);
    if (!check)
    {
     check = (aEk.FU(personalDriveId) || !aEk.Wx(personalDriveId, driveId));
     if (!check)
     {
      this.useSharedWithMe = true;
     }
     else
     {
      return;
     }
    }
   }
   // O(driveId) gives the prefix only with fwj, no siteid filter, a table other than drives or
   // shareddocuments, and no sharedWithMe; all other cases start from DjE.r.
   string url = (fwj && !filters.ContainsKey("siteid") && !aEk.Wx(base.l, "drives") && !aEk.Wx(base.l, "shareddocuments") && !this.useSharedWithMe) ? O(driveId) : DjE.r;
   url += this.GetRelativePath(base.l, filters);
   // Equals is case-sensitive here. The worksheets path has a {0} slot for the workbook id, taken
   // from the workbookid filter or else the workbook property; with neither the call throws, and a
   // SharePoint-only connection is refused even when an id is present.
   check = !base.l.Equals("worksheets");
   if (!check)
   {
    check = !filters.ContainsKey("workbookid");
    if (!check)
    {
     url = aEk.Me(url, new string[]
     {
      aEk.Fl(filters.S("workbookid"))
     });
    }
    else
    {
     check = !aEk.FU(this.workbookId);
     if (!check)
     {
      throw DTv.g("500", "[{0}] column is required in the WHERE clause in order to perform this operation", new object[]
      {
       "WorkbookId"
      });
     }
     url = aEk.Me(url, new string[]
     {
      this.workbookId
     });
     this.workbookFromProperty = true;
    }
    check = this.sharePointSiteOnly;
    if (check)
    {
     throw new aHB("500", "Connection properties or query WHERE clause must point to a single drive.");
    }
   }
   // A page link in rows@next replaces the built URL, so later pages use the server's link
   // unchanged.
   string requestUrl = aEk.FU(nextPage) ? url : nextPage;
   fvs.mu("tableName", base.l);
   fvs.mu("usevectoritem", "true");
   fvs.mu("requesttype", "GET");
   fvs.mu("url", requestUrl);
   // When fwj is off or the table is drives, site-wide listings split rows on /json/value and
   // single-drive listings on /json; tables other than drives also get three fixed mappings at
   // indices 0 to 2 that feed BaseSchemaName, DriveId and DriveType, which Hs reads.
   check = (base.fwj && !aEk.Wx(base.l, "drives"));
   if (!check)
   {
    check = ((!this.sharePointSiteOnly && !filters.ContainsKey("siteid")) || this.retrievePersonalDrive);
    if (!check)
    {
     check = aEk.Wx(base.l, "drives");
     if (!check)
     {
      fvs.aY("elementpath", "/json/value/name", 0);
      fvs.aY("elementname", "BaseSchemaName", 0);
      fvs.aY("elementpath", "/json/value/id", 1);
      fvs.aY("elementname", "DriveId", 1);
      fvs.aY("elementpath", "/json/value/driveType", 2);
      fvs.aY("elementname", "DriveType", 2);
     }
     fvs.mu("repeatElementXPath", "/json/value");
    }
    else
    {
     check = aEk.Wx(base.l, "drives");
     if (!check)
     {
      fvs.aY("elementpath", "/json/name", 0);
      fvs.aY("elementname", "BaseSchemaName", 0);
      fvs.aY("elementpath", "/json/id", 1);
      fvs.aY("elementname", "DriveId", 1);
      fvs.aY("elementpath", "/json/driveType", 2);
      fvs.aY("elementname", "DriveType", 2);
     }
     fvs.mu("repeatElementXPath", "/json");
    }
   }
   else
   {
    fvs.mu("repeatElementXPath", "/json/value");
   }
   // Reserving ExcelOnline with count 0 forces a suffix in Hs for any drive of that name, since
   // the default row below uses it.
   schemaNameCounts.J("ExcelOnline", 0);
   try
   {
    fvt.aQ(new DTx(), fvs, this);
   }
   catch (aHB ex)
   {
    // sCw and axG propagate unchanged; another aHB whose message contains the access-denied text
    // is dropped so Hu still adds its closing rows, and the rest become a new 500 error with the
    // same message.
    check = (!(ex is sCw) && !(ex is axG));
    if (!check)
    {
     throw;
    }
    string message = aEk.hm(ex);
    check = aEk.K(message, "[accessDenied] Access denied", true);
    if (!check)
    {
     throw new aHB("500", aEk.hm(ex));
    }
   }
   // A schema call outside the personal-drive pass adds a fixed ExcelOnline row after the listing;
   // otherwise a drives listing with the pushpersonaldrive filter adds one Internal_PersonalDrive
   // row.
   check = (!base.fwj && !this.suppressDefaultSchema && !this.retrievePersonalDrive);
   if (!check)
   {
    check = (!aEk.Wx(base.l, "drives") || !filters.ContainsKey("pushpersonaldrive"));
    if (!check)
    {
     fvt.FN("Id", "Internal_PersonalDrive");
     fvt.lo();
    }
   }
   else
   {
    fvt.FN("BaseSchemaName", "ExcelOnline");
    fvt.FN("BaseCatalogName", "EvdeFen");
    fvt.lo();
   }
  }

  public void Hs(CQf row)
  {
   bool check;
   // Only the first row with a non-empty nextLink passes it to the page provider; later rows of
   // this request ignore theirs.
   check = (!this.isFirstPage || aEk.FU(row.Gb("nextLink")));
   if (!check)
   {
    this.pageProvider.rv(row.Gb("nextLink"));
    this.isFirstPage = false;
   }
   check = (this.isWorkbooksTable && base.x(row, this.useSharedWithMe));
   if (!check)
   {
    // In the normal pass ids are added to the shared DriveIds; in the personal-drive pass they are
    // looked up instead, so a drive, or an item of a drive, returned earlier is not emitted twice.
    check = this.retrievePersonalDrive;
    if (!check)
    {
     check = base.fwj;
     if (!check)
     {
      DriveIds.Add(row.Gb("driveid"));
     }
     else
     {
      check = !aEk.Wx(base.l, "Drives");
      if (!check)
      {
       DriveIds.Add(row.Gb("id"));
      }
     }
    }
    else
    {
     check = !aEk.Wx(base.l, "Drives");
     if (!check)
     {
      sCG cache = fvw.bF();
      PersonalDriveEntry personalDrive = (PersonalDriveEntry)cache.kZ("PersonalDriveId");
      check = (personalDrive != null);
      if (!check)
      {
       cache.aG("PersonalDriveId", new PersonalDriveEntry(row.Gb("id"), base.fwk));
      }
      check = !DriveIds.Contains(row.Gb("id"));
      if (!check)
      {
       return;
      }
     }
     else
     {
      check = !DriveIds.Contains(row.Gb("driveid"));
      if (!check)
      {
       return;
      }
     }
    }
    // The column layout comes from the first row that gets this far and is reused; with fwj the
    // mappings for columns marked OTHER:MIRRORTOOUTPUT are built once here.
    check = (this.schemaColumns != null);
    if (!check)
    {
     this.schemaColumns = (Czs)row.lF();
     check = !base.fwj;
     if (!check)
     {
      afQ.T(this.schemaColumns, base.fvx, base.fvu.E(), this.columnMappings, "OTHER:MIRRORTOOUTPUT");
     }
    }
    check = base.fwj;
    if (!check)
    {
     string schemaName = aEk.WH(row.Gb("BaseSchemaName"), "Drive");
     string driveType = aEk.WH(row.Gb("DriveType"), "");
     check = !aEk.Wx(driveType, "personal");
     if (!check)
     {
      schemaName = "Personal";
     }
     // Used names get a numeric suffix. Example: ExcelOnline is reserved at 0, so a drive named
     // ExcelOnline loops once to ExcelOnline_1, ExcelOnline's count becomes 1 and ExcelOnline_1 is
     // stored with 0; a second one starts at 1, finds ExcelOnline taken, and becomes
     // ExcelOnline_2.
     check = (!aEk.Wx(schemaName, "ExcelOnline") && !this.schemaNameCounts.ContainsKey(schemaName));
     if (!check)
     {
      string uniqueName = schemaName;
      check = this.schemaNameCounts.ContainsKey(schemaName);
      int count;
      if (!check)
      {
       count = 0;
      }
      else
      {
       count = this.schemaNameCounts.L(schemaName);
      }
      while (this.schemaNameCounts.ContainsKey(uniqueName))
      {
       count++;
       uniqueName = schemaName + "_" + count;
      }
      this.schemaNameCounts.J(schemaName, count);
      check = aEk.Wp(uniqueName, schemaName);
      if (!check)
      {
       this.schemaNameCounts.J(uniqueName, 0);
      }
      fvt.FN("BaseSchemaName", uniqueName);
     }
     else
     {
      // A new name is written only if the row has no BaseSchemaName yet, and is stored with 0 so
      // its next duplicate gets _1.
      check = !aEk.FU(fvt.vZ().Gb("BaseSchemaName"));
      if (!check)
      {
       fvt.FN("BaseSchemaName", schemaName);
      }
      this.schemaNameCounts.J(schemaName, 0);
     }
    }
    check = !this.workbookFromProperty;
    if (!check)
    {
     fvt.FN("WorkbookId", this.workbookId);
    }
    // The personal-drive pass always marks IsUsersOneDrive and OnlyListSharedDocs; otherwise
    // IsUsersOneDrive is set only when Drive and SharepointURL are empty and fwl is off.
    check = this.retrievePersonalDrive;
    if (!check)
    {
     check = (!aEk.FU(fvs.Gb("Drive")) || !aEk.FU(fvs.Gb("SharepointURL")) || base.fwl);
     if (!check)
     {
      fvt.FN("IsUsersOneDrive", "True");
     }
    }
    else
    {
     fvt.FN("IsUsersOneDrive", "True");
     fvt.FN("OnlyListSharedDocs", "True");
    }
    check = base.fwj;
    if (!check)
    {
     fvt.FN("BaseCatalogName", "EvdeFen");
    }
    CBw values = (CBw)row.lm();
    afQ.V(this.schemaColumns, values, this.columnMappings);
    // A workbook row lacking a driveid takes the connection's user value, else its drive value;
    // with both empty it stays empty.
    check = !aEk.Wx(base.l, "workbooks");
    if (!check)
    {
     check = !aEk.FU(fvt.vZ().Gb("driveid"));
     if (!check)
     {
      check = aEk.FU(fvw.FW("user"));
      if (!check)
      {
       fvt.FN("driveid", fvw.FW("user"));
      }
      else
      {
       check = aEk.FU(fvw.FW("drive"));
       if (!check)
       {
        fvt.FN("driveid", fvw.FW("drive"));
       }
      }
     }
    }
    fvt.lo();
   }
  }

  /// <summary>
  /// Names missing from Djy.S() fall back to the drive path for fwj. A listed but unmatched name
  /// returns null, which the caller's string concatenation adds as nothing.
  /// </summary>
  private string GetRelativePath(string tableName, Czs filters)
  {
   bool check;
   Czs tables = Djy.S();
   check = tables.ContainsKey(tableName);
   if (!check)
   {
    return this.GetDrivePath(base.fwj);
   }
   // allowexternal is appended only to sharedWithMe paths and only when W is set.
   string query = base.W ? "?allowexternal=true" : "";
   check = tableName.Equals("workbooks");
   if (!check)
   {
    check = tableName.Equals("shareddocuments");
    if (!check)
    {
     check = tableName.Equals("worksheets");
     if (!check)
     {
      check = tableName.Equals("drives");
      if (!check)
      {
       return null;
      }
      check = filters.ContainsKey("siteid");
      if (!check)
      {
       return this.GetDrivePath(true);
      }
      return "sites/" + filters.S("siteid") + "/drives";
     }
     else
     {
      return "/items/{0}/workbook/worksheets/";
     }
    }
    else
    {
     return "me/drive/sharedWithMe" + query;
    }
   }
   else
   {
    if (this.useSharedWithMe)
    {
     return "me/drive/sharedWithMe" + query;
    }
    return "/root/search(q='.xls')";
   }
  }

  /// <summary>
  /// The first source set wins: personal-drive pass, then User, Drive, SharepointURL, then OAuth
  /// settings. Example: a SharepointURL giving three segments yields sites/, the second segment, a
  /// colon, the third segment and :/drives.
  /// </summary>
  private string GetDrivePath(bool isSchemaCall)
  {
   bool check;
   check = this.retrievePersonalDrive;
   string result;
   if (!check)
   {
    check = !aEk.FU(fvs.Gb("User"));
    if (!check)
    {
     check = !aEk.FU(fvs.Gb("Drive"));
     if (!check)
     {
      check = !aEk.FU(fvs.Gb("SharepointURL"));
      if (!check)
      {
       // With the CLIENT grant type or azureServicePrincipal the path is drive when no client id
       // is set, otherwise the client id followed by /drive; other auth uses me/drive.
       check = (!aEk.Wx(fvw.FW("oauthgranttype"), "CLIENT") && !aEk.Wx(fvw.FW(""), "azureServicePrincipal"));
       if (!check)
       {
        string clientId = fvw.FW("oauthclientid");
        result = (aEk.FU(clientId) ? "drive" : (fvw.FW("OAuthClientId") + "/drive"));
       }
       else
       {
        result = "me/drive";
       }
      }
      else
      {
       srQ<string> segments = Djy.E(fvs.Gb("SharepointURL"));
       check = (segments.es() <= 2);
       if (!check)
       {
        result = string.Concat(new string[]
        {
         "sites/",
         segments.bv(1),
         ":",
         segments.bv(2),
         ":/drives"
        });
       }
       else
       {
        result = "sites/" + segments.bv(1) + "/drives";
       }
      }
     }
     else
     {
      result = "drives/" + fvs.Gb("Drive");
     }
    }
    else
    {
     result = "users/" + fvs.Gb("User") + "/drive";
    }
   }
   else
   {
    result = "me/drive";
   }
   return result;
  }

  public string HZ()
  {
   string result = null;
   return result;
  }

  private Cyw<string, string> extraValues = new Cyw<string, string>();

  private Czs columnMappings = new Czs();

  /// <summary>
  /// Null until Hs handles its first accepted row.
  /// </summary>
  private Czs schemaColumns = null;

  private sCC pageProvider;

  private bool isFirstPage = true;

  private bool isWorkbooksTable = false;

  private bool useSharedWithMe = false;

  private string workbookId;

  private bool workbookFromProperty = false;

  private bool suppressDefaultSchema = false;

  /// <summary>
  /// Use counts per schema name; each suffixed name is also stored, with 0, so it counts as taken.
  /// </summary>
  private Cyw<string, int> schemaNameCounts = new Cyw<string, int>();

  private bool retrievePersonalDrive = false;

  private bool sharePointSiteOnly = false;
 }

 /// <summary>
 /// Cache value under PersonalDriveId holding a drive id and the fwk flag given when it was stored;
 /// the workbook pass skips a matching drive only when owned is true.
 /// </summary>
 internal sealed class PersonalDriveEntry : afM
 {
  internal PersonalDriveEntry(string driveId, bool owned)
  {
   this.driveId = driveId;
   this.owned = owned;
  }

  public string GetDriveId()
  {
   string result = this.driveId;
   return result;
  }

  public bool IsOwned()
  {
   bool result = this.owned;
   return result;
  }

  public void Ha()
  {
  }

  private string driveId;

  private bool owned;
 }
}
