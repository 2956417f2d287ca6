/*
 * Lists the drives, workbooks, worksheets and shared documents of an Excel Online connection by
 * issuing Microsoft Graph GET requests and turning each JSON item into an output row. ODK.Execute
 * acts as the dispatcher: it runs one ODT request for the main listing, and may then run a second
 * ODT request for the signed-in user's own drive or queue a later page for documents shared with
 * the user. The marker strings "RetrievePersonalDrive" and "ListingSharedDocuments" are registered
 * as expand pages and come back as the "rows@next" value, so a later call knows which follow-up
 * pass it is in. The SetList of drive ids travels to each ODT through the "driveidtracker" context
 * value, so a drive seen in one pass is not reported again in a later one. The personal drive id
 * is remembered in the connection cache as an ODPersonalDriveInfo entry.
 */
using System;
using System.Data;
using System.Collections.Generic;
using EvdeFen.ODBCm.Data;
using EvdeFen.ODBCm.Data.Common;
using EvdeFen.Server;
using EvdeFen.Server.Resources;
using EvdeFen.Commons.Collections;
using EvdeFen.Commons.Extensions;
using EvdeFen.Commons.Operations;

namespace EvdeFen.ODBCm.ExcelOnline {
  //invokes the microsoft graph API call in the schema
  class ODK : ODKBase, IAction {
		#region APIRequest

		/// <summary>
		/// Every path runs an ODT request with the shared connectionProps, so the flags set with
		/// New just before a call decide which pass that ODT performs.
		/// </summary>
		public void Execute(IExecutionContext c) {
			PreFormat(c);

      var nextLink = connectionProps.Retrieve("rows@next");

      // When an earlier page registered this marker, only the follow-up pass runs, and "rows@next"
      // is cleared so ODT builds its own starting URL instead of treating the marker as a link.
      if (Utilities.EqualsIC(nextLink, "ListingSharedDocuments")) {
        connectionProps.New("ListingSharedDocuments", "true");
        connectionProps.New("rows@next", "");

        c.Action(new ODT(), connectionProps);
      }
      else if (Utilities.EqualsIC(nextLink, "RetrievePersonalDrive")) {
        connectionProps.New("RetrievePersonalDrive", "true");
        connectionProps.New("rows@next", "");

        c.Action(new ODT(), connectionProps);
      }
      else {
        // The tracker must be published before the first ODT runs, because ODT picks it up only
        // while its own list is still empty.
        c.SetValue("driveidtracker", drives);

				c.Action(new ODT(), connectionProps);

        if (includePersonalDrive) {
          // Outside schema requests the personal drive is fetched at once in a second pass. For a
          // schema request on Drives it is deferred to an expand page, and only from the first
          // page (empty nextLink) so that the page is queued a single time.
          if (isUsePersonalDrive && (!isSchema || Utilities.EqualsIC(dataSource, "Drives"))) {
            if (!isSchema) {
              connectionProps.New("RetrievePersonalDrive", "true");

              c.Action(new ODT(), connectionProps);
            }
            else if (Utilities.EqualsIC(dataSource, "Drives") && Utilities.IsNullOrEmpty(nextLink)) {
              var pageProvider = (IPageProvider)c.GetValue("PageProvider");
              pageProvider.SetExpandPageProvider("RetrievePersonalDrive");
            }
          }
          else if (Utilities.EqualsIC(dataSource, "Drives") || Utilities.EqualsIC(dataSource, "Workbooks")) {
            var context = connection.GetCacheContext();
            var personalDriveInfo = (ODPersonalDriveInfo)context.Get("PersonalDriveId");

            if (Utilities.EqualsIC(dataSource, "Drives")) {
              // The first tracked drive id is cached as the personal drive only when none is
              // cached yet. The unique flag is isUsePersonalDrive, which is false on this branch,
              // so ODT's early exit for a unique personal drive does not apply to this entry.
              string driveId = drives.GetNull(0);

              if (personalDriveInfo == null) {
                context.AddInternal("PersonalDriveId", new ODPersonalDriveInfo(driveId, isUsePersonalDrive));
              }
            }
            else if (Utilities.EqualsIC(dataSource, "Workbooks") && Utilities.IsNullOrEmpty(nextLink)) {
              var pageProvider = (IPageProvider)c.GetValue("PageProvider");
              pageProvider.SetExpandPageProvider("ListingSharedDocuments");
            }
          }
        }
      }
		}

		public string GetDescription() {return null;}

		#endregion

    /// <summary>
    /// Holds drive ids already reported. A drive id appears at most once because it is a set.
    /// </summary>
    protected internal SetList<string> drives = new SetList<string>();
	}

  /// <summary>
  /// Performs one Graph request and receives its rows through OnReceiveTabularData. Execute
  /// prepares the URL and the JSON element paths, the engine calls back once for each item, and the
  /// fields below carry state from Execute into those callbacks.
  /// </summary>
  class ODT : ODK, IAction, IDataHandler {
    #region APIRequest

    private IPageProvider page;
    private string workbook;

    public new void Execute(IExecutionContext ctx) {
      PreFormat(ctx);

      var nextLink = connectionProps.Retrieve("rows@next");

      page = (IPageProvider)ctx.GetValue("PageProvider");

      // Follows HTTP redirects, because Graph can answer an item request with a redirect.
      if (page is HTTPPageProvider) {
        ((HTTPPageProvider)page).SetFollowLocation(true);
      }

      isListWorkbooks = Utilities.EqualsIC(dataSource, "workbooks");
      personalDriveRetrieve = Utilities.ParseBool(connectionProps.Retrieve("RetrievePersonalDrive"), false);
      // Site drive mode means that only a SharePoint URL identifies the drives, so the response is
      // a collection of drives rather than a single drive.
      isSiteDriveMode = Utilities.IsNullOrEmpty(connectionProps.Retrieve("Drive")) && Utilities.IsNullOrEmpty(connectionProps.Retrieve("User")) && !Utilities.IsNullOrEmpty(connectionProps.Retrieve("SharepointURL"));
      workbook = connectionProps.Retrieve("workbook");

      Props schemaConnectionProps = new Props();

      //drive id tracking is needed as the NextLink URL will provide the driveId in the initial request
      //       drives can be paged though also so we need to check if the tracked drives contains 0 items so 
      //       we don't overwrite the values in the tracker with the paged call.
      if (drives.Count == 0 && ctx.GetValue("driveidtracker") != null) {
        drives = (SetList<string>)ctx.GetValue("driveidtracker");
      }

      if (isSchema) {
        schemaConnectionProps = connectionContext.GetProps(); //We don't want this for data retrieval.

        foreach (ODColumn column in schema.GetColumns()) {
          if (!Utilities.IsNullOrEmpty(column.GetExtendedProperty("OTHER:REALNAME"))) {
            foreach (string path in Utilities.Split(column.GetExtendedProperty("OTHER:REALNAME"), true, ",")) {
              // A single drive object is returned as the JSON root, so its properties sit under
              // /json/. Site and siteid listings, except in the personal drive pass, return a
              // "value" array instead.
              if (Utilities.EqualsIC(dataSource, "Drives") && !((isSiteDriveMode || schemaConnectionProps.ContainsKey("siteid")) && !personalDriveRetrieve)) {
                connectionProps.Add("elementpath", "/json/" + path);
              }
              else {
                connectionProps.Add("elementpath", "/json/value/" + path);
              }
              connectionProps.Add("elementname", column.GetName());
            }
          }
        }
      }
      else {
        connectionProps.New("isSchemaCall", "true");
      }

      string driveKey = null; //We only need a driveid for workbooks.

      if (Utilities.EqualsIC(dataSource, "workbooks")) {
        var context = connection.GetCacheContext();

        // For workbooks the WHERE clause's driveid decides the outcome. A request against a
        // personal drive flagged unique produces no rows, and the shared-documents pass continues
        // only for the cached personal drive, which gives one sharedWithMe listing.
        var personalDriveInfo = (ODPersonalDriveInfo)context.Get("PersonalDriveId");

        string personalDriveId = "";

        driveKey = (string)schemaConnectionProps.GetValue("driveid");

        if (personalDriveInfo != null) {
          personalDriveId = personalDriveInfo.GetName();

          if (Utilities.EqualsIC(personalDriveId, driveKey) && personalDriveInfo.IsUnique() && !Utilities.ParseBool(connectionProps.Retrieve("ListingSharedDocuments"), false)) {
            return; //This is the personal drive and we don't need to get shared documents from within it.
          }
        }
        if (Utilities.ParseBool(connectionProps.Retrieve("ListingSharedDocuments"), false)) {
          if (!Utilities.IsNullOrEmpty(personalDriveId) && Utilities.EqualsIC(personalDriveId, driveKey)) {
            shouldGetSharedWithMe = true;
          }
          else {
            return;
          }
        }
      }

      // The root URL prefix is added only for schema requests that address items in a known drive.
      // Drives, shared documents, sharedWithMe and siteid requests use the relative endpoint
      // alone. For example, workbooks become GetRootUrl(driveKey) + "/root/search(q='.xls')".
      string startingUrl = (isSchema && !schemaConnectionProps.ContainsKey("siteid") && !Utilities.EqualsIC(dataSource, "drives") && !Utilities.EqualsIC(dataSource, "shareddocuments") && !shouldGetSharedWithMe ? GetRootUrl(driveKey) : QueryConstants.EmptyString) + RewriteDataSource(dataSource, schemaConnectionProps);

      if (dataSource.Equals("worksheets")) {
        if (schemaConnectionProps.ContainsKey("workbookid")) {
          // The {0} placeholder in "/items/{0}/workbook/worksheets/" takes the WHERE clause's
          // workbookid, or the workbook connection property as a fallback. The fallback also sets
          // a flag so that each sheet row reports that name as its WorkbookId.
          startingUrl = Utilities.Format(startingUrl, new string[] { Utilities.JoinAsPath(schemaConnectionProps.GetValue("workbookid")) });
        }
        else if (!Utilities.IsNullOrEmpty(workbook)) {
          startingUrl = Utilities.Format(startingUrl, new string[] { workbook });
          usedWorkbookNameForSheets = true;
        }
        else {
          throw ErrorBuilder.Create("500", "[{0}] column is required in the WHERE clause in order to perform this operation", new object[] { "WorkbookId" });
        }

        // Worksheets need one concrete drive, which site drive mode cannot supply.
        if (isSiteDriveMode) {
          throw new CError("500", "Connection properties or query WHERE clause must point to a single drive.");
        }
      }

      // On later pages the Graph nextLink replaces the starting URL entirely.
      string url = (Utilities.IsNullOrEmpty(nextLink)) ? startingUrl : nextLink;

      connectionProps.New("tableName", dataSource);
      connectionProps.New("usevectoritem", "true");
      connectionProps.New("requesttype", "GET");
      connectionProps.New("url", url);

      if (!isSchema || Utilities.EqualsIC(dataSource, "drives")) {
        // Listing rows map each drive's name to BaseSchemaName and its id to DriveId. The drives
        // schema request skips these mappings because it has already mapped its columns above, and
        // it keeps only the repeat path.
        if ((isSiteDriveMode || schemaConnectionProps.ContainsKey("siteid")) && !personalDriveRetrieve) {
          if (!Utilities.EqualsIC(dataSource, "drives")) {
            connectionProps.NewIndexed("elementpath", "/json/value/name", 0);
            connectionProps.NewIndexed("elementname", "BaseSchemaName", 0);

            connectionProps.NewIndexed("elementpath", "/json/value/id", 1);
            connectionProps.NewIndexed("elementname", "DriveId", 1);
          }

          connectionProps.New("repeatElementXPath", "/json/value");
        }
        else {
          if (!Utilities.EqualsIC(dataSource, "drives")) {
            connectionProps.NewIndexed("elementpath", "/json/name", 0);
            connectionProps.NewIndexed("elementname", "BaseSchemaName", 0);

            connectionProps.NewIndexed("elementpath", "/json/id", 1);
            connectionProps.NewIndexed("elementname", "DriveId", 1);
          }

          connectionProps.New("repeatElementXPath", "/json");
        }
      }
      else {
        connectionProps.New("repeatElementXPath", "/json/value");
      }

      // Reserving "ExcelOnline" makes a drive of that name be renamed to ExcelOnline_1, so it
      // cannot clash with the synthetic row emitted after the request.
      collectionCounts["ExcelOnline"] = 0;

      try {
        engine.Execute(new HTTPRequest(), connectionProps, this);
      } catch (CError ex) {
        // Authentication and authorization failures are rethrown unchanged. An access-denied
        // message is rethrown as a 500 error carrying the innermost message.
        if (ex is CAuthenticationException || ex is UnauthorizedOperationException) {
          throw;
        }

				string message = ex.GetInnermostMessage();
				
				if (message.ContainsIC("[accessDenied] Access denied")) {
					throw new CError("500", ex.GetInnermostMessage());
				}
			}

      // The listing ends with a synthetic "ExcelOnline" schema row in catalog EvdeFen, except
      // during the personal drive pass.
      if (!isSchema && !isReceivingExpand && !personalDriveRetrieve) {
        engine.SetOutput("BaseSchemaName", "ExcelOnline");
        engine.SetOutput("BaseCatalogName", "EvdeFen");

        engine.FlushRow();
			}
      else if (Utilities.EqualsIC(dataSource, "drives") && schemaConnectionProps.ContainsKey("pushpersonaldrive")) {
        engine.SetOutput("Id", "Internal_PersonalDrive");

        engine.FlushRow();
      }
    }

    public void OnReceiveTabularData(ITabularTranslationContext ctx) {
      // The first page that carries a nextLink queues it once as an expand page, so the next call
      // comes back with it as "rows@next".
      if (isFirstResponse && !Utilities.IsNullOrEmpty(ctx.GetValue("nextLink"))) { //update the page with the next expansions and retain the nextlink
        page.SetExpandPageProvider(ctx.GetValue("nextLink"));
        isFirstResponse = false;
      }

      if (isListWorkbooks && IsSharedWithMe(ctx, shouldGetSharedWithMe)) {
        return;
      }

      // In the personal drive pass, rows whose drive was already reported by the main listing are
      // dropped. The drive's id is also cached as the personal drive if no entry exists yet.
      if (personalDriveRetrieve) {
        if (Utilities.EqualsIC(dataSource, "Drives")) {
          var context = connection.GetCacheContext();

          var personalDriveInfo = (ODPersonalDriveInfo) context.Get("PersonalDriveId");

          if (personalDriveInfo == null) {
            context.AddInternal("PersonalDriveId", new ODPersonalDriveInfo(ctx.GetValue("id"), isUsePersonalDrive));
          }
          
          if (drives.Contains(ctx.GetValue("id"))) {
            return;
          }
        } else if (drives.Contains(ctx.GetValue("driveid"))) {
          return; //we don't need to set a schema row for the personal drive
				}
      } else if (!isSchema) {
        drives.Add(ctx.GetValue("driveid"));
      } else if (Utilities.EqualsIC(dataSource, "Drives")) {
        drives.Add(ctx.GetValue("id"));
      }

      // The first row's properties define the columns for the whole request. In a schema request
      // they are also parsed into the schema once.
      if (schemaColumns == null) {
        schemaColumns = (Props)ctx.GetPropRow();

        if (isSchema) {
          SchemaTranslator.ParseSchemaRow(schemaColumns, schema, settings.GetSeparator(), schemaMappings, "OTHER:MIRRORTOOUTPUT");
        }
      }

      if (!isSchema) {
        string currentName = ctx.GetValue("BaseSchemaName");

        // Names are deduplicated only when they are "ExcelOnline" or a name already counted.
        // Example: with {ExcelOnline:0}, an incoming "ExcelOnline" becomes ExcelOnline_1 and the
        // counts become {ExcelOnline:1, ExcelOnline_1:0}. The next one becomes ExcelOnline_2.
        if (Utilities.EqualsIC(currentName, "ExcelOnline") || collectionCounts.ContainsKey(currentName)) {
          string newName = currentName;

          // determine the number of existing entries starting with this name
          int currentNameCount = (collectionCounts.ContainsKey(currentName)) ? collectionCounts[currentName] : 0;
          while (collectionCounts.ContainsKey(newName)) {
            newName = currentName + "_" + (++currentNameCount);
          }

          collectionCounts[currentName] = currentNameCount;

          if (!Utilities.EqualsIC(newName, currentName)) {
            collectionCounts[newName] = 0;
          }

          engine.SetOutput("BaseSchemaName", newName);
        }
      }

      if (usedWorkbookNameForSheets) {
        engine.SetOutput("WorkbookId", workbook);
      }

      if (personalDriveRetrieve) {
        engine.SetOutput("IsUsersOneDrive", "True");
        engine.SetOutput("OnlyListSharedDocs", "True");
      }
      else if (Utilities.IsNullOrEmpty(connectionProps.Retrieve("Drive")) && Utilities.IsNullOrEmpty(connectionProps.Retrieve("SharepointURL")) && !isOAuthclientMode) {
        engine.SetOutput("IsUsersOneDrive", "True");
      }

      if (!isSchema) {
        engine.SetOutput("BaseCatalogName", "EvdeFen");
      }

      PropRow rowProps = (PropRow)ctx.GetRow();

      SchemaTranslator.TranslateRowPropToSchemaColumns(schemaColumns, rowProps, schemaMappings);

      if (Utilities.EqualsIC(dataSource, "workbooks")) {
        // Workbook rows lacking a driveid fall back to the User connection property, then to
        // Drive, so later worksheet queries can address the drive.
        if (Utilities.IsNullOrEmpty(engine.GetOutputRow().Retrieve("driveid"))) {
          if (!Utilities.IsNullOrEmpty(connection.GetProperty("user"))) {
            engine.SetOutput("driveid", connection.GetProperty("user"));
          } else if (!Utilities.IsNullOrEmpty(connection.GetProperty("drive"))) {
            engine.SetOutput("driveid", connection.GetProperty("drive"));
          }
        }
      }

      engine.FlushRow();
    }

    /// <summary>
    /// Maps a data source name to a Graph path relative to the API base. Names that GetDataSources
    /// does not know are treated as drive requests. A known name without a case below yields null.
    /// </summary>
    private string RewriteDataSource(string name, Props schemaProps) {
      Props dataSources = GetDataSources();

      if (dataSources.ContainsKey(name)) {
        string externalSuffix = allowExternal ? "?allowexternal=true" : "";

        if (name.Equals("workbooks")) {
          if (shouldGetSharedWithMe) {
            return "me/drive/sharedWithMe" + externalSuffix;
          }
          return "/root/search(q='.xls')";
        }
        if (name.Equals("shareddocuments")) {
          return "me/drive/sharedWithMe" + externalSuffix;
        }
        if (name.Equals("worksheets")) {
          return "/items/{0}/workbook/worksheets/";
        }
        if (name.Equals("drives")) {
          if (schemaProps.ContainsKey("siteid")) {
            return "sites/" + schemaProps.GetValue("siteid") + "/drives";
          }
          return GetDriveEndpoint(true);
        }
      } else {
        return GetDriveEndpoint(isSchema);
      }

      return null;
    }

    /// <summary>
    /// Precedence runs personal drive pass, User, Drive, SharePoint URL, client credential or
    /// service principal, and finally "me/drive".
    /// </summary>
    private string GetDriveEndpoint(bool isSchemaRequest) {
      string combinedEndpoint;

      if (personalDriveRetrieve) {
        combinedEndpoint = "me/drive";
      }
      else if (!Utilities.IsNullOrEmpty(connectionProps.Retrieve("User"))) {
        combinedEndpoint = "users/" + connectionProps.Retrieve("User") + "/drive";
      }
      else if (!Utilities.IsNullOrEmpty(connectionProps.Retrieve("Drive"))) {
        combinedEndpoint = "drives/" + connectionProps.Retrieve("Drive");
      }
      else if (!Utilities.IsNullOrEmpty(connectionProps.Retrieve("SharepointURL"))) {
        SetList<string> splitRoot = SplitPath(connectionProps.Retrieve("SharepointURL"));

        // With more than two path parts, parts 1 and 2 form Graph's "host:path:" site address, for
        // example sites/{1}:{2}:/drives. Otherwise part 1 alone names the site.
        if (splitRoot.Count > 2) {
          combinedEndpoint = "sites/" + splitRoot.GetNull(1) + ":" + splitRoot.GetNull(2) + ":/drives";
        } else {
          combinedEndpoint = "sites/" + splitRoot.GetNull(1) + "/drives";
        }
      }
      else if (Utilities.EqualsIC(connection.GetProperty("oauthgranttype"), "CLIENT") || Utilities.EqualsIC(connection.GetProperty(ODConstants.AuthMode), "azureServicePrincipal")) {
        string clientId = connection.GetProperty("oauthclientid");

        combinedEndpoint = Utilities.IsNullOrEmpty(clientId) ? "drive" : connection.GetProperty("OAuthClientId") + "/drive";
      } else {
        combinedEndpoint = "me/drive";
      }

      return combinedEndpoint;
    }

    public new string GetDescription() { return null; }
    #endregion

    private Dictionary<string, string> nameMappings = new Dictionary<string, string>();
    private Props schemaMappings = new Props();
    private Props schemaColumns = null;
    private bool isFirstResponse = true;
    private bool isListWorkbooks = false;
    private bool shouldGetSharedWithMe = false;
    private bool usedWorkbookNameForSheets = false;
    private bool isReceivingExpand = false;
    /// <summary>
    /// Counts how many suffixed copies of each listed name exist, for the renaming in
    /// OnReceiveTabularData.
    /// </summary>
    private Dictionary<string, int> collectionCounts = new Dictionary<string, int>();
    private bool personalDriveRetrieve = false;
    private bool isSiteDriveMode = false;
	}

	/// <summary>
	/// Cache entry holding the personal drive id and whether it was marked unique through
	/// isUsePersonalDrive. Release has nothing to free.
	/// </summary>
	sealed class ODPersonalDriveInfo : ICacheEntry {
    private string name;

    private bool unique;

    internal ODPersonalDriveInfo(string n, bool u) {
			name = n;
			unique = u;
		}

    public string GetName() {
      return name;
    }

    public bool IsUnique() {
      return unique;
    }

    public void Release() {
    }
  }
}
