/*
 * Registers a set of Exchange commands and implements three of them: a select, a connection test
 * and an item update. The select turns a query into a get-item, find-item or find-folder request
 * and pages through the results. The static registry sets connection settings, registers a
 * metadata provider and maps upper-case command names to operation types. Each command's Execute
 * reads the connection and query records from the language service, loads column metadata through
 * QueryOperation and fills request fields such as url and fieldname#. It then runs a lower-level
 * operation with itself as the result handler. For the select, HandleRow collects reshaped rows,
 * and ProcessPage then emits them and stores the paging state in rows@next for the next call.
 */
namespace App.Naming
{
    using System.Data.SqlClient;

    using Microsoft.VisualBasic;
    using System.Windows.Forms;
using System;
using System.Windows;

  /// <summary>
  /// Holds process-wide static state, so every command sees the same maps and settings; the static
  /// constructor runs once before first use of the class.
  /// </summary>
  internal class ExchangeRegistry
  {
    public static bool isLoaded = false;
    public static bool isConnected = false;
    public static string[] pendingNames = new string[0];
    public static string[] selectedNames = null;

    //----------------------------------------------------------------------------
    /// <summary>
    /// List of supported commands that can be created by passing their
    /// name into CreateCommand.
    /// </summary>
    public static TypeMap<string, System.Type> OperationTypes = new TypeMap<string, System.Type>();
    /// <summary>
    /// Starts as null and is never assigned in the static constructor, so any reader must handle
    /// the null case.
    /// </summary>
    public static TypeMap<string, System.Type> fallbackTypes = null;
    public static ConnectionSettings ConnectionSettings = new ConnectionSettings();
    /// <summary>
    /// Register the providers.
    /// </summary>
    static ExchangeRegistry() {
        // The three settings lines run before any provider or command is registered, so the
        // settings are in place by the time the registrations below run.
        ConnectionSettings.M( "UseOAuth=*" );
        ConnectionSettings.M( "XAuthProperties=User,Password" );
        ConnectionSettings.M( "HasEmbeddedOAuthToken=True" );
        ProviderRegistry.M( new ExchangeMetadataProvider() );
        // Maps six fully qualified command names to their operation types; lookups by name depend
        // on these exact upper-case strings.
        ExchangeRegistry.OperationTypes.b( "MELMETRO.EXCHANGEADOOPS.SELECT",typeof(SelectEntities));
        ExchangeRegistry.OperationTypes.b( "MELMETRO.EXCHANGEADOOPS.ADD",typeof(AddItemOperation));
        ExchangeRegistry.OperationTypes.b( "MELMETRO.EXCHANGEADOOPS.UPDATE",typeof(UpdateItem));
        ExchangeRegistry.OperationTypes.b( "MELMETRO.EXCHANGEADOOPS.DELETE",typeof(DeleteItemOperation));
        ExchangeRegistry.OperationTypes.b( "MELMETRO.EXCHANGEADOOPS.EXECUTEOPERATION",typeof(ExecuteOperation));
        ExchangeRegistry.OperationTypes.b( "MELMETRO.EXCHANGEADOOPS.TESTCONNECTION",typeof(TestConnection));
    }

  }


  #region ewsSelect
  /// <summary>
  /// Entry point for the EXCHANGESelect Command.
  /// </summary>
  internal class SelectEntities:OperationBase,IOperation,IResultHandler
  {
    private DataRecord connection;
    private IOperationContext context;

    /// <summary>
    /// Used as a search string, not a list: AddRequiredColumns tests whether the lower-cased table
    /// name occurs inside it, so "Calendar" matches.
    /// </summary>
    private static string recurringTables = "calendar";
    /// <summary>
    /// These four arrays are parallel: entry p of derivedColumns is computed from entry p of
    /// sourceColumns, and it takes derivedValues[p] when the source holds sourceValues[p]. With one
    /// entry each, IsRecurring becomes "true" for a RecurringMaster item.
    /// </summary>
    private static string[] derivedColumns = new string[] { "IsRecurring" };
    private static string[] derivedValues = new string[] { "true" };
    private static string[] sourceColumns = new string[] { "CalendarItemType" };
    private static string[] sourceValues = new string[] { "RecurringMaster" };
    /// <summary>
    /// Comma-separated lists that are expanded into one request field per entry and also searched
    /// in lower case by HandleRow. Their order fixes the order of the expanded fields.
    /// </summary>
    private static string recurrenceTypes = "RelativeYearlyRecurrence,AbsoluteYearlyRecurrence,RelativeMonthlyRecurrence,AbsoluteMonthlyRecurrence,WeeklyRecurrence,DailyRecurrence,DailyRegeneration,WeeklyRegeneration,MonthlyRegeneration,YearlyRegeneration";
    private static string recurrenceDurations = "NoEndRecurrence,EndDateRecurrence,NumberedRecurrence";
    /// <summary>
    /// Internal operation names; the chosen name decides which columns are requested and which
    /// request class Execute runs.
    /// </summary>
    private static string getItemOperation = "ewsGetItem";
    private static string findItemOperation = "ewsFindItem";
    private static string findFolderOperation = "ewsFindFolder";

    /// <summary>
    /// Paging counters that persist across ProcessPage. offset counts the rows emitted so far and
    /// limit caps them; a limit of 0 or less means no cap.
    /// </summary>
    private int offset = 0;
    private int limit = 0;

    /// <summary>
    /// Executes the Command based on the given state.
    /// </summary>
    /// <param name="a">State for the current operation.</param>
    public void Execute(IOperationContext a){
      this.context = a;
      this.S(this.context);
      DataRecord[] selectedColumns;
      LanguageService module = (LanguageService)a.tv("language.service");
      this.connection = module.tJ("_connection");
      DataRecord query = module.tJ("_query");

        string tableName = query.tz("table");
        string filter = query.tz("EXCHANGE_Filter");
        string order = query.tz("EXCHANGE_Order");
        // For calendar tables, the source column is added to the select list whenever a derived
        // column is requested, so that ResolveDerivedValue has data to work from.
        string selectColumns = this.AddRequiredColumns(query.tz("SelectColumns"), query.tz("Table"));
        string itemId = "";
        string parentFolderId = "";
        // A missing or unreadable limit becomes -1, which the checks below treat as no limit.
        this.limit = StringHelper.T(query.tz("limit"), -1);
        string operationName = "";

        if (!StringHelper.ed(this.context.tU("operationname")))
        {
            operationName = this.context.tU("operationName");
        }
        else
        {
            // Picks a single-item get when the filter names item:ItemId with no And/Or, when
            // exactly one row is asked for at offset 0, or when the ItemId input lists several ids
            // separated by commas. Anything else becomes a find.
            operationName = (filter.IndexOf("item:ItemId") > -1 && filter.IndexOf("<And>") < 0 && filter.IndexOf("<Or>") < 0)
                || (this.offset == 0 && this.limit == 1)
                || (!StringHelper.ed(this.context.tU("ItemId")) && this.context.tU("ItemId").IndexOf(",") > -1) ? getItemOperation : findItemOperation; 
        }

        // parentfoldername is sent as empty for every operation except a folder find.
        if (!operationName.Equals(findFolderOperation))
        {
            V.Gq("parentfoldername", "");
        }

        parentFolderId = query.tz("EXCHANGE_ParentFolderId");
        V.Gq("parentfolderid", parentFolderId);
        int nextPage = 0;
        int pageSize = -1;
        bool hasMore = false;

        // Column metadata for the table is fetched through QueryOperation, using the table name
        // and the same connection object.
        DataRecord c = this.context.tR();
        c.Gq("query:table", tableName);
        c.Gq("connectionobject", this.connection.tz("connectionobject"));

        selectedColumns = this.context.Gt(new QueryOperation(), c);

        if (operationName.Equals(getItemOperation)) {
            // An explicit ItemId input takes precedence; otherwise N derives the id from the table
            // and filter.
            itemId = StringHelper.ed(this.context.tU("ItemId")) ? N(tableName, filter) : this.context.tU("ItemId");
        }

        // Every metadata column that is both selected and valid for the chosen operation adds one
        // or more field entries under the fieldname#, fieldotherxpath#, fielduri# and fieldindex#
        // keys.
        foreach ( DataRecord column in selectedColumns ) {
            string columnName = column.tz( "columnname" );
            string item = StringHelper.li( column.tz( "other:xPath" ) , "" );
            string fieldUri = StringHelper.li( column.tz( "other:fielduri" ) , "" );
            string fieldIndex = StringHelper.li( column.tz( "other:fieldindex" ) , "" );
            string operation = StringHelper.li( column.tz( "other:operation" ) , "" );
            string linkedFolders = StringHelper.li(column.tz("other:fieldfolders"), "");

            // With no xPath in the metadata, the path defaults to OperationBase.e of the table
            // plus "/" plus the column name.
            item = StringHelper.ed( item ) ? OperationBase.e(tableName) + "/" + columnName : item;
            // A column is considered when the select list is "*" or when its lower-cased name
            // appears in the lower-cased, comma-split list.
            if ( selectColumns.Equals("*") || OperationBase.P(StringHelper.K(selectColumns.ToLower(), true, ','), columnName.ToLower()) > -1 )
            {
                // Simplified, a column is used if the operation is a get-item, or a find-item and
                // the column is marked ewsFindItem. For a folder find, it is used when the column
                // lists no folders, or when a parent folder id is given and that list contains it.
                if ( !(!operationName.Equals(getItemOperation) 
                    && !(operationName.Equals(findItemOperation) && operation.Equals(findItemOperation)))
                  || (operationName.Equals(findFolderOperation) && !(!StringHelper.ed(linkedFolders) && (StringHelper.ed(parentFolderId) || linkedFolders.IndexOf(parentFolderId) <= -1))) ) 
                {
                    // Stores lower-case name to original name so that ProcessPage can emit values
                    // under the column's declared spelling.
                    if ( !columnAliases.ContainsKey(columnName) )
                    {
                        columnAliases.V(columnName.ToLower(), columnName);
                    }
                    // A {rec_type} placeholder expands to one field per recurrence type, ten in
                    // all, for example ".../{rec_type}" becoming ".../WeeklyRecurrence". {rec_dur}
                    // expands in the same way to the three durations.
                    if ( item.IndexOf("{rec_type}") > -1 )
                    {
                        string[] typeArray = StringHelper.lP(recurrenceTypes, ",");
                        for (int i = 0; i < typeArray.Length; i ++ )
                        {
                            string recurrenceType = typeArray[i];
                            V.Gq("fieldname#", columnName);
                            V.Gq("fieldotherxpath#", item.Replace("{rec_type}", recurrenceType));
                            V.Gq("fielduri#", fieldUri);
                            V.Gq("fieldindex#", fieldIndex);
                        }
                    }
                    else if (item.IndexOf("{rec_dur}") > -1)
                    {
                        string[] durations = StringHelper.lP(recurrenceDurations, ",");
                        for (int j = 0; j < durations.Length; j ++ )
                        {
                            string recurrenceDuration = durations[j];
                            V.Gq("fieldname#", columnName);
                            V.Gq("fieldotherxpath#", item.Replace("{rec_dur}", recurrenceDuration));
                            V.Gq("fielduri#", fieldUri);
                            V.Gq("fieldindex#", fieldIndex);
                        }
                    }
                    else
                    {
                        V.Gq("fieldname#", columnName);
                        V.Gq("fieldotherxpath#", item);
                        V.Gq("fielduri#", fieldUri);
                        V.Gq("fieldindex#", fieldIndex);
                    }
                }
                else if ( !selectColumns.Equals("*") && operationName.Equals(findItemOperation) && !operation.Equals(findItemOperation) )
                {
                    // Only explicitly named columns raise this error; with "*", columns unsuited
                    // to a multi-item find are skipped silently.
                    throw ( new ExchangeException("ExchangeException" , "The column [" + columnName + "] is not valid for querying multiple items.") );
                } 
            }
        }
      
        if (!StringHelper.ed(filter))
        {
            V.Gq("filter", filter);
        }
        if (!StringHelper.ed(order))
        {
            V.Gq("sortorder", order);
        }
        // limit is sent only when positive, so the -1 default sends no limit at all.
        if (this.limit > 0)
        {
            V.Gq("limit", this.limit.ToString());
        }
        if (!StringHelper.ed(selectColumns))
        {
            V.Gq("select", selectColumns);
        }
        V.Gq("url", this.context.tU("server"));
        V.Gq("foldername", tableName.ToLower());
        
        // rows@next is the value ProcessPage wrote in the previous call, in the form
        // total|offset|includesLast.
        if (!StringHelper.ed(this.context.tU("rows@next")))
        {
            // Example: "50|10|false" gives nextPage 50, offset 10 and hasMore false. With a limit
            // of 100, the limit is lowered to 50.
            string[] nextParts = StringHelper.K(this.context.tU("rows@next"), false, '|');
            nextPage = StringHelper.T( nextParts[0], -1);
            if (nextPage > 0 && nextPage < this.limit)
            {
                this.limit = nextPage;
            }
            this.offset = StringHelper.T(nextParts[1], -1);
            // When the third part cannot be read, it defaults to true only for get-item, which
            // then makes no further request.
            hasMore = StringHelper.u(nextParts[2], operationName.Equals(getItemOperation));
            V.Gq("nextpage", this.offset.ToString());
        }
      
        // Example: pagesize 20, limit 50, offset 40 gives 60 > 50, so the page is cut to 10. With
        // offset 10 it stays at 20.
        if (!StringHelper.ed(this.connection.tz("pagesize")))
        {
            pageSize = StringHelper.ej( this.connection.tz( "pagesize" ) );
            if (this.limit > 0 && ((pageSize + this.offset) > this.limit))
            {
                pageSize = this.limit - this.offset;
            }
            else if (nextPage > 0 && ((this.offset + pageSize) > nextPage))
            {
                pageSize = nextPage - this.offset;
            }
            V.Gq("pagesize", pageSize.ToString());
        }

        // A page cut to nothing means no request is made. A finished range or a reached limit also
        // means no request.
        if (!hasMore && (this.limit <= 0 || this.offset < this.limit) && pageSize != 0)
        {
            // Rows from any previous request are cleared, so that ProcessPage sees only this
            // request's rows.
            this.g.Clear();
            // The itemId resolved earlier is sent only with a get-item request; unknown names
            // raise an error instead of silently sending nothing.
            if (operationName.Equals(getItemOperation))
            {
                V.Gq("ItemId", itemId);
                this.context.Jt(new GetItemOperation(), V, this);
            } else if (operationName.Equals(findItemOperation)) {
                this.context.Jt(new FindItems(), V, this);
            } else if (operationName.Equals(findFolderOperation)) {
                this.context.Jt(new FindFolders(), V, this);
            } else {
                throw (new ExchangeException("ExchangeException", "The operation [" + operationName + "] has not been mapped."));
            }
            // Runs after the request has returned its rows through HandleRow, and emits them.
            this.ProcessPage();
        }
    }
    


    private ColumnNameMap columnAliases = new ColumnNameMap();
    /// <summary>
    /// Example: select "Subject,IsRecurring" on table "Calendar" returns
    /// "Subject,IsRecurring,CalendarItemType". If CalendarItemType is already present, or
    /// IsRecurring is absent, the list comes back unchanged.
    /// </summary>
    private string AddRequiredColumns(string a, string c) {
      string d;
      string q;
      bool r = recurringTables.IndexOf(c.ToLower()) >= 0;
      if (!r) {
        q = a;
      } else {
        d = a;
        for (int p = 0; p < derivedColumns.Length; p++) {
          // r is false only when the derived column is present and its source column is missing,
          // which is the only case that appends the source.
          r = d.IndexOf(derivedColumns[p]) <= -1 || !(d.IndexOf(sourceColumns[p]) < 0);
          if (!r) {
            d = d + "," + sourceColumns[p];
          }
        }
        q = d;
      }
      return q;
    }

    /// <summary>
    /// Transforms the requested item value from the FindItem response.
    /// </summary>
    /// <param name="a">The name of the item value
    ///  in the context of a Calendar Recurring Master.</param>
    /// <param name="c">The index of the find value name.</param>
    /// <param name="d">The FindItem response record.</param>
    /// <returns>The updated item value.</returns>
    private string ResolveDerivedValue(string a,int c,ResultRow d,string e) {
      // The raw value passes through unless the source column of the same row satisfies
      // TextHelper.h against the expected source value, in which case the fixed derived value
      // replaces it.
      string p = e;
      string q = d.d(sourceColumns[c]);
      string r;
      bool s = !TextHelper.h(q, sourceValues[c]);
      if (!s) {
          p = derivedValues[c];
      }
      r = p;
      return r;
    }

    /// <summary>
    /// Performs a second request to populate CalendarItems and Folders.
    /// </summary>
    public void ProcessPage(){
      LanguageService a = (LanguageService)this.context.tv("language.service");
      DataRecord c = a.tJ( "_connection" );
      bool d = false;
      string p = "";
      string q = "";
      string r = "";
      // Stops early once offset reaches a positive limit, so rows beyond the cap are never
      // emitted.
      for ( int k = 0; k < this.g.X() && !d; k++ )
      {
          ResultRow row = ( ResultRow )this.g.V( k );
          // A row carrying TotalItemsInView holds paging data rather than an item; its values are
          // kept for rows@next and nothing is emitted for it.
          if ( !StringHelper.ed( row.d( "TotalItemsInView" ) ) )
          {
            p = row.d( "IndexedPagingOffset" );
            q = row.d( "TotalItemsInView" );
            r = row.d( "IncludesLastItemInRange" );
          }
          else
          {
            // Each ews:* name is passed through TextHelper.e(..., 4) and then looked up in the
            // lower-cased alias map; fields that were not requested are skipped.
            ResultList columns = row.f( "ews:*" );
            for ( int j = 0; j < columns.X() ; j ++ )
            {
                string columnName = (string)columns.g( j );
                columnName = TextHelper.e( columnName, 4 );
                if ( this.columnAliases.ContainsKey( columnName.ToLower() ) )
                {
                    string alias = (string)this.columnAliases.K( columnName.ToLower() );
                    string value = "";
                    // A field with several values is emitted once per value under the alias plus
                    // "#"; a single value goes through the derived-column check first.
                    if ( row.X( columnName ) > 1 ) {
                        ResultList values = row.f( columnName );
                        foreach (Object o in values ) {
                            context.GG( StringHelper.ea(alias + "#"), o.ToString());
                        }
                    } else {
                        int index = OperationBase.P( derivedColumns, alias );
                        if ( index > -1 ) {
                            value = this.ResolveDerivedValue( alias, index, row, row.d( columnName ) );
                        } else {
                            value = row.d( columnName );
                        }
                        context.GG( StringHelper.ea( alias ), value );
                    }
                    
                }
            }
            if (!d) {
              // Each item row records total|offset|includesLast from the latest paging row, so the
              // next Execute can resume paging from it.
              context.GG("rows@next", q + "|" + p + "|" + r);
            }
            this.context.tG();
            // offset counts emitted rows, so with a limit of 5 the loop ends after the fifth item.
            this.offset++;
            d = this.limit > 0 ? this.offset == this.limit : false;
          }
      }
    }
    /// <summary>
    /// Returns the embedded command information.
    /// </summary>
    /// <returns>String containing the embedded command information.</returns>
    public string GetDescription(){
      // Builds the command's description as rsb:info markup naming its inputs and outputs.
      InfoBuilder a = new InfoBuilder();
      a.OI("<rsb:info                     desc='Searches for an entity in Exchange given an entity name.'>");
      a.OI("<input name='*'               desc='Inputs may vary for various operations.' />");
      a.OI("<output name='id'             desc='Id of the returned entity.' />");
      a.OI("<output name='*'              desc='Entities may be returned with many values.' />");
      a.OI("</rsb:info>");
      string c = a.ToString();
      return c;
    }

    /// <summary>
    /// Event handler that is fired when a new event is available.
    /// </summary>
    /// <param name="a">Current row representation.</param>
    public void HandleRow(DataRecord a){
      ResultRow c = ( ( RecordAdapter )( object )a ).T();
      ResultList d;
      string p,q;
      int r,s;
      string t;
      // Folder rows with no ews:* values are dropped without being collected.
      bool u = a.tz("TableName").Equals("folders")
        && !(c.f("ews:*").X() > 0);
      if(!u){
        // Only exactly two recurrence_*recurrence names are handled; they are taken as one type
        // and one duration in either order.
        d = c.f( "recurrence_*recurrence" );
        u = !( d.X() == 2 );
        if ( !u )
        {
          p = d.V( 0 ).ToString().Replace( "recurrence_" , "" );
          q = d.V( 1 ).ToString().Replace( "recurrence_" , "" );
          // Both names are looked up in the lower-cased lists. Recurrence_Type and
          // Recurrence_Duration are then built with TextHelper.e from the mixed-case list, using
          // the match position and the name's length.
          u = recurrenceTypes.ToLower().IndexOf(p) > -1 && recurrenceDurations.ToLower().IndexOf( q ) > -1;
          if (u)
          {
            r = recurrenceTypes.ToLower().IndexOf(p);
            s = recurrenceDurations.ToLower().IndexOf(q);
            c.GF( "ews:Recurrence_Type" , TextHelper.e( recurrenceTypes , r , r+p.Length ) );
            c.GF( "ews:Recurrence_Duration" , TextHelper.e( recurrenceDurations , s , s+q.Length ) );
          } else {
            // Same lookup with the two names swapped; if neither order matches, no recurrence
            // fields are added.
            u = recurrenceTypes.ToLower().IndexOf(q) > -1 && recurrenceDurations.ToLower().IndexOf(p) > -1;
            if (u)
            {
              r = recurrenceTypes.ToLower().IndexOf(q);
              s = recurrenceDurations.ToLower().IndexOf(p);
              c.GF( "ews:Recurrence_Type" , TextHelper.e( recurrenceTypes , r , r+q.Length ) );
              c.GF( "ews:Recurrence_Duration" , TextHelper.e( recurrenceDurations , s , s+p.Length ) );
            }
          }
        }
        // A non-empty parentfoldername is copied to ews:ParentFolderName so that it reaches the
        // output through the ews:* scan in ProcessPage.
        t = c.d("parentfoldername");
        u = StringHelper.ed(t);
        if(!u)
        {
          c.GF( "ews:ParentFolderName" , t );
        }
        // Rows are only collected here; ProcessPage emits them after the request returns.
        g.Add( c );
      }
    }
  }
  #endregion

  #region ewsTestConnection
  /// <summary>
  /// Entry point for the EXCHANGETestConnection Command.
  /// </summary>
  internal class TestConnection:OperationBase,IOperation,IResultHandler
  {
    private DataRecord connection;
    private IOperationContext context;

    /// <summary>
    /// Executes the Command based on the given state.
    /// </summary>
    /// <param name="a">State for the current operation.</param>
    public void Execute(IOperationContext a){
      this.context = a;
      this.S(a);
      LanguageService module = (LanguageService)a.tv("language.service");
      this.connection = module.tJ( "_connection" );
      DataRecord requestState = module.tJ( "_query" );

      // The check is a fixed find of at most one item from the inbox with all columns.
      String folderName = "inbox";
      int limit = 1;
      String select = "*";

      // Map the properties to the operation request
      this.V.Gq("url", a.tU("server"));
      this.V.Gq("limit", Convert.ToString(limit));
      this.V.Gq("foldername", folderName );
      this.V.Gq( "select",select);

      // The result handler ignores rows, so the call matters only for whether the request
      // completes or throws.
      this.g.Clear();
      a.Jt( new FindItems() , V , this );
      
    }
    /// <summary>
    /// Returns the embedded command information.
    /// </summary>
    /// <returns>String containing the embedded command information.</returns>
    public string GetDescription(){
      string a = "";
      return a;
    }

    /// <summary>
    /// Event handler that is fired when a new event is available.
    /// </summary>
    /// <param name="row">Current row representation.</param>
    public void HandleResult( DataRecord row ) {
    }
  }
  #endregion

  #region ewsUpdate
  /// <summary>
  /// Entry point for the EXCHANGEUpdate Command.
  /// </summary>
  internal class UpdateItem:OperationBase,IOperation,IResultHandler
  {
    private DataRecord connection;

    private IOperationContext context;

    /// <summary>
    /// Executes the Command based on the given state.
    /// </summary>
    /// <param name="a">State for the current operation.</param>
    public void Execute(IOperationContext a){
      this.context = a;
      this.S(this.context);
      DataRecord[] selectedColumns;
      LanguageService module = (LanguageService)a.tv("language.service");
      this.connection = module.tJ( "_connection" );
      DataRecord query = module.tJ( "_query" );
      string tableName = query.tz("table");
      DataRecord c = this.context.tR();
      c.Gq("query:table", tableName);
      c.Gq("connectionobject", this.connection.tz("connectionobject"));

      selectedColumns = this.context.Gt(new QueryOperation(), c);

      V.Gq("url", this.context.tU("server"));
      V.Gq("foldername", tableName.ToLower());
      V.Gq("itemid", this.context.tU("ItemId"));
      string itemChangeKey = query.tz("EXCHANGE_ItemChangeKey");
      // When no change key is supplied, o looks one up from the table and the ItemId.
      if ( StringHelper.ed( itemChangeKey ) )
      {
        itemChangeKey = this.o(tableName , this.context.tU( "ItemId" ));
      }
      V.Gq( "itemchangekey" , itemChangeKey );
      string str3 = query.tz("EXCHANGE_Update");
      bool e = !StringHelper.ed(str3);
      if(!e){
        throw (new ExchangeException("ExchangeError","You must specify column(s) to update"));
      }
        // EXCHANGE_Update is "names|values", each part comma-separated and matched by position.
        // For example, "Subject,Importance|Hi,High" sets Subject to Hi and Importance to High.
        string[] cols = StringHelper.C(StringHelper.C(str3, false, "|")[0], false, ",");
        string[] colsValues = StringHelper.C(StringHelper.C(str3, false, "|")[1], false, ",");
        foreach (DataRecord j in selectedColumns)
        {
            // Only names found in the table's column metadata are sent; any other listed names are
            // ignored.
            int index = OperationBase.P(cols, j.tz("columnname").ToString());
            if (index > -1)
            {
              String colBase = j.tz("other:XPath");
              // The xPath falls back to OperationBase.e of the table plus "/" plus the name, the
              // same default the select uses.
              colBase = StringHelper.ed(colBase) ? OperationBase.e(tableName) + "/" + cols[index] : colBase;
              V.Gq("fieldotherxpath#", colBase);
              V.Gq("fieldotherindex#", StringHelper.li( j.tz("other:FieldIndex"), ""));
              V.Gq("fieldotheruri#", j.tz("other:FieldURI"));
              V.Gq("fieldname#", cols[index]);
              V.Gq("fieldvalue#", colsValues[index]);
            }
        }
        this.g.Clear();
        // The update is sent through ReadItemOperation, with this object receiving the response in
        // HandleResult.
        this.context.Jt( new ReadItemOperation() , V , this );
    }

    /// <summary>
    /// Returns the embedded command information.
    /// </summary>
    /// <returns>String containing the embedded command information.</returns>
    public string GetDescription(){
      InfoBuilder a = new InfoBuilder();
      a.OI("<rsb:info                     desc='Updates an entity in Exchange.'>");
      a.OI("<input name='*'               desc='Inputs may vary for various operations.' />");
      a.OI("<output name='*'              desc='Entities may be returned with many values.' />");
      a.OI("</rsb:info>");
      string c = a.ToString();
      return c;
    }

    /// <summary>
    /// Event handler that is fired when a new event is available.
    /// </summary>
    /// <param name="a">Current row representation.</param>
    public void HandleResult(DataRecord a){
      // Only non-empty response fields are copied, so absent values never overwrite outputs with
      // blanks.
      if ( !StringHelper.ed( a.tz( "ResponseCode" ) ) )
      {
        context.GG( "ResponseCode" , a.tz( "ResponseCode" ) );
      }
      if ( !StringHelper.ed( a.tz( "MessageText" ) ) )
      {
        context.GG( "MessageText" , a.tz( "MessageText" ) );
      }
      if ( !StringHelper.ed( a.tz( "ItemId" ) ) )
      {
        context.GG( "ItemId" , a.tz( "ItemId" ) );
      }
      if ( !StringHelper.ed( a.tz( "ChangeKey" ) ) )
      {
        context.GG( "ChangeKey" , a.tz( "ChangeKey" ) );
      }
      // tG is called once per response record, after all four fields have been copied.
      context.tG();
    }

  }
#endregion
}
