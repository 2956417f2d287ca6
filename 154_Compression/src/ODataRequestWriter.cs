/*
 * Builds OData insert, update and link requests for a driver and renders entity payloads as JSON
 * or Atom. ConfigureRequest must run first: it stores the request context, its parameter table and
 * the connection, then copies connection settings into the instance flags and formats that every
 * later member reads. ExecuteInsert resolves table metadata, passes each property and the
 * navigation link text to Parameters, runs the request through ExecuteAndReturn and feeds the
 * first result back into the context. Key predicates such as Orders(5) or Orders(A=1,B='x') are
 * built from key metadata, a response entry or a key expression node, and alternate key groups
 * stand in when key values are missing. Navigation values become @odata.bind lists or Atom link
 * elements, either as references or as inline entries rendered by the JSON and Atom writers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
namespace Compression {
  internal class ODataRequestWriter {
    public static readonly int DefaultVersionMajor = 3;
    /// <summary>
    /// Default date, date-time and offset patterns. ConfigureRequest replaces them from the
    /// connection's DateTimeFormat, DateFormat and DateTimeOffsetFormat settings, and the key
    /// builders pass all three, together with TimeZone, to ODataFormatter.FormatLiteralWithOptions.
    /// </summary>
    private string dateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
    private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
    private string dateFormat = "yyyy-MM-dd";
    /// <summary>
    /// Prefixes tried in this order when response values are copied to bare column names. In
    /// ConvertDateColumns the first prefix whose prefixed key exists in the entry wins, so
    /// "d_results_" is checked before the shorter "d_".
    /// </summary>
    private static string[] resultPrefixes = new string[]{"d_results_","d_","content_properties_","properties_"};
    /// <summary>
    /// Created from the session on the first WriteBatchResults call and reused afterwards, so the
    /// column list given to Batch.c comes only from that first call.
    /// </summary>
    protected internal BatchWriter Batch;
    /// <summary>
    /// Context, Parameters and Connection stay null until ConfigureRequest assigns them. Nearly
    /// every other instance member reads them, so calling those members before configuration fails
    /// with a NullReferenceException.
    /// </summary>
    protected internal IRequestContext Context = null;
    protected internal BatchResponse Parameters = null;
    protected internal string ServiceUrl = "";
    protected internal bool ForceRefresh = false;
    /// <summary>
    /// When set, links and keys are written as entity ids or URLs, not as bind text.
    /// BuildBindValues throws while this is set, and ExecuteInsert builds an id from the response
    /// when the response carries none.
    /// </summary>
    protected internal bool UseIdUrl = false;
    protected internal bool UseStrictMode = false;
    protected internal bool UseETags = true;
    protected internal bool IncludeReferenceColumn = false;
    /// <summary>
    /// The property name that WriteEntityPayload and FilterEntities handle specially when
    /// IncludeReferenceColumn is set: inline entries are kept only when their value in this column
    /// matches the parent's value.
    /// </summary>
    protected internal string ParentReferenceColumn = "ParentReference";
    protected internal bool ExcludeRootType = false;
    protected internal DriverConnection Connection = null;
    /// <summary>
    /// Checked first by DetectODataVersion. A non-empty value here overrides every connection or
    /// detected version.
    /// </summary>
    protected internal string ODataVersionSetting = "";
    /// <summary>
    /// Overrides both the table's other:ContentType and the connection's DataFormat in
    /// ResolveDataFormat, ApplyContentFormat and GetContentType.
    /// </summary>
    protected internal string ContentFormat = "";
    protected internal string TimeZone = null;
    protected internal bool IncludeSelect = true;
    protected internal bool IsTransactional = false;
    protected internal bool BindOnNavigations = false;
    protected internal bool OnlyBindOnNavigations = false;
    /// <summary>
    /// In test mode BuildKeySegment sorts named key parts by ordinal string order, so the predicate
    /// text does not depend on the order the key table enumerates. ConfigureRequest turns this on
    /// when an HTTPTestFile setting is present.
    /// </summary>
    protected internal bool IsTestMode = false;
    protected internal bool SupportsBinds = true;
    protected internal bool UseCsrfToken = false;
    protected internal bool EnableAtomicBatch = true;
    protected internal bool EnableUuidDataType = false;
    protected internal ByteEncoder Encoder = new ByteEncoder();
    /// <summary>
    /// Read by ShouldIncludeKey: an empty-string key value is kept in the predicate only while this
    /// is true.
    /// </summary>
    protected internal bool AllowEmptyKeyUpdate = false;
    private string timeFormat = "HH:mm:ss";
    /// <summary>
    /// Set by ExecuteInsert when UsesLegacyAuth holds. When true, WriteEntityLinks also writes
    /// query properties that have no matching column metadata.
    /// </summary>
    protected internal bool UseSingletonSchema = false;
    protected internal bool SupportsGetOnPrimaryKey = true;
    /// <summary>
    /// Collects the entities that bind through one navigation property. WriteEntityPayload keys
    /// these groups by navigation name, so repeated navigations add to the same Members list, and
    /// WriteNavigationGroups later renders each group as one link block.
    /// </summary>
    private sealed class NavigationGroup {
      public string Name = "";
      public string Navigation = "";
      public bool IsCollection = false;
      public RowList<EdmPropertyInfo> Members = new RowList<EdmPropertyInfo>();
      public NavigationGroup(string name, string navigation, bool isCollection) : base() {
        this.Name = name;
        this.Navigation = navigation;
        IsCollection = isCollection;
      }
      
    }
    
    /// <summary>
    /// Scratch buffers kept across calls: valueBuilder and readBuffer serve GetKeyValue, and
    /// encodeBuilder serves EncodeString. Each call reuses the same instance instead of allocating
    /// a new one.
    /// </summary>
    private DecimalBuilder valueBuilder = new DecimalBuilder();
    private byte[] readBuffer = new byte[1023];
    private DecimalBuilder encodeBuilder = new DecimalBuilder();
    /// <summary>
    /// Must run before the other instance members. It stores the context, its parameter table and
    /// the connection, applies connection properties and error XPath tables to Parameters, and then
    /// reads format, time zone, binding, ETag, CSRF and version-related settings into fields.
    /// Finally, for inserts with BindOnNavigations, it adds bind entries for single-valued
    /// navigation columns.
    /// </summary>
    protected internal virtual void ConfigureRequest(IRequestContext context) {
      Context = context;
      Parameters = context.MF();
      Connection = (DriverConnection)(context.xL("connection"));
      ConnectionStringBuilder.PopulateConnectionProperties(context,Parameters,Connection);
      StringUtil.Ve(Parameters,ErrorXPathTables.errorMessageXPaths,ErrorXPathTables.errorCodeXPaths);
      StringUtil.dg(context.MK(),Parameters,false);
      // Test mode can only be switched on here, never off, so a value of true set before
      // configuration survives.
      if (!IsTestMode && !StringUtil.Ts(Connection.FI("HTTPTestFile"))) {
        IsTestMode = true;
      }
      if (!StringUtil.Ts(Connection.FI("DateTimeFormat"))) {
        this.SetDateTimeFormat(Connection.FI("DateTimeFormat"));
      }
      if (!StringUtil.Ts(Connection.FI("DateFormat"))) {
        this.SetDateFormat(Connection.FI("DateFormat"));
      }
      if (!StringUtil.Ts(Connection.FI("DateTimeOffsetFormat"))) {
        this.SetDateTimeOffsetFormat(Connection.FI("DateTimeOffsetFormat"));
      }
      if (!StringUtil.Ts(Connection.FI("ServerTimeZone"))) {
        SetTimeZone(Connection.FI("ServerTimeZone"));
      }
      // These two flags are read from the connection only while false, so a true value assigned by
      // the caller is kept. SupportsBinds and AllowEmptyKeyUpdate below instead use their current
      // value as the default, which lets the connection turn them either way.
      if (!BindOnNavigations) {
        BindOnNavigations = Connection.VO("BindOnNavigations",false);
      }
      if (!OnlyBindOnNavigations) {
        OnlyBindOnNavigations = Connection.VO("OnlyBindOnNavigations",false);
      }
      SupportsBinds = Connection.VO("SupportsBinds",SupportsBinds);
      AllowEmptyKeyUpdate = Connection.VO("AllowEmptyKeyUpdate",AllowEmptyKeyUpdate);
      // The current formats are passed to Parameters again here, so Parameters receives the
      // default patterns even when no connection format was set. The setters above have already
      // passed any overridden ones.
      Parameters.pL("datetimeoffsetformat",dateTimeOffsetFormat);
      Parameters.pL("datetimeformat",dateTimeFormat);
      Parameters.pL("dateformat",dateFormat);
      // The service URL is derived only when no ServiceUrl was preset. A Url ending in $metadata
      // or $metadata/ is cut at the position where $metadata starts, keeping the trailing slash
      // before it. Any other URL gets a trailing slash when its last "/" is not its final
      // character, so "…/svc" becomes "…/svc/" and "…/svc/" stays unchanged.
      if (StringUtil.Ts(ServiceUrl)) {
        ServiceUrl = Connection.FI("Url");
        if (ServiceUrl != null && (ServiceUrl.EndsWith("$metadata") || ServiceUrl.EndsWith("$metadata/"))) {
          string url = ServiceUrl;
          ServiceUrl = StringHelper2.G(url,0,url.IndexOf("$metadata"));
        }
        else if (ServiceUrl != null && ServiceUrl.LastIndexOf("/") != ServiceUrl.Length-1) {
          ServiceUrl += "/";
        }
      }
      SupportsGetOnPrimaryKey = Connection.VO("SupportsGetOnPKFilter",true);
      UseIdUrl = Connection.VO("useidurl",UseIdUrl);
      UseETags = Connection.VO("useetags",UseETags);
      IncludeReferenceColumn = Connection.VO("IncludeReferenceColumn",IncludeReferenceColumn);
      // IncludeSelect is the inverse of the connection's ExcludeSelect setting, which defaults to
      // false, so select stays included unless excluded.
      IncludeSelect = !Connection.VO("ExcludeSelect",false);
      UseCsrfToken = Connection.VO("UseCSRFToken",UseCsrfToken);
      // Unlike the neighbouring settings, the atomic-batch flag is read from Parameters, not from
      // the connection, and defaults to true.
      this.EnableAtomicBatch = StringUtil.HL(Parameters.dI("EnableAtomicBatchOperations"),true);
      EnableUuidDataType = Connection.VO("EnableUUIDDataType",false);
      ExcludeRootType = Connection.VO("ExcludeControlInformationRootType",ExcludeRootType);
      QueryOperation query = (QueryOperation)(context.xL("query"));
      // A CSRF token is fetched up front only when UseCsrfToken is set and the query is an insert,
      // update, delete or select, or query.i() holds. ExecuteRequest and ExecuteAndReturn can
      // still refresh it later after a 403 reply.
      if (UseCsrfToken && query != null) {
        if (query.j()==OperationKind.Insert || query.j()==OperationKind.Update || query.j()==OperationKind.Delete || query.j()==OperationKind.Select || query.i()) {
          this.EnsureCsrfToken();
        }
      }
      if (query != null && query.j()==OperationKind.Insert) {
        ColumnFilter columns = UriFormatter.j(context,Connection.IZ(),ResolveSchemaName(Connection,Parameters,query.P().nR()),query.P().k());
        ExpressionEnumerator<EntityProperty> properties = query.P().nU().e();
        try {
          while (properties.MoveNext()) {
            EntityProperty property = properties.get_Current();
            try {
              ColumnInfo column = columns.h(property.i());
              string value = property.nx()?null:UriFormatter.Vt(query.P().nU(),property.i());
              if (BindOnNavigations && (StringUtil.Ts(value) || StringUtil.HV(value,"null")) && !StringUtil.Ts(column.WY("other:navproperty")) && !StringUtil.HL(column.WY("other:iscollection"),false)) {
                Parameters.pL("propertyname#",column.WY("other:navproperty")+"@odata.bind");
                Parameters.pL("propertyvalue#",value==null?"null":value);
                Parameters.pL("propertyisnull#",""+(value==null));
                Parameters.pL("propertytype#",column.WY("other:internaldatatype"));
              }
            }
            
            catch (Exception ) {
              // Errors from a property's column lookup or value are ignored only when
              // UsesLegacyAuth is true. In every other case they propagate out of
              // ConfigureRequest.
              if (!UsesLegacyAuth()) {
                throw;
              }
            }
          }
        }
        
        finally {
          if (properties != null) {
            ((IDisposable)properties).Dispose();
          }
        }
      }
    }
    
    public string GetDateTimeFormat() {
      return dateTimeFormat;
    }
    
    public string GetDateFormat() {
      return dateFormat;
    }
    
    public string GetTimeFormat() {
      return timeFormat;
    }
    
    public string GetDateTimeOffsetFormat() {
      return dateTimeOffsetFormat;
    }
    
    /// <summary>
    /// Each setter updates both the field and the matching key in Parameters so the two stay in
    /// step. They dereference Parameters, so they need ConfigureRequest to have run first.
    /// </summary>
    public void SetDateTimeOffsetFormat(string format) {
      dateTimeOffsetFormat = format;
      Parameters.pL("datetimeoffsetformat",format);
    }
    
    public void SetDateTimeFormat(string format) {
      dateTimeFormat = format;
      Parameters.pL("datetimeformat",format);
    }
    
    public void SetDateFormat(string format) {
      dateFormat = format;
      Parameters.pL("dateformat",format);
    }
    
    /// <summary>
    /// The zone is stored for key formatting and ConvertToServerTime, and it is passed to
    /// Parameters under convertToTimezone.
    /// </summary>
    public void SetTimeZone(string timeZone) {
      TimeZone = timeZone;
      Parameters.pL("convertToTimezone",timeZone);
    }
    
    /// <summary>
    /// Appends item to a comma-separated builder, with a comma placed first when builder.j() is
    /// positive. When seen is given, an item already in it is skipped and new items are recorded,
    /// so adding "a", "b", "a" yields the two items a and b. When seen is null, duplicates are
    /// appended every time.
    /// </summary>
    public static void AppendUniqueItem(string item, DecimalBuilder builder, RowList<string> seen) {
      if (!(seen!=null && seen.Contains(item))) {
        if (seen!=null) {
          seen.Add(item);
        }
        
        if (builder.j()>0) {
          builder.dt(",");
        }
        
        builder.dt(item);
      }
    }
    
    /// <summary>
    /// A null version from GetODataVersion is passed to Parameters as an empty string.
    /// </summary>
    protected internal void SetODataVersionHeader(BatchResponse parameters) {
      parameters.pL("odataversion",GetODataVersion() ?? "");
    }
    
    /// <summary>
    /// Precedence: ContentFormat first, then the connection's DataFormat unless it is AUTO or
    /// empty, then the table's other:ContentType. The result can be null or empty when none of them
    /// is set.
    /// </summary>
    protected internal string ResolveDataFormat(ODataRequest table, ServiceContext config) {
      string format = null;
      if (!StringUtil.Ts(ContentFormat)) {
        format = ContentFormat;
      }
      
      else if (!(StringUtil.Ts(config.FI("DataFormat")) || StringUtil.HV(config.FI("DataFormat"),"AUTO"))) {
        format = config.FI("DataFormat");
      }
      
      else {
        format = table.WY("other:ContentType");
      }
      
      return format;
    }
    
    /// <summary>
    /// Same order as ResolveDataFormat but without the connection step. When neither ContentFormat
    /// nor the table's content type is set, nothing is passed to Parameters and any earlier format
    /// value is left as it was.
    /// </summary>
    protected internal void ApplyContentFormat(BatchResponse parameters, ODataRequest table) {
      if (!StringUtil.Ts(ContentFormat)) {
        parameters.pL("format",ContentFormat);
      }
      
      else if (!StringUtil.Ts(table.WY("other:ContentType"))) {
        parameters.pL("format",table.WY("other:ContentType"));
      }
    }
    
    protected internal string GetODataVersion() {
      return DetectODataVersion(ODataVersionSetting,(ServiceContext)Connection);
    }
    
    /// <summary>
    /// Resolves the version text in this order: the explicit argument, the connection's
    /// ODataVersion unless it is AUTO, a version already detected from response headers, the
    /// version cached for the HTTPTestFile, the version cached for the Url, and finally the first
    /// table or view whose metadata carries other:odataversion. Because these are else-if branches,
    /// a test file with no cached version stops the search and keeps the default "3.0" without
    /// looking at the Url.
    /// </summary>
    public static string DetectODataVersion(string version, ServiceContext config) {
      string result = "3.0";
      if (!StringUtil.Ts(version)) {
        result = version;
      }
      
      else if (!(StringUtil.Ts(config.FI("ODataVersion")) || config.FI("ODataVersion").ToUpper().Equals("AUTO"))) {
        result = config.FI("ODataVersion");
      }
      
      else if (!StringUtil.Ts(config.FI("_DetectedODataVersion"))) {
        result = config.FI("_DetectedODataVersion");
      }
      
      else if (!StringUtil.Ts(config.FI("HTTPTestFile"))) {
        if (!StringUtil.Ts(MetadataXmlHandler.GetCachedVersion(config.FI("HTTPTestFile")))) {
          result = MetadataXmlHandler.GetCachedVersion(config.FI("HTTPTestFile"));
        }
      }
      
      else if (!StringUtil.Ts(config.FI("Url"))) {
        if (!StringUtil.Ts(MetadataXmlHandler.GetCachedVersion(config.FI("Url")))) {
          result = MetadataXmlHandler.GetCachedVersion(config.FI("Url"));
        }
        
        else {
          // Fallback that scans table and view metadata. The first non-empty other:odataversion
          // ends the loop. A failure during the scan is logged at level 3 and the "3.0" default is
          // kept.
          try {
            TableFilter tables = new TableFilter();
            tables.i(config.Kb(null,null,null));
            tables.i(config.KW(null,null,null));
            for (int index = 0; index<tables.m(); index++) {
              string tableVersion = tables.Vt(index,"other:odataversion");
              if (!StringUtil.Ts(tableVersion)) {
                result = tableVersion;
                break;
              }
            }
          }
          
          catch (Exception ) {
            ((DriverConnection)config).qF(3,LogCategory.QI,"Unable to detect odata version from tables metadata.",new object[0]);
          }
        }
      }
      
      return result;
    }
    
    /// <summary>
    /// Wraps one property in a single-entry key table and builds its predicate from the supplied
    /// value, with no response entry involved.
    /// </summary>
    protected internal string BuildEntityUrl(EdmPropertyInfo property, string table, double version, string value) {
      LookupTable<string,EdmPropertyInfo> keys = new LookupTable<string,EdmPropertyInfo>();
      keys.T(property.name,property);
      return BuildKeyPredicate(keys,table,version,false,null,value);
    }
    
    /// <summary>
    /// When entry is given, the table is resolved with entry as the parameter source, otherwise
    /// with Parameters. Passing a null connection makes ResolveTableInfo take the connection from
    /// Context.
    /// </summary>
    protected internal string BuildKeyPredicate(LookupTable<string,EdmPropertyInfo> keys, string table, double version, bool fromResponse, BatchResponse entry, string value) {
      ODataRequest tableInfo = ResolveTableInfo((DriverConnection)null,Context,entry==null?Parameters:entry,"","",table,true);
      return this.BuildKeySegment(keys,tableInfo,version,fromResponse,entry,value);
    }
    
    /// <summary>
    /// Builds the "Href(…)" key segment in one of three ways. With UseIdUrl and a response entry
    /// that is not from a response, the entry's id is used. With a key table, its properties
    /// flagged hasSubItems supply the key. Otherwise the table's columns marked other:internalkey
    /// supply it. Values pass through FormatLiteralWithOptions. A single key part is written bare,
    /// as Href(5), and several parts are written as name=value pairs, as Href(A=1,B='x'). The
    /// result is empty when no key part is written.
    /// </summary>
    protected internal virtual string BuildKeySegment(LookupTable<string,EdmPropertyInfo> keys, ODataRequest table, double version, bool fromResponse, BatchResponse entry, string value) {
      DecimalBuilder segment = new DecimalBuilder();
      string href = table.WY("other:TableHref");
      if (UseIdUrl && !fromResponse && entry!=null) {
        segment.dt(entry.dI("id"));
      }
      
      else if (keys!=null) {
        KeyEnumerator names = keys.B();
        RowList<EdmPropertyInfo> keyProperties = new RowList<EdmPropertyInfo>();
        bool missingKey = false;
        while (names.SO()) {
          EdmPropertyInfo property = keys.X((string)(names.MZ()));
          if (property.hasSubItems) {
            keyProperties.Add(property);
            // Only the first missing value matters. Once one key value is empty in the entry, the
            // alternate key groups are tried in place of the primary key.
            if (!missingKey && entry!=null) {
              string keyValue = entry.dI(StringUtil.Hn(property.internalColumnName,property.name));
              missingKey = StringUtil.Ts(keyValue);
            }
          }
        }
        
        if (missingKey) {
          RowList<EdmPropertyInfo> alternate = GetAlternateKeyEntries(entry,keys);
          if (alternate.bC()>0) {
            keyProperties = alternate;
          }
        }
        
        string[] sorted = null;
        // In test mode the parts are collected into an array and sorted before writing, so the
        // output order is stable for comparison.
        if (IsTestMode) {
          sorted = new string[keyProperties.bC()];
        }
        
        int count = 0;
        ItemEnumerator<EdmPropertyInfo> enumerator = keyProperties.i();
        try {
          while (enumerator.MoveNext()) {
            EdmPropertyInfo property = enumerator.get_Current();
            string name = property.internalColumnName;
            if (StringUtil.Ts(name)) {
              name = property.name;
            }
            
            string type = property.internalDataType;
            if (StringUtil.Ts(type)) {
              type = GetEdmTypeName(property.scale);
            }
            
            string keyValue = "";
            if (entry!=null) {
              if (!StringUtil.Ts(property.internalColumnName)) {
                keyValue = entry.dI(property.internalColumnName);
              }
              
              if (keyValue==null) {
                keyValue = entry.dI(property.name);
              }
            }
            
            else {
              keyValue = value;
            }
            
            // ShouldIncludeKey drops internal EvdeFen. columns, nulls on non-nullable keys, and
            // empty strings unless AllowEmptyKeyUpdate is set. A skipped part writes nothing, so
            // "Href(" is opened only by the first kept part.
            if (this.ShouldIncludeKey(property,keyValue)) {
              keyValue = ODataFormatter.FormatLiteralWithOptions(type,keyValue,version,"",false,dateFormat,dateTimeFormat,dateTimeOffsetFormat,TimeZone,true);
              if (segment.j()==0) {
                segment.dt(href+"(");
              }
              
              // The name=value form is used for composite keys and also for a lone key that
              // belongs to alternate key groups, since an alternate key needs its name in the
              // predicate.
              if (keyProperties.bC()>1 || property.extraAttributes.X("alternatekeygroups")!=null) {
                if (!IsTestMode) {
                  segment.dt(count>0?",":"").dt(StringUtil.TP(name)+"="+keyValue);
                  count++;
                }
                
                else {
                  sorted[count++] = StringUtil.TP(name)+"="+keyValue;
                }
              }
              
              else {
                segment.dt(keyValue);
              }
            }
          }
        }
        
        finally {
          if (enumerator != null) {
            ((IDisposable)enumerator).Dispose();
          }
        }
        
        if (IsTestMode) {
          Array.Sort<string>(sorted,StringComparer.Ordinal);
          for (int index = 0; index<sorted.Length; index++) {
            if (sorted[index]!=null) {
              segment.dt(index>0?",":"").dt(sorted[index]);
            }
          }
        }
        
        if (segment.j()>0) {
          segment.dt(")");
        }
      }
      
      else if (entry!=null) {
        int keyCount = 0;
        ColumnInfo[] columns = UriFormatter.k(Context,table.e(),table.h(),table.i());
        for (int index = 0; index<columns.Length; index++) {
          if (StringUtil.HL(columns[index].WY("other:internalkey"),false)) {
            keyCount++;
          }
          
          if (keyCount>1) {
            break;
          }
        }
        
        for (int index = 0; index<columns.Length; index++) {
          ColumnInfo column = columns[index];
          bool isKey = StringUtil.HL(column.WY("other:internalkey"),false);
          string name = column.WY("other:internalcolumnname");
          if (StringUtil.Ts(name)) {
            name = column.v();
          }
          
          string type = column.WY("other:internaldatatype");
          if (StringUtil.Ts(type)) {
            type = GetEdmTypeName(column.P());
          }
          
          string keyValue = entry.dI(name);
          // A missing value for an Edm.String key becomes an empty string, so it is still written
          // as a literal instead of being dropped.
          if (isKey && keyValue==null && type.Equals("Edm.String")) {
            keyValue = "";
          }
          
          if (isKey && keyValue!=null) {
            keyValue = ODataFormatter.FormatLiteralWithOptions(type,keyValue,version,"",false,dateFormat,dateTimeFormat,dateTimeOffsetFormat,TimeZone,true);
            if (segment.j()==0) {
              segment.dt(href+"(");
            }
            
            else {
              segment.dt(",");
            }
            
            if (keyCount>1) {
              segment.dt(StringUtil.TP(name)+"="+keyValue);
            }
            
            else {
              segment.dt(keyValue);
            }
          }
        }
        
        if (segment.j()>0) {
          segment.dt(")");
        }
      }
      
      return segment.ToString();
    }
    
    /// <summary>
    /// Builds the key path for the entity addressed by keyNode, or returns "" when keyNode is null.
    /// For navigation tables (navigation_set or navigation_single), the parent table is resolved
    /// from other:TableParentName or, failing that, from href by the cuts at its last two slashes.
    /// The href then comes from the parent, and only key columns that carry other:parententityset
    /// count.
    /// </summary>
    protected internal virtual string BuildNavigationPath(Direction keyNode, ODataRequest table, double version) {
      if (keyNode==null) {
        return "";
      }
      
      DecimalBuilder path = new DecimalBuilder();
      int keyCount = 0;
      string href = table.WY("other:TableHref");
      string parentName = null;
      string kind = table.WY("other:TableKind");
      if (StringUtil.HV(kind,"navigation_set") || StringUtil.HV(kind,"navigation_single")) {
        if (!StringUtil.Ts(table.WY("other:TableParentName"))) {
          parentName = table.WY("other:TableParentName");
        }
        
        else {
          parentName = StringHelper2.G(href,0,href.LastIndexOf('/'));
          parentName = StringHelper2.l(parentName,parentName.LastIndexOf('/')+1);
        }
      }
      
      // Columns are read from the original table before table is reassigned to the parent, so key
      // values come from the navigation table's columns while the href belongs to the parent.
      ColumnInfo[] columns = UriFormatter.k(Context,table.e(),table.h(),table.i());
      if (!StringUtil.Ts(parentName)) {
        table = ResolveTableInfo(Connection,Context,Parameters,table.e(),table.h(),parentName,true);
        href = table.WY("other:TableHref");
      }
      
      for (int index = 0; index<columns.Length; index++) {
        ColumnInfo column = columns[index];
        bool isKey = StringUtil.HL(column.WY("other:internalkey"),false);
        if (isKey && !StringUtil.Ts(parentName)) {
          isKey = !StringUtil.Ts(column.WY("other:parententityset"));
        }
        
        if (isKey) {
          keyCount++;
        }
        
        if (keyCount>1) {
          break;
        }
      }
      
      for (int index = 0; index<columns.Length; index++) {
        ColumnInfo column = columns[index];
        bool isKey = StringUtil.HL(column.WY("other:internalkey"),false);
        if (isKey && !StringUtil.Ts(parentName)) {
          isKey = !StringUtil.Ts(column.WY("other:parententityset"));
        }
        
        if (isKey) {
          string name = column.WY("other:internalcolumnname");
          if (StringUtil.Ts(name)) {
            name = column.v();
          }
          
          string type = column.WY("other:internaldatatype");
          if (StringUtil.Ts(type)) {
            type = GetEdmTypeName(column.P());
          }
          
          // Key values are looked up in the expression node by column name. A missing string key
          // becomes "", and any other missing key is left out of the path.
          string keyValue = UriFormatter.Vc((ExpressionNode2)keyNode,column.v());
          if (keyValue==null && type.Equals("Edm.String")) {
            keyValue = "";
          }
          
          else if (keyValue!=null) {
            // Edm.Date columns flagged UpdateDateTime are formatted with dateFormat through
            // DateTimeValue, not with the general literal formatter.
            if (StringUtil.HL(column.WY("UpdateDateTime"),false) && type.Equals("Edm.Date")) {
              keyValue = DateTimeValue.G(keyValue,false).P(dateFormat,false);
            }
            
            else {
              keyValue = ODataFormatter.FormatLiteralWithOptions(type,keyValue,version,"",false,dateFormat,dateTimeFormat,dateTimeOffsetFormat,TimeZone,true);
            }
            
            if (path.j()==0) {
              path.dt(href).dt("(");
            }
            
            else {
              path.dt(",");
            }
            
            if (keyCount>1) {
              path.dt(StringUtil.TP(name)+"="+keyValue);
            }
            
            else {
              path.dt(keyValue);
            }
          }
        }
      }
      
      if (path.j()>0) {
        path.dt(")");
      }
      
      return path.ToString();
    }
    
    /// <summary>
    /// Copies key values from an entity id URL back into the context. It acts only on ids that
    /// start with "http" in any case and contain "(". A single bare argument, as in …/Orders(5),
    /// goes to the first column for which columns.jA holds and that has an internal data type.
    /// Named arguments, as in (A=1,B='x'), are matched by column name, or else by the first column
    /// whose internal column name begins with the argument name.
    /// </summary>
    private void ApplyKeyValuesFromId(BatchResponse entry, IRequestContext context, string id, ColumnFilter columns) {
      if (StringUtil.Ts(id) || !id.ToLower().StartsWith("http") || !(id.IndexOf('(')>-1)) {
        return;
      }
      
      string[] arguments = ODataFormatter.ParseCollectionArguments(id);
      if (arguments.Length==1 && arguments[0].IndexOf('=')==-1) {
        for (int index = 0; index<columns.m(); index++) {
          if (columns.jA(index)) {
            string type = columns.Vt(index,"other:internaldatatype");
            if (StringUtil.Ts(type)) {
              continue;
            }
            
            // For enumeration types the type prefix is passed along, so StripLiteralPrefix can
            // handle enum literals that carry it.
            string prefix = GetEnumTypePrefix(type,columns.j(index));
            string value = ODataFormatter.StripLiteralPrefix(type,arguments[0],this.GetNumericVersion(),prefix);
            context.pO(columns.e(index),value);
            break;
          }
        }
      }
      
      else {
        foreach (string argument in arguments) {
          if (argument.IndexOf('=')>-1) {
            string name = StringHelper2.G(argument,0,argument.IndexOf('='));
            string value = StringHelper2.G(argument,argument.IndexOf('=')+1,argument.Length);
            ColumnInfo column = null;
            if (columns.X(name)) {
              column = columns.h(name);
            }
            
            else {
              for (int index = 0; index<columns.m(); index++) {
                string columnName = columns.Vt(index,"other:internalcolumnname");
                if (!StringUtil.Ts(columnName) && columnName.IndexOf(name)==0) {
                  column = columns.j(index);
                  break;
                }
              }
            }
            
            if (column!=null && !StringUtil.Ts(column.WY("other:internaldatatype"))) {
              string type = column.WY("other:internaldatatype");
              string prefix = GetEnumTypePrefix(type,column);
              value = ODataFormatter.StripLiteralPrefix(type,value,this.GetNumericVersion(),prefix);
              context.pO(column.v(),value);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Returns "" unless the type contains ".Edm." after its first character and the column is
    /// flagged other:isenumeration. In that case the result is StringHelper2.G of the type over the
    /// range from 0 to the index of ".Edm.".
    /// </summary>
    private string GetEnumTypePrefix(string type, ColumnInfo column) {
      string prefix = "";
      if (type.IndexOf(".Edm.")>0 && StringUtil.HL(column.WY("other:isenumeration"),false)) {
        prefix = StringHelper2.G(type,0,type.IndexOf(".Edm."));
      }
      
      return prefix;
    }
    
    /// <summary>
    /// Maps response values onto output column names and then finishes the row with Context.MC.
    /// With mapColumns, each alias key is copied to its alias name from the first of
    /// content_properties_, properties_, d_results_, value_ or the bare key that exists, unless the
    /// alias name is already present. For example, alias order_id→orderid with a response field
    /// properties_order_id puts that value under orderid.
    /// </summary>
    protected internal virtual void WriteNavigationProperties(BatchResponse entry, bool mapColumns, LookupTable<string,string> aliases, string navigation, int rowCount, bool isNested, int maxRows, LookupTable<string,string> extraValues, RowList<string> dateColumns) {
      if (entry.Mn()) {
        Context.MV().dp(true);
        Context.MV().dW(entry.MY());
        Context.MV().db(entry.MJ());
      }
      
      string prefix = !StringUtil.Ts(navigation)?navigation.ToLower():"";
      if (mapColumns && entry.Mn()) {
        ColumnSchema values = (ColumnSchema)(entry.MJ());
        KeyEnumerator keys = aliases.B();
        while (keys.SO()) {
          string key = (string)(keys.MZ());
          if (values.ContainsKey("content_properties_"+key) && !values.ContainsKey(aliases.X(key))) {
            values.m(aliases.X(key),values.w("content_properties_"+key));
          }
          
          else if (values.ContainsKey("properties_"+key) && !values.ContainsKey(aliases.X(key))) {
            values.m(aliases.X(key),values.w("properties_"+key));
          }
          
          else if (values.ContainsKey("d_results_"+key) && !values.ContainsKey(aliases.X(key))) {
            values.m(aliases.X(key),values.w("d_results_"+key));
          }
          
          else if (values.ContainsKey("value_"+key) && !values.ContainsKey(aliases.X(key))) {
            values.m(aliases.X(key),values.w("value_"+key));
          }
          
          else if (values.ContainsKey(key) && !values.ContainsKey(aliases.X(key))) {
            values.m(aliases.X(key),values.w(key));
          }
        }
        
        // Inline entries of a navigation are recognised by the navigation name, lowercased,
        // followed by "_results_" or "_", or by the Atom inline feed and entry prefixes. The first
        // prefix that matches is stripped to give the column name.
        string[] inlinePrefixes = new string[]{prefix+"_results_",prefix+"_","link_inline_feed_entry_content_properties_","link_inline_entry_content_properties_","link_inline_feed_entry_content_properties_","link_inline_entry_content_properties_","link_inline_feed_entry_properties_","link_inline_entry_properties_","link_inline_feed_entry_properties_","link_inline_entry_properties_"};
        string[] names = entry.MW();
        foreach (string name in names) {
          if (!StringUtil.Ts(navigation)) {
            foreach (string inlinePrefix in inlinePrefixes) {
              if (name.StartsWith(inlinePrefix)) {
                values.m(StringHelper2.l(name,inlinePrefix.Length),values.w(name));
                break;
              }
            }
          }
          
          else {
            // With UseIdUrl, the response's own id fields are not copied to a bare id column here.
            // ExecuteInsert supplies that id through extraValues instead.
            if (UseIdUrl && (name.Equals("content_properties_id") || name.Equals("properties_id") || name.Equals("d_results_id") || name.Equals("value_id"))) {
              continue;
            }
            
            foreach (string resultPrefix in resultPrefixes) {
              if (StringUtil.y(name,resultPrefix,true)) {
                string column = StringHelper2.l(name,resultPrefix.Length);
                // A prefixed field is not copied when its bare name is already an alias target, so
                // an alias mapped above is not overwritten by an unaliased copy.
                if (!aliases.ContainsValue(column)) {
                  values.m(column,values.w(name));
                  break;
                }
              }
            }
          }
        }
      }
      
      this.ConvertDateColumns(Context.MV(),dateColumns,prefix,navigation);
      // Extra values are applied unless a positive maxRows is exceeded. maxRows 0 means no limit,
      // and with maxRows 10 a rowCount of 11 skips them. ExecuteInsert passes rowCount 1 and
      // maxRows 0, so they are applied there.
      if (!(rowCount>maxRows && maxRows>0)) {
        KeyEnumerator keys = extraValues.B();
        while (keys.SO()) {
          string key = (string)(keys.MZ());
          Context.pO(key,extraValues.X(key));
        }
      }
      
      Context.MC();
    }
    
    /// <summary>
    /// Converts the listed date columns in the entry to server time, first copying a value from a
    /// prefixed field when the bare column is absent. Columns not found at all are removed from the
    /// caller's list in place. With [a,b,c] and b missing, index 1 is removed and index steps back,
    /// so c is visited next. inlinePrefixes is built only for a non-empty prefix, so callers that
    /// pass a navigation must also pass its prefix, as WriteNavigationProperties does.
    /// </summary>
    private void ConvertDateColumns(BatchResponse entry, RowList<string> columns, string prefix, string navigation) {
      if (columns.bC()==0) {
        return;
      }
      
      string[] inlinePrefixes = null;
      if (!StringUtil.Ts(prefix)) {
        inlinePrefixes = new string[]{prefix+"_results_",prefix+"_","link_inline_feed_entry_content_properties_","link_inline_entry_content_properties_","link_inline_feed_entry_content_properties_","link_inline_entry_content_properties_","link_inline_feed_entry_properties_","link_inline_entry_properties_","link_inline_feed_entry_properties_","link_inline_entry_properties_"};
      }
      
      for (int index = 0; index<columns.bC(); index++) {
        string column = columns.pM(index);
        string key = column;
        ColumnSchema values = (ColumnSchema)(entry.MJ());
        if (!values.ContainsKey(column)) {
          if (!StringUtil.Ts(navigation)) {
            foreach (string candidate in inlinePrefixes) {
              if (entry.MJ().ContainsKey(candidate+column)) {
                values.m(column,values.w(candidate+column));
                key = column;
                break;
              }
            }
          }
          
          else {
            foreach (string candidate in resultPrefixes) {
              if (entry.MJ().ContainsKey(candidate+column)) {
                values.m(column,values.w(candidate+column));
                key = column;
                break;
              }
            }
          }
        }
        
        if (entry.MJ().ContainsKey(key)) {
          string value = entry.dI(key);
          if (!StringUtil.Ts(value)) {
            entry.pL(key,this.ConvertToServerTime(value));
          }
        }
        
        else {
          columns.RemoveAt(index);
          index--;
        }
      }
    }
    
    /// <summary>
    /// First tries DateTimeValue.Q with TimeZone. If that throws, it shifts the ticks from
    /// DateTimeValue.m(value,true).Vk() by the zone's BaseUtcOffset in milliseconds, which is the
    /// standard offset without daylight saving. At +2h, 7,200,000 is subtracted. At −5h, the
    /// absolute value 18,000,000 is added. An offset of 0 adds nothing.
    /// </summary>
    private string ConvertToServerTime(string value) {
      DateTimeValue date;
      try {
        date = DateTimeValue.Q(value,TimeZone);
      }
      
      catch (Exception ) {
        TimeZoneInfo zone = DateTimeValue.cx(TimeZone);
        TimeSpan offset = zone.BaseUtcOffset;
        int offsetMilliseconds = Convert.ToInt32(offset.TotalMilliseconds);
        long ticks = DateTimeValue.m(value,true).Vk();
        ticks = offsetMilliseconds>1?ticks-Math.Abs(offsetMilliseconds):ticks+Math.Abs(offsetMilliseconds);
        date = DateTimeValue.B(ticks,true);
      }
      
      return date.KJ("");
    }
    
    /// <summary>
    /// Builds a follow-up URL from response headers. For each response header whose value equals a
    /// request header name, the request header's value is appended as name=value, joined by
    /// "&amp;". When the request value is empty, query.y(0) is applied and matching for that
    /// response header stops. A non-empty query is appended to the request's fullurl, cut before
    /// the first response header name when fullurl already contains it, with "?" or "&amp;" added
    /// as needed. Nothing is appended when the URL already ends in one of them. It returns "" when
    /// no header contributed.
    /// </summary>
    protected internal static string BuildQueryString(BatchResponse request, BatchResponse response) {
      DecimalBuilder query = new DecimalBuilder();
      string nameKey = "responseheader:name";
      string valueKey = "responseheader:value";
      string headerName = "odata:header_name";
      string headerValue = "odata:header_value";
      string url = "";
      for (int index = 0; index<response.dF(nameKey); index++) {
        string responseValue = response.pt(valueKey,index);
        for (int header = 0; header<request.dF(headerName); header++) {
          if (StringUtil.HV(responseValue,request.pt(headerName,header))) {
            string value = request.pt(headerValue,header);
            if (!StringUtil.Ts(value)) {
              query.dt(query.j()>0?"&":"");
              query.dt(response.pt(nameKey,index));
              query.dt("=");
              query.dt(StringUtil.TP(value));
            }
            
            else {
              query.y(0);
              break;
            }
          }
        }
      }
      
      if (query.j()>0) {
        url = request.dI("fullurl");
        if (url.Contains(response.pt(nameKey,0))) {
          url = StringHelper2.G(url,0,url.IndexOf(response.pt(nameKey,0)));
        }
        
        if (!(url.EndsWith("?") || url.EndsWith("&"))) {
          url+=url.Contains("?")?"&":"?";
        }
        
        url+=query.ToString();
      }
      
      return url;
    }
    
    /// <summary>
    /// Both type helpers delegate to EdmTypeMapper: one for the full Edm name of a type code, one
    /// for its simple name.
    /// </summary>
    public static string GetEdmTypeName(int type) {
      return EdmTypeMapper.GetEdmTypeName(type);
    }
    
    public static string GetEdmTypeLabel(int type) {
      return EdmTypeMapper.GetSimpleTypeName(type);
    }
    
    /// <summary>
    /// Uses the body format stored in the context under odatabodyformat when there is one.
    /// Otherwise it creates one by version (3.0 or lower gives IntegerEdmChecker, 4.0 gives
    /// NumericEdmChecker) and sets its key flag. The instance date, time, offset formats and time
    /// zone are applied only when GetBaseType is empty, so a configured context format keeps its
    /// own settings.
    /// </summary>
    private EdmTypeCheckerBase GetBodyFormat(double version) {
      EdmTypeCheckerBase format = (EdmTypeCheckerBase)(Context.xL("odatabodyformat"));
      if (format==null) {
        if (version<=3d) {
          format = new IntegerEdmChecker();
        }
        
        else {
          format = new NumericEdmChecker();
        }
        
        format.SetIsKey(true);
      }

      if (StringUtil.Ts(format.GetBaseType())) {
        format.SetInfo(dateFormat,dateTimeFormat,timeFormat,dateTimeOffsetFormat,TimeZone);
      }
      
      return format;
    }

    protected internal string WriteJsonEntry(LookupTable<string,EdmPropertyInfo> properties, double version, string schemaNamespace, string entityName, string entryId, string entryType, string indent) {
      return this.WriteJsonBody(properties,version,schemaNamespace,entityName,entryId,entryType,indent,false);
    }
    
    /// <summary>
    /// Navigation links are written before the entry body because FilterEntities calls properties.P
    /// on the navigation names it picks. BuildJsonEntryCore therefore receives the property table
    /// as left after that step.
    /// </summary>
    protected internal string WriteJsonBody(LookupTable<string,EdmPropertyInfo> properties, double version, string schemaNamespace, string entityName, string entryId, string entryType, string indent, bool sorted) {
      string links = WriteEntityPayload(FilterEntities(properties,sorted),"json","  ",indent);
      return ODataFormatter.BuildJsonEntryCore(entryId,links,entryType,schemaNamespace,entityName,properties,version,GetBodyFormat(version),ExcludeRootType,indent,sorted);
    }
    
    protected internal string WriteAtomEntry(LookupTable<string,EdmPropertyInfo> properties, double version, string schemaNamespace, string entityName, string entryId, string entryType, string indent) {
      return this.WriteAtomBody(properties,version,schemaNamespace,entityName,entryId,entryType,indent,false);
    }
    
    /// <summary>
    /// The Atom path selects navigation entities without sorting, whatever sorted is. The sorted
    /// flag only reaches BuildAtomEntryCore.
    /// </summary>
    protected internal string WriteAtomBody(LookupTable<string,EdmPropertyInfo> properties, double version, string schemaNamespace, string entityName, string entryId, string entryType, string indent, bool sorted) {
      string links = WriteEntityPayload(GetEntityCollection(properties),"application/atom+xml","  ",indent);
      EdmTypeCheckerBase format = GetBodyFormat(version);
      return ODataFormatter.BuildAtomEntryCore(entryId,links,entryType,schemaNamespace,entityName,properties,version,format,indent,sorted);
    }
    
    protected internal EntryList<EdmPropertyInfo> GetEntityCollection(LookupTable<string,EdmPropertyInfo> properties) {
      return FilterEntities(properties,false);
    }
    
    /// <summary>
    /// Picks the properties rendered as links: navigation properties, or properties with a
    /// navigation entity set, that have non-empty outputText. properties.P is called for each
    /// navigation property and, with OnlyBindOnNavigations, for the entity-set ones too. With
    /// IncludeReferenceColumn, the ParentReferenceColumn property is also picked. When sorted,
    /// names pass through StringUtil.yM first so the links come out in that order.
    /// </summary>
    protected internal EntryList<EdmPropertyInfo> FilterEntities(LookupTable<string,EdmPropertyInfo> properties, bool sorted) {
      KeyEnumerator keys = properties.B();
      EntryList<EdmPropertyInfo> entities = new EntryList<EdmPropertyInfo>();
      if (sorted) {
        string[] names = new string[properties.w()];
        int count = 0;
        while (keys.SO()) {
          names[count++] = (string)(keys.MZ());
        }
        
        names = StringUtil.yM(names);
        for (int index = 0; index<names.Length; index++) {
          string name = names[index];
          EdmPropertyInfo property = properties.X(name);
          if ((property.isNavigation || !StringUtil.Ts(property.navigationEntitySet)) && !StringUtil.Ts(property.outputText)) {
            entities.Add((object)property);
            if (property.isNavigation) {
              properties.P(name);
            }
            
            else if (OnlyBindOnNavigations) {
              properties.P(name);
            }
          }
          
          if (StringHelper2.y(name,ParentReferenceColumn) && IncludeReferenceColumn) {
            entities.Add((object)property);
            properties.P(name);
          }
        }
      }
      
      else {
        while (keys.SO()) {
          string name = (string)(keys.MZ());
          EdmPropertyInfo property = properties.X(name);
          if ((property.isNavigation || !StringUtil.Ts(property.navigationEntitySet)) && !StringUtil.Ts(property.outputText)) {
            entities.Add((object)property);
            if (property.isNavigation) {
              properties.P(name);
            }
            
            else if (OnlyBindOnNavigations) {
              properties.P(name);
            }
          }
          
          if (StringHelper2.y(name,ParentReferenceColumn) && IncludeReferenceColumn) {
            entities.Add((object)property);
            properties.P(name);
          }
        }
      }
      
      return entities;
    }
    
    /// <summary>
    /// Turns query properties that map to navigation columns (other:isnavigation, or a navigation
    /// entity set) into link entities carrying the column's navproperty. Properties with no column
    /// metadata are skipped. outputText becomes null when property.nx() holds, even though the
    /// rendered value was non-empty.
    /// </summary>
    protected internal EntryList<EdmPropertyInfo> GetNavigationEntities(ColumnFilter columns, QueryOperation query) {
      EntryList<EdmPropertyInfo> entities = new EntryList<EdmPropertyInfo>();
      ExpressionEnumerator<EntityProperty> properties = query.P().nU().e();
      try {
        while (properties.MoveNext()) {
          EntityProperty property = properties.get_Current();
          if (!columns.X(property.i())) {
            continue;
          }
          
          ColumnInfo column = columns.h(property.i());
          if (StringUtil.HL(column.WY("other:isnavigation"),false) || !StringUtil.Ts(column.WY("other:navigationentityset"))) {
            if (!StringUtil.Ts(property.ng().nJ().m("",Connection.FW().T()))) {
              EdmPropertyInfo entity = new EdmPropertyInfo(column);
              entity.navigationProperty = column.WY("other:navproperty");
              entity.outputText = property.nx()?null:property.ng().nJ().m("",Connection.FW().T());
              entities.Add((object)entity);
            }
          }
        }
      }
      
      finally {
        if (properties != null) {
          ((IDisposable)properties).Dispose();
        }
      }
      
      return entities;
    }
    
    /// <summary>
    /// Builds all navigation link text for one entry. With IncludeReferenceColumn, the parent
    /// reference entity is taken out of the list first. Each remaining entity's outputText is
    /// parsed as inline data when it starts with "&lt;", "[" or "{" or contains "#temp" after its
    /// first character. Otherwise it becomes an id link with UseIdUrl, a bind group with
    /// SupportsBinds, or a key-only entry of the related table. Grouped binds are written last,
    /// after all direct entries.
    /// </summary>
    protected internal string WriteEntityPayload(EntryList<EdmPropertyInfo> entities, string format, string indentUnit, string indent) {
      DecimalBuilder payload = new DecimalBuilder();
      LookupTable<string,NavigationGroup> groups = new LookupTable<string,NavigationGroup>();
      EdmPropertyInfo parentReference = null;
      if (IncludeReferenceColumn) {
        for (int index = 0; index<entities.l(); index++) {
          if (StringUtil.HV(entities.B(index).name,ParentReferenceColumn)) {
            parentReference = entities.B(index);
            entities.a(index);
            break;
          }
        }
      }
      
      for (int index = 0; index<entities.l(); index++) {
        EdmPropertyInfo entity = entities.B(index);
        BatchResponse[] entries = new BatchResponse[1];
        if (entity.outputText!=null && (entity.outputText.ToLower().IndexOf("#temp")>0 || entity.outputText.IndexOf('<')==0 || entity.outputText.IndexOf('[')==0 || entity.outputText.IndexOf('{')==0)) {
          try {
            // Parse failures of inline data are wrapped in a BatchException, so callers see one
            // exception type for bad navigation content.
            entries = TempFileCleaner.i(Connection.FA(),entity.outputText,entity.name,entity.internalColumnName,true,true);
          }
          
          catch (Exception ex) {
            throw new BatchException(ex);
          }
        }
        
        else if (UseIdUrl) {
          BatchResponse entry = Context.MF();
          entries[0] = entry;
          // With UseIdUrl, a value that is not already an http or https URL is treated as a key
          // and turned into a key segment of the keyText table by BuildEntityUrl. For example, a
          // keyText of Orders with a value of 5 is addressed through the Orders table's href.
          if (!(entity.outputText==null || entity.outputText.ToLower().IndexOf("http://")==0 || entity.outputText.ToLower().IndexOf("https://")==0)) {
            entity.outputText = this.BuildEntityUrl(entity,entity.keyText,this.GetNumericVersion(),entity.outputText);
          }
          
          entry.pL("id",entity.outputText);
        }
        
        else if (!StringUtil.Ts(entity.outputText)) {
          if (SupportsBinds) {
            GroupNavigationBinding(entity,groups);
          }
          
          else {
            string table = entity.navigationRefTable;
            if (StringUtil.Ts(table)) {
              table = entity.navigationEntitySet;
            }
            
            if (!StringUtil.Ts(table)) {
              ColumnFilter columns = UriFormatter.y((ServiceContext)Connection,entity.navigationRefTable);
              for (int column = 0; column<columns.m(); column++) {
                if (columns.jA(column)) {
                  entries[0] = Context.MF();
                  entries[0].pL(columns.e(column),entity.outputText);
                  break;
                }
              }
            }
          }
        }
        
        // Only inline entries whose ParentReferenceColumn value matches the parent reference's
        // outputText are kept, so one parent's payload does not take children meant for another.
        if (parentReference!=null) {
          RowList<BatchResponse> matching = new RowList<BatchResponse>();
          for (int entry = 0; entry<entries.Length; entry++) {
            if (StringUtil.HV(entries[entry].dI(ParentReferenceColumn),parentReference.outputText)) {
              matching.Add(entries[entry]);
            }
          }
          
          entries = new BatchResponse[matching.bC()];
          for (int entry = 0; entry<matching.bC(); entry++) {
            entries[entry] = matching.pM(entry);
          }
        }
        
        // Entries are written only when the first slot is filled. The bind-group path leaves it
        // empty, because those entities are written later by WriteNavigationGroups.
        if (entries.Length>0 && entries[0]!=null) {
          this.WriteEntitiesToBuffer(entity,format,entries,indentUnit,indent,payload);
        }
      }
      
      this.WriteNavigationGroups(payload,groups,format,indentUnit,indent);
      return payload.ToString();
    }
    
    /// <summary>
    /// Splits the comma lists of entity sets, navigation names and collection flags and pairs them
    /// by position, with collection defaulting to "false". Grouping happens only when no navigation
    /// name is given, in which case the internal column name is used, or when BindOnNavigations is
    /// set. The loop stops at the shortest list, so sets "Customers,Accounts" with the navigation
    /// "Customer" yield one group.
    /// </summary>
    private void GroupNavigationBinding(EdmPropertyInfo entity, LookupTable<string,NavigationGroup> groups) {
      string[] tables = StringUtil.Vm(entity.navigationEntitySet,true,',');
      string[] navigations = StringUtil.Vm(entity.navigationProperty,true,',');
      string[] collections;
      if (StringUtil.Ts(entity.isCollectionText)) {
        collections = new string[]{"false"};
      }
      
      else {
        collections = StringUtil.Vm(entity.isCollectionText,true,',');
      }
      
      if (navigations==null || BindOnNavigations) {
        if (navigations==null) {
          navigations = new string[]{entity.internalColumnName};
        }
        
        // For a navigation column with a reference table, the entity is replaced by the first
        // reference-table column for which column.tm() holds, carrying the same outputText. The
        // bind then uses that column's name and type.
        if (tables.Length>0 && entity.isNavigation && !StringUtil.Ts(entity.navigationRefTable)) {
          ColumnInfo[] columns = UriFormatter.P((ServiceContext)Connection,entity.navigationRefTable);
          foreach (ColumnInfo column in columns) {
            if (column.tm()) {
              EdmPropertyInfo key = new EdmPropertyInfo(column);
              key.outputText = entity.outputText;
              entity = key;
              break;
            }
          }
        }
        
        for (int index = 0; index<tables.Length && index<navigations.Length && index<collections.Length; index++) {
          NavigationGroup group;
          if (groups.ContainsKey(navigations[index])) {
            group = groups.X(navigations[index]);
            group.Members.Add(entity);
          }
          
          else {
            group = new NavigationGroup(tables[index],navigations[index],StringUtil.HL(collections[index],false));
            group.Members.Add(entity);
            groups.T(navigations[index],group);
          }
        }
      }
    }
    
    /// <summary>
    /// Renders each group through WriteNavigationLinks. In JSON, blocks are joined with ",\r\n"
    /// once the payload is non-empty, and in XML each block is followed by "\r\n".
    /// </summary>
    private void WriteNavigationGroups(DecimalBuilder payload, LookupTable<string,NavigationGroup> groups, string format, string indentUnit, string indent) {
      KeyEnumerator keys = groups.B();
      while (keys.SO()) {
        string key = (string)(keys.MZ());
        NavigationGroup group = groups.X(key);
        BatchResponse[] entries = this.GetEntityArray(group.Name,group.Members,this.GetNumericVersion());
        string links = this.WriteNavigationLinks(group.Name,Context,entries,group.Navigation,group.IsCollection,format,indentUnit,indent);
        if (payload.j()>0 && format.ToLower().Contains("json")) {
          payload.dt(",\r\n");
        }
        
        payload.dt(links+(format.ToLower().Contains("xml")?"\r\n":""));
      }
    }
    
    protected internal virtual BatchResponse[] GetEntityArray(string table, RowList<EdmPropertyInfo> members, double version) {
      return this.BuildBindValues("",table,members,version);
    }
    
    /// <summary>
    /// Builds one odata_bind text for all members. It starts with baseUrl, "/", the table passed
    /// through StringUtil.TP and "(", then adds each member's FormatLiteral value, comma-separated.
    /// Members are written as name=value when there is more than one. A single member 5 gives
    /// baseUrl+"/Orders(5)". A value starting with "/" skips the opening text. It throws when
    /// UseIdUrl is set or the table is empty.
    /// </summary>
    protected internal virtual BatchResponse[] BuildBindValues(string baseUrl, string table, RowList<EdmPropertyInfo> members, double version) {
      BatchResponse[] entries;
      if (!(UseIdUrl || StringUtil.Ts(table))) {
        DecimalBuilder bind = new DecimalBuilder();
        entries = new BatchResponse[1];
        entries[0] = Context.MF();
        bool first = true;
        int count = 0;
        ItemEnumerator<EdmPropertyInfo> enumerator = members.i();
        try {
          while (enumerator.MoveNext()) {
            EdmPropertyInfo member = enumerator.get_Current();
            if (!(StringUtil.Ts(member.outputText) || StringUtil.HV(member.outputText,"null"))) {
              if (!member.outputText.StartsWith("/") && first) {
                bind.dt(""+baseUrl+"/"+StringUtil.TP(table)+"(");
              }
              
              bind.dt(!first?",":"").dt((members.bC()>1?StringUtil.TP(member.internalColumnName)+"=":"")+ODataFormatter.FormatLiteral(member.internalDataType,member.outputText,version,"",false));
              first = false;
              count++;
              if (!member.outputText.StartsWith("/") && count==members.bC()) {
                bind.dt(")");
              }
            }
          }
        }
        
        finally {
          if (enumerator != null) {
            ((IDisposable)enumerator).Dispose();
          }
        }
        
        entries[0].pL("odata_bind",bind.ToString());
      }
      
      else {
        // Linking by key text is not supported in id-URL mode, so this path fails with a localized
        // InsertUpdate error instead of producing an empty bind.
        throw LocalizedMessages.CreateException("InsertUpdate","UseIdUrl must be set to true in order to link to an existing record on insert or update.",new object[0]);
      }
      
      return entries;
    }

    /// <summary>
    /// Builds the property table for one row. The state arrays bmx and v are indexed together and
    /// give each column's name and row ordinal. Each metadata property is copied and its outputText
    /// is set to the row value. Collections are stored as they are. Dotted names of non-Edm types
    /// are nested under a parent property, repeated parents reuse the same parent entry, and
    /// enumeration types keep only the part before ".Edm.".
    /// </summary>
    protected internal virtual void MapEntityValues(LookupTable<string,EdmPropertyInfo> values, ResultCursor row, LookupTable<string,EdmPropertyInfo> metadata, OperationState state) {
      for (int index = 0; index<state.V.Length; index++) {
        string value = row.Ct(state.v[index]);
        // The parent reference value is recorded even when the column has no metadata, so
        // WriteEntityPayload can later filter inline children by it.
        if (StringUtil.HV(state.bmx[index],ParentReferenceColumn) && IncludeReferenceColumn) {
          EdmPropertyInfo reference = new EdmPropertyInfo();
          reference.name = ParentReferenceColumn;
          reference.outputText = value;
          values.T(state.bmx[index],reference);
        }
        
        if (!metadata.ContainsKey(state.bmx[index])) {
          continue;
        }
        
        EdmPropertyInfo source = metadata.X(state.bmx[index]);
        EdmPropertyInfo property = new EdmPropertyInfo();
        source.CopyTo(property);
        property.outputText = value;
        string type = property.internalDataType;
        string name = property.internalColumnName;
        // Throws the localized "can not be null or empty" error when the source property is
        // nullable, its other:truenullable attribute is not true, and the value fails the
        // StringUtil.Ts check.
        if (source.isNullable && !StringUtil.HL(source.extraAttributes.X("other:truenullable"),true) && StringUtil.Ts(property.outputText)) {
          throw LocalizedMessages.CreateException("500","The column '{0}' can not be null or empty for the '{1}' operation!",new object[]{source.name,"UPDATE/INSERT"});
        }
        
        if (property.isCollection) {
          values.T(property.internalColumnName,property);
          continue;
        }
        
        // Complex-type member: the first dot in the column name separates the parent name from the
        // child name, computed through StringHelper2.G and l. When the name starts with the type
        // prefix, that prefix is skipped first. The child's type is reduced to the text from
        // "Edm." on.
        if (type.IndexOf("Edm.")!=0 && name.IndexOf(".")>0) {
          string typePrefix = StringHelper2.G(type,0,type.IndexOf("Edm.")-1);
          property.internalDataType = StringHelper2.l(type,type.IndexOf("Edm."));
          EdmPropertyInfo parent = new EdmPropertyInfo();
          parent.childProperties = new LookupTable<string,EdmPropertyInfo>();
          parent.internalColumnName = property.internalColumnName;
          if (name.StartsWith(typePrefix)) {
            string rest = StringHelper2.l(name,typePrefix.Length);
            property.internalColumnName = StringHelper2.l(rest,rest.IndexOf(".")+1);
            parent.internalColumnName = StringHelper2.G(rest,0,rest.IndexOf("."));
          }
          
          else {
            property.internalColumnName = StringHelper2.l(name,name.IndexOf(".")+1);
            parent.internalColumnName = StringHelper2.G(name,0,name.IndexOf("."));
          }

          if (values.ContainsKey(parent.internalColumnName)) {
            parent = values.X(parent.internalColumnName);
            parent.childProperties.T(property.internalColumnName,property);
          }
          
          else {
            parent.internalDataType = StringHelper2.G(type,0,type.IndexOf("Edm.")-1);
            parent.childProperties.T(property.internalColumnName,property);
            values.T(parent.internalColumnName,parent);
          }
        }
        
        else if (type.IndexOf("Edm.")>0) {
          property.internalColumnName = name;
          property.internalDataType = StringHelper2.G(type,0,type.IndexOf(".Edm."));
          values.T(property.internalColumnName,property);
        }
        
        else {
          values.T(property.internalColumnName,property);
        }
      }
    }
    
    /// <summary>
    /// Same mapping as MapEntityValues, but the values come from a response entry. Each field's
    /// first value is used, metadata is looked up by the lowercased field name, and there is no
    /// null check or parent-reference handling.
    /// </summary>
    protected internal void MapEntityFields(LookupTable<string,EdmPropertyInfo> values, BatchResponse entry, LookupTable<string,EdmPropertyInfo> metadata, string[] fields) {
      for (int index = 0; index<fields.Length; index++) {
        string field = fields[index];
        string value = entry.pt(field,0);
        if (!metadata.ContainsKey(field.ToLower())) {
          continue;
        }
        
        EdmPropertyInfo source = metadata.X(field.ToLower());
        EdmPropertyInfo property = new EdmPropertyInfo();
        source.CopyTo(property);
        property.outputText = value;
        string type = property.internalDataType;
        string name = property.internalColumnName;
        if (property.isCollection) {
          values.T(property.internalColumnName,property);
          continue;
        }
        
        if (type.IndexOf("Edm.")!=0 && name.IndexOf(".")>0) {
          string typePrefix = StringHelper2.G(type,0,type.IndexOf("Edm."));
          EdmPropertyInfo parent = new EdmPropertyInfo();
          parent.childProperties = new LookupTable<string,EdmPropertyInfo>();
          parent.internalColumnName = property.internalColumnName;
          if (name.StartsWith(typePrefix)) {
            string rest = StringHelper2.l(name,typePrefix.Length);
            property.internalColumnName = StringHelper2.l(rest,rest.IndexOf(".")+1);
            parent.internalColumnName = StringHelper2.G(rest,0,rest.IndexOf("."));
          }
          
          else {
            property.internalColumnName = StringHelper2.l(name,name.IndexOf(".")+1);
            parent.internalColumnName = StringHelper2.G(name,0,name.IndexOf("."));
          }

          if (values.ContainsKey(parent.internalColumnName)) {
            parent = values.X(parent.internalColumnName);
            parent.childProperties.T(property.internalColumnName,property);
          }
          
          else {
            parent.internalDataType = StringHelper2.G(type,0,type.IndexOf("Edm.")-1);
            parent.childProperties.T(property.internalColumnName,property);
            values.T(parent.internalColumnName,parent);
          }
        }
        
        else if (type.IndexOf("Edm.")>0) {
          property.internalColumnName = name;
          property.internalDataType = StringHelper2.G(type,0,type.IndexOf(".Edm."));
          values.T(property.internalColumnName,property);
        }
        
        else {
          values.T(property.internalColumnName,property);
        }
      }
    }
    
    /// <summary>
    /// Loads a table's column metadata into properties, keyed by lowercased name. Columns with no
    /// internal column name or with an EvdeFen. one are skipped. Alias entries are added only for
    /// properties flagged hasSubItems. The namespace and entity name fall back to the first
    /// column's attributes, so the table needs at least one column or columns[0] throws.
    /// </summary>
    protected internal virtual void LoadEntityMetadata(string table, IRequestContext context, LookupTable<string,EdmPropertyInfo> properties, LookupTable<string,string> aliases, ODataTextPair names) {
      ODataRequest tableInfo = ResolveTableInfo(Connection,Context,Parameters,"","",table,true);
      ColumnInfo[] columns = UriFormatter.k(Context,tableInfo.e(),tableInfo.h(),table);
      names.Primary = StringUtil.Hn(tableInfo.WY("other:schemanamespace"),columns[0].WY("other:schemanamespace"));
      names.Secondary = StringUtil.Hn(tableInfo.WY("other:entityname"),columns[0].WY("other:entityname"));
      foreach (ColumnInfo column in columns) {
        EdmPropertyInfo property = new EdmPropertyInfo(column);
        if (!(property.internalColumnName!=null && !property.internalColumnName.StartsWith("EvdeFen."))) {
          continue;
        }

        if (property.hasSubItems) {
          aliases.T(property.internalColumnName,property.name);
        }
        
        properties.T(property.name.ToLower(),property);
      }
    }
    
    /// <summary>
    /// Writes one entity's entries for each of its comma-listed entity sets. The reference table,
    /// navigation name and collection flag are taken at the same index, so those lists need at
    /// least as many items as the entity-set list. The navigation list must also exist, and it
    /// defaults to the internal column name only for navigation properties.
    /// </summary>
    protected internal void WriteEntitiesToBuffer(EdmPropertyInfo entity, string format, BatchResponse[] entries, string indentUnit, string indent, DecimalBuilder payload) {
      string[] tables = StringUtil.Vm(entity.navigationEntitySet,true,',');
      string[] refTables = StringUtil.Vm(entity.navigationRefTable,true,',');
      string[] navigations = StringUtil.Vm(entity.navigationProperty,true,',');
      if (navigations==null && entity.isNavigation) {
        navigations = new string[]{entity.internalColumnName};
      }
      
      string[] collections;
      if (StringUtil.Ts(entity.isCollectionText)) {
        collections = new string[]{"false"};
      }
      
      else {
        collections = StringUtil.Vm(entity.isCollectionText,true,',');
      }

      for (int index = 0; index<tables.Length; index++) {
        string links = this.WriteNavigationLinks(refTables[index],Context,entries,navigations[index],StringUtil.HL(collections[index],false),format,indentUnit,indent);
        if (payload.j()>0 && format.ToLower().Contains("json")) {
          payload.dt(",\r\n");
        }
        
        payload.dt(links+(format.ToLower().Contains("xml")?"\r\n":""));
      }
    }
    
    private string WriteNavigationLinks(string table, IRequestContext context, BatchResponse[] entries, string navigation, bool isCollection, string format, string indent, string outerIndent) {
      double version = this.GetNumericVersion();
      DecimalBuilder output = new DecimalBuilder();
      ODataTextPair names = new ODataTextPair();
      LookupTable<string,EdmPropertyInfo> properties = new LookupTable<string,EdmPropertyInfo>();
      LookupTable<string,string> aliases = new LookupTable<string,string>();
      bool metadataLoaded = false;
      EntryList<string> links = new EntryList<string>();
      string relationNamespace = "http://docs.oasis-open.org/odata/ns";
      if (version<4d) {
        relationNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
      }
      
      for (int index = 0; index<entries.Length; index++) {
        if (SupportsBinds && UseIdUrl && !StringUtil.Ts(entries[index].pt("id",0))) {
          links.Add((object)entries[index].pt("id",0));
        }
        
        else if (SupportsBinds && !UseIdUrl && !StringUtil.Ts(entries[index].pt("odata_bind",0))) {
          links.Add((object)entries[index].pt("odata_bind",0));
        }
        
        else if (SupportsBinds && !UseIdUrl && this.IsBindableNavigation(table,entries[index])) {
          string link = BuildKeyPredicate(null,table,this.GetNumericVersion(),false,entries[index],"");
          links.Add((object)link);
        }
        
        else {
          if (!metadataLoaded) {
            this.LoadEntityMetadata(table,context,properties,aliases,names);
          }
          
          metadataLoaded = true;
          string[] fields = entries[index].MW();
          string rendered = RenderEntity(entries[index],format,version,names,properties,aliases,fields,"",(format.Equals("application/atom+xml")?indent+"      ":indent+"  "));
          if (output.j()>0 && !StringUtil.Ts(rendered)) {
            if (format.ToLower().Contains("json")) {
              output.dt(",\r\n");
            }
            
            else {
              output.dt("\r\n");
            }
          }
          
          output.dt(rendered);
        }
      }
      
      bool hasEntries = false;
      if (!StringUtil.Ts(output.ToString())) {
        hasEntries = true;
        if (format.Equals("application/atom+xml")) {
          output.bV(0,indent+"<link rel=\""+relationNamespace+"/related/"+navigation+"\" type=\"application/atom+xml;type="+(isCollection?"feed":"entry")+"\" title=\""+navigation+"\">\r\n"+indent+"  <m:inline>\r\n"+indent+"    <feed>\r\n");
          output.dt("\r\n"+indent+"    </feed>\r\n"+indent+"  </m:inline>\r\n"+indent+"</link>");
        }
        
        else {
          output.bV(0,indent+"\""+navigation+"\": "+(isCollection?"[":"")+"\r\n");
          output.dt(isCollection?"\r\n"+indent+"]":"");
        }
      }
      
      for (int index = 0; index<links.l(); index++) {
        if (format.Equals("application/atom+xml")) {
          if ((index==0 && hasEntries) || index>0) {
            output.dt("\r\n");
          }
          
          output.dt(indent+"<link rel=\""+relationNamespace+"/related/"+navigation+"\" type=\"application/atom+xml;type=entry\" href=\""+links.B(index)+"\" title=\""+navigation+"\"/>");
        }
        
        else if (StringUtil.Ts(links.B(index))) {
          output.dt(indent+"\""+navigation+"@odata.bind\": null");
        }
        
        else {
          if (index==0) {
            if (hasEntries) {
              output.dt(",\r\n");
            }
            
            output.dt(indent+"\""+navigation+"@odata.bind\": "+(isCollection?"[\r\n":""));
          }
          
          else {
            output.dt(",\r\n");
          }
          
          output.dt(indent+"  \""+links.B(index)+"\"");
          if (index==links.l()-1 && isCollection) {
            output.dt("\r\n  ]");
          }
        }
      }
      
      return output.ToString();
    }
    
    /// <summary>
    /// Returns false at the first column where column.tm() holds but entry.dF for its name is not
    /// exactly 1, or where tm() does not hold but entry.dF is at least 1. Only entries that fit
    /// that key-only pattern are linked by predicate in place of being rendered inline.
    /// </summary>
    protected internal virtual bool IsBindableNavigation(string table, BatchResponse entry) {
      bool bindable = true;
      ODataRequest tableInfo = ResolveTableInfo(Connection,Context,Parameters,"","",table,true);
      ColumnInfo[] columns = UriFormatter.i((ServiceContext)Connection,tableInfo.e(),tableInfo.h(),table);
      foreach (ColumnInfo column in columns) {
        if (column.tm() && entry.dF(column.v())!=1) {
          bindable = false;
          break;
        }
        
        if (!column.tm() && entry.dF(column.v())>=1) {
          bindable = false;
          break;
        }
      }
      
      return bindable;
    }
    
    protected internal string RenderEntity(BatchResponse entry, string format, double version, ODataTextPair names, LookupTable<string,EdmPropertyInfo> properties, LookupTable<string,string> aliases, string[] fields, string entryType, string indent) {
      return this.RenderEntityPayload(entry,format,version,names,properties,aliases,fields,"",entryType,indent);
    }
    
    /// <summary>
    /// Maps the entry into a fresh property table, then renders it as Atom only for the exact
    /// string "application/atom+xml". Every other format value goes to the JSON writer.
    /// </summary>
    protected internal string RenderEntityPayload(BatchResponse entry, string format, double version, ODataTextPair names, LookupTable<string,EdmPropertyInfo> properties, LookupTable<string,string> aliases, string[] fields, string entryId, string entryType, string indent) {
      string payload = "";
      LookupTable<string,EdmPropertyInfo> values = new LookupTable<string,EdmPropertyInfo>();
      MapEntityFields(values,entry,properties,fields);
      if (format.Equals("application/atom+xml")) {
        payload = this.WriteAtomEntry(values,version,names.Primary,names.Secondary,entryId,entryType,indent);
      }
      
      else {
        payload = this.WriteJsonEntry(values,version,names.Primary,names.Secondary,entryId,entryType,indent);
      }
      
      return payload;
    }
    
    /// <summary>
    /// Row-based counterpart of RenderEntityPayload. Values come from MapEntityValues, and the
    /// sorted flag reaches the body writers.
    /// </summary>
    protected internal string RenderRowPayload(ResultCursor row, string format, double version, ODataTextPair names, LookupTable<string,EdmPropertyInfo> properties, LookupTable<string,string> aliases, OperationState state, string entryId, string entryType, string indent, bool sorted) {
      string payload = "";
      LookupTable<string,EdmPropertyInfo> values = new LookupTable<string,EdmPropertyInfo>();
      this.MapEntityValues(values,row,properties,state);
      if (format.Equals("application/atom+xml")) {
        payload = this.WriteAtomBody(values,version,names.Primary,names.Secondary,entryId,entryType,indent,sorted);
      }
      
      else {
        payload = this.WriteJsonBody(values,version,names.Primary,names.Secondary,entryId,entryType,indent,sorted);
      }
      
      return payload;
    }
    
    /// <summary>
    /// Passes GetODataVersion's text to StringUtil.o with 3 as the default and the invariant
    /// culture, so a decimal point is read the same way in every locale.
    /// </summary>
    protected internal double GetNumericVersion() {
      return StringUtil.o(GetODataVersion(),3d,CultureInfo.InvariantCulture);
    }
    
    /// <summary>
    /// Explicit ContentFormat wins and is normalised: any value containing "xml" in any case gives
    /// application/atom+xml, anything else gives application/json. Without it, JSON is chosen when
    /// the table's content type or the connection's DataFormat passes StringHelper2.y with "JSON",
    /// otherwise Atom.
    /// </summary>
    protected internal string GetContentType(ColumnInfoSource table) {
      string contentType = "application/atom+xml";
      if (!StringUtil.Ts(ContentFormat)) {
        contentType = ContentFormat;
        if (contentType.ToLower().IndexOf("xml")>-1) {
          contentType = "application/atom+xml";
        }
        
        else {
          contentType = "application/json";
        }
      }
      
      else {
        string tableFormat = table.WY("other:ContentType");
        string configuredFormat = Connection.FI("DataFormat");
        if ((!StringUtil.Ts(tableFormat) && StringHelper2.y(tableFormat,"JSON")) || (!StringUtil.Ts(configuredFormat) && StringHelper2.y(configuredFormat,"JSON"))) {
          contentType = "application/json";
        }
      }
      
      return contentType;
    }
    
    /// <summary>
    /// Runs one insert. The call order matters. WriteEntityLinks passes property values and link
    /// text to Parameters first, then the URL, entity set, id, ETag, version and format keys
    /// follow, and only then is the request executed. The first result marks one affected row and
    /// sends the new key back to the context, either as a built id (UseIdUrl) or as key columns
    /// parsed from the returned id. id must not be null, since it is compared with "".
    /// </summary>
    protected internal virtual void ExecuteInsert(IRequestContext context, LookupTable<string,ColumnInfo> columnMap, IRequestPart request, string entitySet, string url, string id, string operation, Direction keyNode) {
      QueryOperation query = (QueryOperation)(context.xL("query"));
      ODataRequest table = ResolveTableInfo(Connection,context,Parameters,query.P().nR().m(),query.P().nR().e(),query.P().k(),true);
      ColumnFilter columns = UriFormatter.w((ServiceContext)Connection,table.e(),table.h(),query.P().k());
      if (UsesLegacyAuth()) {
        UseSingletonSchema = ODataFormatter.HasOpenTypeProperties((ServiceContext)Connection,table,query.P().nR(),columns);
      }
      
      Parameters.pL("entityname",StringUtil.Hn(table.WY("other:entityname"),columns.Vt(0,"other:entityname")));
      Parameters.pL("schemanamespace",StringUtil.Hn(table.WY("other:schemanamespace"),columns.Vt(0,"other:schemanamespace")));
      Parameters.pL("parentType","Singleton");
      this.WriteEntityLinks(query,columns,table,operation,columnMap);
      string href = table.WY("other:TableHref");
      string entitySetName = "";
      if (!StringUtil.Ts(url)) {
        Parameters.pL("url",url);
      }
      
      else if (!StringUtil.Ts(href) && href.StartsWith("http")) {
        // Without an explicit URL, an absolute href is split at its last slash after any trailing
        // slash is removed. "…/svc/Orders/" gives the URL "…/svc" and the entity set "Orders".
        if (href.EndsWith("/")) {
          href = StringHelper2.G(href,0,href.Length-1);
        }
        
        Parameters.pL("url",StringHelper2.G(href,0,href.LastIndexOf("/")));
        entitySetName = StringHelper2.l(href,href.LastIndexOf("/")+1);
      }
      
      if (StringUtil.Ts(entitySetName)) {
        entitySetName = !StringUtil.Ts(entitySet)?entitySet:table.i();
      }
      
      Parameters.pL("entityset",entitySetName);
      Parameters.pL("id",!id.Equals("")?id:this.BuildNavigationPath(keyNode,table,this.GetNumericVersion()));
      if (UseETags) {
        string etag = UriFormatter.Vc((ExpressionNode2)keyNode,"etag");
        if (!StringUtil.Ts(etag)) {
          Parameters.pL("etag",FormatEtag(etag));
        }
      }
      
      this.SetODataVersionHeader(Parameters);
      this.ApplyContentFormat(Parameters,table);
      Parameters.pL("excludetype",""+ExcludeRootType);
      Parameters.pL("useidurl",""+UseIdUrl);
      // The version key set by SetODataVersionHeader is passed again in numeric form, so "4.0"
      // becomes "4" through the double's string conversion.
      Parameters.pL("odataversion",""+this.GetNumericVersion());
      BatchResponse[] results = this.ExecuteAndReturn(request);
      if (results.Length>0) {
        string entityId = "";
        Context.pO("@affectedrows","1");
        Context.MC();
        if (UseIdUrl && StringUtil.Ts(results[0].dI("id"))) {
          entityId = this.BuildKeySegment(null,table,this.GetNumericVersion(),true,results[0],"");
        }
        
        else if (!UseIdUrl && !StringUtil.Ts(results[0].dI("id"))) {
          this.ApplyKeyValuesFromId(results[0],context,results[0].dI("id"),columns);
        }
        
        LookupTable<string,string> extraValues = new LookupTable<string,string>();
        if (UseIdUrl && !StringUtil.Ts(entityId)) {
          extraValues.T("id",entityId);
        }
        
        // rowCount 1 with maxRows 0 means the id in extraValues is applied to the context.
        this.WriteNavigationProperties(results[0],true,new LookupTable<string,string>(),"",1,false,0,extraValues,new RowList<string>());
      }
    }
    
    /// <summary>
    /// Writes every query property that has column metadata through WritePropertyValue. It throws
    /// when a value fails the StringUtil.Ts check and the column's other:truenullable is not true,
    /// which defaults to true when the attribute is absent. Properties without metadata are written
    /// only under UseSingletonSchema. Navigation link text is then built and passed to Parameters
    /// under "link".
    /// </summary>
    public virtual void WriteEntityLinks(QueryOperation query, ColumnFilter columns, ODataRequest table, string operation, LookupTable<string,ColumnInfo> columnMap) {
      ExpressionEnumerator<EntityProperty> properties = query.P().nU().e();
      try {
        while (properties.MoveNext()) {
          EntityProperty property = properties.get_Current();
          if (columns.X(property.i())) {
            ColumnInfo column = columns.h(property.i());
            string value = this.GetKeyValue(property,property.ng().nJ());
            if (StringUtil.Ts(value) && !StringUtil.HL(column.WY("other:truenullable"),true)) {
              throw LocalizedMessages.CreateException("500","The column '{0}' can not be null or empty for the '{1}' operation!",new object[]{column.v(),operation.ToUpper()});
            }
            
            this.WritePropertyValue(column,value,table,operation,columnMap);
          }
          
          else if (UseSingletonSchema) {
            string value = this.GetKeyValue(property,property.ng().nJ());
            this.WritePropertyValue(new ColumnInfo(property.i(),property.w()),value,table,operation,columnMap);
          }
        }
      }
      
      finally {
        if (properties != null) {
          ((IDisposable)properties).Dispose();
        }
      }
      
      string links = WriteEntityPayload(GetNavigationEntities(columns,query),this.GetContentType((ColumnInfoSource)table),"  ",operation);
      Parameters.pL("link",links);
    }
    
    /// <summary>
    /// Gets a property's text in one of three ways. A ByteReader source is read in chunks of up to
    /// 1023 bytes into the shared buffer until reader.P returns −1, then the builder is reset for
    /// the next call. A ConstantValue goes through StringUtil.Ti. Any other source is rendered with
    /// the connection's setting, or gives null when property.nx() holds.
    /// </summary>
    protected internal string GetKeyValue(EntityProperty property, ValueSource source) {
      string value = null;
      if (source.y() is ByteReader) {
        ByteReader reader = (ByteReader)(source.y());
        int read;
        while ((read = reader.P(readBuffer,0,1023)) != -1) {
          valueBuilder.dt(StringUtil.Vk(readBuffer,0,read));
        }
        
        value = valueBuilder.ToString();
        valueBuilder.y(0);
      }
      
      else if (source.y() is ConstantValue) {
        value = StringUtil.Ti(((ConstantValue)(source.y())).i());
      }
      
      else {
        value = property.nx() ?null:source.m("",Connection.FW().T());
      }
      
      return value;
    }
    
    /// <summary>
    /// Writes one property as the four keys propertyname#, propertyvalue#, propertyisnull# and
    /// propertytype#. Collection types are wrapped, so Edm.String becomes
    /// "#Collection(Edm.String)". Internal EvdeFen. columns and navigation columns are skipped, and
    /// so are entity-set columns under OnlyBindOnNavigations. A null value is written as "null"
    /// with the null flag "True".
    /// </summary>
    protected internal virtual void WritePropertyValue(ColumnInfo column, string value, ODataRequest table, string operation, LookupTable<string,ColumnInfo> columnMap) {
      string type = column.WY("other:internaldatatype");
      if (StringUtil.Ts(type)) {
        type = GetEdmTypeName(column.P());
      }
      
      string name = column.WY("other:internalcolumnname");
      bool isCollection = StringUtil.HL(column.WY("other:iscollection"),false);
      if (isCollection) {
        type = "#Collection("+type+")";
      }
      
      string columnName = column.v();
      if (StringUtil.Ts(name) || !name.StartsWith("EvdeFen.")) {
        // Columns without an internal name fall back to the column name. Under UseIdUrl an "id"
        // column is left out, and under UseETags an "etag" column is left out, in any case,
        // because those values travel in the URL and the ETag header instead.
        if (StringUtil.Ts(name)) {
          name = columnName;
          if (name.ToLower().Equals("id") && UseIdUrl) {
            return;
          }
          
          if (name.ToLower().Equals("etag") && UseETags) {
            return;
          }
        }
        
        if (!StringUtil.HL(column.WY("other:isnavigation"),false) && !(OnlyBindOnNavigations && !StringUtil.Ts(column.WY("other:navigationentityset")))) {
          Parameters.pL("propertyname#",name);
          Parameters.pL("propertyvalue#",value==null?"null":value);
          Parameters.pL("propertyisnull#",""+(value==null));
          Parameters.pL("propertytype#",type);
        }
      }
    }
    
    /// <summary>
    /// Maps lowercased internal names, with "." and "/" replaced by "_", to lowercased column
    /// names. Internal names starting with EvdeFen. or that are empty are skipped, as are
    /// navigation columns and names that already equal the column name. For example, Address.City
    /// on column City gives address_city→city. Under UseETags three ETag source names map to "etag"
    /// first. Request aliases drop ETag-like names. Response aliases drop names that already exist
    /// as columns, unless includeExisting is set.
    /// </summary>
    public virtual LookupTable<string,string> BuildPropertyAliases(ColumnInfo[] columns, bool forResponse, bool includeExisting) {
      ColumnFilter filter = new ColumnFilter(columns);
      LookupTable<string,string> aliases = new LookupTable<string,string>();
      if (UseETags) {
        aliases.T("_@etag","etag");
        aliases.T("entry:entry_etag","etag");
        aliases.T("odata.etag","etag");
      }
      
      foreach (ColumnInfo column in columns) {
        string name = column.WY("other:internalcolumnname");
        if (StringUtil.Ts(name) || name.IndexOf("EvdeFen.")==0 || StringUtil.HL(column.WY("other:isnavigation"),false)) {
          continue;
        }
        
        name = name.Replace(".","_");
        name = name.Replace("/","_");
        if (StringUtil.HV(name,column.v())) {
          continue;
        }
        
        name = name.ToLower();
        if (!forResponse && UseETags && name.IndexOf("etag")==0 && (name.Length==4 || StringUtil.yi(StringHelper2.l(name,4)))) {
          continue;
        }
        
        if (forResponse && !includeExisting && filter.X(name)) {
          continue;
        }
        
        aliases.T(name.ToLower(),column.v().ToLower());
      }
      
      return aliases;
    }
    
    /// <summary>
    /// True when the column carries a parent entity set attribute.
    /// </summary>
    public static bool IsTopLevelEntity(ColumnInfo column) {
      return !StringUtil.Ts(column.WY("other:parententityset"));
    }
    
    /// <summary>
    /// Name precedence is nested property, then internal column name, then the column's own name. A
    /// null column gives "".
    /// </summary>
    public static string GetColumnName(ColumnInfo column) {
      string name = "";
      if (column!=null) {
        name = column.WY("other:nestedproperty");
        if (StringUtil.Ts(name)) {
          name = column.WY("other:internalcolumnname");
        }
        
        if (StringUtil.Ts(name)) {
          name = column.v();
        }
      }
      
      return name;
    }
    
    /// <summary>
    /// Uses the shared encodeBuilder, which is reset on every call. When encodeBuilder.j() exceeds
    /// 127, encodeBuilder.D(128, …) is applied before Encoder.m runs.
    /// </summary>
    protected internal string EncodeString(string value) {
      encodeBuilder.y(0);
      encodeBuilder.dt(value);
      if (encodeBuilder.j()>127) {
        encodeBuilder.D(128,encodeBuilder.j());
      }

      return Encoder.m(encodeBuilder);
    }
    
    /// <summary>
    /// Decides whether a query needs navigation expansion, returning false at once when skip is
    /// set. A parent-entity-set key column that has no value in the query's key expression sets the
    /// result when SupportsExpand is on, which is the default. With SupportsExpand off, such
    /// columns are collected and a PTR exception listing them is thrown. Failing that, complex-type
    /// properties or non-key parent-set columns in the query also set the result, while
    /// IncludeNavigationparentColumns is on, which is the default.
    /// </summary>
    public static bool HasExpandableNavigation(ColumnInfo[] columns, ServiceContext config, SchemaRestrictions query, bool skip) {
      if (skip) {
        return false;
      }
      
      bool supportsExpand = StringUtil.HL(config.FI("SupportsExpand"),true);
      bool found = false;
      RowList<string> unsupported = new RowList<string>();
      foreach (ColumnInfo column in columns) {
        if (!StringUtil.Ts(column.WY("other:parententityset")) && column.tm()) {
          EdmPropertyInfo property = new EdmPropertyInfo(column);
          property.hasSubItems = true;
          if (StringUtil.Ts(UriFormatter.Vc((ExpressionNode2)(query.np()),property.name))) {
            if (supportsExpand || skip) {
              found = true;
              break;
            }
            
            else {
              unsupported.Add(property.name);
            }
          }
        }
      }

      if (unsupported.bC()>0) {
        throw new PTR("ODataQuery",StringUtil.yQ(unsupported));
      }

      bool includeParents = StringUtil.HL(config.FI("IncludeNavigationparentColumns"),true);
      if (!found && supportsExpand && includeParents) {
        ColumnFilter filter = new ColumnFilter(columns);
        ExpressionEnumerator<EntityProperty> properties = query.nU().e();
        try {
          while (properties.MoveNext()) {
            EntityProperty property = properties.get_Current();
            if ((object)property is ComplexTypeMarker) {
              found = true;
              break;
            }
            
            if ((object)property is EntityTypeMarker && filter.X(property.i())) {
              ColumnInfo column = filter.h(property.i());
              if (!StringUtil.Ts(column.WY("other:parententityset")) && !column.tm()) {
                found = true;
                break;
              }
            }
          }
        }
        
        finally {
          if (properties != null) {
            ((IDisposable)properties).Dispose();
          }
        }
      }
      
      return found;
    }
    
    /// <summary>
    /// Looks the name up in each catalog in turn, and the first hit ends the search. When the exact
    /// name is missing and the name contains the catalog's Revision prefix, the key built from
    /// Namespace, a dot and the part returned by StringHelper2.l after that prefix is tried. The
    /// mirror case tries Revision in place of Namespace, so either qualified form finds the entity
    /// type.
    /// </summary>
    protected internal static SchemaElement FindEntityType(EntryList<SchemaCatalog2> catalogs, string name) {
      SchemaElement result = null;
      foreach (SchemaCatalog2 catalog in catalogs) {
        if (catalog.EntityTypes.ContainsKey(name)) {
          result = catalog.EntityTypes.X(name);
        }
        
        else if (name.IndexOf(catalog.Revision+".")>-1) {
          string localName = StringHelper2.l(name,catalog.Revision.Length+1);
          if (catalog.EntityTypes.ContainsKey(catalog.Namespace+"."+localName)) {
            result = catalog.EntityTypes.X(catalog.Namespace+"."+localName);
          }
        }
        
        else if (name.IndexOf(catalog.Namespace+".")>-1) {
          string localName = StringHelper2.l(name,catalog.Namespace.Length+1);
          if (catalog.EntityTypes.ContainsKey(catalog.Revision+"."+localName)) {
            result = catalog.EntityTypes.X(catalog.Revision+"."+localName);
          }
        }
        
        if (result!=null) {
          break;
        }
      }
      
      return result;
    }
    
    /// <summary>
    /// Same Revision and Namespace swapping lookup as FindEntityType, applied to the catalogs'
    /// Annotations tables.
    /// </summary>
    protected internal static StructuralDefinition FindSchemaType(EntryList<SchemaCatalog2> catalogs, string name) {
      StructuralDefinition result = null;
      foreach (SchemaCatalog2 catalog in catalogs) {
        if (catalog.Annotations.ContainsKey(name)) {
          result = catalog.Annotations.X(name);
        }
        
        else if (name.IndexOf(catalog.Revision+".")>-1) {
          string localName = StringHelper2.l(name,catalog.Revision.Length+1);
          if (catalog.Annotations.ContainsKey(catalog.Namespace+"."+localName)) {
            result = catalog.Annotations.X(catalog.Namespace+"."+localName);
          }
        }
        
        else if (name.IndexOf(catalog.Namespace+".")>-1) {
          string localName = StringHelper2.l(name,catalog.Namespace.Length+1);
          if (catalog.Annotations.ContainsKey(catalog.Revision+"."+localName)) {
            result = catalog.Annotations.X(catalog.Revision+"."+localName);
          }
        }
        
        if (result!=null) {
          break;
        }
      }
      
      return result;
    }
    
    /// <summary>
    /// Same lookup again, applied to the catalogs' Associations tables, returning null when no
    /// catalog holds the name.
    /// </summary>
    protected internal static CaseInsensitiveNameComparer FindAssociation(EntryList<SchemaCatalog2> catalogs, string name) {
      CaseInsensitiveNameComparer result = null;
      foreach (SchemaCatalog2 catalog in catalogs) {
        if (catalog.Associations.ContainsKey(name)) {
          result = catalog.Associations.X(name);
        }
        
        else if (name.IndexOf(catalog.Revision+".")>-1) {
          string localName = StringHelper2.l(name,catalog.Revision.Length+1);
          if (catalog.Associations.ContainsKey(catalog.Namespace+"."+localName)) {
            result = catalog.Associations.X(catalog.Namespace+"."+localName);
          }
        }
        
        else if (name.IndexOf(catalog.Namespace+".")>-1) {
          string localName = StringHelper2.l(name,catalog.Namespace.Length+1);
          if (catalog.Associations.ContainsKey(catalog.Revision+"."+localName)) {
            result = catalog.Associations.X(catalog.Revision+"."+localName);
          }
        }
        
        if (result!=null) {
          break;
        }
      }
      
      return result;
    }
    
    /// <summary>
    /// Overridable hook. The base class adds no extra request path, and the per-row variant defers
    /// to it.
    /// </summary>
    protected internal virtual string GetRequestPath() {
      return "";
    }
    
    protected internal virtual string GetRequestPathFor(ResultCursor row) {
      return this.GetRequestPath();
    }
    
    /// <summary>
    /// Stores session values found in response headers on the connection. It runs only when headers
    /// exist and either force is set with no stored token or no version has been detected yet. It
    /// captures the X-CSRF-Token value, the "cookies" header value and the OData-Version or
    /// DataServiceVersion value. A version value containing ";" is stored as StringHelper2.G of the
    /// range before the semicolon. Each value is stored only while its setting is still empty.
    /// </summary>
    protected internal static void ExtractSessionHeaders(bool force, DriverConnection connection, BatchResponse response) {
      if (((force && StringUtil.Ts(connection.FI(""))) || StringUtil.Ts(connection.FI("_DetectedODataVersion"))) && response.dF("odata:header_name")>0) {
        int count = response.dF("odata:header_name");
        for (int index = 0; index<count; index++) {
          string header = response.pt("odata:header_name",index);
          if (StringUtil.Ts(connection.FI("")) && !StringUtil.Ts(header) && StringUtil.HV(header,"X-CSRF-Token")) {
            connection.KZ("_sapcsrftoken",response.pt("odata:header_value",index));
          }
          
          else if (StringUtil.Ts(connection.FI("_sapcookie")) && !StringUtil.Ts(header) && StringUtil.HV(header,"cookies")) {
            connection.KZ("_sapcookie",response.pt("odata:header_value",index));
          }
          
          else if (StringUtil.Ts(connection.FI("_DetectedODataVersion")) && !StringUtil.Ts(header) && StringUtil.HV(header,"OData-Version")) {
            string version = response.pt("odata:header_value",index);
            if (version.IndexOf(';')>-1) {
              version = StringHelper2.G(version,0,version.IndexOf(';'));
            }
            
            connection.KZ("_DetectedODataVersion",version);
          }
          
          else if (StringUtil.Ts(connection.FI("_DetectedODataVersion")) && !StringUtil.Ts(header) && StringUtil.HV(header,"DataServiceVersion")) {
            string version = response.pt("odata:header_value",index);
            if (version.IndexOf(';')>-1) {
              version = StringHelper2.G(version,0,version.IndexOf(';'));
            }
            
            connection.KZ("_DetectedODataVersion",version);
          }
        }
      }
    }
    
    /// <summary>
    /// Falls back to the context's connection when none is given. When either the argument or the
    /// configured schema is known, the table is looked up by catalog, schema and name, with each
    /// argument falling back to the configured value through StringUtil.Hn. Otherwise it is looked
    /// up by table name only.
    /// </summary>
    protected internal static ODataRequest ResolveTableInfo(DriverConnection connection, IRequestContext context, BatchResponse parameters, string catalog, string schema, string table, bool refresh) {
      if (connection==null) {
        connection = (DriverConnection)(context.xL("connection"));
      }
      
      string schemaName = GetSchemaName(connection,parameters);
      string catalogName = GetCatalogName(connection,parameters);
      ODataRequest tableInfo;
      if (!(StringUtil.Ts(schema) && StringUtil.Ts(schemaName))) {
        tableInfo = UriFormatter.E(connection,StringUtil.Hn(catalog,catalogName),StringUtil.Hn(schema,schemaName),table,refresh,false);
      }
      
      else {
        tableInfo = UriFormatter.j((ServiceContext)connection,table,refresh);
      }
      
      return tableInfo;
    }
    
    /// <summary>
    /// Returns "" for a null connection. The schema is taken from Parameters' SchemaName only when
    /// the connection marks parameter-sourced schemas, no value came through its schema property,
    /// and Parameters exists. In every other case the result is connection.FO(), which replaces the
    /// value read through the property.
    /// </summary>
    protected internal static string GetSchemaName(DriverConnection connection, BatchResponse parameters) {
      if (connection==null) {
        return "";
      }
      
      string schema = null;
      string property = connection.VK(ColumnKind.SchemaProperty,null);
      if (!StringUtil.Ts(property)) {
        schema = connection.FI(property);
      }
      
      property = "SchemaName";
      bool fromParameters = connection.VI(ColumnKind.SchemaFromParameters,false);
      if (fromParameters && StringUtil.Ts(schema) && parameters!=null) {
        schema = parameters.dI(property);
      }
      
      else {
        schema = connection.FO();
      }
      
      return schema;
    }
    
    /// <summary>
    /// Falls back to the resolver's e() only when no schema was found and a resolver is given.
    /// </summary>
    protected internal static string ResolveSchemaName(DriverConnection connection, BatchResponse parameters, UriResolver resolver) {
      string schema = GetSchemaName(connection,parameters);
      if (StringUtil.Ts(schema) && resolver!=null) {
        return resolver.e();
      }
      
      return schema;
    }
    
    /// <summary>
    /// Catalog counterpart of GetSchemaName, using the catalog property, the CatalogName parameter
    /// and connection.IZ() in the same order.
    /// </summary>
    protected internal static string GetCatalogName(DriverConnection connection, BatchResponse parameters) {
      if (connection==null) {
        return "";
      }
      
      string catalog = null;
      string property = connection.VK(ColumnKind.CatalogProperty,null);
      if (!StringUtil.Ts(property)) {
        catalog = connection.FI(property);
      }
      
      property = "CatalogName";
      bool fromParameters = connection.VI(ColumnKind.CatalogFromParameters,false);
      if (fromParameters && StringUtil.Ts(catalog) && parameters!=null) {
        catalog = parameters.dI(property);
      }
      
      else {
        catalog = connection.IZ();
      }
      
      return catalog;
    }
    
    /// <summary>
    /// Falls back to the resolver's m() only when no catalog was found and a resolver is given.
    /// </summary>
    protected internal static string ResolveCatalogName(DriverConnection connection, BatchResponse parameters, UriResolver resolver) {
      string catalog = GetCatalogName(connection,parameters);
      if (StringUtil.Ts(catalog) && resolver!=null) {
        return resolver.m();
      }
      
      return catalog;
    }
    
    /// <summary>
    /// Guarded by the EnsuringCSRF context flag, so a nested call made while the token is being
    /// fetched returns at once. When the token or cookie is missing, any existing X-CSRF-Token
    /// header entry is cleared through Parameters.FV and a CsrfTokenFetcher request is run. The
    /// stored token and cookie are then added to the request headers and the flag is cleared.
    /// </summary>
    protected internal virtual void EnsureCsrfToken() {
      if (Context.xL("EnsuringCSRF")!=null) {
        return;
      }

      Context.pF("EnsuringCSRF","true");
      if (StringUtil.Ts(Connection.FI("")) || StringUtil.Ts(Connection.FI("_sapcookie"))) {
        for (int index = 0; index<Parameters.dF("header:name"); index++) {
          if (Parameters.pt("header:name",index).Equals("X-CSRF-Token")) {
            Parameters.FV("header:name",(string)null,index);
            Parameters.FV("header:value",(string)null,index);
            break;
          }
        }
        
        Context.pI((IRequestPart)new CsrfTokenFetcher(),Parameters);
      }
      
      if (!StringUtil.Ts(Connection.FI(""))) {
        Parameters.pA("header:name","X-CSRF-Token");
        Parameters.pA("header:value",Connection.FI(""));
      }
      
      if (!StringUtil.Ts(Connection.FI("_sapcookie"))) {
        UriFormatter.N(Connection.FI("_sapcookie"),Parameters);
      }
      
      Context.pF("EnsuringCSRF",null);
    }
    
    /// <summary>
    /// Retries once when UseCsrfToken is set and the error text contains "403 Forbidden". It clears
    /// the stored token, fetches a fresh one and resends. A second failure, or any other
    /// CodedException, propagates to the caller.
    /// </summary>
    protected internal void ExecuteRequest(IRequestPart request, IResponseSink sink) {
      try {
        Context.IA(request,Parameters,sink);
      }
      
      catch (CodedException ex) {
        if (UseCsrfToken && StringUtil.yF(ex).Contains("403 Forbidden")) {
          Connection.KZ("_sapcsrftoken","");
          this.EnsureCsrfToken();
          Context.IA(request,Parameters,sink);
        }
        
        else {
          throw;
        }
      }
    }
    
    /// <summary>
    /// Same single 403 retry as ExecuteRequest, for requests whose results are returned to the
    /// caller.
    /// </summary>
    protected internal BatchResponse[] ExecuteAndReturn(IRequestPart request) {
      try {
        return Context.pI(request,Parameters);
      }
      
      catch (CodedException ex) {
        if (UseCsrfToken && StringUtil.yF(ex).Contains("403 Forbidden")) {
          Connection.KZ("_sapcsrftoken","");
          this.EnsureCsrfToken();
          return Context.pI(request,Parameters);
        }
        
        throw;
      }
    }
    
    /// <summary>
    /// Starts from baseUrl+table. A TableHref in the metadata replaces that, and a relative href is
    /// prefixed with baseUrl, so the href Orders with the base "svc/" gives "svc/Orders". Absolute
    /// http or https hrefs are kept as they are.
    /// </summary>
    protected internal static string BuildTableHref(string baseUrl, string table, IRequestContext context, bool refresh) {
      string href = baseUrl+table;
      ODataRequest tableInfo = UriFormatter.h(context,table,refresh);
      if (!StringUtil.Ts(tableInfo.WY("other:TableHref"))) {
        href = tableInfo.WY("other:TableHref");
        if (!(href.ToLower().StartsWith("http://") || href.ToLower().StartsWith("https://"))) {
          href = baseUrl+href;
        }
      }
      
      return href;
    }
    
    /// <summary>
    /// Overridable hook. The base class passes the ETag value through unchanged.
    /// </summary>
    protected internal virtual string FormatEtag(string etag) {
      return etag;
    }
    
    /// <summary>
    /// Runs a ConnectionTransactionProcedure with the given parameters and returns the connection
    /// record it reports.
    /// </summary>
    public static RecordEntry ParseResponse(IRequestContext context, BatchResponse parameters) {
      ConnectionTransactionProcedure procedure = new ConnectionTransactionProcedure();
      context.pK((IRequestPart)procedure,parameters);
      return procedure.GetCurrentConnection();
    }
    
    /// <summary>
    /// Collects the row's values for columns where state.S[index].tm() holds. Names come from
    /// state.bmx and row ordinals from state.v, so those arrays are indexed together with state.S.
    /// </summary>
    protected internal static BatchResponse CreateRowParameters(IRequestContext context, ResultCursor row, OperationState state) {
      BatchResponse parameters = context.MF();
      parameters.dp(true);
      for (int index = 0; index<state.S.Length; index++) {
        if (state.S[index]!=null && state.S[index].tm()) {
          parameters.pL(state.bmx[index],row.Ct(state.v[index]));
        }
      }

      return parameters;
    }
    
    /// <summary>
    /// Uses the primary key values unless there are none or any value fails the StringUtil.Ts
    /// check. In that case the alternate key parameters are used, but only when they produced at
    /// least one value. Otherwise the original, incomplete set is returned.
    /// </summary>
    protected internal static BatchResponse CreateKeyParameters(IRequestContext context, ResultCursor row, OperationState state) {
      BatchResponse parameters = CreateRowParameters(context,row,state);
      ArrayList values = parameters.MY();
      bool missing = values.Count==0;
      foreach (object value in values) {
        if (StringUtil.Ts((string)value)) {
          missing = true;
          break;
        }
      }
      
      if (missing) {
        BatchResponse alternate = CreateAlternateKeyParameters(context,row,state);
        if (alternate.MY().Count>0) {
          return alternate;
        }
      }
      
      return parameters;
    }
    
    /// <summary>
    /// Alternate key groups are ";"-separated lists of ","-separated column names. The first group
    /// whose values are all present in the row is returned, so with "Code,Region;Email" an empty
    /// Region falls through to Email. Failed groups are remembered, because the same group text
    /// repeats on every member column. It returns an empty set when no group is complete.
    /// </summary>
    protected internal static BatchResponse CreateAlternateKeyParameters(IRequestContext context, ResultCursor row, OperationState state) {
      BatchResponse parameters = context.MF();
      parameters.dp(true);
      HashSet<string> tried = new HashSet<string>();
      for (int index = 0; index<state.S.Length; index++) {
        if (state.S[index]==null) {
          continue;
        }
        
        string groups = state.S[index].WY("AlternateKeyGroups");
        if (groups==null) {
          continue;
        }
        
        foreach (string group in StringUtil.Pj(groups,";")) {
          if (tried.Contains(group)) {
            continue;
          }
          
          string[] names = StringUtil.Pj(group,",");
          int[] ordinals = new int[names.Length];
          bool complete = true;
          for (int name = 0; name<names.Length; name++) {
            int ordinal = row.CS(names[name].ToLower());
            if (StringUtil.Ts(row.Ct(ordinal))) {
              complete = false;
              break;
            }
            
            ordinals[name] = ordinal;
          }
          
          if (complete) {
            for (int name = 0; name<ordinals.Length; name++) {
              parameters.pL(names[name],row.Ct(ordinals[name]));
            }
            
            return parameters;
          }
          
          tried.Add(group);
        }
      }
      
      return parameters;
    }
    
    /// <summary>
    /// Entry-based counterpart of CreateAlternateKeyParameters. The groups come from the properties
    /// matching the entry's fields. A group is accepted only when every named property exists and
    /// has a value under its internal or plain name. A partial match is discarded before the next
    /// group is tried. A CodedException while reading a value counts as a missing value.
    /// </summary>
    protected internal static RowList<EdmPropertyInfo> GetAlternateKeyEntries(BatchResponse entry, LookupTable<string,EdmPropertyInfo> properties) {
      string groups = null;
      RowList<EdmPropertyInfo> keys = new RowList<EdmPropertyInfo>();
      HashSet<string> tried = new HashSet<string>();
      foreach (string field in entry.MW()) {
        EdmPropertyInfo property = properties.X(field);
        if (!(property!=null && (groups = property.extraAttributes.X("alternatekeygroups"))!=null)) {
          continue;
        }
        
        foreach (string group in StringUtil.Pj(groups,";")) {
          if (tried.Contains(group)) {
            continue;
          }
          
          string[] names = StringUtil.Pj(group,",");
          int index;
          for (index = 0; index<names.Length; index++) {
            EdmPropertyInfo key = properties.X(names[index].ToLower());
            if (key==null) {
              break;
            }
            
            try {
              if (StringUtil.Ts(StringUtil.Hn(entry.dI(key.internalColumnName),entry.dI(key.name)))) {
                break;
              }
              
              keys.Add(key);
            }
            
            catch (CodedException ) {
              break;
            }
          }

          if (index==names.Length) {
            return keys;
          }
          
          keys = new RowList<EdmPropertyInfo>();
          tried.Add(group);
        }
      }

      return keys;
    }
    
    /// <summary>
    /// Returns one column set for each distinct alternate key group declared on the table's
    /// columns, in the order the groups are first met.
    /// </summary>
    protected internal static RowList<ColumnFilter> GetAlternateKeyGroups(ServiceContext config, string catalog, string schema, string table) {
      RowList<ColumnFilter> groups = new RowList<ColumnFilter>();
      HashSet<string> seen = new HashSet<string>();
      ColumnFilter columns = UriFormatter.w(config,catalog,schema,table);
      foreach (ColumnInfo column in columns.j()) {
        if (column==null) {
          continue;
        }
        
        string keyGroups = column.WY("AlternateKeyGroups");
        if (keyGroups==null) {
          continue;
        }
        
        foreach (string group in StringUtil.Pj(keyGroups,";")) {
          if (seen.Contains(group)) {
            continue;
          }
          
          string[] names = StringUtil.Pj(group,",");
          ColumnInfo[] keyColumns = new ColumnInfo[names.Length];
          for (int index = 0; index<names.Length; index++) {
            keyColumns[index] = columns.h(names[index]);
          }
          
          groups.Add(new ColumnFilter(keyColumns));
          seen.Add(group);
        }
      }

      return groups;
    }
    
    /// <summary>
    /// Key filter used by BuildKeySegment. It rejects internal EvdeFen. columns, null values on
    /// non-nullable keys, and empty strings unless AllowEmptyKeyUpdate is set. It reads
    /// internalColumnName without a null check, so key properties need one.
    /// </summary>
    private bool ShouldIncludeKey(EdmPropertyInfo property, string value) {
      if (property.internalColumnName.StartsWith("EvdeFen.")) {
        return false;
      }
      
      if (value==null && !property.isNullable) {
        return false;
      }
      
      if ("".Equals(value) && !AllowEmptyKeyUpdate) {
        return false;
      }
      
      return true;
    }

    public virtual bool UsesLegacyAuth() {
      return ODataFormatter.HasDefaultFlag(Connection);
    }
    
    protected internal virtual void WriteBatchResults(IRequestContext context, BatchSession session, LookupTable<string,string> aliases, BatchResponse[] results, bool idOnly, BatchPartList rows) {
      ColumnInfo[] columns = null;
      if (idOnly) {
        columns = new ColumnInfo[1];
        columns[0] = new ColumnInfo("Id",16,2000);
      }
      
      else {
        columns = new ColumnInfo[aliases.w()];
        KeyEnumerator keys = aliases.B();
        int index = 0;
        while (keys.SO()) {
          string key = (string)(keys.MZ());
          columns[index] = new ColumnInfo(aliases.X(key),16,255);
          index++;
        }
      }
      
      if (Batch==null) {
        Batch = session.h();
        Batch.c(columns);
      }
      
      RowList<ColumnInfo> schema = session.m();
      foreach (ColumnInfo column in columns) {
        schema.Add(column);
      }
      
      int width = schema.bC();
      for (int row = 0; row<results.Length; row++) {
        BatchResponse result = results[row];
        BatchPartList values = new BatchPartList(width);
        string error = result.dI("error_message");
        bool succeeded = StringUtil.Ts(error);
        values.Add((object)StringUtil.PF(succeeded));
        values.Add((object)null);
        values.Add((object)error);
        values.Add((object)null);
        values.Add((object)(succeeded?"1":"0"));
        foreach (ColumnInfo column in columns) {
          if (rows!=null) {
            ColumnSchema cached = (ColumnSchema)rows.m(row);
            if (cached.ContainsKey(column.v())) {
              values.Add(cached.w(column.v()));
            }
          }
          
          else {
            string value = result.dI(column.v());
            if (StringUtil.Ts(value) && aliases.w()==1) {
              value = result.dI("@id_");
            }
            
            values.Add((object)(value));
          }
        }

        try {
          // Failures while writing a row are wrapped in a CodedException carrying
          // ExceptionHelper.j's message, and the original exception is kept as the inner
          // exception.
          Batch.P(values);
        }
        
        catch (Exception ex) {
          throw new CodedException("",ExceptionHelper.j(ex),ex);
        }
      }
    }
    
  }
}
